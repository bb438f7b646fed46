using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;


/// <summary>
/// This is a codified system that represents the progression of the player character's speed 
/// over the duration of the level.These data structures are authored in Excel sheets and 
/// exported to CSV files where they are then parsed and converted into data structures that 
/// can be read through the SpeedModel API and the results of which are used to travel the 
/// player character down the level to simulate speed.
/// 
/// Queuing a VO can happen when speed doesn't actually reflect time progressing, where the
/// model then can pause in time to allow for audible awareness of progress.
/// 
/// We can handle impacting our speed model in a couple of ways:
/// 	1. Game States: State System
/// 	2. Penalty System to go faster or slower
/// 	3. Change values based on VO events.
/// </summary>
public class SpeedModel : EntityComponent
{
	public class SpeedData
	{
		public float m_timeSample;
		public float m_slowSpeed = 0;
		public float m_fastSpeed = 0;
		public SpeedData(float timeSample, float slowSpeed, float fastSpeed)
		{
			m_timeSample = timeSample;
			m_slowSpeed = slowSpeed;
			m_fastSpeed = fastSpeed;
		}
	};

	// members
	public float m_debugMultiplier = 1.0f;			// used for debugging and tests
	private float m_currentCurveTime;				// used for everything as a current time
	private float m_totalPenaltyBlendTime;			// the total time used for a blend
	private float m_currentPenaltyBlendTime;		// the current time of the blend
	private float m_desiredCurveTime;				// the current time after the blend
	private float m_lastCurveTime;					// the current speed before the previous blend
	
	public enum InterpolateType
	{
		LINEAR,
		CATMULL_ROM
	};
	public InterpolateType	  m_interpolationType;
	public float			  m_speedBlend              = 0.5f;		// blend between slow and fast speed.
	private float			  m_globalSpeedMultiplier   = 1.0f;
	private float			  m_globalTimeMultiplier    = 1.0f;		// Only works when you restart level, or new one (Time.deltatime)
	private float			  m_curveAccelerationModifier   = 1.0f;	// modifies how fast you acclerate ( allows for "slo-mo")
	private List<SpeedData>	  m_speedDataTable		    = new List<SpeedData>();
	public bool			      m_debugPlotSpeed;				    	// shows graph of slow/speed on debug info screen
	private bool			  m_debugPlotSpeedChanged;		   		// changed bool
	public bool				  Use_1234_Keys_Add_Penalty;			// Dev cheat for penalty additions.

	public const float		  KPH_TO_MPS = 0.2777778f;
	public const float		  MPS_TO_KPH = 3.6f;
	
	#region Getters and Setters
	public float GlobalSpeedMultiplier
	{
		get { return m_globalSpeedMultiplier;  }
		set { m_globalSpeedMultiplier =  value; }
	}
	
	public float GlobalTimeMultiplier
	{
		get { return m_globalTimeMultiplier; }
		set { m_globalTimeMultiplier = value;  }
	}
	
	public float CurrentCurveTime
	{
		set { m_currentCurveTime = value; }
		get { return m_currentCurveTime; }
	}
	
	public float CurveAccelerationModifier 
	{
		set { m_curveAccelerationModifier = value; }
		get { return m_curveAccelerationModifier; }
	}

	public string SpeedDataFile{
		get;
		set;
	}
	#endregion
	
	
	#region Debug functions 
	
	/// <summary>
	/// Created to display Speed (kph) as current speed.
	/// </summary>
	void OnGUI()
	{
		if(m_debugPlotSpeed)
		{
			float toKPH = GetCurrentSpeed() * MPS_TO_KPH;
			
			string cutSpeedText = "SPEED: "+toKPH.ToString("0.00");
			
			GUI.Box(new Rect(10,10,140,60), cutSpeedText);
		}
	}
	
	#endregion
	
	#region Main functions
	public void Start()
	{
		LoadSpeedData();
	}

