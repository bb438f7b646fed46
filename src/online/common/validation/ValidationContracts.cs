/*
 * Declares validation contracts: validators return a ValidationResult for a target, rules execute
 * against a target and return a ValidationRuleResult, and builders chain predicates, conditions,
 * cascade and messages before exposing the Rule. Each contract has a generic form and an
 * object-typed form.
 */
using System;

namespace online.common.validation
{
    #region Interfaces

    public interface IValidator
    {
        ValidationResult Validate(object o);
    }

    public interface IValidator<TValidationTarget>
    {
        ValidationResult Validate(TValidationTarget t);
    }

    public interface IValidationRuleBuilder<TValidationTarget, TField>
    {
        IValidationRule<TValidationTarget, TField> Rule { get; }

        IValidationRuleBuilder<TValidationTarget, TField> Must(Func<TField, bool> predicate);

        IValidationRuleBuilder<TValidationTarget, TField> When(Func<TField, bool> predicate);

        IValidationRuleBuilder<TValidationTarget, TField> Cascade();

        IValidationRuleBuilder<TValidationTarget, TField> WithMessage(string message);

        /// <summary>
        /// The format argument is computed from the whole validation target, not from the field
        /// being checked.
        /// </summary>
        IValidationRuleBuilder<TValidationTarget, TField> WithMessage(string format, Func<TValidationTarget, object> formatArg);
    }

    public interface IValidationRule
    {
        ValidationRuleResult Execute(object o);
    }

    /// <summary>
    /// TField is covariant (out), so a rule for a derived field type can be used where a rule for a
    /// base field type is expected.
    /// </summary>
    public interface IValidationRule<TValidationTarget, out TField>
    {
        ValidationRuleResult Execute(TValidationTarget t);
    }

    internal interface IValidationRuleBuilder
    {
        IValidationRule Rule { get; }
    }

    #endregion

    #region Enumerations

    public enum CascadeMode
    {
        Cascade,
        StopOnFirstFailure
    }

    #endregion

}
