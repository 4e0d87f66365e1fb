/*
 * A toolbar button with an ID, text, icon, check and enable flags, and the operation it is bound
 * to.
 */
using Elnenor.MAM.Operations;
using System.ComponentModel;

namespace Elnenor.MAM.UI
{
    public interface IToolBarItem
        : INotifyPropertyChanged
    {
        string Id { get; }

        string Text { get; set; }
        object Icon { get; set; }

        bool IsChecked { get; set; }

        bool IsEnabled { get; set; }



        IOperation Operation { get; }


    }
}
