using System;

namespace Elnenor.Library
{
    /// <summary>
    /// A pending change of a metadata image's parameters (its description), kept by the metadata
    /// window until the object's metadata is saved.
    /// </summary>
    [Serializable]
    public class MtsImageParamHolder
    {
        public int ObjectID { get; set; }
        public int ImageID { get; set; }
        public string Description { get; set; }
    }
}
