/*
 * Proxy choices numbered 1 to 3; the default value 0 has no name.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsArchiveProxySettings
	{
		Avaliable = 1,
		CreateIfNotExist,
		AlwaysCreate
	}//enum MtsArchiveProxySettings
}//namespace
