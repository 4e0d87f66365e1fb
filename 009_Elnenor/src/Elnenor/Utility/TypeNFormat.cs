using Elnenor.Library.Enums;

namespace Elnenor.Servers
{
    /// <summary>
    /// One row of agentFileExtensions.xml: the object type and file format a file extension maps to.
    /// </summary>
    public class TypeNFormat
    {
        public string Extension;
        public CasObjectType Type;
        public CasFormat Format;
    }
}
