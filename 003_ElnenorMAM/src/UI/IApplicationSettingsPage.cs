/*
 * An application settings page that loads settings, then applies or cancels changes.
 */
using System;

namespace Elnenor.MAM.UI
{
    public interface IApplicationSettingsPage : IDisposable
    {
        bool IsSettingsChanged { get; }

        void LoadSettings();


        bool ApplyChanges();

        void CancelChanges();
    }
}
