/// <summary>
/// A playlist node holding an item type, a file path and a file index; the constructor sets none of
/// them, so they start as null, null and zero, and only code inside the class can change them.
/// </summary>
internal class FileClip : PlaylistNode
{
    string itemType;
    string filePath;
    int fileIndex;

    public FileClip(Records.IRundownItem item) : base(item)
    {
    }

    public string ItemType
    {
        get
        {
            return itemType;
        }
        private set
        {
            itemType = value;
        }
    }

    public string FilePath
    {
        get
        {
            return filePath;
        }
        private set
        {
            filePath = value;
        }
    }

	public int GetFileIndex()
	{
		return fileIndex;
	}

    private void SetFileIndex(int value)
    {
        fileIndex = value;
    }
}
