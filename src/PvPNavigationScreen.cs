using UnityEngine;

/// <summary>
/// Shows rank, power and victory points for the active character, refreshed whenever the PvP stats
/// arrive.
/// </summary>
public class PvPNavigationScreen : UIScreen
{
	public UILabel				rankLabel;
	public UILabel				powerLabel;
	public UILabel				victoryPointsLabel;
	public UISprite				victoryPointsIcon;

	//for character portrait animation
	public Camera					m_playerPortraitCamera;
	public UITexture				characterPortrait;


	// Use this for initialization
	void Start()
	{
		// The portrait camera is switched off while its target texture is swapped and switched on
		// again afterwards, even when no portrait is assigned.
		m_playerPortraitCamera.enabled = false;
		//set up RenderTexture and camera for Character Portrait Animation
		if (characterPortrait != null)
		{
			RenderTexture rt = new RenderTexture(characterPortrait.width, characterPortrait.height, 1);
			characterPortrait.mainTexture = rt;
			m_playerPortraitCamera.targetTexture = rt;
		}
		m_playerPortraitCamera.enabled = true;
	}

	// The portrait's render texture was made in Start and goes with the screen.
	void OnDestroy()
	{
		if (characterPortrait != null && characterPortrait.mainTexture is RenderTexture)
		{
			Destroy(characterPortrait.mainTexture);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	void LateUpdate()
	{
	}

	void OnEnable()
	{
		// Subscribing before the request means a cached reply sent straight away inside
		// GetAllStats still reaches UpdateUI.
		Singleton<PvPManager>.Instance.pvpStatsReceived += UpdateUI;
		Singleton<PvPManager>.Instance.GetAllStats();
	}

	void OnDisable()
	{
		Singleton<PvPManager>.Instance.pvpStatsReceived -= UpdateUI;
	}

	public override void OnPush()
	{
		base.OnPush();
	}

	void UpdateUI()
	{
		//rank label
		int rank = Singleton<PvPManager>.Instance.GetRank();
		// Zero or a negative rank means unranked and shows as asterisks.
		if (rank > 0)
		{
			rankLabel.text = rank.ToString();
		}
		else
		{
			rankLabel.text = "***";
		}

		//power label
		powerLabel.text = Singleton<PvPManager>.Instance.GetPower(CarnageOnlineManager.Instance.Client.ActiveCharacterName).ToString();

		//victory points label
		victoryPointsLabel.text = Singleton<PvPManager>.Instance.GetVictoryPoint().ToString();
	}

	public void BackButton()
	{
		PopMe();
	}
}
