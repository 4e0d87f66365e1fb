using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Elnenor.Player.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0"), DebuggerNonUserCode]
    internal class Resources
    {
        static ResourceManager resourceMan;

        static CultureInfo resourceCulture;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager Manager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource01()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource02()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource03()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource04()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource05()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource06()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource07()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource08()
        {
            return null;
        }

        internal static Bitmap audio_off
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        internal static Bitmap audio_on
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource09()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource10()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource11()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource12()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource13()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource14()
        {
            return null;
        }

        internal static Bitmap Error
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource15()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource16()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource17()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource18()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource19()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource20()
        {
            return null;
        }

        internal static Bitmap loop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Icon AppIcon()
        {
            // The icon the Player's program file shows.
            return Icon.ExtractAssociatedIcon(typeof(Resources).Assembly.Location);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource21()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource22()
        {
            return null;
        }

        internal static Bitmap pause
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        internal static Bitmap play
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource23()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource24()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource25()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource26()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource27()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource28()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource29()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource30()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource31()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource32()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource33()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource34()
        {
            return null;
        }

        internal static Bitmap stop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource35()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource36()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource37()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource38()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource39()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap BitmapResource40()
        {
            return null;
        }
    }
}
