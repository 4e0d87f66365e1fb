using Elnenor.Library.Enums;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// A project database with a full-text catalog that must be told to pick up changed metadata
    /// (SQL Server's). CasMetadata asks for it after saving; databases that index by themselves
    /// (PostgreSQL) do not implement it.
    /// </summary>
    public interface ICasFullTextCatalog
    {
        void FullTextCatalogAction(FullTextCatalogActionType action);
    }
}
