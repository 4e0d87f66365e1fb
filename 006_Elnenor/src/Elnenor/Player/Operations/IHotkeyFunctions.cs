/*
 * Hotkey registry tying int key codes to operations, with lookup by operation name, add and
 * remove, file load and save, and processing of WinForms key events.
 */
using System.Windows.Forms;

namespace Elnenor.Player.Operations
{
	public interface IHotkeyFunctions
	{
		void ProcessHotKey(Form sender, string keySource, Keys keyData, out bool isUsed);

		int[] GetHotKeys(string opName);

		Shortcut GetFirstHotKey(string opName);

		bool AddHotKey(IOperation op, int hotKey);

		bool RemoveHotKey(string opName, int hotKey);

		bool LoadHotkeys(string filePath);

		bool SaveChanges(string filePath);

		bool IsValidHotKey(int nHotKey);

		string GetHotKeyString(int HotKeyNo);
	}
}
