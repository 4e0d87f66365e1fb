/*
 * A TimestampBase subclass that adds only a parameterless constructor.
 */
namespace MosWatchBase
{
    using App.Timestamps;

    internal class MosFrame : TimestampBase
    {
        public MosFrame()
        {
        }
    }
}
