/*
 * Shows an icon with two numbers and colours the left number by whether it reaches the right one.
 */
using UnityEngine;

public class ItemDisplayRequirements : MonoBehaviour
{
	public InventoryItemIcon icon;
	public UILabel leftValueLabel;
	public UILabel rightValueLabel;
	
	public Color haveEnoughColor;
	public Color notEnoughColor;
	
	public void Setup(Rules.IconInfo iconInfo, int leftValue, int rightValue, System.Action onClick = null)
	{
		icon.Setup(iconInfo, onClick);
		leftValueLabel.text = leftValue.ToString();
		rightValueLabel.text = rightValue.ToString();
		
		// Equal values count as enough: 5 against 5 uses haveEnoughColor, 4 against 5 uses
		// notEnoughColor.
		if( leftValue < rightValue )
		{
			leftValueLabel.color = notEnoughColor;
		}
		else
		{
			leftValueLabel.color = haveEnoughColor;
		}
	}
}
