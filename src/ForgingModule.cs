/*
 * Drives a forging display: a fill meter and two optional countdown labels, each found by element
 * name through GetElement.
 */
using System;
using UnityEngine;

public class ForgingModule : ModuleContext
{
	/// <summary>
	/// The value goes straight into the sprite's fillAmount, so callers pass a 0–1 fraction, not
	/// seconds.
	/// </summary>
	public void SetMeterRemaining(float timeRemaining)
	{
		GameObject element = GetElement("forging_sprite");
		if (element != null)
		{
			UISprite component = element.GetComponent<UISprite>();
			component.fillAmount = timeRemaining;
		}
	}

	public void SetTimeRemaining(TimeSpan timeRemaining)
	{
		GameObject element = GetElement("forging_time");
		if (element != null)
		{
			UILabel component = element.GetComponent<UILabel>();
			// One second is added before display, so 4.2 s shows as 00:00:05. Days are not shown,
			// so 25 h shows as 01:00:01.
			TimeSpan shown = timeRemaining.Add(TimeSpan.FromSeconds(1.0));
			component.text = $"{shown.Hours:D2}:{shown.Minutes:D2}:{shown.Seconds:D2}";
		}
		GameObject buttonElement = GetElement("upgrade_now_button_forging_time");
		if (buttonElement != null)
		{
			UILabel buttonLabel = buttonElement.GetComponent<UILabel>();
			TimeSpan buttonShown = timeRemaining.Add(TimeSpan.FromSeconds(1.0));
			buttonLabel.text = $"{buttonShown.Hours:D2}:{buttonShown.Minutes:D2}:{buttonShown.Seconds:D2}";
		}
	}
}
