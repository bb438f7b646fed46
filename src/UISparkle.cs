using UnityEngine;

/*
 * This script should be attached to the object you want to sparkle (meaning whatever should have a
 * sparkling flashing animation that goes accross it).  Just provide the name of the ui element
 * in the Sparkle Test on the Sparkle Manager to trigger the sparkle effect.
 */

[AddComponentMenu("Studio/NGUI Helper/Sparkle")]
public class UISparkle : MonoBehaviour
{
    /// <summary>
    /// Registered with the sparkle manager so it can show or hide a sparkle by element index.
    /// </summary>
    public delegate void OnUISparkleDelegate(bool show, int index);
	
	public UnityEngine.GameObject mUIElement;
	public UnityEngine.GameObject[] UIElements;
	
	public void Start()
	{
		if(mUIElement != null)
		{
			// A single element is shown only when there is no element array; otherwise it stays
			// active and the array entries are used.
			if(UIElements == null || UIElements.Length == 0)
			{
				mUIElement.SetActive(false);			
			}
			else
			{
				mUIElement.SetActive(true);
			}
		}
		
		//Turn off any animations at start		
		if (UIElements != null)
		{
			var elementsCount = UIElements.Length;
			for(int i = 0; i < elementsCount; ++i)
			{
				if (UIElements[i] == null)
				{
					GARLETORDebug.LogError("UISparkle::Start - Missing element in UIElements array for object " + UnityObjectNameCache.GetName(gameObject));
				}
				else
				{
					UIElements[i].SetActive(false);
				}
				
			}
		}
		
		ISparkleManager sparkleManager = (ISparkleManager)Singleton<GameManager>.Instance.FindInterface("ISparkleManager");
        // The sparkle starts shown if the manager's test reports this object's name.
        if (sparkleManager.SparkleTest(UnityObjectNameCache.GetName(this)))
            Sparkle(true);

        sparkleManager.RegisterUISparkleDelegate(UnityObjectNameCache.GetName(this), Sparkle);
	}

    public void OnDestroy()
    {
        // Skipped during shutdown, when the GameManager may already be gone, to avoid recreating
        // it.
        if (!Singleton<GameManager>.Exists)
        {
            return;
        }

        ISparkleManager sparkleManager = (ISparkleManager)Singleton<GameManager>.Instance.FindInterface("ISparkleManager");
        if (sparkleManager != null)
        {
            sparkleManager.DeregisterUISparkleDelegate(UnityObjectNameCache.GetName(this), Sparkle);
        }
    }
	
	public void Sparkle(bool show, int index = 0)
	{
		// The single element takes precedence; indexes outside the array are ignored.
		if(mUIElement && (UIElements == null || UIElements.Length == 0))
		{
			mUIElement.SetActive(show);
		}
		else if (UIElements != null && UIElements.Length > index)
		{   //For NGUI elements that should have their own animations...
            UIElements[index].SetActive(show);	        
        }
	}
}
