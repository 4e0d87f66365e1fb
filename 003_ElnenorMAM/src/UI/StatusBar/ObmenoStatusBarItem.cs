/*
 * Status bar entry that binds by Id. Setting Text or Icon raises PropertyChanged with that
 * property's name on every set. Id raises nothing, so changing it after binding is not announced.
 */
using Elnenor.MAM.Operations;
using System.ComponentModel;

namespace Elnenor.MAM.UI.StatusBar
{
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
        private string text;
        public string Text { get { return text; } set { text = value; OnPropertyChanged("Text"); } }
        private object icon;
        public object Icon { get { return icon; } set { icon = value; OnPropertyChanged("Icon"); } }

        private void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
