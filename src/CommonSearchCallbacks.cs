using Rules;

/// <summary>
/// The rules engine's own searches, registered before the game's
/// (RulesSystemCallbacks.SearchCallbacks). The engine has no search of its own: every search the
/// data names is the game's.
/// </summary>
public static class CommonSearchCallbacks
{
    public static ISearchCallback[] callbacks = new ISearchCallback[0];
}
