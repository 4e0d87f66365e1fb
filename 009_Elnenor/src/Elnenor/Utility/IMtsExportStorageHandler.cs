namespace Elnenor.Utility;

public interface IMtsExportStorageHandler
{
	bool Exists(string filePath);

	/// <summary>
	/// destPath is passed by ref because the handler may change the destination. Callers must use
	/// the value it holds after the call, not the one they passed in.
	/// </summary>
	bool Copy(string srcPath, ref string destPath);

	void Rename(string sourceFileName, string destFileName);

	string Seperator { get; }
	
	bool Trim(string srcPath, string destPath, CasTrimParamater trimParam);

	void Delete(string filePath);

	bool MakeFolder(string folderPath);

	void CreateDirectory(string folderPath);

	string Combine(string basePath, string fileName);

	void Close();

	/// <summary>
	/// Fix the path format.
	/// For example, if the UriString is given, it converts URI schema to local path.
	/// </summary>
	/// <param name="parhOrUri"></param>
	/// <returns></returns>
	string Fix(string parhOrUri);

	/// <summary>
	/// This function fixes 'parhOrUri' end strings to be appropriate for a folder path/uri.
	/// </summary>
	/// <param name="parhOrUri"></param>
	/// <returns></returns>
	string FixEndString(string parhOrUri);

	/// <summary>
	/// This function returns 'true' if the folder path exists.
	/// In case of 'CUSTOM Folder' on 'Export Template', the coressponding folder does not exist as users' requirment
	/// so user just wants to return 'true' to use custom template's folder path.
	/// </summary>
	/// <param name="dirPath"></param>
	/// <returns></returns>
	bool CheckDirectoryExists(string dirPath);
	string DirectorySeparatorChar { get; }
	string GetDirectoryName(string filePath);
	void DoFileCreationTest(string dirPath);
}
