// Stand-in for the licence class of the closed-captions library. The real class hands the library
// its licence key; no key is made or held here, so the call reaches this class and unlocks
// nothing. It sits in the global namespace, where the Player's Program names it.
public static class ClosedCaptionslibLic
{
    public static void IntializeProtection()
    {
    }
}
