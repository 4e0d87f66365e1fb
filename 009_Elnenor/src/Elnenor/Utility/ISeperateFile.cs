/*
 * Declares copying, deleting and cancelling for files found from a base path, with progress events
 * and file and size lookups.
 */
using System.Collections.Generic;

namespace Elnenor.Utility;

public interface ISeperateFile
{
    bool Copy(CopyParam param);

    /// <summary>
    /// The length is passed by ref, so the implementation can write a size back to the caller.
    /// </summary>
    bool Delete(string videoPath, ref long length);

    void Cancel();

    IMtsExportStorageHandler GetStorageHandlerFor(string folder);

    event FileCopyClassEventHander OnProgress;

    List<string> GetAllFiles(string baseFilePath);

    long GetTotalFileSize(string baseFilePath);
}
