using UnityEngine;

/// <summary>
/// Opens the profile info screen in place of the current one.
/// </summary>
public class EditNameButton : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void EditName()
    {
        ScreenManager.Instance.PopScreen();
        BentoSocialUI.PushScreen<AddInfoAfterLoginScreen>();
    }
}
