/// <summary>
/// Lists timing results: NONE is zero and the default, then PERFECT, EARLY and LATE.
/// </summary>
public enum AnimType
{
    NONE = 0,
    PERFECT,
    EARLY,
    LATE,
}
