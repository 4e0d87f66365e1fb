using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Elnenor.Player.Core;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.MAM.Events;
using App.CaptureTimes;
using App.StartTimes;
using Events;
using Data;
using Elnenor.Player.Engine.Playlist;
using Pci7230Gpio;

namespace Elnenor.Player.GPIO
{
	/// <summary>
	/// Drives the Player from the PCI-7230 card's lines as GPIOSettings.xml beside the program
	/// configures them: an input line's ON or OFF action (Play, Stop, Pause) runs on the
	/// playlist, and the output line of the same number is on while the playlist is in the state
	/// that the line's ON action asks for. The GPI/O test window (Tools menu, with the card in use)
	/// lists the inputs.
	/// </summary>
	public class GPIOPlayerController : IApplicationService, ISupportsStartStop
	{
		#region Members
		private ILogger m_Logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger("GPIOPlayerController");
		bool m_Start = false;
		bool m_Initialize = false;
		GPIOSettings m_Parameter = null;
		IGPIODevice m_GpioDevice = null;

		private IOperationManager m_OperationManager;


		#region IApplicationService Members

		public bool IsRunning
		{
			get
			{
				return m_Start;
			}
		}

		public string Name
		{
			get
			{
				return "GPI/O";
			}
		}

		#endregion

		#endregion

		#region Events
		void OnCaptureTimestamp(CaptureTimestamp e)
		{
			// Capture, start and media events each trigger a fixed input number.
			frm_GpioTestFrame.ExecuteInput(8);
		}


		void OnStartTimestamp(StartTimestamp e)
		{
			frm_GpioTestFrame.ExecuteInput(9);
		}


		void OnMediaEvent(MediaEvent e)
		{
			frm_GpioTestFrame.ExecuteInput(11);
		}

		#endregion

		#region Constructor/Destructor
		public GPIOPlayerController()
		{
			m_Logger.LogInformation("GPIOController::GPIOController");
		}
		#endregion

		#region Methodes
		public bool Initialize()
		{
			// A second call returns false without side effects; call Deinitalize first to run
			// again.
			if (m_Initialize)
			{
				return false;
			}

            m_Logger.LogInformation("GPIOController::Initialize");
            
            frm_GpioTestFrame.ExecuteInput(1);

			try
			{
				m_Parameter = LoadSettings();
				if (m_Parameter != null)
				{
					m_GpioDevice = new Pci7230GpioDevice();
					m_GpioDevice.InputStateChanged += OnInputStateChanged;
					ServiceLocator.GetService<PlaybackController>().PlaylistStateChanged += OnPlaylistStateChanged;
				}
			}
			catch (Exception ex)
			{
				m_Logger.LogError("GPIOPlayerController::Initialize failed - " + ex.Message);
				return false;
			}

			// With no settings the call returns true but leaves the controller uninitialized, so
			// it runs again on the next call.
			if (m_Parameter == null)
			{
				m_Logger.LogInformation("GPIOPlayerController::Initialize - No configured inputs found.");
				return true;
			}
			
			OnGpioSettings();

			frm_GpioTestFrame.ExecuteInput(11);
			setGpiOutput(m_GpioDevice, 11, false);

			m_Initialize = true;
			return m_Initialize;
		}

		public void Deinitalize() 
		{
			m_Logger.LogInformation("GPIOController::Deinitialize");
			frm_GpioTestFrame.ExecuteInput(0);
			if (m_GpioDevice != null)
			{
				m_GpioDevice.InputStateChanged -= OnInputStateChanged;
				ServiceLocator.GetService<PlaybackController>().PlaylistStateChanged -= OnPlaylistStateChanged;
				m_GpioDevice.Dispose();
				m_GpioDevice = null;
			}
			m_Initialize = false;
		}

		public bool Start()
		{
			m_Logger.LogInformation("GPIOController::Start");
			if (m_Start)
				return false;

			// Start initializes on demand and fails when initialization returns false.
			if (!m_Initialize) { if (!(Initialize())) return false; }


			try
			{
				// A lookup failure is logged and does not stop Start, which can leave the
				// operation manager null.
				m_OperationManager = ServiceLocator.GetService<IOperationManager>();
				// With a card in use, the Tools menu offers the test window.
				if (m_GpioDevice != null && m_OperationManager.GetOperation("GPI/O Test...") == null)
					m_OperationManager.RegisterOperation(new Operation("Operation.Tools.GpioTest", "GPI/O Test...", "Tools", context => new frm_GpioTestFrame().Show()));
            }
			catch (Exception ex)
			{
				m_Logger.LogError("GPIOController::Initialise failed" + ex.Message);
			}


			m_Start = true;
			return m_Start;
		}

