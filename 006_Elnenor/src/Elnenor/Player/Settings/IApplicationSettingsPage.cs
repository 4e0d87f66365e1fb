/*
 * Disposable settings page that loads, applies or cancels changes and flags edits.
 */
using System;

namespace Elnenor.Player.Settings
{
	public interface IApplicationSettingsPage : IDisposable
	{
		bool IsSettingsChanged { get; }

		void LoadSettings();

		bool ApplyChanges();

		void CancelChanges();
	}
}
