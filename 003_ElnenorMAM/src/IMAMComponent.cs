namespace Elnenor.MAM
{
    /// <summary>
    /// Sistemin parcası olan objeler için MAM component arayüzü
    /// </summary>
    public interface IMAMComponent
    {
        /// <summary>
        /// Implemented by plugins and by every V2 file processor, so each reports identity, name
        /// and description.
        /// </summary>
        string Identity { get; }
        string Name { get; }
        string Description { get; }
    }
}
