namespace Elnenor.MAM.Objects
{
    /// <summary>
    /// Parcalarda kullanılacak ortak objelerin implement etmesi gereken interface
    /// </summary>
    public interface IObject : IHasProperty
    {
        int ID { get; set; }
        string GUID { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Objects link to a parent of the same interface, forming a hierarchy.
        /// </summary>
        IObject Parent { get; set; }
    }
}
