/*
 * Shows the active character's stamina as a count, a fill bar and a countdown to the next
 * regeneration, reading values from the online client. Update throttles the refresh to once per
 * updateThrottle seconds.
 */
using UnityEngine;
using System;
using Rules;
using TalviNia;
using TalviNia.Tags;
using online.client.bootstrap;


public class StaminaBarModule : MonoBehaviour {
	//The stamina label
	public UILabel  StaminaTimerValue;
    public UILabel  StaminaMaxValue;
    public UILabel  StaminaValue;
    public UISprite StaminaValueSprite;
	
	//Lock update in case the request has hanged
	float lastUpdate  = 0.0f;
	float updateThrottle = 1.0f; //In seconds
	
	void RefreshPlayerStats (){
	    int maxStamina   = GameTuningData.Get().campaignStamina.initialStamina;
	    int currentStamina = CarnageOnlineManager.Instance.Client.GetActiveCharacterStaminaQuantity();
	    int nextInSeconds = CarnageOnlineManager.Instance.Client.GetActiveCharacterTimeTillNextStaminaGen();
		
		// Shows current stamina over the tuning's initial stamina, for example "3/5".
		StaminaValue.text =  string.Format("{0}/{1}", currentStamina.ToString(), maxStamina.ToString());

		// 3725 seconds prints as 01:02:05; a value of -1 or below hides the timer.
		var ts = TimeSpan.FromSeconds(nextInSeconds);
		StaminaTimerValue.text = ts.ToString ();
		StaminaTimerValue.gameObject.SetActive (nextInSeconds > -1);

        // 3 of 5 gives a fill of 0.6.
        StaminaValueSprite.fillAmount = (float)currentStamina / (float)maxStamina;

        currentStamina = -1;
        maxStamina = GameTuningData.Get().campaignStamina.initialStamina;
	}
	bool HandleCollectStaminaFailure(IRequestInfo info, int reason, string description)
	{
		GARLETORDebug.LogError("HandleCollectStaminaFailure: " + description);
		return true;
	}
	
	// Update is called once per frame
	public void Update () {
		if (Time.time > lastUpdate + updateThrottle)
		{
			lastUpdate = Time.time;
			RefreshPlayerStats();
		}
	}

    public void StaminaButtonClickedCallback(GameObject go)
    {
        ScreenManager.Instance.PushScreen<PurchaseStaminaPopup>();
    }
}