	void Update()
	{
		if(Use_1234_Keys_Add_Penalty)
		{
			if(Input.GetKeyDown(KeyCode.Alpha1))
			{
				ApplyTimeAdjustment(-1f);
			}
			else if(Input.GetKeyDown(KeyCode.Alpha2))
			{
				ApplyTimeAdjustment(-2f);
			}
			else if(Input.GetKeyDown(KeyCode.Alpha3))
			{
				ApplyTimeAdjustment(-3f);
			}
			else if(Input.GetKeyDown(KeyCode.Alpha4))
			{
				ApplyTimeAdjustment(-4f);
			}
		}
		
		// The camera plot is toggled only when the flag changes, not every frame.
		if(m_debugPlotSpeed != m_debugPlotSpeedChanged)
		{
			GameObject cam = GameObject.Find("Main Camera");
			if(cam != null)
			{
				if(m_debugPlotSpeed)
				{
					if(cam.GetComponent<PlotGraph>() == null)
					{
						cam.AddComponent<PlotGraph>();
					}
					else
					{
						cam.GetComponent<PlotGraph>().enabled = true;
					}
				}
				// Turn it off.
				else
				{
					if(cam.GetComponent<PlotGraph>() != null)
						cam.GetComponent<PlotGraph>().enabled = false;
				}
			}
			
			m_debugPlotSpeedChanged = m_debugPlotSpeed;
		}
		
		// The speed blend is clamped each frame to 0..1, so values set from outside are corrected
		// one frame later.
		m_speedBlend = Mathf.Clamp(m_speedBlend, 0.0f, 1.0f);
	}

	public void UpdateCurveTime(float deltaTime)
	{
		// While a blend is running, curve time is pinned to the lerp and does not advance with
		// deltaTime. Alpha runs from 1 down to 0, so the time goes from the old value to the
		// desired value.
		if(m_currentPenaltyBlendTime > 0)
		{			
			// A blend time of zero never reaches this division, because the remaining time must be
			// above 0 to get here.
			float alpha = m_currentPenaltyBlendTime / m_totalPenaltyBlendTime;
			m_currentCurveTime = Mathf.Lerp( m_desiredCurveTime, m_lastCurveTime, alpha );
			
			m_currentPenaltyBlendTime -= deltaTime;
		}
		else
		{
			// Outside a blend, curve time advances at the acceleration modifier's rate. With the
			// modifier at 0.5 it moves half a second per second.
			m_currentCurveTime += deltaTime * m_curveAccelerationModifier;
		}
	}

	public float GetCurrentSpeed()
	{
		return GetSpeed( m_currentCurveTime );
	}
	
	/// <summary>
	/// Returns the time of the last sample in the speed table.
	/// </summary>
	public float GetLastDataTime()
	{
		if(m_speedDataTable.Count > 0)
		{
			int count = m_speedDataTable.Count - 1;
			return m_speedDataTable[count].m_timeSample;
		}
		return 0;
	}

	/// <summary>
	/// Translate to a time value, based on current curve time
	/// </summary>
	private float TranslateSpeedToTime( float speedAdjustmentPercentage )
	{
		// The table is in kph, so the current speed is converted to kph before being compared with
		// table values.
		float totalMultiplier = m_globalSpeedMultiplier * m_debugMultiplier;
		float currentKPHSpeed = GetCurrentSpeed() * MPS_TO_KPH;

		// Speed value we want to meet
		float desiredKPHSpeed = currentKPHSpeed + ( currentKPHSpeed * ( speedAdjustmentPercentage * 0.01f ) );
		if ( desiredKPHSpeed < 0 )
		{
			desiredKPHSpeed = 0;
		}

		// At least two samples are needed to bracket a speed. With fewer, no time change is made.
		if ( m_speedDataTable.Count < 2 )
		{
			return 0.0f;
		}
		
		// find the bracketing samples
		bool foundMatch = false;
		int currentMatch = 0;
		SpeedData lastMatch = m_speedDataTable[0];
		SpeedData thisMatch = m_speedDataTable[0];
		currentMatch = 1;
		
		for ( ; currentMatch < m_speedDataTable.Count; ++currentMatch )
		{
			thisMatch = m_speedDataTable[currentMatch];
			// The first sample whose blended speed is above the target ends the search. This
			// assumes speed rises along the table. If the target is never reached, the time change
			// is 0.
			if ( desiredKPHSpeed < GetLerpedSpeed(thisMatch) * totalMultiplier )
			{
				foundMatch = true;
				break;
			}
			lastMatch = m_speedDataTable[currentMatch];
		}
		
		if ( !foundMatch )
		{
			return 0.0f;
		}

		// interpolate at which speed will be based off of the blend between each interpolated point between lastMatch and this for the given blending.
		// We pick a speed as well because we're selecting from a "blend" point between slow and fast speed, and speed blend from those points.
		float lastSpeed = GetLerpedSpeed(lastMatch) * totalMultiplier;
		float newSpeed = GetLerpedSpeed(thisMatch) * totalMultiplier;
		// For example, a target of 50 between samples at 40 and 60 gives lerp 0.5, which is the
		// midpoint of their times.
		float lerp = ( desiredKPHSpeed - lastSpeed ) / ( newSpeed - lastSpeed );

		// Notice there there are no m_desiredCurveTime's because we're just selecting a new time value to get to. We are not changing time.
		float newCurveTime = Mathf.Lerp( lastMatch.m_timeSample, thisMatch.m_timeSample, lerp );

		// Modified value for target time:
		float timeValue = newCurveTime - CurrentCurveTime;
		return timeValue;
	}
	

