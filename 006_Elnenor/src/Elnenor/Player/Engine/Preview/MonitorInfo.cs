using System.Drawing;

namespace Elnenor.Player.Engine.Preview
{
    /// <summary>
    /// A display monitor: its device name and the screen area it shows.
    /// </summary>
    public class MonitorInfo
    {
        public string DeviceName { get; set; }

        public Rectangle Bounds { get; set; }
    }
}
