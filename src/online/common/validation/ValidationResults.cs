namespace online.common.validation
{
    /// <summary>
    /// The outcome of validating an object (no validator is written in the game).
    /// </summary>
    public class ValidationResult
    {
    }

    /// <summary>
    /// The outcome of one validation rule.
    /// </summary>
    public class ValidationRuleResult
    {
    }
}
