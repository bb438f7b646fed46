/// <summary>
/// Tags an audio sub-item as a Clip (zero, the default) or an Item.
/// </summary>
public enum AudioSubItemType
{
    Clip = 0,
    Item,
}
