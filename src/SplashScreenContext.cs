/*
 * Runs the base screen start and then immediately transitions to the LandingScreen scene.
 */
using UnityEngine;
using Rules;

public class SplashScreenContext : ScreenContext {
	public SplashScreenContext(): base() { }

	public override void Start()
	{
		base.Start();
		GameManager.Instance.TransitionScene( "LandingScreen", true );
	}
}
