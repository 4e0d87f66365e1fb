/*
 * Keeps operations in registration order and finds them by name, ignoring case. Running by name
 * looks the operation up first. The overload taking a form passes that form in the context under
 * the key "invoker".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Elnenor.Player.Operations
{
	/// <summary>
	/// Holds the Player's operations by name.
	/// </summary>
	public class OperationManager : IOperationManager
	{
		private readonly List<IOperation> operations = new List<IOperation>();

		public IList<IOperation> Operations
		{
			get { return operations; }
		}

		public void RegisterOperation(IOperation op)
		{
			// Names are compared ignoring case, so with "Play" registered, registering "PLAY"
			// throws ArgumentException.
			if (GetOperation(op.Name) != null)
				throw new ArgumentException("Operation " + op.Name + " is already registered");
			operations.Add(op);
		}

		/// <summary>
		/// Null when no operation has that name.
		/// </summary>
		public IOperation GetOperation(string name)
		{
			return operations.FirstOrDefault(op => string.Equals(op.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public void RunOperation(string name)
		{
			// An unknown name makes GetOperation return null, so this line throws
			// NullReferenceException.
			GetOperation(name).Run();
		}

		public void RunOperation(string name, Form invokerForm)
		{
			GetOperation(name).Run(new Dictionary<string, object> { { "invoker", invokerForm } });
		}
	}
}
