using System;
using UnityEngine;

/// <summary>
/// This is a small class for drawing a line graph in realtime.
/// The idea behind this initial implementation was to plot a 
/// sine wave as a y = sin(x) function. But it can plot anything.
/// It will work with any function for maximum flexibility.
///
///Attach to any gameObject in the scene with a camera as a component. 
///In this case, we chose the main camera.
///
///Uses world coordinates and will display for all scenes that call Addcomponent<PlotGraph>();
/// </summary>


public class PlotGraph : MonoBehaviour 
{
	// Various Properties
	public int viewWidth = 600;					// Width, in pixels of the plot window.
	public int viewHeight = 300;				// Height, in pixels of the plot window.
	public int viewPosX;						// X Position on the screen of the plot window lower left corner.
	public int viewPosY;						// Y Position on the screen of the plot window lower left corner.
	public float yScale = 10.0f;				// Value to multiply the Y component of each line segments. Convert y value to a pixel value.
	public float xScale = 10.0f;				// Value to multiply the X component of each line segments. Convert x values to a pixel values.
	public float opacity = 0.9f; 				// Transparency (0 is totally transparent, 1 is opaque) value of rectangle behind the line.

	// Variables for the plot function
	public int segments = 150;					// Number of segments to use in drawing the line. large values give a smoother curve, but it will take longer to render.
	public float sampleInterval = 1.0f;			// X axis intetval at which to plot points. Smaller values result in a smoother curve, but more rendering overhead.
	public float curveOffset = 0.0f;			// In case you want to offset the plot function, we do it on Y here..

	// Variables for the Update
	private float m_currentX;

	// Declare a delegate type for the method that receives input.  
	public delegate float PlotGraphDelegate(float x);

	// Declare a variable for the delegate  
	public PlotGraphDelegate plotGraphDelegate;

	// Declare a delegate type for any class that updates.  
	public delegate void UpdateDelegate();

	// Declare a variable for the delegate  
	public UpdateDelegate updateDelegate;
	
	// Implement a method that returns the value of y = fx for any function.  
	// change the function inside the plot function to what you want here.   
	public float MyPlotFunction(float fx)
	{
		// The player is looked up by name on every call, and speed is read at x treated as curve
		// time. No player gives 0.
		GameObject goPlayer = GameObject.Find("main_player");
		if(goPlayer != null)
		{
			if(goPlayer.GetComponent<SpeedModel>() != null)
			{
				// get the value from the speedmodel
				return goPlayer.GetComponent<SpeedModel>().GetSpeed(fx);
			}
		}

		return 0.0f;
	}

	// Declare a delegate type for the method that receives input.  
	public delegate bool ValueInRangeDelegate(float x);
	// Declare a function for the delegate  
	public ValueInRangeDelegate valueInRangeDelegate;

	// Returns whether x lies within the speed model's data.
	public bool MyValueInRangeFunction(float x)
	{

		// display the stuff in the last second.
		GameObject goPlayer = GameObject.Find("main_player");
		if(goPlayer == null)
			return false;

		if(goPlayer.GetComponent<SpeedModel>() == null)
			return false;

		SpeedModel sm = goPlayer.GetComponent<SpeedModel>();

		// Anything beyond the last sample counts as out of range. Negative x still counts as in
		// range.
		if(x > sm.GetLastDataTime())
			return false;

		return true;
	}

	// Reads the current curve time of the player's speed model.
	public void MyUpdateFunction()
	{
		GameObject goPlayer = GameObject.Find("main_player");
		if(goPlayer != null)
		{
			if(goPlayer.GetComponent<SpeedModel>() != null)
			{
				// get the current position
				m_currentX = goPlayer.GetComponent<SpeedModel>().CurrentCurveTime;
			}
		}
	}


	private Material lineMaterial = null;

