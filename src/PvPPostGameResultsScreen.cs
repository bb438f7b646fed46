using UnityEngine;

public class PvPPostGameResultsScreen : UIScreen
{
	public UILabel resultLabel;
	public UILabel victoryPointsLabel;
	public UILabel bloodOreRewardLabel;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void ContinueButtonClicked()
	{
		// PvPGameplayScreenContext handles this event by leaving for the campaign screen.
		EventBus.Instance.Send(new OnPvPMatchEnd());
	}
}
