using System.Runtime.InteropServices;

namespace MFORMATSLib {
    /// <summary>
    /// The SDK's factory object. There is no COM on these machines: its coclass MFFactoryClass is a
    /// plain class, so <c>new MFFactory()</c> creates it without a COM activation. The GUID is made
    /// here, the SDK's type library not being at hand.
    /// </summary>
    [ComImport]
    [Guid("D9CA575A-9EC9-4345-916D-3E7C93F23AF8")]
    [CoClass(typeof(MFFactoryClass))]
    public interface MFFactory {
    }

    /// <summary>
    /// Stand-in for the SDK engine's factory coclass. The engine is not rebuilt: the suite calls
    /// none of the factory's members, so the class holds none.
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
