using System;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// Signals an invalid profile related operation
    /// </summary>
    public class InvalidProfile : Exception
    {
        public InvalidProfile()
            : base("Invalid profile! This type of profile cannot be used for this operation.")
        {
        }

        public InvalidProfile(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Signals an invalid profile object
    /// </summary>
    public class InvalidProfileObject : Exception
    {
        /// <summary>
        /// Thrown from DoProfileChange when the object is not the type the profile's category
        /// expects; SetProfile normally rejects such objects earlier through CheckValidProfile.
        /// </summary>
        public InvalidProfileObject()
            : base("Invalid or corrupt profile object!")
        {
        }

        public InvalidProfileObject(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Signals an invalid profile data
    /// </summary>
    public class InvalidProfileData : Exception
    {
        public InvalidProfileData()
            : base("Invalid or corrupt profile data!")
        {
        }

        public InvalidProfileData(string message)
            : base(message)
        {
        }
    }

}
