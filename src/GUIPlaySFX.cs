using UnityEngine;

//If you want a button to just play a SFX on your click just attach this script and set the SFX name
public class GUIPlaySFX : MonoBehaviour
{
	/// <summary>
	/// When true, the sound also plays each time the object is enabled, not only on click.
	/// </summary>
	public bool playOnEnable = false;
	public string sfxName = "Button1";

	void OnEnable()
	{
		if(playOnEnable)
		{
			PlaySFX();
		}
	}

	public void PlaySFX()
	{
		Rules.SFXTrigger sfxTrigger = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>(sfxName, true);

        // A missing trigger is only logged, and execution falls through and queues the null
        // trigger anyway.
        if (null == sfxTrigger)
        {
            GARLETORDebug.LogError("GUIPlaySFX Has a bad sfxName: " +sfxName);

        }

		Audio.AudioManager.Instance.QueueSFX(sfxTrigger, null, null, null);
	}
}
