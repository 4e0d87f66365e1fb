/*
 * Where or how a handler runs: thread pool, UI thread or blocking.
 */
namespace Elnenor.Player.Services
{
	public enum InvokeOption
	{
		ThreadPool,
		UIThread,
		Blocking
	}
}
