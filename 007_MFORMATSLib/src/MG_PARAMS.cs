using System.Runtime.InteropServices;

namespace MFORMATSLib {
    /// <summary>
    /// Brightness and contrast settings passed to IMColors. Their fields are not declared: nothing
    /// in the suite fills or reads them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MG_BRIGHT_CONT_PARAM {
    }

    /// <summary>
    /// Colour settings passed to IMColors; as MG_BRIGHT_CONT_PARAM, its fields are not declared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MG_COLOR_PARAM {
    }
}
