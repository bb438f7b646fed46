using System.Globalization;

/// <summary>
/// Number parsing for the data reader, the same in every locale.
/// </summary>
public static class FastParse
{
    public static int parseInt(string s)
    {
        return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }
}
