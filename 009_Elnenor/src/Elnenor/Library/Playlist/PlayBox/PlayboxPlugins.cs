/*
 * Loads native playback plugins and wraps them for the application. PlayBoxPlugins offers each
 * file of a folder to its registered loaders; PlayboxDllPluginLoader loads a DLL, calls its
 * exported PlugInFunc to get a COM object, initializes it and reads its driver parameters. Each
 * result is a PlayBoxPlugin, which activates the native object on first use, passes command
 * strings through unmanaged buffers and frees the DLL when disposed. Loaders must be added before
 * LoadFromFolder runs, or no file is loaded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elnenor.MAM.UI;
using Elnenor.MAM.Services;
using System.IO;
using System.Linq;

namespace Elnenor.Library.Playlist.PlayBox
{
    /// <summary>
    /// m_Handle is the module handle from LoadLibrary, released in Dispose; m_PlayboxOut is the
    /// native object all calls go to.
    /// </summary>
    public class PlayBoxPlugin : IPlayBoxPlugin, IDisposable
    {
		private readonly int m_Handle;
        public String Name { get; private set; }
        public string FilePath { get; private set; }
        private readonly IPlayboxOut m_PlayboxOut;
        private bool m_IsActivated = false;

        internal PlayBoxPlugin(string filePath, int hwnd, string driverName, IPlayboxOut playboxOut)
        {
            FilePath = filePath;
            Name = driverName;
            // The driver name is cut at its first semicolon, so "Out;extra" becomes Name "Out"; a
            // name without one is kept whole.
            if (driverName.IndexOf(';') != -1)
            {
                Name = driverName.Substring(0, driverName.IndexOf(';'));
            }
            m_Handle = hwnd;
            this.m_PlayboxOut = playboxOut;
        }

        #region IPlayBoxPlugin Members

        /// <summary>
        /// Only the first call reaches the native object. NewCommand and EditCommand call this
        /// first; Config does not.
        /// </summary>
        public void Activate()
        {
            if (!m_IsActivated)
            {
                this.m_PlayboxOut.Activate(IntPtr.Zero);
                m_IsActivated = true;
            }
        }

        public string NewCommand()
        {
            Activate();
            // The address of a 32 KB buffer is passed by reference so the native side can write a
            // command into it or replace the pointer. A -1 result throws a plain Exception that
            // passes both handlers to the caller, while COM or SEH failures give an empty string.
            IntPtr ptr = Marshal.AllocHGlobal(1024 * 32);
            try
            {
                unsafe
                {
                    int res = this.m_PlayboxOut.NewCommand(&ptr, IntPtr.Zero);
                    if (res != -1)
                        return Marshal.PtrToStringAnsi(ptr);
                    else
                        throw new Exception("New Command Failed");
                }
            }
            catch (COMException)
            {
                return String.Empty;
            }
            catch (SEHException)
            {
                return String.Empty;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public string EditCommand(string command)
        {
            Activate();
            // Padding with NUL chars to 32768 gives the native editor room to write back a longer
            // command; a longer or null command throws here, before any native call.
            char[] commandBuffer = new char[1024 * 32];
            Array.Copy(command.ToCharArray(), commandBuffer, command.Length);
            IntPtr ptr = Marshal.StringToHGlobalAnsi(new string(commandBuffer));
            try
            {
                unsafe
                {
                    int res = this.m_PlayboxOut.EditCommand(&ptr, IntPtr.Zero);
                    if (res != -1)
                        return Marshal.PtrToStringAnsi(ptr);
                    else
                        throw new Exception("Edit Command Failed");
                }
            }
            catch (COMException)
            {
                // On COM or SEH failure the unedited command is returned, so callers keep their
                // old value.
                return command;
            }
            catch (SEHException)
            {
                return command;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Any failure, including a -1 result, is shown to the user as a localized message and
        /// reported, never rethrown.
        /// </summary>
        public void Config()
        {
            IntPtr pParams = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TDriverParams)));
            try
            {
                int res = this.m_PlayboxOut.Config(pParams);
                if (res == -1)
                    throw new Exception("Config Failed");
            }
            catch (Exception ex)
            {
                IUserInterfaceService uiService = ServiceLocator.GetService<IUserInterfaceService>();
                uiService.MessageBox.Show(CasLang.GetStatement("PlayBoxPlugins", "ConfigError"));
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("Plugin.Config:", ex));
            }
            finally
            {
                Marshal.FreeHGlobal(pParams);
            }
        }

        public string GetLastErrorMessage()
        {
            throw new NotImplementedException();
        }

        #endregion



        public string PluginType { get { return "External"; } }

        #region "Overrides"
        public override string ToString()
        {
            return this.Name;
        }
        #endregion

        private bool m_Disposed = false;

        public void Dispose()
        {
            if (!m_Disposed)
            {
                PlayboxHelper.FreeLibrary(m_Handle);
                m_Disposed = true;
            }

        }
    }

    public class PlayBoxPlugins : IDisposable
    {
        public const string External = "External";
        public const string LiveInput = "LiveInput";
        private readonly List<IPlayBoxPlugin> m_Plugins = new List<IPlayBoxPlugin>();
        private readonly int m_AppHandle;
        private bool m_Disposed = false;

        private IList<IPlayboxPluginLoader> m_Loaders = new List<IPlayboxPluginLoader>();

        public PlayBoxPlugins()
        { }

        public void AddPluginLoader(IPlayboxPluginLoader loader)
        {
            this.m_Loaders.Add(loader);
        }

        /// <summary>
        /// A missing folder is ignored. Nothing checks for duplicates, so loading the same folder
        /// twice adds its plugins twice.
        /// </summary>
        public void LoadFromFolder(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            if (!directory.Exists)
                return;
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo info in files)
            {
                IPlayBoxPlugin plugin = LoadPlugin(info.FullName);
                if (plugin != null)
                {
                    m_Plugins.Add(plugin);
                }
            }
        }

        public IList<IPlayBoxPlugin> Plugins { get { return this.m_Plugins.AsReadOnly(); } }

        public IPlayBoxPlugin FindByName(String pluginName)
        {
            // Exact, case-sensitive match on Name; the first match wins and null means not found.
            return m_Plugins.FirstOrDefault(x => x.Name == pluginName);
        }

        /// <summary>
        /// Removed plugins are not disposed, so their libraries stay loaded and Dispose no longer
        /// reaches them.
        /// </summary>
        public void Clear()
        {
            this.m_Plugins.Clear();
        }

        /// <summary>
        /// Loaders are asked in the order they were added; the first whose CanLoad accepts the path
        /// decides, even when its Load returns null.
        /// </summary>
        private IPlayBoxPlugin LoadPlugin(string filePath)
        {
            foreach (IPlayboxPluginLoader loader in m_Loaders)
            {
                if (loader.CanLoad(filePath))
                {
                    return loader.Load(filePath);
                }
            }
            return null;
        }

        public int Count
        {
            get
            {
                return m_Plugins.Count;
            }
        }

        public IPlayBoxPlugin this[int index]
        {
            get
            {
                return this.m_Plugins[index];
            }
            set
            {
                this.m_Plugins[index] = value;
            }
        }

        public void Dispose()
        {
            if (!m_Disposed)
            {
                for (int i = 0; i < m_Plugins.Count; i++)
                {
                    m_Plugins[i].Dispose();
                }
                m_Disposed = true;
            }
        }
    }

    /// <summary>
    /// m_Handle is the application handle passed to each plugin's Init.
    /// </summary>
    public class PlayboxDllPluginLoader : IPlayboxPluginLoader
    {
        private int m_Handle;

        public PlayboxDllPluginLoader(int handle)
        {
            m_Handle = handle;
        }

        /// <summary>
        /// The DLL's exported entry point fills the ref argument with a COM IUnknown for the plugin
        /// object.
        /// </summary>
        private delegate int PlugInFunc([MarshalAs(UnmanagedType.IUnknown)] ref object i);
        #region IPlayboxPluginLoader Members

        public IPlayBoxPlugin Load(string path)
        {
            // A failed LoadLibrary (0), a missing PlugInFunc export, or an object that is not an
            // IPlayboxOut all yield null.
            int hModule = PlayboxHelper.LoadLibrary(path);
            if (hModule != 0)
            {
                IntPtr procAdd = PlayboxHelper.GetProcAddress(hModule, "PlugInFunc");
                if (procAdd != IntPtr.Zero)
                {
                    object i = null;

                    PlugInFunc fn = (PlugInFunc)Marshal.GetDelegateForFunctionPointer(procAdd, typeof(PlugInFunc));
                    fn(ref i);

                    IPlayboxOut playboxOutObj = i as IPlayboxOut;
                    if (playboxOutObj == null)
                        return null;

                    IntPtr pInitParams = Marshal.AllocHGlobal(9);
                    TInitParams initParams = new TInitParams();
                    initParams.AirBoxInstance = 0xfc;   //Playbox [Ca]
                    initParams.AppHandle = (uint)m_Handle;
                    initParams.WubiMask = 0xffffffff;   //WubiAll
                    Marshal.StructureToPtr(initParams, pInitParams, true);
                    try
                    {
                        unsafe
                        {
                            // Init gets the address of the pointer to the init parameters; a -1
                            // result yields null. On success the driver parameters are copied into
                            // a TDriverParams, whose DriverName names the plugin, and the plugin
                            // keeps hModule for FreeLibrary.
                            if (playboxOutObj.Init(&pInitParams) != -1)
                            {
                                int size = Marshal.SizeOf(typeof(TDriverParams));
                                IntPtr pTDriver = Marshal.AllocHGlobal(size);
                                try
                                {
                                    playboxOutObj.GetParams(pTDriver);
                                    TDriverParams param = (TDriverParams)Marshal.PtrToStructure(pTDriver, typeof(TDriverParams));
                                    return new PlayBoxPlugin(path, hModule, param.DriverName, playboxOutObj);
                                }
                                finally
                                {
                                    Marshal.FreeHGlobal(pTDriver);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Errors are reported with the path and null is returned, so one bad DLL
                        // does not stop LoadFromFolder.
                        ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(null, new MtsExceptionArg("LoadPlugin: An Exception is thrown when trying to load " + path, exception));
                    }
                }
            }
            return null;
        }

        public bool CanLoad(string path)
        {
            // Only the extension is checked, ignoring case, so "PLUGIN.DLL" is accepted too.
            return String.Compare(Path.GetExtension(path), ".dll", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        #endregion
    }



}
