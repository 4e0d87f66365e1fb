/*
 * A serializable list of CasCategory items that adds no members of its own.
 */
using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    /// <summary>
    /// Runtime serialization of this list also needs CasCategory to be serializable.
    /// </summary>
    [Serializable]
    public class CasCategoryCollection : List<CasCategory>
    {
    }
}
