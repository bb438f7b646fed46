/*
 * Fills a clickable inventory icon from either a wargear entry or a bare icon description, setting
 * its sprites, frame border and click handler; each Setup replaces the handler stored by the
 * previous one.
 */
using UnityEngine;
using TalviNia.Tags;

[RequireComponent(typeof(RagTagAssembler))]
public class InventoryItemIcon : MonoBehaviour
{
	[RagTag("background")]
	private UISprite _background;
	[RagTag("icon")]
    private UISprite _icon;
	[RagTag("frame")]
    private UISprite _frame;

	private System.Action onClickAction;

	public void OnClickAction()
	{
		// A Setup called without onClick stores null, so clicks then do nothing.
		if (onClickAction != null) onClickAction();
	}
	
    public void Setup(Rules.Wargear wargear, System.Action onClick = null)
	{
		gameObject.name = wargear.name;
        _icon.SetIcon(wargear.icon);
        _background.SetBackground(wargear.icon);
        _frame.SetFrameBorder(wargear.rarity); 
		
        _icon.gameObject.SetActive(true);
		_background.color = RarityFrameColors.Instance.GetNameColor(wargear.rarity);

		onClickAction = onClick;
    }

	public void Setup(Rules.IconInfo icon, System.Action onClick = null)
	{
		// An icon path such as "items/sword" names the object "sword"; an empty path leaves the
		// current name unchanged.
		if (!string.IsNullOrEmpty(icon.path))
		{ 
			var path = icon.path.Split('/');
			gameObject.name = path[path.Length - 1];
		}
		_icon.SetIcon(icon);
		_background.SetBackground(icon);
		_frame.SetFrameBorder(icon);
		
		_icon.gameObject.SetActive(true);
		
		onClickAction = onClick;
	}
}
