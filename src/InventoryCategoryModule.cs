/*
 * Fills a category row's localised name, icon and quantity through element lookups by name; each
 * setter does nothing when its element is missing.
 */
using UnityEngine;

public class InventoryCategoryModule : ModuleContext
{
    public void SetCategoryName(string nameID)
    {
        LocaliseLabelNGUIHelpers label = GetLocaliseLabel("label_category");

        if (label != null)
        {
            // Sets the localisation id rather than the text, leaving the lookup to the label
            // helper.
            label.locID = nameID;
        }

    }

    public void SetCategoryIcon(Texture icon)
    {
        UISprite sprite = GetSprite("img_category");

        if (sprite != null)
        {
            sprite.spriteName = UnityObjectNameCache.GetName(icon);
        }
    }

    public void SetCategoryQuantity(int quantity)
    {
        UILabel label = GetLabel("label_quantity");

        if (label != null)
        {
            label.text = quantity.ToString();
        }
    }
}
