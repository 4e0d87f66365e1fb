/*
 * Declares hotkey handling for forms: dispatching a key, action ID or action name, and editing,
 * loading and saving the bindings kept per operation name.
 */
using System.Windows.Forms;

namespace Elnenor.Utility
{
    public interface IHotkeyFunctions2
    {
		void ProcessHotKey( Form sender , Keys keyData , out bool isUsed );
		void ProcessHotKey( Form sender , int actionId );
		void ProcessHotKey( Form sender , string actionName );
		/// <summary>
		/// Hotkeys come back as ints, matching the int hotKey argument of AddHotKey and
		/// RemoveHotKey.
		/// </summary>
		int[] GetHotKeys( string opName );
		Shortcut GetFirstHotKey( string opName );
		Shortcut GetFirstHotKey( int actionID );
		bool AddHotKey( string opName , int hotKey );
		bool RemoveHotKey( string opName , int hotKey );
        void LoadHotkeys( string filePath );
		void LoadDefaults();
		void Reset();
		bool SaveChanges();
	}
}
