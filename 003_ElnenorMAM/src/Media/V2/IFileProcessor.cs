/*
 * Declares what every V2 media component shares: identity, plus the extensions and format ids it
 * accepts.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.Media.V2
{
    public interface IFileProcessor : IMAMComponent
    {
        bool IsExtensionSupported(string fileExtension);
        bool IsFormatSupported(int formatId);
        IList<string> GetSupportedExtensions();
        IList<int> GetSupportedFormats();
    }
}
