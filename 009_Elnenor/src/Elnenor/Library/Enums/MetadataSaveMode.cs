namespace Elnenor.Library.Enums
{
    /// <summary>
    /// What CasMetadata.Save writes. The values are primes, so a mode is their product and a
    /// part is included when its value divides the mode: Insert * Update (6) writes new and
    /// changed items but deletes nothing; All (30) does everything.
    /// </summary>
    public enum MetadataSaveMode
    {
        Insert = 2,
        Update = 3,
        Delete = 5,
        All = Insert * Update * Delete
    }
}
