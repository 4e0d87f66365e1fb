/*
 * Declares a disposable tree item: name, display and type names, icon, kind, whether it expands,
 * an async child load narrowed by a BrowseFilter, and Refresh and Open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

/// <summary>
/// Represents a browsable item.
/// </summary>
internal interface IBrowsableItem : IDisposable
{
    string Name { get; }

    string GetDisplayName();

    string TypeName { get; }

    Image Icon { get; }

    BrowseFilter GetItemKind();

    bool IsExpandable();

    Task<IEnumerable<IBrowsableItem>> LoadChildrenAsync(BrowseFilter filter);

    void Refresh();

    void Open();
}
