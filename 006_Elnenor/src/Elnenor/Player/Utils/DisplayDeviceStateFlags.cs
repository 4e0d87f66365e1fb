using System;

namespace Elnenor.Player.Utils
{
    /// <summary>Specifies the state flags of a display device.</summary>
    [Flags]
    public enum DisplayDeviceStateFlags
    {
        /// <summary>The device is part of the desktop.</summary>
        AttachedToDesktop = 0x00000001,

        /// <summary>Multiple drivers are attached to the device.</summary>
        MultiDriver = 0x00000002,

        /// <summary>The primary desktop is on the device.</summary>
        PrimaryDevice = 0x00000004,

        /// <summary>Represents a pseudo device used to mirror application drawing for remoting or other purposes.</summary>
        MirroringDriver = 0x00000008,

        /// <summary>The device is VGA compatible.</summary>
        VGACompatible = 0x00000010,

        /// <summary>The device is removable; it cannot be the primary display.</summary>
        Removable = 0x00000020,

        /// <summary>The display device has more display modes than its output devices support.</summary>
        ModesPruned = 0x08000000,

        /// <summary>The display device is a remote display device.</summary>
        Remote = 0x04000000,

        /// <summary>The display device is disconnected.</summary>
        Disconnect = 0x02000000
    }
}
