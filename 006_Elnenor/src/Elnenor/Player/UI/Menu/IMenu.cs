/*
 * Menu with an item list; AddItem takes an index that defaults to -1.
 */
using System.Collections.Generic;

namespace Elnenor.Player.UI.Menu
{
	public interface IMenu
	{
		IList<IMenuItem> Items { get; }

		void AddItem(IMenuItem item, int index = -1);

		void RemoveItem(IMenuItem item);

		void RemoveItem(string id);
	}
}
