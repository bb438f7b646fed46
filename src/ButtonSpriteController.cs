/*
 * Swaps the sprite name on the button's tween target between textures for the default, tapped, on,
 * disabled and flash states. A click toggles between default and on, passing through a timed
 * tapped state when a tapped texture is set. Update alternates the two flash states every
 * FlashDuration seconds, and SetFlashingState starts or stops that cycle. Each sprite name is
 * taken from the name of the assigned texture.
 */
using UnityEngine;
using System.Collections;

public class ButtonSpriteController : MonoBehaviour
{
	public Texture ButtonSpriteDefault;
	public Texture ButtonSpriteTapped;
	public float TappedDuration = 0.3f;
	public Texture ButtonSpriteOn;
	public Texture ButtonSpriteDisabled;
	public Texture ButtonSpriteFlash;
	public float FlashDuration = 0.3f;
	public ButtonSpriteState SpriteState;
	
	/// <summary>
	/// Resolved from the UIButton's tweenTarget, either in Start or on the first
	/// SetButtonSpriteState call, whichever comes first.
	/// </summary>
	internal UISprite _buttonSprite;

	private float flashTime;
	
	void Start()
	{
		// If SetButtonSpriteState already ran before Start, the sprite is already found and the
		// inspector SpriteState is not applied again here.
		if (_buttonSprite == null)
		{
			_buttonSprite = GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
			SetButtonSpriteState(SpriteState);
		}

		UIEventListener.Get (gameObject).onClick += ButtonClick;
	}

	void Update()
	{
		// Flashing
		flashTime -= Time.deltaTime;
		// The timer counts down every frame whatever the state. A FlashDuration of 0 or less never
		// toggles; 0.3 swaps FLASH_ON and FLASH_OFF about every 0.3 seconds.
		if (flashTime <= 0.0f && FlashDuration > 0.0f)
		{
			flashTime = FlashDuration;
			if(SpriteState == ButtonSpriteState.FLASH_ON)
			{
				SetButtonSpriteState (ButtonSpriteState.FLASH_OFF);
			}
			else if(SpriteState == ButtonSpriteState.FLASH_OFF)
			{
				SetButtonSpriteState (ButtonSpriteState.FLASH_ON);
			}
		}
	}
	
	public void SetButtonSpriteState(ButtonSpriteState newState)
	{
		if (_buttonSprite == null)
		{
			_buttonSprite = GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
        }
		
		// States that share a texture differ only in how ButtonClick and Update treat them. Only
		// DEFAULT and ON react to clicks, and FLASH_OFF keeps the flash cycle going.
		switch (newState)
		{
			case ButtonSpriteState.DEFAULT:
			case ButtonSpriteState.DEFAULT_FORCED:
			case ButtonSpriteState.FLASH_OFF:
				_buttonSprite.spriteName = UnityObjectNameCache.GetName(ButtonSpriteDefault);
				break;
			
			case ButtonSpriteState.TAPPED:
				_buttonSprite.spriteName = UnityObjectNameCache.GetName(ButtonSpriteTapped);
				break;
			
			case ButtonSpriteState.ON:
			case ButtonSpriteState.ON_FORCED:
				_buttonSprite.spriteName = UnityObjectNameCache.GetName(ButtonSpriteOn);
				break;
				
			case ButtonSpriteState.DISABLED:
				_buttonSprite.spriteName = UnityObjectNameCache.GetName(ButtonSpriteDisabled);
				break;
				
			case ButtonSpriteState.FLASH_ON:
				_buttonSprite.spriteName = UnityObjectNameCache.GetName(ButtonSpriteFlash);
				break;
		}
		
		SpriteState = newState;
	}
	
	private void ButtonClick(GameObject go)
	{
		switch (SpriteState)
		{
			case ButtonSpriteState.DEFAULT:
				if (ButtonSpriteTapped != null)
				{
					SetButtonSpriteState(ButtonSpriteState.TAPPED);
					// hold the tapped button for a moment.
					StartCoroutine(TappedButtonDelay());
				}
				else
				{
					SetButtonSpriteState(ButtonSpriteState.ON);
				}
				break;
			case ButtonSpriteState.ON:
				SetButtonSpriteState(ButtonSpriteState.DEFAULT);
				break;
		}
	}
	
	IEnumerator TappedButtonDelay()
	{
		// After the wait it sets ON if an on texture exists, otherwise DEFAULT, regardless of any
		// state change made during the wait.
		yield return new WaitForSeconds(TappedDuration);

		if(ButtonSpriteOn != null)
		{
			SetButtonSpriteState(ButtonSpriteState.ON);
		}
		else
		{
			SetButtonSpriteState(ButtonSpriteState.DEFAULT);
		}
	}
	
	public void SetFlashingState(bool enable)
	{
		if(enable)
		{
			flashTime = FlashDuration;
			SetButtonSpriteState(ButtonSpriteState.FLASH_ON);
		}
		else
		{
			// Disabling always lands on DEFAULT, even when the button was in a state other than a
			// flash state.
			SetButtonSpriteState(ButtonSpriteState.DEFAULT);
		}
	}
}
