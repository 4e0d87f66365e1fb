using System.Runtime.InteropServices;

namespace MFORMATSLib {
    /// <summary>
    /// Brightness and contrast settings passed to IMColors. The field layout is in the SDK's type
    /// library, which is not at hand; nothing in the suite fills or reads them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MG_BRIGHT_CONT_PARAM {
    }

    /// <summary>
    /// Colour settings passed to IMColors; as MG_BRIGHT_CONT_PARAM, its layout is not at hand.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MG_COLOR_PARAM {
    }
}
