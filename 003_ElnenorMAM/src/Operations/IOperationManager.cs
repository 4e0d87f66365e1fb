/*
 * Keeps the registered operations and runs them by name, optionally passing the Windows Forms form
 * that invoked the run.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elnenor.MAM.Operations
{
    public interface IOperationManager
    {
        IList<IOperation> Operations { get; }

        void RegisterOperation(IOperation op);

        IOperation GetOperation(string name);

        void RunOperation(string name);

        void RunOperation(string name, Form invokerForm);
    }
}
