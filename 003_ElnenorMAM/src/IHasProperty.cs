using Elnenor.MAM.Collections;

namespace Elnenor.MAM
{
    /// <summary>
    /// Enable  addition of some properties to the object (Property bag)
    /// Key-Object store mechanism. For example, we can get the objects frame size from here.
    /// </summary>
    public interface IHasProperty
    {
        /// <summary>
        /// Keys and values are free-form. IPropertyBag also offers typed reads with defaults.
        /// </summary>
        IPropertyBag Properties { get; }
    }
}
