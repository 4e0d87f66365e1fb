/*
 * Lists an item's cue states; None is zero, so it is the default value.
 */
namespace Cueing.States
{
    internal enum CueState
    {
        None = 0,
        Cued = 1,
        Active = 2,
    }
}
