/*
 * A dialog whose FieldsSelected event passes a list of objects and one more object.
 */
using System;
using System.Collections.Generic;

namespace Elnenor.MAM.UI
{
    public interface IFieldSelectionDialog : IDisposable
    {
        event Action<List<object>, object> FieldsSelected;

        void Show();

    }
}
