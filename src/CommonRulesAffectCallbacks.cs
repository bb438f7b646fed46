using Rules;

/// <summary>
/// The rules engine's own affects, registered before the game's (RulesAffectCallbacks.Get), so
/// a game affect of the same name replaces one of these. The game defines every affect its data
/// names, so the engine adds none.
/// </summary>
public static class CommonRulesAffectCallbacks
{
    public static IAffectCallback[] callbacks = new IAffectCallback[0];
}
