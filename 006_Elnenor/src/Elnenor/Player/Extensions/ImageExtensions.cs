/*
 * Extension method on Image whose ToBase4String returns null for any image and any estimatedSize.
 */
namespace Elnenor.Player.Extensions
{
    using System.Drawing;
    using System.Runtime.CompilerServices;

    public static class ImageExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToBase4String(this Image image, int estimatedSize = 16384)
        {
            return null;
        }
    }
}
