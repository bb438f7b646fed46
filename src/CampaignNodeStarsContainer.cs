/// <summary>
/// Shows a row of tiered star sprites and plays their reveal tweens. SetCampaignStars picks the
/// sprite for the tier, enables the first N sprites, and queues the newest ones by hiding their
/// containers. AnimateCampaignStars or ShowStarsWithoutAnimation then reveals the queued
/// containers. The queue persists across SetCampaignStars calls until one of those methods, or the
/// last tween finishing, clears it.
/// </summary>
public class CampaignNodeStarsContainer : UnityEngine.MonoBehaviour {

    [UnityEngine.SerializeField]
    private UISprite[] m_starSprites;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject[] m_starContainers;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject[] m_starVFXContainers;

    [UnityEngine.SerializeField]
    private UILabel[] m_starScores;

    [UnityEngine.HideInInspector]
    public bool IsAnimatingStars = false;

    private string m_bronzeStarSpriteName = "ui_shared_ironStar_bronze";
    private string m_silverStarSpriteName = "ui_shared_ironStar_silver";
    private string m_goldStarSpriteName = "ui_shared_ironStar_gold";

    /// <summary>
    /// Star indices waiting to be revealed, without duplicates.
    /// </summary>
    private System.Collections.Generic.List<int> m_starIndicesToAnimate = new System.Collections.Generic.List<int>();
    /// <summary>
    /// Indices whose tweens have reported finishing in the current animation.
    /// </summary>
    private common.x.XHashSet<int> m_starIndicesFinishedAnimation = new common.x.XHashSet<int>();

    private CampaignStarType m_currentStarType = CampaignStarType.CampaignStarBronze;

    public enum CampaignStarType
    {
        CampaignStarBronze = 0,
        CampaignStarSilver = 1,
        CampaignStarGold = 2
    }


    /// <summary>
    /// Starting with zero stars disables every sprite and tweener and queues nothing.
    /// </summary>
    private void Awake()
    {
        // all along...we've been hiding stars when not being used... so lets just make sure when we wake that we initialized them to the correct state.
        SetCampaignStars(0, 0, m_currentStarType);
    }

    public void SetCampaignStars(int totalStarsCount, int numStarsToAnimate, CampaignStarType starType)
    {
        string spriteName = null;
        switch (starType)
        {
            case CampaignStarType.CampaignStarBronze:
                {
                    spriteName = m_bronzeStarSpriteName;
                    break;
                }
            case CampaignStarType.CampaignStarSilver:
                {
                    spriteName = m_silverStarSpriteName;
                    break;
                }
            case CampaignStarType.CampaignStarGold:
                {
                    spriteName = m_goldStarSpriteName;
                    break;
                }
        }

        m_currentStarType = starType;

        // Stars shown
        for (int index = 0; index < m_starSprites.Length; ++index)
        {
            // Example: with a total of 2 and three sprites, sprites 0 and 1 are shown and sprite 2
            // is hidden.
            if(index + 1 <= totalStarsCount)
            {
                m_starSprites[index].enabled = true;
                m_starSprites[index].spriteName = spriteName;
            }
            else
            {
                m_starSprites[index].enabled = false;
            }
        }

        // Disable all the animations
        foreach (UnityEngine.GameObject starContainer in m_starContainers)
        {
            // The true argument includes tweeners on inactive children, so hidden containers are
            // stopped too.
            UITweener[] tweeners = starContainer.GetComponentsInChildren<UITweener>(true);
            foreach (UITweener tweener in tweeners)
            {
                tweener.enabled = false;
            }
        }

        // Set the state of star indices to animate
        if (numStarsToAnimate > 0)
        {
            // Queues the last numStarsToAnimate shown positions; for example, a total of 3 with 1
            // to animate hides and queues index 2 only.
            for (int i = totalStarsCount - numStarsToAnimate; i <= totalStarsCount - 1; i++)
            {
                m_starContainers[i].SetActive(false);
                if (!m_starIndicesToAnimate.Contains(i))
                {
                    m_starIndicesToAnimate.Add(i);
                }
            }
        }
    }

    public void SetStarScoresThresholds(int[] scores)
    {
        for (int index = 0; index < scores.Length; ++index)
        {
            m_starScores[index].text = Rules.RulesManager.Instance().callbacks.GetDisplayNumber(scores[index]);
        }
    }
    
    public void AnimateCampaignStars()
    {
        IsAnimatingStars = true;
        // The finished set is reset so that completion is counted for this run only.
        m_starIndicesFinishedAnimation.Clear();
        foreach (int index in m_starIndicesToAnimate)
        {
            // Each delegate captures its own local copy of the index.
            int starIndex = index;
            m_starVFXContainers[index].SetActive(true);
            m_starContainers[index].SetActive(true);
            UITweener[] tweeners = m_starContainers[index].GetComponentsInChildren<UITweener>(true);
            foreach (UITweener tweener in tweeners)
            {
                // Registered with oneShot set to true, so the callback is removed after it fires
                // and does not pile up across runs.
                EventDelegate.Add(tweener.onFinished, delegate() { StarAnimationFinished(starIndex); }, true);            
                tweener.ResetToBeginning();
                tweener.enabled = true;
            }
        }
    }

    public void ShowStarsWithoutAnimation()
    {
        IsAnimatingStars = false;
        foreach(int index in m_starIndicesToAnimate)
        {
            m_starContainers[index].SetActive(true);
        }
        // Clearing the queue keeps these stars from animating later.
        m_starIndicesToAnimate.Clear();
    }

    private void StarAnimationFinished(int starIndex)
    {
        // The set ignores repeats, so a star with several tweeners counts once; completion comes
        // when every queued index has reported.
        m_starIndicesFinishedAnimation.Add(starIndex);

        if (m_starIndicesFinishedAnimation.Count == m_starIndicesToAnimate.Count)
        {
            m_starIndicesToAnimate.Clear();
            IsAnimatingStars = false;

            // turn off the VFX sprites
            StartCoroutine( Coroutines.Delay(3.0f, () =>
            {
                foreach ( UnityEngine.GameObject objToHide in m_starVFXContainers )
                {
                    objToHide.SetActive(false);
                }
            }));
        }
    }
}
