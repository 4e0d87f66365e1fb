/*
 * Defines the line kinds an EDL reader sorts text into, and the reader and writer contracts, each
 * tagged with the EDLType it handles.
 */
using System;
using Elnenor.Library;

namespace Elnenor.Media.EDL
{
    public enum EDL_ElementType
    {
        Title,
        Version,
        ReelTag,
        Comment,
        Event,
        Unknown
    }
    public interface IEDLReader
    {
        EDLType EDLType{get;}

        MtsEDL Read(string fileName);
        
    }

    public interface IEDLWriter
    {
        EDLType EDLType { get; }

        bool Save(string fileName, MtsEDL edl);
    }
}
