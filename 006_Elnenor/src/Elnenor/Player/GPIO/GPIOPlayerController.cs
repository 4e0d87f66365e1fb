using System;
using System.Linq;
using Elnenor.Player.Core;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.MAM.Events;
using App.CaptureTimes;
using App.StartTimes;
using Events;

namespace Elnenor.Player.GPIO
{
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


		private void statusChanged()
		{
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

		private void setGpiOutput(IGPIODevice gpi, int number, bool p)
		{
			if (m_Parameter == null || m_Parameter.InputSettings == null)
				return;

			// The first configuration with a matching number wins; an unmatched number does
			// nothing.
			var inputConfig = m_Parameter.InputSettings.FirstOrDefault(Config => Config.No == number);
			if (inputConfig == null)
				return;

			// p selects the ON or OFF action; only the action label is logged.
			m_Logger.LogInformation("GPIOPlayerController::setGpiOutput - " + formatIO(p ? inputConfig.ON_Action : inputConfig.OFF_Action));
		}


		#endregion
	}
}
