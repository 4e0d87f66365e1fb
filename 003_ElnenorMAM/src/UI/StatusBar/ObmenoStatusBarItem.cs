using Elnenor.MAM.Operations;
using System.ComponentModel;

namespace Elnenor.MAM.UI.StatusBar
{
    /// <summary>
    /// Internal, so only this assembly can create status bar items. The properties hold plain data.
    /// </summary>
    internal class ObmenoStatusBarItem : IStatusBarItem, INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Ctor
        public ObmenoStatusBarItem()
        {

        }
        #endregion
        #region IStatusBarItem Members
        public string Id { get; set; }
        public string Text { get; set; }
        public object Icon { get; set; }
        #endregion
    }
}
