/*
 * Shows an attribute's value and its signed change as labels, plus a two-layer bar: a slider
 * filled to the smaller of the old and new values, under a sprite stretched to the larger one.
 */
using UnityEngine;

public class AttributeBarModule : ModuleContext {

	private static Color postiveColour = new Color(255/255.0f,174/255.0f,0,1.0f);
	private static Color negativeColor = new Color(154/255.0f,188/255.0f,217/255.0f,1.0f);
	private static Color neutralColour = Color.white;

	public void SetActualLabel(int val)
	{
		UILabel lbl = GetLabel("label_actual_num");
		if(lbl!=null)
		{
			lbl.text = val.ToString();
		}
	}

	public void SetDeltaLabel(int val)
	{
		UILabel lbl = GetLabel("label_delta_num");
		if(lbl!=null)
		{
			// Zero also gets a plus sign but stays white; only nonzero deltas are tinted.
			lbl.text = ((val>=0)?"+":string.Empty )+val.ToString();
			lbl.color = neutralColour;
			if(val>0)
			{
				lbl.color = postiveColour;
			}
			else if(val<0)
			{
				lbl.color = negativeColor;
			}
		}
	}

	public void SetBarValues(float newVal,float oldVal)
	{
		// Values are on a 0–100 scale, and the floor keeps them above zero.
		newVal = Mathf.Max(newVal,0.001f);
		oldVal = Mathf.Max (oldVal, 0.001f);
		UISlider mainslider = GetSlider("main_slider");
		if(mainslider!=null)
		{
			if(newVal > oldVal)
			{
				mainslider.sliderValue = oldVal/100.0f;
			}
			else
			{
				mainslider.sliderValue = newVal/100.0f;
			}

			UIWidget fgwiddet = mainslider.foregroundWidget.GetComponent<UIWidget>();
			if(fgwiddet!=null)
			{
				fgwiddet.color = neutralColour;
			}

		}
		UISlicedSprite slider = GetSlicedSprite("delta_slider");
		if(slider!=null)
		{
			// The overlay's x scale is twice the larger value: new 60 and old 40 give slider 0.4
			// and scale 120 in the positive colour, while ties use the negative colour.
			if(newVal > oldVal)
			{
				Vector3 f = slider.transform.localScale;
				f.x = newVal * 2.0f;
				slider.transform.localScale = f;

				slider.color = postiveColour;
			}
			else
			{
				Vector3 f = slider.transform.localScale;
				f.x = oldVal * 2.0f;
				slider.transform.localScale = f;

				slider.color = negativeColor;
			}
		}
	}
}
