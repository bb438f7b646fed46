using System;

/// <summary>
/// Marks an enum field that holds several values as a bit mask, so the editor shows it as a set
/// of check boxes.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumMaskAttribute : Attribute
{
}

/// <summary>
/// Marks an enum field whose bit n selects value n, so the editor shows it as a set of flags.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumFlagsAttribute : Attribute
{
}
