/*
 * Exception for engine errors, with a shared message text for when the engine is not started.
 */
using System;

namespace Elnenor.Library.OCR
{
    public class FineReaderException : ApplicationException
    {
        public FineReaderException(string message)
            : base(message)
        {
        }
        public static string EngineNotStarted = "FineReader Engine not started";
    }
}
