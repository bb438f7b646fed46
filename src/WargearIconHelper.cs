using Rules;

/// <summary>
/// Dresses the sprites of an item icon: the icon sprite named by the icon's path, the background
/// tinted with the icon's colour when it has one, and the frame border whose sprite goes with the
/// item's rarity (a plain icon has the rarity-less frame, 0).
/// </summary>
public static class WargearIconHelper
{
    public const string FRAME_SPRITE_PREFIX = "ui_shared_frame_rarity";

    public static void SetIcon(this UISprite sprite, IconInfo icon)
    {
        sprite.spriteName = icon.path;
    }

    public static void SetBackground(this UISprite sprite, IconInfo icon)
    {
        if (!string.IsNullOrEmpty(icon.color))
        {
            sprite.color = Utilities.StringParseHelper.ConvertToColor(icon.color);
        }
    }

    public static void SetFrameBorder(this UISprite sprite, int rarity)
    {
        sprite.spriteName = FRAME_SPRITE_PREFIX + rarity;
    }

    public static void SetFrameBorder(this UISprite sprite, IconInfo icon)
    {
        SetFrameBorder(sprite, 0);
    }
}
