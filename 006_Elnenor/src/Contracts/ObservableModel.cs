using System.ComponentModel;

namespace Contracts
{
    /// <summary>
    /// Base of the models that tell their views about changed properties. While SuspendEvents is
    /// true no change is raised.
    /// </summary>
    internal abstract class ObservableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool SuspendEvents { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            if (!SuspendEvents)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
