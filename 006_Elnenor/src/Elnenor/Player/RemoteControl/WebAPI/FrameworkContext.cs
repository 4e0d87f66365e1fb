using Unity;

namespace Elnenor.Player.Shell.Core
{
    /// <summary>
    /// The container the remote commands resolve the Player's services from; the Web API host
    /// registers them at its start.
    /// </summary>
    public class FrameworkContext
    {
        private readonly IUnityContainer container = new UnityContainer();

        public static FrameworkContext Instance { get; } = new FrameworkContext();

        public IUnityContainer GetUnityContainer()
        {
            return container;
        }

        /// <summary>
        /// The commands' factories are resolved from the same container.
        /// </summary>
        public IUnityContainer CommandRepository
        {
            get { return container; }
        }
    }

    /// <summary>
    /// An object of the Player as it is now, read through its context.
    /// </summary>
    public interface IObjectContext<T>
    {
        T Value { get; }
    }
}
