/*
 * Pairs a display name with a typed value, and defines a form that only creates a styler component
 * inside its components container.
 */
namespace Elnenor.Player.UI
{
    using System.Windows.Forms;

    /// <summary>
    /// Both fields are set only in the constructor and exposed through read-only properties.
    /// </summary>
    public class NameValuePair<T>
    {
        private string _name;
        private T _val;

        public NameValuePair(string name, T val)
        {_name = name; _val = val; }

        public string Name
        { get { return _name; } }

        public T Value
        { get { return _val; } }
    }
	
	/// <summary>
	/// To apply 3rd-party skinning.
	/// </summary>
	public class Skinner : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private SkinSoft.VisualStyler.VisualStyler visualStyler1;

		public Skinner()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			// The null check covers Dispose being reached before InitializeComponent has created
			// the container.
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.visualStyler1 = new SkinSoft.VisualStyler.VisualStyler(this.components);
		}
	}
}
