/*
 * Fades a Light's intensity in a straight line from StartValue to EndValue over a window given in
 * frames and turned into seconds. The clock restarts whenever the component is enabled or Toggle
 * is called, and the object can destroy itself once the window ends.
 */
using UnityEngine;

public class VFXLightController : MonoBehaviour {

	private const float SecondsPerFrame = 0.033333335f;

	public int StartFrame;

	public int DurationFrame = 1;

	public bool SetLightIntensityAtStart = true;

	public float StartValue = 1f;

	public float EndValue;

	public bool AutoKill;

	private float StartTime;

	private float DurationTime;

	private float EndTime;

	private float CurrentTime;

	private Light m_MyLight;

	private Light MyLight
	{
		get
		{
			// Looks up the Light on the same object the first time it is needed, then reuses it.
			if(this.m_MyLight == null)
			{
				this.m_MyLight = this.GetComponent<Light>();
			}

			return this.m_MyLight;
		}
		set
		{
			this.m_MyLight = value;
		}
	}
	
	private void Start ()
	{
	
	}

	private void OnEnable()
	{
		this.StartTime = (float)this.StartFrame * SecondsPerFrame;
		this.DurationTime = (float)this.DurationFrame * SecondsPerFrame;
		this.EndTime = (float)(this.StartFrame + this.DurationFrame) * SecondsPerFrame;
		if(this.SetLightIntensityAtStart && this.MyLight != null)
		{
			this.MyLight.intensity = this.StartValue;
		}
		this.CurrentTime = 0f;
	}

	public void Toggle()
	{
		this.CurrentTime = 0f;
		this.MyLight.intensity = this.StartValue;
	}

	private void Update ()
	{
		if(this.CurrentTime <= this.EndTime)
		{
			this.CurrentTime += Time.deltaTime;
			if(this.CurrentTime >= this.StartTime)
			{
				float intensityRange = this.EndValue - this.StartValue;
				// Progress is 0 at StartTime and 1 at EndTime. For example, with StartValue 1 and
				// EndValue 0, halfway through gives an intensity of 0.5.
				float progress = (this.CurrentTime - this.StartTime) / this.DurationTime;
				float intensityChange = intensityRange * progress;
				this.MyLight.intensity = this.StartValue + intensityChange;
			}
		}
		else if(this.AutoKill)
		{
			// Reached only after the window has passed. Without AutoKill, the light keeps its last
			// intensity.
			Object.Destroy(this.gameObject);
		}
	}
}
