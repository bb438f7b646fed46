/// <summary>
/// An asset bundle as the version list names it: its name, its kind, the CRC of its file and the
/// build it was made in. Two infos are the same bundle when name and kind agree, whatever their
/// CRC and build, so a bundle is queued once.
/// </summary>
public class BundleInfo
{
    /// <summary>
    /// The kinds of bundle; each value indexes the manager's per-kind name lists.
    /// </summary>
    public enum Type
    {
        PREFAB,
        CHARACTER,
        LEVEL
    }

    public string mName;
    public Type mType;
    public uint mCrC;
    public uint mBuildVersion;

    public BundleInfo(string name, Type type, uint crc, uint buildVersion)
    {
        mName = name;
        mType = type;
        mCrC = crc;
        mBuildVersion = buildVersion;
    }

    public override bool Equals(object obj)
    {
        BundleInfo other = obj as BundleInfo;
        return other != null && other.mName == mName && other.mType == mType;
    }

    public override int GetHashCode()
    {
        return (mName ?? string.Empty).GetHashCode() ^ (int)mType;
    }
}
