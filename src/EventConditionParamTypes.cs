/// <summary>
/// The three value kinds a condition parameter can hold: int, float and boolean.
/// </summary>
public enum EventConditionParamTypes
{
    Int,
    Float,
    Boolean
}