	/// <summary>
	/// Applies the speed adjustment. This takes a percentage that's sent it, and determines by how much that 
	/// will change the amount of time spent. Typically a speed boost for 100% would result in reducing the total 
	/// time by half, where for -100%, increases that total time by double. The blendTime is the total amount of 
	/// time the transition between the current speed to the desired speed will take. Increasing this will cause 
	/// the transition to be longer, resulting in a "softer" blend, anything above that would be a more "instant" transition.
	/// </summary>
	public void ApplySpeedAdjustment( float speedAdjustmentPercentage, float blendTime = 0.5f )
	{	
		// Translate to a time value, based on current curve time
		float timeValue = TranslateSpeedToTime(speedAdjustmentPercentage);

		// Apply the translated time value.
		ApplyTimeAdjustment( timeValue, blendTime );
	}
	
	/// <summary>
	/// This is just a passthrough to the apply speed adjustment. This handles pushing the player forward or backwards a specified amount of time, through blending.
	/// </summary>
	public void ApplyTimeAdjustment( float timeValue, float blendTime = 0.5f )
	{
		// Moving forward.
		m_desiredCurveTime = m_currentCurveTime + timeValue;
		if ( m_desiredCurveTime < 0 )
		{	
			// Just want to reset back to time 0. --> Immediate set.
			m_desiredCurveTime = 0.0f;
		}
		
		// set blend times and save the finalized return value.
		m_lastCurveTime = m_currentCurveTime; // Just save your current curve time.
		m_totalPenaltyBlendTime = blendTime;
		m_currentPenaltyBlendTime = blendTime;
		if ( blendTime <= 0 )
		{
			m_currentCurveTime = m_desiredCurveTime;
		}
	}
	
	/// <summary>
	/// Forces the immediate explicit speed. This is only used by the tester to 
	/// set the entity of the player back immediately.
	/// It bypasses all blending and calculations that the blend pushes it along.
	/// </summary>
	public void ForceImmediateExplicitSpeed( float desiredSpeed )
	{
		float relativeSpeed = GetCurrentSpeed() * MPS_TO_KPH;
		desiredSpeed = desiredSpeed * MPS_TO_KPH;
		float speedAdjustmentPercent = desiredSpeed - relativeSpeed;
		// The percent change is relative to the current speed. If the current speed is 0, this
		// divides by zero.
		float speedAdjustmentPercentage = speedAdjustmentPercent / relativeSpeed * 100;

		// Spit back the time value you can adjust, with the speed adjustment.
		float targetTime = TranslateSpeedToTime(speedAdjustmentPercentage);
		
		// Set the new time:
		m_desiredCurveTime = m_currentCurveTime + targetTime;
		
		// Make sure we don't update to negative time.
		if (m_desiredCurveTime < 0)
		{
			// Just want to reset back to time 0. --> Immediate set.
			m_desiredCurveTime = 0.0f;
		}
		
		// immediately set the time, blend times to 0.
		m_currentCurveTime = m_desiredCurveTime;
		m_lastCurveTime = m_desiredCurveTime;
		m_totalPenaltyBlendTime = 0.0f;
		m_currentPenaltyBlendTime = 0.0f;
	}
	#endregion
	
