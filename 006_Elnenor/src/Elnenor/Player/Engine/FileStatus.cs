/*
 * Status values for a file in the engine, from OK to NotSet.
 */
namespace Elnenor.Player.Engine
{
	public enum FileStatus
	{
		OK,
		Growing,
		Inaccessible,
		NotSupported,
		NotSet
	}
}
