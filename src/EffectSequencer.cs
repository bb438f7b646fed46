/*
 * Delays and limits emission of the legacy ParticleEmitter on this object, with timing counted in
 * frames of 1/30 s. Start turns emission off and, unless TriggeredExternally is set, calls
 * StartEffect; otherwise another script must call StartEffect or DoEffect. Each Update counts the
 * start delay down to zero, then turns emission on and arms the duration countdown. When that
 * countdown runs out, emission is turned off again.
 */
using UnityEngine;

public class EffectSequencer : MonoBehaviour
{
	/// <summary>
	/// This is seconds per frame, not frames per second: StartFrame 15 gives 15 × 1/30 = 0.5 s of
	/// delay.
	/// </summary>
	private const float FrameRate = 1.0f/30.0f;
	
	public int StartFrame = 0;
	/// <summary>
	/// At zero or below, durationTime stays at -1, so emission runs until StopEffect is called.
	/// </summary>
	public int DurationFrames = -1;
	
	private float startTime;
	private float durationTime;
	
	private float simulateStartTime;
	
	private bool hasStarted;
	
	public bool TriggeredExternally = false;

	// just for displaying in the inspector
	public float StartCountdown;
	public float DurationCountdown;
	
	void Start()
	{
		startTime = -1f;
		durationTime = -1f;

		simulateStartTime = 0f;

		hasStarted = false;

		ParticleEmitter particleEmitter = gameObject.GetComponent<ParticleEmitter>();
		if(particleEmitter != null)
		{
			particleEmitter.emit = false;
		}

		if(!TriggeredExternally)
		{
			StartEffect();
		}
	}
	
	void Update()
	{
		StartCountdown = startTime;
		DurationCountdown = durationTime;

		if(!hasStarted)
			return;
		
		if(startTime >= 0f)
		{
			startTime -= Time.deltaTime;
			
			if(startTime <= 0f)
			{
				ParticleEmitter particleEmitter = gameObject.GetComponent<ParticleEmitter>();
				if(particleEmitter != null)
				{
					particleEmitter.emit = true;
					if(simulateStartTime != 0f)
					{
						particleEmitter.Simulate(simulateStartTime);
					}
				}
				
				if(DurationFrames > 0)
				{
					durationTime = DurationFrames * FrameRate;
				}
			}
		}
		
		// This also runs in the frame where the delay ends, so the new duration loses that frame's
		// deltaTime at once.
		if(durationTime >= 0f)
		{
			durationTime -= Time.deltaTime;
			
			if(durationTime <= 0f)
			{
				ParticleEmitter particleEmitter = gameObject.GetComponent<ParticleEmitter>();
				if(particleEmitter != null)
				{
					particleEmitter.emit = false;
				}
			}
		}
	}

	public void StartEffect()
	{
		StartEffect(0f);
	}
	
	public void StartEffect(float startTime)
	{
		hasStarted = true;

		durationTime = -1f;

		// This sets the field. The parameter of the same name is only the offset that is passed to
		// Simulate.
		this.startTime = StartFrame * FrameRate;

		simulateStartTime = startTime;
		if(startTime != 0)
		{
			ParticleEmitter particleEmitter = gameObject.GetComponent<ParticleEmitter>();
			if(particleEmitter != null)
			{
				particleEmitter.emit = false;
			}
		}
	}

	public void StopEffect()
	{
		startTime = -1f;
		// Zero, not -1, so the next Update enters the duration branch, which turns emission off.
		durationTime = 0f;
	}

	public void DoEffect( bool start )
	{
		DoEffect( start, 0f );
	}
	
	public void DoEffect( bool start, float startTime )
	{
		if( start )
		{
			StartEffect(startTime);
		}
		else
		{
			StopEffect();
		}
	}
}
