/*
 * Holds a delegate under an id, a name and a menu place. Running the operation calls the delegate
 * with a context dictionary, or with a new empty one when none is given. It is always enabled and
 * never checked. Its display Text starts equal to Name but can be changed on its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elnenor.Player.Operations
{
	/// <summary>
	/// A named command of the Player. Place is the main menu group that shows it.
	/// </summary>
	public class Operation : IOperation
	{
		private readonly Action<Dictionary<string, object>> action;

		public event PropertyChangedEventHandler PropertyChanged;

		public Operation(string id, string name, string place, Action<Dictionary<string, object>> action)
		{
			Id = id;
			Name = name;
			Text = name;
			Place = place;
			this.action = action;
			// Starts empty; the setter can replace the whole list.
			Hotkeys = new List<int>();
		}

		public string Id { get; private set; }

		public string Name { get; private set; }

		public string Text { get; set; }

		public string Description { get; set; }

		public bool IsEnabled
		{
			get { return true; }
		}

		public bool IsChecked
		{
			get { return false; }
		}

		public object Icon { get; set; }

		public IList<int> Hotkeys { get; set; }

		public string Place { get; private set; }

		public void Run()
		{
			Run(new Dictionary<string, object>());
		}

		public void Run(Dictionary<string, object> context)
		{
			action(context);
		}
	}
}
