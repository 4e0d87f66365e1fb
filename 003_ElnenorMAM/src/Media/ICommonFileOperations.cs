/*
 * Declares copy, move and delete for files, plus listing files from a main file path and reporting
 * a size.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.Media
{
    public interface ICommonFileOperations
    {
        void Copy(string sourcePath, string destinationPath);
        void Move(string sourcePath, string destinationPath);
        void Delete(string filePath);
        List<string> GetAllFiles(string mainFilePath);
        long GetTotalSize(string filePath);
    }
}
