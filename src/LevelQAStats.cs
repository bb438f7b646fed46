/*
 * Samples the frame rate about every half second and keeps a running average for QA. Each sample
 * is frames elapsed divided by seconds elapsed, truncated to an integer. Accepted samples fill a
 * 1000-slot ring and a running total, and GetAverageFPS divides that total by every accepted
 * sample.
 */
using UnityEngine;

public class LevelQAStats : Singleton<LevelQAStats>
{
	public class LevelSample
	{
		public string levelName = "none";
		public float averageFPS;
	}

	private const int MAX_SAMPLES = 1000;
	private float totalFPS = 0.0f;
	private int sampleCount = 0;
	private int currentSample = 0;
	
	private float m_time;
	private int m_frame;
	private float[] fpsArray = new float[MAX_SAMPLES];
	
	private float frameRateTolerance = 5.0f;

	private float sampleInterval = 0.5f;
	
	public void Initialize ()
	{
	}
	
	void Start() {
		m_time = Time.time;
		m_frame = Time.frameCount;
	}

	void Update() {
		if (Time.time - m_time > sampleInterval)
		{
			float frameCount = Time.frameCount - m_frame;
			float computedFPS = frameCount / (Time.time - m_time);
			int computedFPSInt = (int)(computedFPS);

			m_time = Time.time;
			m_frame = Time.frameCount;
			
			// Samples at or below the 5 FPS tolerance are dropped, so 5 is ignored and 6 is kept.
			// GetAverageFPS returns 0 until one is accepted.
			if (computedFPSInt > frameRateTolerance)
			{
				fpsArray[currentSample] = computedFPSInt;
				if (currentSample < fpsArray.Length-1)
					++currentSample;
				else
	  				currentSample = 0;
					
				++sampleCount;
				totalFPS += computedFPSInt;
			}
		}
	}
	
	public float GetAverageFPS ()
	{
		if (sampleCount > 0)
		{
			return (totalFPS / sampleCount);
		}
		
		return 0.0f;
	}
}
