using UnityEngine;

/// <summary>
/// The build's version: the text of the "version" resource, which developer builds mark with
/// DEVELOPER_BUILD.
/// </summary>
public static class PlatformInfo
{
    public static string DEVELOPER_BUILD = "developer";

    /// <summary>
    /// The version resource's text, or empty when the build has none.
    /// </summary>
    public static string GetVersionFromFile()
    {
        TextAsset version = Resources.Load("version") as TextAsset;
        return version != null ? version.text.Trim() : string.Empty;
    }

    public static string GetVersion()
    {
        string version = GetVersionFromFile();
        return string.IsNullOrEmpty(version) ? DEVELOPER_BUILD : version;
    }
}
