/*
 * Toolbar entry with an id, caption, icon, checked and enabled state, and the IOperation it
 * triggers. All members are plain auto-properties, so setting them raises no change notification.
 */
using Elnenor.MAM.Operations;
using System.ComponentModel;

namespace Elnenor.MAM.UI.ToolBar
{
    public class ObmenoToolBarItem : IToolBarItem, INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Ctor
        public ObmenoToolBarItem()
        {

        }
        #endregion
        #region IToolBarItem Members
        public string Id { get; set; }
        public string Text { get; set; }
        public object Icon { get; set; }
        public bool IsChecked { get; set; }
        public bool IsEnabled { get; set; }
        public IOperation Operation { get; set; }
        #endregion
    }
}
