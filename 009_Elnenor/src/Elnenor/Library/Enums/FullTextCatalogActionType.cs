/*
 * Full-text catalog actions numbered 0 (Create) to 5 (Rebuild).
 */
namespace Elnenor.Library.Enums
{
	public enum FullTextCatalogActionType
	{
		Create,
		Drop,
		start_incremental,
		start_full,
		Stop,
		Rebuild
	}
}
