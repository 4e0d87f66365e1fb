/*
 * Setting with two values, UseMATROXSource and CardIndex. Their getters return true and 0 whatever
 * was assigned, because the setters store nothing, so useMatroxSource and cardIndex are never
 * read.
 */
namespace Elnenor.Player.MATROXSource
{
    using System.Runtime.CompilerServices;

    public class MATROXSourceSettings : Elnenor.Player.Settings.Setting
    {
        private bool useMatroxSource;
        private int cardIndex;

        public bool UseMATROXSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reported as true even after false has been set.
                return true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public int CardIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Always card 0, whatever value was set.
                return 0;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MATROXSourceSettings()
        {
        }
    }
}
