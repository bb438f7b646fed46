using System;
using System.Collections.Generic;
using carnage.common.services.players;
using UnityEngine;

/// <summary>
/// The codex of lore entries. Unlocking an entry queues its name in PlayerPrefs (Carnage_Codex,
/// comma-separated), which the campaign screen sends to the server on entering; the server then
/// marks the player's entry unlocked. The codex lists the unlocked entries, with any entry a rule
/// displays for an object, and viewing one tells the server it has been read. Made on first use
/// and kept across scenes.
/// </summary>
public class CodexManager : MonoBehaviour
{
    private const string PENDING_UNLOCKS_KEY = "Carnage_Codex";

    private static CodexManager s_instance;

    private List<string> m_entries = new List<string>();
    private List<CodexMapEntry> m_mapEntries = new List<CodexMapEntry>();
    private string m_currentEntry;

    public static CodexManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("CodexManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<CodexManager>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Queues the entry for unlocking, unless the player has it already or it is queued.
    /// </summary>
    public static void UnlockCodexWithCodexName(string codexName)
    {
        if (string.IsNullOrEmpty(codexName) || CarnageOnlineManager.Instance.Client.PlayerClient.player.IsCodexUnlocked(codexName))
        {
            return;
        }

        List<string> pending = new List<string>();
        if (PlayerPrefs.HasKey(PENDING_UNLOCKS_KEY))
        {
            pending.AddRange(PlayerPrefs.GetString(PENDING_UNLOCKS_KEY).Split(','));
        }
        if (!pending.Contains(codexName))
        {
            pending.Add(codexName);
            PlayerPrefs.SetString(PENDING_UNLOCKS_KEY, string.Join(",", pending.ToArray()));
            PlayerPrefs.Save();
        }
    }

    public void UnlockCodex(string codexName)
    {
        UnlockCodexWithCodexName(codexName);
    }

    public void UnlockAllCodexEntries()
    {
        CodexEntry[] codex = CarnageOnlineManager.Instance.Client.PlayerClient.player.Codex;
        if (codex != null)
        {
            foreach (CodexEntry entry in codex)
            {
                UnlockCodexWithCodexName(entry.name);
            }
        }
    }

    /// <summary>
    /// Gathers the entries the player has unlocked, in the server's order.
    /// </summary>
    public void InitCodex()
    {
        m_entries.Clear();
        CodexEntry[] codex = CarnageOnlineManager.Instance.Client.PlayerClient.player.Codex;
        if (codex != null)
        {
            foreach (CodexEntry entry in codex)
            {
                if (entry.state != CodexEntry.State.Locked)
                {
                    m_entries.Add(entry.name);
                }
            }
        }
    }

    /// <summary>
    /// Shows an entry; one not read before is reported read.
    /// </summary>
    public void JumpToCodexEntry(string codexName)
    {
        m_currentEntry = codexName;
        Player player = CarnageOnlineManager.Instance.Client.PlayerClient.player;
        if (player.IsCodexUnlocked(codexName) && !player.IsCodexViewed(codexName))
        {
            Singleton<LucyRequestDispatcher>.Instance.Call<ViewedCodexEntryResponse>(
                CarnageOnlineManager.Instance.Client.PlayerClient.ViewedCodexEntries(new string[] { codexName }),
                "lucyDiedInAFireMessage", "lucyDiedInAFireTitle", false);
        }
    }

    /// <summary>
    /// The entries' texts are read again in the new language.
    /// </summary>
    public void LanguageHasChanged()
    {
        InitCodex();
    }

    /// <summary>
    /// A rule displays the codex entry of an object: it is listed with the object it tells of and
    /// unlocked.
    /// </summary>
    public void AddCodexEntries(string codexName, Rules.Object objectDefinition)
    {
        if (!m_mapEntries.Exists(e => e.name == codexName))
        {
            m_mapEntries.Add(new CodexMapEntry { name = codexName, codexObjectDefinition = objectDefinition });
        }
        UnlockCodexWithCodexName(codexName);
    }
}

/// <summary>
/// A codex entry a rule displayed, with the object definition it tells of; rules that act on it
/// read that definition (RulesSystemCallbacks.GetObjectDefinition).
/// </summary>
public class CodexMapEntry
{
    public string name;
    public Rules.Object codexObjectDefinition;
}
