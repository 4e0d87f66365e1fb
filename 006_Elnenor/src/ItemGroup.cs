/*
 * Names a group of playlist clips kept in an observable list. The list is created once and never
 * replaced, because the field is readonly and both constructors run the parameterless one.
 */
using Items;
using ObservableCollections;

internal class ItemGroup
{
    private readonly ObservableList<PlaylistClip> items;
    string m_Name;
    string id;
    string storyId;
    string description;

    public string ID
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }

    //
    // Summary:
    //     Gets or sets the name
    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }

    public string StoryID
    {
        get { return storyId; }
        set { storyId = value; }
    }

    /// <summary>
    /// Returns the same list instance on every call, so callers that add or remove clips change the
    /// group's contents directly.
    /// </summary>
    public ObservableList<PlaylistClip> GetItems()
    {
        return items;
    }

    public ItemGroup()
    {
        items = new ObservableList<PlaylistClip>();
    }

    public ItemGroup(string name, string id)
        : this()
    {
        this.id = id;
        m_Name = name;
        // The story ID starts as the name, not the id: for ItemGroup("News", "7"), both Name and
        // StoryID are "News".
        storyId = name;
    }
}
