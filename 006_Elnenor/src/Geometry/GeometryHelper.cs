/*
 * Declares an empty internal static class in the Geometry namespace.
 */
namespace Geometry
{
    internal static class GeometryHelper
    {
    }
}
