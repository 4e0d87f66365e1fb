/*
 * Maps a System.Drawing PixelFormat to the number of bits one pixel takes, for showing to the
 * user; GetBitDepthForDisplay is a pure lookup that keeps no state.
 */
using System.Drawing.Imaging;
using Elnenor.Utility;


namespace Elnenor.Media
{
    public class CasMediaImageUtility
    {
        public static int GetBitDepthForDisplay(PixelFormat pixelFormat)
        {
            // Stays 0 for any format the switch does not list, such as PixelFormat.Undefined, so
            // callers get 0 rather than an exception.
            int depth = 0;
            switch (pixelFormat)
            {
                // All four 16-bit layouts report 16, whether the bits split 5-5-5, 5-6-5, 1-5-5-5
                // or form one gray channel.
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                case PixelFormat.Format16bppArgb1555:
                case PixelFormat.Format16bppGrayScale:
                    {
                        depth = 16;
                        break;
                    }
                case PixelFormat.Format1bppIndexed:
                    {
                        depth = 1;
                        break;
                    }
                case PixelFormat.Format24bppRgb:
                    {
                        depth = 24;
                        break;
                    }
                // The count is storage bits per pixel, not colour bits, so Format32bppRgb reports
                // 32 although only 24 of its bits hold colour.
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppRgb:
                    {
                        depth = 32;
                        break;
                    }
                case PixelFormat.Format48bppRgb:
                    {
                        depth = 48;
                        break;
                    }
                case PixelFormat.Format4bppIndexed:
                    {
                        depth = 4;
                        break;
                    }
                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format64bppPArgb:
                    {
                        depth = 64;
                        break;
                    }
                case PixelFormat.Format8bppIndexed:
                    {
                        depth = 8;
                        break;
                    }
            }
            return depth;
        }
    }
}
