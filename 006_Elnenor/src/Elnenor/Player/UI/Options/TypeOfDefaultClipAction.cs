namespace Elnenor.Player.UI.Options
{
    /// <summary>
    /// What a clip does when it is added, in the order the Misc page lists them.
    /// </summary>
    public enum TypeOfDefaultClipAction
    {
        INSTANT_PLAYOUT,
        OPTIMIZED_CUE,
        LOOSE_CUE
    }
}