	#region Helper functions
	/// <summary>
	/// Retrieves the speed by linear interpolation between the slow and fast speeds.
	/// </summary>
	private float GetLerpedSpeed( SpeedData speedData )
	{
		return Mathf.Lerp( speedData.m_slowSpeed, speedData.m_fastSpeed, m_speedBlend );
	}

	/// <summary>
	/// Returns the change in speed, dependent on time, t, passed.
	/// </summary>
	public float GetSpeed( float curveTime )
	{	
		// totalMultiplier: base speedDebugControl setting IN ADDITION to the GlobalSpeedDebugControl for tweaks.
		float totalMultiplier = m_globalSpeedMultiplier * m_debugMultiplier;
		
		if ( m_speedDataTable.Count == 0 )
		{
			return 0.0f;
		}
		
		// Handle a negative time, as that's not possible when we go backwards.
		if ( curveTime < 0 )
		{
			// Get back the speed we need, at point Zero in the mixed speed table, converted to meters per second.
			return GetLerpedSpeed(m_speedDataTable[0]) * totalMultiplier * KPH_TO_MPS;
		}
		
		// find the bracketing samples
		bool foundMatch = false;
		int currentMatch = 0;
		
		currentMatch = 1;
		// The search starts at index 1, so currentMatch is always at least 1 when a match is
		// found. The currentMatch > 0 guards below are then always true.
		for ( ; currentMatch < m_speedDataTable.Count; ++currentMatch )
		{
			SpeedData thisMatch = m_speedDataTable[currentMatch];
			if ( curveTime < thisMatch.m_timeSample )
			{
				foundMatch = true;
				break;
			}
		}
		
		 // Check last value, return final speed
		if ( !foundMatch )
		{
			return GetLerpedSpeed(m_speedDataTable[ m_speedDataTable.Count - 1 ]) * totalMultiplier * KPH_TO_MPS;
		}

		// there is a match, barring special cases below, we have a found match with precalculations.
		float lerpedSpeed = 0;						
		
		/* Special case: LINEAR INTERPOLATION*/
		if ( m_interpolationType == InterpolateType.LINEAR)
		{
			// interpolate between lastMatch and this
			
			float lastTimeSample = currentMatch > 0 ? m_speedDataTable[currentMatch - 1].m_timeSample : 0;	// time sample to find last sample
			float lastSpeed = currentMatch > 0 ? GetLerpedSpeed( m_speedDataTable[ currentMatch - 1 ] ) : 0;
			
			float nextTimeSample = m_speedDataTable[currentMatch].m_timeSample;
			float newSpeed = GetLerpedSpeed( m_speedDataTable[ currentMatch ] );
			
			float sampleDelta = nextTimeSample - lastTimeSample;     // basically like 25 and 30 entries.
			// For example, samples at 25 and 30 with a curve time of 27 give lerp 0.4.
			float lerp = (curveTime - lastTimeSample) / sampleDelta; // blend factor value.
			
			lerpedSpeed = Mathf.Lerp( lastSpeed, newSpeed, lerp );    // new speed we want to return
		}
		else // Catmull-Rom interpolation
		{
			int numSpeedSlots = m_speedDataTable.Count;
			SpeedData[] speedSlots = new SpeedData[4];
			
			// At the ends of the table, a missing neighbour is repeated from the nearest existing
			// sample, so the curve flattens there.
			speedSlots[1] = currentMatch > 0 ? m_speedDataTable[currentMatch - 1] : m_speedDataTable[0];	// Player's current time slot (not exactly, but close to it).
			speedSlots[2] = m_speedDataTable[currentMatch];													// Next time slot.
			speedSlots[0] = currentMatch > 1 ? m_speedDataTable[currentMatch - 2] : speedSlots[1]; 			// Previous slot to 1, handled affectively for array out of bounds.
			speedSlots[3] = currentMatch + 1 < numSpeedSlots ? m_speedDataTable[currentMatch + 1] : speedSlots[2]; // Next speed slot to 2

			float timeSampleDelta = speedSlots[2].m_timeSample - speedSlots[1].m_timeSample;
			float interpVal = ( curveTime - speedSlots[1].m_timeSample) / timeSampleDelta;
			
			lerpedSpeed = CatmullRom( 
				GetLerpedSpeed( speedSlots[0] ),
				GetLerpedSpeed ( speedSlots[1] ),
				GetLerpedSpeed( speedSlots[2] ),
				GetLerpedSpeed( speedSlots[3] ) ,
				interpVal );
			
		}
		
		// Convert from kph (kilometers per hour) to mps (meters per second)
		return lerpedSpeed * totalMultiplier * KPH_TO_MPS;
	}

