/*
 * Resolves a named sound trigger once at Start and queues it through the audio manager on each
 * OnClick.
 */
using UnityEngine;
using Rules;
using Audio;

public class PlayButtonClickSFX : MonoBehaviour
{
    private SFXTrigger sfxTrigger;
    public string sfxName = "Button1";
    void Start()
    {
        sfxTrigger = RulesManager.Instance().GetByName<SFXTrigger>(sfxName);
        if (sfxTrigger == null) GARLETORDebug.LogError("PlayButtonClickSFX Has a bad sfxName: " + sfxName);
        
    }
    public void OnClick()
    {
        // An unresolved name leaves clicks silent.
        if (sfxTrigger != null)
            Singleton<AudioManager>.Instance.QueueSFX(sfxTrigger);
    }
}
