/*
 * Plays this object's particle system when a linked button is clicked. If that button also has a
 * ButtonSceneChange, Start finds the root of this object's hierarchy and keeps it across scene
 * loads. A click then plays the effect and destroys every other particle system under that root.
 * Update destroys the root once the effect stops playing.
 */
using UnityEngine;

public class ButtonParticleController : MonoBehaviour
{
	public GameObject buttonObject;

	private ParticleSystem particle;
	private ButtonSceneChange buttonSceneChange;
	private GameObject parent;
	
	/// <summary>
	/// Set only by ButtonPress on a scene-changing button; from then on Update checks each frame
	/// whether the effect has finished.
	/// </summary>
	private	bool sceneChangeInProgress;

	void Start()
	{
		particle = gameObject.GetComponent<ParticleSystem>();
		if (particle == null)
		{
			GARLETORDebug.LogError("Button Particle Controller added to gameobject that doesn't have a Particle System - " + UnityObjectNameCache.GetName(gameObject));
		}
		if (buttonObject != null)
		{
			UIEventListener.Get(buttonObject).onClick += ButtonPress;
			buttonSceneChange = buttonObject.GetComponent<ButtonSceneChange>();
			
			if (buttonSceneChange != null)
			{
				parent = particle.gameObject;
				// Walks up the transform parents until one has none, so parent ends as the topmost
				// object, which is the object kept alive and later destroyed.
				while (GetParent(parent) != null)
				{
					parent = GetParent(parent);
				}
				DontDestroyOnLoad(parent);
			}
		}
		else
		{
			GARLETORDebug.LogError("Button Object not set for Button Particle Controller - " + UnityObjectNameCache.GetName(gameObject));
		}
	}
	
	public void ButtonPress(GameObject go)
	{
		if (particle != null)
		{
			particle.Play();
			
			if (buttonSceneChange != null)
			{
				sceneChangeInProgress = true;
				// get rid of old particle system;
				ParticleSystem[] particles = parent.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem particle in particles)
				{
					// The loop variable hides the field, so this.particle is needed to spare the
					// effect that was just started.
					if (particle != this.particle)
					{
						particle.Clear(true);
						Destroy(particle.gameObject);
					}
				}		
			}
		}
	}
	
	void Update()
	{
		if (sceneChangeInProgress && particle.isPlaying == false)
		{
			Destroy(parent);
		}
	}
	
	private GameObject GetParent(GameObject go)
	{	
		if (go.transform.parent != null)
		{
			return go.transform.parent.gameObject;
		}
		else
		{
			return null;			
		}
	}
}
