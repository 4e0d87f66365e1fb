/*
 * Repeats the V1 file operations as an IFileProcessor, so implementations also report their
 * identity and supported extensions and formats.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.Media.V2
{
    public interface ICommonFileOperations : IFileProcessor
    {
        void Copy(string sourcePath, string destinationPath);
        void Move(string sourcePath, string destinationPath);
        void Delete(string filePath);
        List<string> GetAllFiles(string mainFilePath);
        long GetTotalSize(string filePath);
    }
}
