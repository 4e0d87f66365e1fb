using System.Windows.Forms;

namespace Elnenor.Player.GPIO
{
	/// <summary>
	/// The GPI/O test window: it lists each input the controller executes while it is open. With no
	/// window open, ExecuteInput does nothing.
	/// </summary>
	public class frm_GpioTestFrame : Form
	{
		private static frm_GpioTestFrame openFrame;
		private readonly ListBox inputList = new ListBox { Dock = DockStyle.Fill };

		public frm_GpioTestFrame()
		{
			Text = "GPI/O Test";
			Controls.Add(inputList);
			openFrame = this;
			FormClosed += (sender, e) => openFrame = null;
		}

		public static void ExecuteInput(int number)
		{
			var frame = openFrame;
			if (frame != null && frame.IsHandleCreated)
				frame.BeginInvoke((MethodInvoker)(() => frame.inputList.Items.Add("Input " + number)));
		}
	}
}
