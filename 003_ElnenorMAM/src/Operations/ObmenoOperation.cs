/*
 * Base class for a runnable operation that a UI can bind to. Text, Description, IsEnabled, Icon
 * and Hotkeys raise PropertyChanged with their own name on every set, even when the value is the
 * same. ActionID, Name and IsEnabled can only be set by subclasses, which also override Run.
 * Run(context) passes nothing from the context and calls Run(), so a subclass that overrides only
 * Run() works from both entry points.
 */
using Elnenor.MAM.Plugins;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elnenor.MAM.Operations
{
    public class ObmenoOperation: IOperation, INotifyPropertyChanged
    {
        #region Values
        private string m_Text;
        private string m_Description;
        private bool m_IsEnabled;
        private object m_Icon;
        private IList<int> m_Hotkeys;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Ctor
        /// <summary>
        /// ActionID stays -1 until a subclass assigns one, and the hotkey list starts empty rather
        /// than null.
        /// </summary>
        public ObmenoOperation()
        {
            m_Hotkeys = new List<int>();
            ActionID = -1;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the hotkey list and ActionID are set
        /// up before the host is stored.
        /// </summary>
        public ObmenoOperation(IPluginHost host):this()
        {
            PluginHost = host;
            
        }
        #endregion
        #region Properties
        protected IPluginHost PluginHost { get; private set; }
        public int ActionID { get; protected set;}
        public string Name { get; protected set; }
        public string Text 
        { 
            get
            {
                return m_Text; 
            }
            set
            {
                m_Text = value; 
                RaisePropertyChanged("Text");
            }
        } 
        public string Description 
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
                RaisePropertyChanged("Description");
            }
        }
        public bool IsEnabled 
        {
            get
            {
                return m_IsEnabled;
            }
            protected set
            {
                m_IsEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        public object Icon
        {
            get
            {
                return m_Icon;
            }
            set
            {
                m_Icon = value;
                RaisePropertyChanged("Icon");
            }
        }
        public IList<int> Hotkeys
        {
            get
            {
                return m_Hotkeys;
            }
            // Notification fires only when the whole list is replaced. Adding to or removing from
            // the current list raises nothing.
            set
            {
                m_Hotkeys = value;
                RaisePropertyChanged("Hotkeys");
            }
        } 
        #endregion

        #region IOperation Members

        /// <summary>
        /// The base operation does nothing when run.
        /// </summary>
        public virtual void Run()
        {
            //Must be overriden
        }

        /// <summary>
        /// Ignores the context and forwards to the parameterless Run.
        /// </summary>
        public virtual void Run(Dictionary<string, object> context)
        {
            Run();
        }
        #endregion
        #region Protected and Private Methods
        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected void RaisePropertyChanged(string propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

    }
}