	/// <summary>
	/// Builds the speed model from a CSV text resource named by SpeedDataFile.
	/// Each row holds a time sample, a slow speed and a fast speed.
	/// </summary>
	private void LoadSpeedData()
	{	
		// If the resource is not found, the table stays empty and every speed query returns 0.
		TextAsset speedDataAsset = (TextAsset)Resources.Load(SpeedDataFile, typeof(TextAsset));
		if ( speedDataAsset == null )
		{
			return;
		}

		// Rows are split on '\n' only, so a trailing '\r' stays in the last field. Whether that
		// field still parses is left to float.TryParse.
		string[] lines = speedDataAsset.text.Split('\n');
		
		float lastTimeSample = -1;
		for ( int i = 0; i < lines.Length; ++i )
		{
			string[] fields = lines[i].Split(',');
			if ( fields.Length != 3 )
			{
				// the row isn't a proper entry
				// ignore it.
				continue;
			}
			
			float timeValue;
			float slowSpeedValue;
			float fastSpeedValue;
			
			if ( float.TryParse(fields[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out timeValue) &&
				float.TryParse(fields[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out slowSpeedValue) &&
				float.TryParse(fields[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fastSpeedValue ) &&
				timeValue > lastTimeSample ) // all time values are monotonically increasing. 
			{
				m_speedDataTable.Add(new SpeedData(timeValue, slowSpeedValue, fastSpeedValue));
				lastTimeSample = timeValue;
			}
		}
	}
	#endregion
	
	#region TestFunctions
	/// <summary>
	/// This is Catmull-Rom formula. This is the high-fidelity speed model. 
	/// t is the factor from 0 to 1 which determines where the speed is. 
	/// (ie t = 0.5 gives you the speed when m_currentCurveTime is halfway between the two interval values.)
	/// </summary>
	public float CatmullRom( float y0, float y1, float y2, float y3, float t )
	{
		// The standard uniform Catmull-Rom spline. It returns y1 at t = 0 and y2 at t = 1.
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * ( 2.0f * y1 + ( -y0 + y2 ) * t + ( 2.0f * y0 - 5.0f * y1 + 4.0f * y2 - y3 ) * t2 + ( -y0 + 3.0f * y1 - 3.0f * y2 + y3 ) * t3 );
	}

	/// <summary>
	/// This is not bound bt time, so use it to your leisure just be aware of what you are testing
	/// </summary>
	public void DoTests()
	{
		// Both interpolation modes are sampled, which leaves the model in LINEAR mode and resets
		// time to 0. The result text is not output anywhere.
		float [] testValues = { -1000.0f, 0.0f, 3.0f, 13.2f, 60.0f, 99.0f };
		
		{
			string results = "---- SpeedModel Test CATMULL_ROM ----\n";
			m_interpolationType = InterpolateType.CATMULL_ROM;
			foreach ( float value in testValues )
			{
				CurrentCurveTime = value;
				results += "Speed(" + value + ") = " + GetCurrentSpeed() + "\n";
			}
			
			results += "---- SpeedModel Test LINEAR ----\n";
			m_interpolationType = InterpolateType.LINEAR;
			foreach ( float value in testValues )
			{
				CurrentCurveTime = value;
				results += "Speed(" + value + ") = " + GetCurrentSpeed() + "\n";
			}
		}
		
		CurrentCurveTime = 0;
	}
	#endregion
}
