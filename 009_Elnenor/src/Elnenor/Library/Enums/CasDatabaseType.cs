/*
 * Serializable byte database kind; None is 0 and NoSearch is 6.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable]
	public enum CasDatabaseType : byte
	{
		None = 0,
		SQL,
		Access,
		Oracle,
		MongoDB,
		PostgreSQL,
		NoSearch
	}//enum CasDatabaseType
}//namespace
