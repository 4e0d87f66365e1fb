/*
 * A project properties page that loads settings for a given project, then applies or cancels
 * changes.
 */
using System;

namespace Elnenor.MAM.UI
{
    public interface IProjectPropertiesPage : IDisposable
    {

        bool IsSettingsChanged { get; }

        void LoadSettings(object project);

        bool ApplyChanges();

        void CancelChanges();
    }
}
