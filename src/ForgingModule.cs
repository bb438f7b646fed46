using System;
using UnityEngine;

public class ForgingModule : ModuleContext
{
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
			TimeSpan value = TimeSpan.FromSeconds(1.0);
			// One second is added so the display shows 00:00:01 until the time runs out rather
			// than 00:00:00. Hours wrap past 24 as days are not shown.
			TimeSpan shown = timeRemaining.Add(value);
			component.text = $"{shown.Hours:D2}:{shown.Minutes:D2}:{shown.Seconds:D2}";
		}
		GameObject element2 = GetElement("upgrade_now_button_forging_time");
		if (element2 != null)
		{
			UILabel component2 = element2.GetComponent<UILabel>();
			TimeSpan value2 = TimeSpan.FromSeconds(1.0);
			TimeSpan shown2 = timeRemaining.Add(value2);
			component2.text = $"{shown2.Hours:D2}:{shown2.Minutes:D2}:{shown2.Seconds:D2}";
		}
	}
}
