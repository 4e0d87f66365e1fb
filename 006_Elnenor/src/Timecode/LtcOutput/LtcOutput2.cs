/*
 * Drives an LTC renderer from a playback controller. The constructor that takes a controller
 * initialises the renderer, hands the renderer and the time type to the controller's LTC output,
 * and subscribes to timecode and playlist-state events. Timecode changes are passed on to the LTC
 * output. State changes are passed on under a lock, while the renderer's binary-group color turns
 * lime green during forward or backward play and tomato otherwise. Dispose shuts the renderer down
 * and strikes out the LTC output. The other members read and write the renderer's layout
 * framebuffers.
 */
using System;
using System.Drawing;

using Elnenor.Player;
using Elnenor.Player.Logging;
using Elnenor.Player.Engine;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Services;

namespace Timecode.LtcOutput
{
    internal class LtcOutput2 : Ltc.Output.ILtcOutput, IDisposable
    {
        #region Fields

        /// <summary>
        /// Resolved once for the type through the service locator, so a logger factory must be
        /// registered before this class is first used.
        /// </summary>
        private static readonly ILogger Logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(LtcOutput2));
           
        private Elnenor.LTCRenderer LTCRenderer;
               
        private Data.PlaybackController channels;
        
        private bool m_firstBlock;
        private string comPort;
        private int[] m_Levels;
        private int m_Level;
        private object m_Lock = new object();
        private Elnenor.Player.TimeCode m_StartTimeCode;
        /// <summary>
        /// The constructor that takes a controller pushes this default to the LTC output before the
        /// TimeType setter can run.
        /// </summary>
        private Elnenor.Player.LTCOut.LTCOutTimeType m_timeType = Elnenor.Player.LTCOut.LTCOutTimeType.UseFps;
        private bool m_enabled;
        #endregion
        #region Constructor
        public LtcOutput2()
        {
            // Both constructors create the renderer here, so Renderer and GetLabels never see a
            // null renderer.
            this.LTCRenderer = new Elnenor.LTCRenderer();
            Elnenor.Player.ML.MultiLanguage.SetCulture(LTCRenderer.Layout);
        }

        /// <summary>
        /// Renders the timecodes the controller's LTC output sends, from the first one it plays.
        /// </summary>
        public LtcOutput2(Data.PlaybackController channels) : this()
        {
            this.channels = channels;
            // Initialisation runs before the renderer goes to the LTC output. A failure is only
            // logged, so the renderer is still attached.
            InitializeRenderer();
            channels.LTCOut.TimeType = m_timeType;
            channels.LTCOut.Renderer = LTCRenderer;
            channels.TimeCodeDisplayChanged += OnTimeCodeChanged;
            channels.PlaylistStateChanged += OnStateChanged;
        }

        /// <summary>
        /// The renderer the output draws the LTC with.
        /// </summary>
        internal Elnenor.LTCRenderer Renderer
        {
            get { return LTCRenderer; }
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            stop();
        }

        #endregion

        public Elnenor.Player.LTCOut.LTCOutTimeType TimeType
        {
            get { return m_timeType; }
            set
            {
                // Only a real change is pushed on. When the parameterless constructor was used,
                // the value is stored but reaches no LTC output.
                if (m_timeType != value)
                {
                    m_timeType = value;
                    if (channels != null)
                    {
                        channels.LTCOut.TimeType = value;
                    }
                }
            }
        }

        public bool IsEnabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                }
            }
        }

        public string[] GetLabels()
        {
            // Starts as an empty array, so a null layout gives no labels rather than null.
            string[] labels = new string[0];
            if (LTCRenderer.Layout != null)
            {
                labels = LTCRenderer.Layout.Framebuffers;
            }
            return labels;
        }

        public void SetTitle(string title)
        {
            // Hands the renderer itself to the layout together with the title, then logs the
            // localized "toolTip4" application string.
            LTCRenderer.Layout.SetFramebuffer(LTCRenderer, title);
            Logger.Info(Elnenor.Player.ML.MultiLanguage.GetAppString("toolTip4"));
        }
        public int GetChannelCount()
        {
            // The layout's CurrentFramebufferBits serves as the channel count.
            return LTCRenderer.Layout.CurrentFramebufferBits;
        }

        public void SetChannelMap(int[] channelMap)
        {
            // Only the fourth entry is read. For example, the map {0,1,2,8} sets the bits to 8,
            // and a map with fewer than four entries throws IndexOutOfRangeException.
            LTCRenderer.Layout.CurrentFramebufferBits = channelMap[3];
        }

        private void stop()
        {
            // Shutdown runs only on an initialised renderer. StrikeOut runs only when a controller
            // was given, so an instance from the parameterless constructor touches only the
            // renderer.
            if (LTCRenderer.IsInitialized)
            {
                LTCRenderer.Shutdown();
            }
            if (channels != null)
            {
                channels.LTCOut.StrikeOut();
            }
        }

        private void InitializeRenderer()
        {
            try
            {
                LTCRenderer.Initialize();
                // The size is set after Initialize, so it stays unset if Initialize throws.
                LTCRenderer.Width = 500;
                LTCRenderer.Height = 200;
            }
            catch (Exception ex)
            {
                // The exception is logged with its message and swallowed, so construction carries
                // on.
                Logger.ErrorException(ex.Message, ex);
            }
        }

        private void SetTimeCode(TimeCode tc)
        {
            LTCRenderer.TimeCode = tc;
        }

        private TimeCode GetTimeCode()
        {
            return LTCRenderer.TimeCode;
        }

        private void OnTimeCodeChanged(Data.PlaybackController channels, TimeCode tc)
        {
            // The parameter hides the field, so the check and the forward use the controller the
            // event passes.
            if (channels != null)
            {
                channels.LTCOut.TimeCodeOut(tc);
            }
        }

        private void OnStateChanged(Data.PlaybackController channels, PlayerState state)
        {
            if (channels != null)
            {
                // Keeps the state forward and the updates to the first-block flag, level and color
                // together as one step against other state changes.
                lock (m_Lock)
                {
                    channels.LTCOut.StateChange(state);
                    if (state == PlayerState.PlayingForward || state == PlayerState.PlayingBackward)
                    {
                        // Starting play in either direction marks the first block and resets the
                        // level to 0. Every other state, such as a pause or stop, only turns the
                        // color tomato.
                        m_firstBlock = true;
                        m_Level = 0;
                        LTCRenderer.BinaryGroupColor = System.Drawing.Color.LimeGreen;
                    }
                    else
                    {
                        LTCRenderer.BinaryGroupColor = System.Drawing.Color.Tomato;
                    }
                }
            }
        }

        private void Reset()
        {
            // Reset and Clear both set the renderer's timecode to the value built from 0.
            SetTimeCode(TimeCode.FromNumber(0));
        }

        private void Clear()
        {
            SetTimeCode(TimeCode.FromNumber(0));
        }
    }
}
