/*
 * Defines a string-keyed object store with typed string and int reads that take default values.
 */
namespace Elnenor.MAM.Collections
{
    public interface IPropertyBag
    {
        object this[string key] { get; set; }
        bool ContainsKey(string key);
        string GetString(string key, string defaultValue = null);
        int GetInt(string key, int defaultValue = 0);
    }
}
