/// <summary>
/// Lists when a change applies: IMMEDIATE (zero, the default), or on entering or on exiting the
/// next state.
/// </summary>
public enum AnimvarTiming
{
    IMMEDIATE = 0,
    ON_ENTER_NEXT_STATE,
    ON_EXIT_NEXT_STATE,
}
