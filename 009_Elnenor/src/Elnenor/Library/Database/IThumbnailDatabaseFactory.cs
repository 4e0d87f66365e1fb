/*
 * Keeps thumbnail database builders and creates a database from a type name and config, or returns
 * a null database.
 */
namespace Elnenor.Library.Database
{
	using System.Collections.Generic;

	public interface IThumbnailDatabaseFactory
	{
		IList<IThumbnailDbBuilder> Builders { get; }

		void RegisterBuilder(IThumbnailDbBuilder dbBuilder);
		IThumbnailDatabase GetNullDatabase();
		IThumbnailDatabase Create(string dbTypeName, string configString);
	}

	
}
