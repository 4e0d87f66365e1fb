using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace MediaSources
{
    /// <summary>
    /// The base of the folder browser's sources: a browsable item that shows its name and has no
    /// children until a source loads them.
    /// </summary>
    internal abstract class MediaSource : IBrowsableItem
    {
        public string Name { get; protected set; }

        public virtual string GetDisplayName()
        {
            return Name;
        }

        public string TypeName { get; protected set; }

        public Image Icon { get; protected set; }

        public virtual BrowseFilter GetItemKind()
        {
            return BrowseFilter.Folders;
        }

        public virtual bool IsExpandable()
        {
            return (GetItemKind() & BrowseFilter.Folders) != 0;
        }

        public virtual Task<IEnumerable<IBrowsableItem>> LoadChildrenAsync(BrowseFilter filter)
        {
            return Task.FromResult(Enumerable.Empty<IBrowsableItem>());
        }

        public virtual void Refresh()
        {
        }

        public virtual void Open()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
