using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using dnDotNetMagic.VisualBasic6;
using dnDotNetMagic.VisualBasic6.ControlArray;
using Elnenor.Constants;
using Elnenor.Enums;
using Elnenor.Forms;
using Elnenor.Player.Classes;
using Elnenor.Player.Dialogs;
using Elnenor.Player.Dialogs.SearchBrowser.SerialMode;
using Elnenor.Player.Domain.Enums;
using Elnenor.Player.Domain.Models;
using Elnenor.Player.Enums;
using Elnenor.Player.Interfaces;
using Elnenor.Player.Services;
using Elnenor.Player.Services.ADInsertor;
using Elnenor.Player.Utils;
using Elnenor.Player.Utils.MLAudioProcess;
using Elnenor.MAM;
using Elnenor.MAM.ArchiveInfoPrv;
using Elnenor.MAM.ArchiveObjectAssetsPrv;
using Elnenor.MAM.ArchiveObjectAttributesPrv;
using Elnenor.MAM.ArchiveObjectLogsPrv;
using Elnenor.MAM.ArchiveObjectsPrv;
using Elnenor.MAM.ArchiveObjectVersionsPrv;
using Elnenor.MAM.ArchiveObjectVersionTagsPrv;
using Elnenor.MAM.MarkersPrv;
using Elnenor.MAM.MucPrv;
using Elnenor.MAM.NLAsPrv;
using Elnenor.MAM.SegmentsPrv;
using Elnenor.MAM.UsersPrv;
using Elnenor.MAM.VirtualSequencesPrv;
using Elnenor.MAM.VirtualSequenceUPsPrv;
using Elnenor.MAM.PlaylistsPrv;
using Elnenor.MAM.PlaylistItemsPrv;
using Elnenor.MAM.SubregionsPrv;
using Elnenor.MAM.AssetVersionTagsPrv;
using Elnenor.MAM.EvergreenSegmentsPrv;
using Elnenor.MAM.EvergreenSegmentItemsPrv;
using Elnenor.Player.NewControls;
using M_MDataLocalPlayer;
using Newtonsoft.Json;
using Elnenor.Player.Services.ModelSearch;
using Elnenor.Player.Controllers.V1;
using MLPROXYLib;
using Elnenor.Player.Services.LtcRenderer;
using static Elnenor.Player.Dialogs.OpenSerialMenuForm;
using SkinSoft.VisualStyler;
using Elnenor.Player.SignalRHubs;
using Elnenor.Player.Middleware;
using Elnenor.Player.Utils.MLProxy;
using log4net;
using Elnenor.Etn;
using dnDotNetMagic2005.Controls;
using Microsoft.Owin.Hosting;
using Elnenor.Player.Services.Network;
using M_MDataLocalPlayer.MdataWeb.Services.Interfaces;
using System.IO;
using Elnenor.Player.Dialogs.Motorolla;
using Elnenor.Player.Domain.Diagnostics;
using Microsoft.AspNet.SignalR;
using M_MDataLocalPlayer.MdataWeb.DTOs.ExternalControl.UdpMessages;
using Newtonsoft.Json.Linq;
using Elnenor.Player.Services.MetricsApi;
using Elnenor.Player.Classes.Bridge;
using System.IO.Ports;
using Autofac;
using Elnenor.Player.Services.XmlGenerator.Dtos;
using Elnenor.Player.Services.XmlGenerator;

namespace FileWatching
{
    /// <summary>
    /// Watches one folder and raises separate created, changed and deleted notifications, skipping
    /// files whose extension is in the ignored set.
    /// </summary>
    class FileWatcher : WatchCore.WatchBase, IDisposable
    {
        /// <summary>
        /// Changed carries a plain EventHandler, while created and deleted use FileChangeHandler.
        /// </summary>
        private EventHandler changed;
        private Events2.FileChangeHandler created;
        private Events2.FileChangeHandler deleted;
        private FileSystemWatcher watcher;
        private String sourceFolder;
        /// <summary>
        /// A set, so duplicate extensions given to the constructor collapse to one entry.
        /// </summary>
        private HashSet<string> ignoredExtensions;
        /// <summary>
        /// Stored from the constructor argument of the same name.
        /// </summary>
        private Boolean waitForComplete;
        /// <summary>
        /// Tracks whether the watcher is running, so Start and Stop can be told apart from the
        /// underlying watcher's state.
        /// </summary>
        private Boolean isWatching;

        /// <summary>
        /// The ignored extensions arrive as any collection and are held in a HashSet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileWatcher(string sourceFolder, Boolean waitForComplete, ICollection<string> ignoredExtensions)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachHandlers() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DetachHandlers() { }

        /// <summary>
        /// Async and private, returning a Task rather than void, so callers can await it and
        /// observe its exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReloadAsync() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCreated(object sender, FileSystemEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChanged(object sender, FileSystemEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeleted(object sender, FileSystemEventArgs e) { }

        /// <summary>
        /// Renames come with their own RenamedEventArgs, which carries both the old and the new
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRenamed(object sender, RenamedEventArgs e) { }

        /// <summary>
        /// The watcher reports buffer overflow and similar failures through this handler, not
        /// through the change events.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnError(object sender, ErrorEventArgs e) { }

        /// <summary>
        /// Handlers are added and removed through explicit methods, not through event accessors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddChanged(EventHandler value) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveChanged(EventHandler value) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCreated(Events2.FileChangeHandler value) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCreated(Events2.FileChangeHandler value) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDeleted(Events2.FileChangeHandler value) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveDeleted(Events2.FileChangeHandler value) { }

    }

}
