// Stand-in for the licence class of the media SDK behind 007 (MFORMATSLib). The real class hands
// the SDK its licence key; no key is made or held here, so the call reaches this class and
// unlocks nothing. It sits in the global namespace, where the Player's Program names it.
public static class MFormatsSDKLic
{
    public static void IntializeProtection()
    {
    }
}
