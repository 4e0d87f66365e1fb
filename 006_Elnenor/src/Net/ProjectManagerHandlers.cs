using Elnenor.Player.Project;

namespace Net
{
    /// <summary>
    /// Tells that another project became the current one.
    /// </summary>
    internal delegate void ProjectChangedHandler(object sender, PlayerProject project);

    /// <summary>
    /// Tells that an item of the project changed: a rundown, or an item of the playlist.
    /// </summary>
    internal delegate void ItemChangedHandler(object sender, object item);
}
