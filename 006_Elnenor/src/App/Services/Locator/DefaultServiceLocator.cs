/*
 * Implements IServiceLocator without keeping anything. RegisterService returns the default of the
 * service type rather than the service it was given, and GetService returns that default for every
 * type.
 */
namespace App.Services.Locator
{
    using Elnenor.Player.Services;
    using System.Runtime.CompilerServices;

    internal sealed class DefaultServiceLocator : IServiceLocator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TService RegisterService<TService>(TService service)
        {
            return default(TService);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TService GetService<TService>()
        {
            return default(TService);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultServiceLocator()
        {
        }
    }
}
