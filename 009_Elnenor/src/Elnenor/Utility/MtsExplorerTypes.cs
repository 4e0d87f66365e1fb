using System;

namespace Elnenor.Utility
{
    /// <summary>
    /// The navigation history an explorer window keeps; the host application's explorer fills it.
    /// </summary>
    public class MtsExplorerHistory
    {
    }

    /// <summary>
    /// The saved layout of the host application's explorer windows.
    /// </summary>
    public class MtsStateSaver
    {
    }

    /// <summary>
    /// Sent by an explorer manager's events.
    /// </summary>
    public class ExplorerEventArgs : EventArgs
    {
    }
}
