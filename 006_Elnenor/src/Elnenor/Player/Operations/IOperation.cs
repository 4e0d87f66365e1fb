/*
 * Runnable operation with change notification, display text, icon, hotkeys and enabled/checked
 * flags; Run comes in a plain form and in one that takes a context dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Elnenor.Player.Operations
{
	public interface IOperation : INotifyPropertyChanged
	{
		/// <summary>
		/// Unique id, as "Operation.File.Open".
		/// </summary>
		string Id { get; }

		string Name { get; }

		string Text { get; set; }

		string Description { get; set; }

		bool IsEnabled { get; }

		bool IsChecked { get; }

		object Icon { get; set; }

		IList<int> Hotkeys { get; set; }

		string Place { get; }

		void Run();

		void Run(Dictionary<string, object> context);
	}
}
