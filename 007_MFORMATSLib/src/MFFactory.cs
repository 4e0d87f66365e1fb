using System.Runtime.InteropServices;

namespace MFORMATSLib {
    /// <summary>
    /// The SDK's factory object. Its coclass MFFactoryClass is a plain class, so
    /// <c>new MFFactory()</c> creates it without a COM activation. The GUID is this declaration's
    /// own, not the SDK's.
    /// </summary>
    [ComImport]
    [Guid("D9CA575A-9EC9-4345-916D-3E7C93F23AF8")]
    [CoClass(typeof(MFFactoryClass))]
    public interface MFFactory {
    }

    /// <summary>
    /// The SDK engine's factory coclass: the suite calls none of the factory's members, so the
    /// class holds none.
    /// </summary>
    public class MFFactoryClass : MFFactory {
    }

    /// <summary>
    /// A video frame of the SDK, as the playout code holds it.
    /// </summary>
    public interface MFFrame {
    }

    /// <summary>
    /// Properties of a clip source in the SDK, as the Player reads and renames them.
    /// </summary>
    public interface IMFProps {
        string Name { get; set; }

        uint Index { get; set; }

        uint FirstDsId { get; set; }

        bool HasVideo { get; set; }
    }
}
