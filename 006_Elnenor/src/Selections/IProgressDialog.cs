/*
 * Declares a disposable progress dialog with a maximum and current value, a one-step increase,
 * modeless or modal showing, and closing.
 */
using System;

namespace Selections
{
    internal interface IProgressDialog : IDisposable
    {
        event EventHandler Shown;

        int MaxValue { get; set; }

        int CurrentValue { get; set; }

        void IncreaseValue();

        void ShowNormal();

        void ShowAsDialog();

        void CloseDialog();
    }
}
