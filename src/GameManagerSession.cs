using System.Collections.Generic;
using GameConst;
using Rules;

/// <summary>
/// The part of GameManager that holds the player's data and changes scenes.
/// </summary>
public partial class GameManager
{
    public SessionData SessionData = new SessionData();
    public SavedData SavedData = new SavedData();
    public RewardCache rewardCache = new RewardCache();

    private Stack<string> m_sceneHistory = new Stack<string>();

    /// <summary>
    /// Changes to the scene; ignored while another change is under way. The change is heavy (it
    /// goes through the transition screen and reloads assets) when forceHeavy is set, when the
    /// scene left or entered is a heavy one, or when a scene heavy into itself is entered again.
    /// </summary>
    public void TransitionScene(string sceneName, bool forceHeavy)
    {
        if (Transition(sceneName, forceHeavy))
        {
            m_sceneHistory.Push(lastSceneName);
        }
    }

    public void TransitionToPreviousScene()
    {
        if (m_sceneHistory.Count > 0 && Transition(m_sceneHistory.Peek(), false))
        {
            m_sceneHistory.Pop();
        }
    }

    private bool Transition(string sceneName, bool forceHeavy)
    {
        TransitionManager transitionManager = Singleton<TransitionManager>.Instance;
        if (transitionManager.IsTransitioning)
        {
            return false;
        }

        string currentSceneName = GetNextSceneName();
        bool heavy = forceHeavy
            || SceneNames.HEAVY_SCENES.Contains(currentSceneName)
            || SceneNames.HEAVY_SCENES.Contains(sceneName)
            || (sceneName == currentSceneName && SceneNames.HEAVY_INTO_SELF_SCENES.Contains(sceneName));
        lastSceneName = currentSceneName;
        m_nextSceneName = sceneName;
        transitionManager.Transition(currentSceneName, sceneName, heavy);
        return true;
    }

    /// <summary>
    /// Takes in rewards the server has granted: reports each to analytics under the source, and
    /// has the player bar show the new balances.
    /// </summary>
    public void UpdateClientRewards(IEnumerable<Reward> rewards, string source)
    {
        if (rewards == null)
        {
            return;
        }
        foreach (Reward reward in rewards)
        {
            NamedResource resource = reward.GetNamedResource();
            CarnageLeanplum.RewardEvent(reward, reward.type.ToString(), resource != null ? resource.name : string.Empty, source);
        }
        Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs() { AnimateChange = true });
    }

    public void UpdateClientRewards(Reward reward, string source)
    {
        UpdateClientRewards(new Reward[] { reward }, source);
    }

    /// <summary>
    /// Writes the saved data that has changed.
    /// </summary>
    public void Save()
    {
        SavedData.SaveCampaignData();
        SavedData.SaveSettingsData();
        SavedData.SaveFireteamLocalData();
        SavedData.StoredTransactionData.AttemptSave();
    }
}
