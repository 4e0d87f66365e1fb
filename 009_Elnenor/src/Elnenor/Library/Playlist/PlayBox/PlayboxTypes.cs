using System;
using System.Runtime.InteropServices;

namespace Elnenor.Library.Playlist.PlayBox
{
    /// <summary>
    /// An output plugin of the playout automation: a driver that makes and edits the command
    /// text of an external event of a playlist.
    /// </summary>
    public interface IPlayBoxPlugin : IDisposable
    {
        string Name { get; }
        string FilePath { get; }
        string PluginType { get; }
        void Activate();
        string NewCommand();
        string EditCommand(string command);
        void Config();
        string GetLastErrorMessage();
    }

    /// <summary>Loads the plugins of the files it recognizes.</summary>
    public interface IPlayboxPluginLoader
    {
        bool CanLoad(string path);
        IPlayBoxPlugin Load(string path);
    }

    /// <summary>
    /// The output object a driver library's PlugInFunc export hands back (-1 from a call is a
    /// failure).
    /// </summary>
    public unsafe interface IPlayboxOut
    {
        int Init(IntPtr* initParams);
        int GetParams(IntPtr driverParams);
        int Activate(IntPtr reserved);
        int NewCommand(IntPtr* command, IntPtr reserved);
        int EditCommand(IntPtr* command, IntPtr reserved);
        int Config(IntPtr driverParams);
    }

    /// <summary>What a driver is started with (packed: 9 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TInitParams
    {
        public byte AirBoxInstance;
        public uint AppHandle;
        public uint WubiMask;
    }

    /// <summary>What a driver tells about itself: its name (optional text after ';').</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct TDriverParams
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DriverName;
    }

    /// <summary>Loading of driver libraries (kernel32).</summary>
    public static class PlayboxHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryW")]
        private static extern IntPtr loadLibrary(string path);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress")]
        private static extern IntPtr getProcAddress(IntPtr module, string name);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        private static extern bool freeLibrary(IntPtr module);

        public static int LoadLibrary(string path)
        {
            return loadLibrary(path).ToInt32();
        }

        public static IntPtr GetProcAddress(int module, string name)
        {
            return getProcAddress(new IntPtr(module), name);
        }

        public static bool FreeLibrary(int module)
        {
            return freeLibrary(new IntPtr(module));
        }
    }
}
