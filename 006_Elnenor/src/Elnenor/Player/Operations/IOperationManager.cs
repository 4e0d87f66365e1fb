/*
 * Holds registered operations, finds one by name and runs it by name, optionally with the invoking
 * WinForms form.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elnenor.Player.Operations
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
