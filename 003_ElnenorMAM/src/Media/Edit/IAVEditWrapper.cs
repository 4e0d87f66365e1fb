/*
 * Declares an internal class that has no members and adds no behavior.
 */
using Elnenor.MAM.Media.Metadata;

namespace Elnenor.MAM.Media.Edit
{
    class IAVEditWrapper
    {

    }
}
