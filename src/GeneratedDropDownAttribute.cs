using System;

/// <summary>
/// Editor hint on a string field: the inspector offers the names returned by the named method as a
/// drop-down, and a typed value too when allowCustomValue is set.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class GeneratedDropDownAttribute : Attribute
{
    public readonly string generatorMethod;
    public readonly bool allowCustomValue;

    public GeneratedDropDownAttribute(string generatorMethod, bool allowCustomValue)
    {
        this.generatorMethod = generatorMethod;
        this.allowCustomValue = allowCustomValue;
    }
}
