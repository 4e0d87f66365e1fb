/*
 * A disposable bin selection dialog exposing the chosen bin and the entered name text.
 */
using System;

namespace Elnenor.MAM.UI
{
    public interface IBinDialog : IDisposable
    {
        object SelectedBin { get; }

        string NameText { get; }

    }
}
