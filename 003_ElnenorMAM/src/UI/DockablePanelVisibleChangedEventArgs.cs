/*
 * Event data naming the panel whose visibility changed and whether it is now shown.
 */
using System;

namespace Elnenor.MAM.UI
{
	public class DockablePanelVisibleChangedEventArgs : EventArgs
	{
		public IDockablePanel Panel { get; private set; }
		public bool IsShown { get; private set; }
		
		public DockablePanelVisibleChangedEventArgs(IDockablePanel pnl, bool isShown)
		{
			Panel = pnl;
			IsShown = isShown;
	    }
	}
}
