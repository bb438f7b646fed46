/*
 * Help passes one hover to three linked components: description, highlight and scroll.
 */
using UnityEngine;

public class CarnageStoreHoverHelper : MonoBehaviour
{
    public StoreItemWithDescription s;
    public CarnageItemHighlight c;
    public ScrolledToOnSelect sc;

    public void Help()
    {
        this.s.ChangeDescription();
        this.c.HighlightleItem();
        this.sc.OnHover(true);
    }
}
