using System;

namespace Media.Items
{
    /// <summary>
    /// Lock changes go through TrySetLocked, which reports whether the lock state could be set.
    /// Commit persists the item.
    /// </summary>
    internal interface IMediaItem
    {
        int Id { get; }

        string Title { get; }

        DateTime Created { get; }

        bool IsLocked { get; }

        bool IsArchived { get; }

        bool IsSelected { get; }

        bool IsVisible { get; }

        void Refresh();

        bool TrySetLocked(bool locked);

        void Commit();

        /// <summary>
        /// The level the item grants; Program compares it with the argument and version gates.
        /// </summary>
        int GetLevel();
    }
}
