/// <summary>
/// The six comparison operators a condition can apply between two values.
/// </summary>
public enum EventConditionModes
{
    Equal,
    NotEqual,
    GreaterThan,
    LessThan,
    GreaterEqualThan,
    LessEqualThan
}