		public void Stop()
		{
            m_Logger.LogInformation("GPIOController::Stop");

			m_Start = false;
		}


		/// <summary>
		/// Each configured output line is on while the playlist is in the state of its ON action.
		/// </summary>
		private void statusChanged()
		{
			var state = ServiceLocator.GetService<PlaybackController>().PlaylistState;
			foreach (var inputConfig in m_Parameter.InputSettings)
			{
				var action = inputConfig.ON_Action;
				setGpiOutput(m_GpioDevice, inputConfig.No, action == InputStateActionType.Play && state == PlayerState.Playing
					|| action == InputStateActionType.Stop && state == PlayerState.Stopped
					|| action == InputStateActionType.Pause && state == PlayerState.Paused);
			}
		}

		private void OnPlaylistStateChanged(PlaybackController sender, PlayerState state)
		{
			statusChanged();
		}

		/// <summary>
		/// The test window lists the input; the action configured for its new state runs on the
		/// playlist while the controller is started.
		/// </summary>
		private void OnInputStateChanged(IGPIODevice device, int no, bool isSet)
		{
			frm_GpioTestFrame.ExecuteInput(no);
			var inputConfig = m_Parameter.InputSettings.FirstOrDefault(Config => Config.No == no);
			if (!m_Start || inputConfig == null)
				return;

			var action = isSet ? inputConfig.ON_Action : inputConfig.OFF_Action;
			m_Logger.LogInformation("GPIOPlayerController::OnInputStateChanged - input " + no + ": " + action);
			try
			{
				var playback = ServiceLocator.GetService<PlaybackController>();
				if (action == InputStateActionType.Play)
					playback.Play();
				else if (action == InputStateActionType.Stop)
					playback.Stop();
				else if (action == InputStateActionType.Pause)
					playback.Pause();
			}
			catch (Exception ex)
			{
				m_Logger.LogError("GPIOPlayerController::OnInputStateChanged - " + ex.Message);
				HandleException();
			}
		}

		/// <summary>
		/// GPIOSettings as XML in GPIOSettings.xml beside the program; null when there is no such
		/// file, or GPI/O is not active there or has no lines configured.
		/// </summary>
		private static GPIOSettings LoadSettings()
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GPIOSettings.xml");
			if (!File.Exists(path))
				return null;
			using (var stream = File.OpenRead(path))
			{
				var settings = (GPIOSettings)new XmlSerializer(typeof(GPIOSettings)).Deserialize(stream);
				return settings.IsActive && settings.InputSettings != null ? settings : null;
			}
		}


		private void OnGpioSettings()
		{
			HandleInput();
		}


		private void HandleException()
		{
			setGpiOutput(m_GpioDevice, 8, false);
		}


		private void HandleInput()
		{
			if (m_Parameter == null || m_Parameter.InputSettings == null)
			{
				return;
			}

			foreach (var inputConfig in m_Parameter.InputSettings)
			{
				try
				{
					setGpiOutput(m_GpioDevice, inputConfig.No, false);
				}
				catch (Exception ex)
				{
					m_Logger.LogError("GPIOPlayerController::Initialize - " + ex.Message);
					continue;
				}
			}
		}

		private static string formatIO(InputStateActionType enumValue)
		{
			// Values above GPO print as "GPO" plus the last decimal digit; others print as "Play"
			// plus value plus one, e.g. value 0 gives "Play 1".
			if (enumValue > InputStateActionType.GPO)
				return "GPO " + ((int)enumValue) % 10;
			return "Play " + (((int)enumValue) + 1);
		}

		private void setGpiOutput(IGPIODevice gpi, int number, bool outState)
		{
			if (m_Parameter == null || m_Parameter.InputSettings == null)
				return;

			// The first configuration with a matching number wins; an unmatched number does
			// nothing.
			var inputConfig = m_Parameter.InputSettings.FirstOrDefault(Config => Config.No == number);
			if (inputConfig == null)
				return;

			// outState is the line's new state; the label of the action for that state is logged.
			m_Logger.LogInformation("GPIOPlayerController::setGpiOutput - " + formatIO(outState ? inputConfig.ON_Action : inputConfig.OFF_Action));
			gpi.SetOutState(number, outState);
		}


		#endregion
	}
}
