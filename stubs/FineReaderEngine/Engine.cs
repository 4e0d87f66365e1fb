// Stand-in for the OCR engine that 009's Library/OCR loads from FineReader\bin\FREngine.dll.
// The engine loads only with a licence, and none is held here: its loader always refuses,
// whatever serial number it is given, and hands back no engine.
using FRE = FREngine;

namespace FineReaderEngine
{
    /// <summary>
    /// The two exports of FREngine.dll. 0 is success, as the engine's HRESULTs give it.
    /// </summary>
    public static class EngineLoader
    {
        /// <summary>E_FAIL: the engine is not licensed to load.</summary>
        public const uint NotLicensed = 0x80004005;

        public static uint GetEngineObject(string devSN, string reserved1, string reserved2, ref FRE.IEngine engine)
        {
            engine = null;
            return NotLicensed;
        }

        public static uint DeinitializeEngine()
        {
            return 0;
        }
    }
}