	private void CreateLineMaterial()
	{
		// The material is built only once and reused on every later frame.
		if (!lineMaterial)
		{
			// This part is done once.
			lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
				"SubShader { Pass { " +
				"    Blend SrcAlpha OneMinusSrcAlpha " +
				"    ZWrite Off Cull Off ZTest Off Fog { Mode Off } " +
				"    BindChannels {" +
				"      Bind \"vertex\", vertex Bind \"color\", color }" +
				"} } }");

			// Hide the material and shader in the editor and don't save them.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}


	/// <summary>
	/// The delegates are bound here, so Update and drawing assume Awake has already run.
	/// </summary>
	private void Awake()
	{
		// Subscribe the method we want to use for this delegate.
		plotGraphDelegate += MyPlotFunction;
		updateDelegate += MyUpdateFunction;
		valueInRangeDelegate += MyValueInRangeFunction;
	}


	private void Update()
	{
		// Call the delegated method.  
		updateDelegate();
	}

	private void DrawLineGraph()
	{
		GL.Begin(GL.LINES);
		for (int i = 0; i < segments; i++)
		{
			// Each segment spans one sample interval. A segment ends at i * interval + interval,
			// so consecutive segments share endpoints.
			float t = i * sampleInterval;

			// Past the last data time, the line switches to white. The color stays white for the
			// rest of this draw.
			if(!valueInRangeDelegate(t))
			{
				GL.Color(new Color(1,1,1,1));
			}

			// Start point
			GL.Vertex3( xScale * t, yScale * plotGraphDelegate(t) + curveOffset, 0);

			
			t += sampleInterval;

			// End point
			GL.Vertex3( xScale * t, yScale * plotGraphDelegate(t) + curveOffset, 0);

			// Break out of the loop if we exceed the X access range of the screen.
			if( xScale * t > Screen.width )	
				break;
		}
		GL.End();
	}

	private void DrawPoint(float x, float y, float pointSize, Color pointColor)
	{
		// This actually a quad, not just a point.  Much easier to see then a single point rendered.
		GL.Begin(GL.QUADS);
		GL.Color(pointColor);
		GL.Vertex3(x - pointSize, y - pointSize, 0.0f);
		GL.Vertex3(x + pointSize, y - pointSize, 0.0f);
		GL.Vertex3(x + pointSize, y + pointSize, 0.0f);
		GL.Vertex3(x - pointSize, y + pointSize, 0.0f);
		GL.End();
	}

	private void DrawQuad(float x, float y, float w, float h, Color color)
	{
		GL.Begin(GL.QUADS);
		GL.Color(color);
		GL.Vertex3(x, y, 0.0f);
		GL.Vertex3(x + w, y, 0.0f);
		GL.Vertex3(x + w, y + h, 0.0f);
		GL.Vertex3(x, y + h, 0.0f);
		GL.End();
	}

	
	#region unity events
	
	private void OnPostRender()
	{
		GameObject goPlayer = GameObject.Find("main_player");
		if(goPlayer == null)
			return;
		
		if(goPlayer.GetComponent<SpeedModel>() == null)
			return;
		
		// Get the speedmodel for the player.
		SpeedModel sm = goPlayer.GetComponent<SpeedModel>();
		
		// Outline / draw the stage coordinate system for Y. for X, I'm plotting it.
		GL.PushMatrix();	// Save the original GL state

		// Create a new material for plotting
		CreateLineMaterial();

		// Set the first (and only) pass to be the one executed by Unity3D for this Material.  
		lineMaterial.SetPass(0);

		//Send the drawing to this specific viewport.  
		GL.LoadPixelMatrix();
		GL.Viewport(new Rect(viewPosX, viewPosY, viewWidth, viewHeight));

		// Draw a translucent quad to place behind the drawing.  
		DrawQuad(0, 0, Screen.width, Screen.height, new Color(0, 0, 0, opacity));

		// draw the line dark
		float originalSpeedBlend = sm.m_speedBlend;		
		sm.m_speedBlend = 0.0f;
		GL.Color(new Color(.2f, .2f, 1.0f, 1.0f));	
		DrawLineGraph();
		
		// draw the line bright
		sm.m_speedBlend = 1.0f;
		GL.Color(new Color(1.0f, .2f, .2f, 1.0f));	
		DrawLineGraph();

		// reset speedblend
		sm.m_speedBlend = originalSpeedBlend;

		// draw the line.
		GL.Color(new Color(.2f, 1.0f, .2f, 1.0f));
		DrawLineGraph();
		
		// Draw the current plot function value as a point.  
		float currentCurveTime = plotGraphDelegate( m_currentX );
		
		float y = yScale * currentCurveTime + curveOffset;
		float x = xScale * m_currentX ;
		
		// Plot the current time value.
		
		// create a green point.
		DrawPoint(x, y, 6.0f, new Color(0,1,0,1));

		GL.PopMatrix();			// Restore the original GL state.  
	}
	
	
	#endregion
}
