using System;
using Base;
using Elnenor.Player.Services;

namespace Elnenor.Player
{
    /// <summary>
    /// The application as the remote commands see it: its dispatcher runs an action on the main
    /// window's thread.
    /// </summary>
    internal class App
    {
        public static App Current { get; } = new App();

        public AppDispatcher Dispatcher { get; } = new AppDispatcher();

        internal class AppDispatcher
        {
            /// <summary>
            /// Runs the action on the main window's thread and returns when it has run.
            /// </summary>
            public void Invoke(Action action)
            {
                ServiceLocator.GetService<IShellServices>().GetSynchronizationContext().Send(state => action(), null);
            }
        }
    }
}
