/*
 * Plain data for the GPI/O setup: whether it is active, and one entry per line giving the line
 * number and the actions for its ON and OFF states. The fields are public, so XmlSerializer can
 * fill them from the settings file. Clone gives deep copies.
 */
namespace Elnenor.Player.GPIO
{
	#region Non-UI-Classes

	public class GPIOSettings
	{
		#region Members
		public bool IsActive;
		public InputConfiguration[] InputSettings;
		#endregion

		#region Methodes
			public GPIOSettings Clone()
			{
				GPIOSettings clone = new GPIOSettings();

				clone.IsActive = IsActive;
				
				// InputSettings must not be null here. Each entry is cloned, so editing the copy
				// leaves the original untouched.
				InputConfiguration[] newinputs = new InputConfiguration[InputSettings.Length];

				for (int i = 0; i < InputSettings.Length; i++)
				{
					newinputs[i] = InputSettings[i].Clone();
				}
				clone.InputSettings = newinputs;
				return clone;
			}
		#endregion
	}

	public class InputConfiguration
	{
		#region Members
		public int No;
		public InputStateActionType ON_Action;
		public InputStateActionType OFF_Action;
		#endregion

		#region Methodes
		public InputConfiguration Clone()
		{
			InputConfiguration clone = new InputConfiguration();

			clone.No = No;
			clone.ON_Action = ON_Action;
			clone.OFF_Action = OFF_Action;
			
			return clone;

			
		}
		#endregion
	}

	#endregion
}
