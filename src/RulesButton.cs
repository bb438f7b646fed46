using UnityEngine;
using Rules;

[RequireComponent(typeof(RulesHandle))]
public class RulesButton : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,        // Default
		OnMouseOver,    // Fires when the mouse starts hovering over the collider
		OnMouseOut,     // Fires when the mouse leaves the button's collider
		OnPress,        // Fires when the mouse button is pressed
		OnRelease       // Fires when the mouse releases the button
	}
	public Trigger							trigger;
	public string							rulesObjectName;

	private Rules.ObjectDesc				rulesObject;
	private RulesHandle						rulesHandle;

	public void Awake()
	{
		SetRulesObjectName( rulesObjectName );

		// SetRulesObjectName may disable the component, but the handle is still looked up either
		// way.
		if( rulesHandle == null )
		{
			rulesHandle = gameObject.GetComponent<RulesHandle>();
		}
	}
	
	public void SetRulesObjectName( string rulesObjectName)
	{
		// When no rules object matches the name, the button disables itself so the handlers below
		// never read a null rulesObject.
		rulesObject = Rules.RulesManager.instance.GetByName<Rules.ObjectDesc>( rulesObjectName, true );

		if( rulesObject == null )
		{
			enabled = false;
		}
	}

	private void OnHover(bool isOver)
	{
		// NGUI messages still arrive on a disabled behaviour, so each handler checks enabled
		// itself.
		if( enabled)
		{
			// Hover in and hover out both send the same event name.
			if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))
			{
				rulesHandle.FireEventOnRuleList("button_hover", rulesObject.ruleList );
			}
		}
	}

	private void OnPress(bool isPressed)
	{
		if( enabled)
		{
			if( isPressed && trigger == Trigger.OnPress )
			{
				rulesHandle.FireEventOnRuleList("button_pressed", rulesObject.ruleList );
			}
			else if( !isPressed && trigger == Trigger.OnRelease )
			{
				rulesHandle.FireEventOnRuleList("button_released", rulesObject.ruleList );
			}
		}
	}

	private void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			rulesHandle.FireEventOnRuleList("button_clicked", rulesObject.ruleList );
		}
	}
}
