/*
 * Byte search scopes, from CurrentProject 0 through MSS 4.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSearchLocation : byte
	{
		CurrentProject,
		AllOpenProjects,
		Files,
		LFM,
		MSS
	}
}
