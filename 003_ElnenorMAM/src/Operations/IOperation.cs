/*
 * Describes a runnable, user-facing action with an id, display text, icon and hotkeys. It
 * implements INotifyPropertyChanged so bound UI can track changes, and Run optionally takes a
 * context dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Elnenor.MAM.Operations
{
    /// <summary>
    /// Herhangi bir islemi icra edecek olan operasyon arayuzu
    /// </summary>
    public interface IOperation : INotifyPropertyChanged
    {
        int ActionID { get; }
        
        string Name { get; }

        string Text { get; set; }
        
        string Description { get; set; }
        
        bool IsEnabled { get; }

        object Icon { get; set; }

        IList<int> Hotkeys { get; set; }
     
        void Run();
        
        void Run(Dictionary<string, object> context);
    }
}
