/*
 * Observable menu entry with text, tooltip, icon and check/enable/visible flags, linked to an
 * operation by name, holding a sub-item list, with a read-only IsGroup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Elnenor.Player.Operations;

namespace Elnenor.Player.UI.Menu
{
	public interface IMenuItem : INotifyPropertyChanged
	{
		string Id { get; }

		string Text { get; set; }

		string ToolTipText { get; set; }

		object Icon { get; set; }

		bool IsChecked { get; set; }

		bool IsEnabled { get; set; }

		bool IsVisible { get; set; }

		bool IsGroup { get; }

		string OperationName { get; }

		IOperation Operation { get; }

		IList<IMenuItem> SubItems { get; }

		void AddItem(IMenuItem item);

		void RemoveItem(IMenuItem item);
	}
}
