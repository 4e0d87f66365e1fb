using System;
using System.Collections.Generic;
using System.ComponentModel;

using Elnenor.MAM.Operations;

namespace Elnenor.MAM.UI
{
	/// <summary>
	/// Menu item model that reports changes through PropertyChanged and mirrors Text, IsEnabled and
	/// Icon from its operation.
	/// </summary>
	public class MtsMenuItem : IMenuItem, INotifyPropertyChanged
	{
		// Event raised when anotherapp should be notified that the property was changed
		public event PropertyChangedEventHandler PropertyChanged;
		
		private List<IMenuItem> m_Items = new List<IMenuItem>();
		private string m_Text;
		private string m_ToolTipText;
		private object m_Icon;
		private bool m_IsChecked;
		private bool m_IsEnabled;
		private bool m_IsVisible;
		private IOperation m_Operation;
		
		public string Id { get; protected set; }
		
		/// <summary>
		/// Text, ToolTipText and Icon raise PropertyChanged on every set, even when the value is
		/// unchanged. The bool properties raise it only on a real change.
		/// </summary>
		public string Text
		{
			get { return m_Text; }
			set
			{
				m_Text = value;
				
				// Raise text change event                
				RaisePropertyChanged("Text");
			}
		}

		public string ToolTipText
		{
			get
			{
				return m_ToolTipText;
			}
			set
			{
				m_ToolTipText = value;

				// Raise text change event                
				RaisePropertyChanged("ToolTipText");
			}
		}

		public object Icon
		{
			get { return m_Icon; }
			set
			{
				m_Icon = value;
				
				// Raise icon change event                
				RaisePropertyChanged("Icon");
			}
		}
		
		public bool IsChecked
		{
			get { return m_IsChecked; }
			set
			{
				// Check for changes
				if (value != m_IsChecked)
				{
					m_IsChecked = value;

					// Raise chcked change event                
					RaisePropertyChanged("IsChecked");
				}
			}
		}

		public bool IsEnabled
		{
			get { return m_IsEnabled; }
			set
			{
				// Check for changes
				if (value != m_IsEnabled)
				{
					m_IsEnabled = value;

					// Raise enabled change event                
					RaisePropertyChanged("IsEnabled");
				}
			}
		}

		public bool IsVisible
		{
			get { return m_IsVisible; }
			set
			{
				// Check for changes
				if (value != m_IsVisible)
				{
					m_IsVisible = value;

					// Raise visible change event                
					RaisePropertyChanged("IsVisible");
				}
			}
		}
	
		public bool IsGroup { get; protected set; }
		
		public string OperationName { get; protected set; }
		
		/// <summary>
		/// Can be set only once. Later assignments, including null, are ignored, and the handler is
		/// never unsubscribed here.
		/// </summary>
		public IOperation Operation
		{
			get { return m_Operation; }
			protected set
			{
				if (m_Operation == null && value != null)
				{
					m_Operation = value;
					m_Operation.PropertyChanged += OnOperationPropertyChanged;

					// Raise property change event, for new operation
					RaisePropertyChanged("Operation");
				}
			}
		}

		public IList<IMenuItem> SubItems { get; private set; }

		/// <summary>
		/// With this constructor IsEnabled and IsVisible stay false, unlike the defaults of the
		/// other constructor. SubItems is a read-only view of m_Items, so it shows later additions.
		/// </summary>
		public MtsMenuItem()
		{
			// Wrap readonly list
			SubItems = m_Items.AsReadOnly();
		}

		public MtsMenuItem(string id, 
			string text, 
			bool isGroup, 
			string operationName,
			IOperation operation = null,
			object icon = null,
			bool isChecked = false, 
			bool isEnebled = true, 
			bool isVisible = true): this()
		{
			Id = id;
			Text = text;
			IsGroup = isGroup;
			OperationName = operationName;
			// Text and IsEnabled come from the arguments, not from the operation. They follow the
			// operation only after its next change event.
			Operation = operation;
			Icon = icon;
			IsChecked = isChecked;
			IsEnabled = isEnebled;
			IsVisible = isVisible;
		}
		
		/// <summary>
		/// Ignored when the item is not a group. The same item can be added more than once.
		/// </summary>
		public void AddItem(IMenuItem item)
		{
			// Check if container
			if (IsGroup)
			{
				// Add item				
				m_Items.Add(item);

				// Raise property change event, because sub items changed
				RaisePropertyChanged("SubItems");
			}
		}
		
		/// <summary>
		/// Removes only the first occurrence.
		/// </summary>
		public void RemoveItem(IMenuItem item)
		{
			// Check if container and contains such an item
			if (IsGroup && m_Items.Contains(item))
			{
				// First remove menu from collection 
				// NOTE: if IMenu.Remove called delegate Menu_OnRemove() will call DeleteItem
				// but already removed items will be ignored and it won't be updated again
				m_Items.Remove(item);
				
				// Raise property change event, because sub items changed
				RaisePropertyChanged("SubItems");
			}
		}
		
		/// <summary>
		/// Raises a POperty change event with a given parameter
		/// </summary>
		protected void RaisePropertyChanged(string proName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(proName));
		}
		
		/// <summary>
		/// The operation's "IsEnabled" maps to IsEnabled, and a "Hotkeys" change is reported as an
		/// "Operation" change.
		/// </summary>
		protected void OnOperationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Catch text cange event
			if (e.PropertyName == "Text")
				Text = m_Operation.Text;
			// Catch enabled change event
			else if (e.PropertyName == "IsEnabled")
				IsEnabled = m_Operation.IsEnabled;
			// Catch icon change event
			else if (e.PropertyName == "Icon")
				Icon = m_Operation.Icon;
			// Catch hotkeys change event
			else if (e.PropertyName == "Hotkeys")
				RaisePropertyChanged("Operation");
		}
	}
}
