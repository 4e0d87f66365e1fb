/*
 * Holds registered transferer builders and creates a transferer from a type name and a config
 * string.
 */
namespace Elnenor.Library.Database.DataTransfer
{
	using System.Collections.Generic;

	public interface IDataTransfererFactory
	{
		IList<IDataTransfererBuilder> Builders { get; }

		void RegisterBuilder(IDataTransfererBuilder dbBuilder);
		IDataTransferer Create(string dbTypeName, string configString);
	}
}
