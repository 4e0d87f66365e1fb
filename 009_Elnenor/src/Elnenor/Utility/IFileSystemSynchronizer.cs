using System;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility;

/// <summary>
/// Provides the methods and properties about the file synchronization.
/// </summary>
public interface IFileSystemSynchronizer : IDisposable
{
    bool SetField(CasField field, object value);
    string GetField(CasField field);
    void Save();
    void Close();
    void Refresh();
}

public interface IFileSystemSynchronizerFactory
{
    /// <summary>
    /// Returns a synchronizer bound to one file and format. It is IDisposable, so the caller must
    /// dispose it when done.
    /// </summary>
    IFileSystemSynchronizer GetSynchronizer(string filePath, CasFormat fileFormat);
}
