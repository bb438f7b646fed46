using System;
using System.Collections.Generic;
using carnage.common.services.players;
using UnityEngine;

/// <summary>
/// The codex of lore entries. Unlocking an entry queues its name in PlayerPrefs (Carnage_Codex,
/// comma-separated), which the campaign screen sends to the server on entering; the server then
/// marks the player's entry unlocked. The codex lists the player's unlocked entries and those
/// unlocked since, each with its text (the loc text of its name); viewing one tells the server it
/// has been read; an entry a rule displays is unlocked. Made on first use and kept across scenes.
/// </summary>
public class CodexManager : MonoBehaviour
{
    private const string PENDING_UNLOCKS_KEY = "Carnage_Codex";

    private static CodexManager s_instance;

    private List<string> m_entries = new List<string>();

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
        if (!Instance.m_entries.Contains(codexName))
        {
            Instance.m_entries.Add(codexName);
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
    /// Lists the entries the player has unlocked, in the server's order, after those listed
    /// already: an entry unlocked since start-up stays, as the player's codex gains it only at the
    /// next start.
    /// </summary>
    public void InitCodex()
    {
        foreach (CodexEntry entry in CarnageOnlineManager.Instance.Client.PlayerClient.player.Codex)
        {
            if (entry.state != CodexEntry.State.Locked && !m_entries.Contains(entry.name))
            {
                m_entries.Add(entry.name);
            }
        }
    }

    /// <summary>
    /// Fills the codex popup's table with a row for each entry listed, showing its text.
    /// </summary>
    public void FillCodex(CodexPopup popup)
    {
        foreach (string codexName in m_entries)
        {
            GameObject row = NGUITools.AddChild(popup.m_EntryTable.gameObject, popup.m_EntryPrefab);
            row.name = codexName;
            row.GetComponent<UILabel>().text = TalviNia.LocManager.Instance.GetLocString(codexName);
        }
        popup.m_EntryTable.Reposition();
    }

    /// <summary>
    /// Shows an entry: its row in the codex popup is selected. One not read before is reported
    /// read.
    /// </summary>
    public void JumpToCodexEntry(string codexName)
    {
        UICamera.selectedObject = FindObjectOfType<CodexPopup>().m_EntryTable.transform.Find(codexName).gameObject;
        Player player = CarnageOnlineManager.Instance.Client.PlayerClient.player;
        if (player.IsCodexUnlocked(codexName) && !player.IsCodexViewed(codexName))
        {
            Singleton<LucyRequestDispatcher>.Instance.Call<ViewedCodexEntryResponse>(
                CarnageOnlineManager.Instance.Client.PlayerClient.ViewedCodexEntries(new string[] { codexName }),
                "lucyDiedInAFireMessage", "lucyDiedInAFireTitle", false);
        }
    }

    /// <summary>
    /// The entries' texts are looked up in the current language when shown.
    /// </summary>
    public void LanguageHasChanged()
    {
    }

    /// <summary>
    /// A rule displays the codex entry of an object: it is unlocked.
    /// </summary>
    public void AddCodexEntries(string codexName, Rules.Object objectDefinition)
    {
        UnlockCodexWithCodexName(codexName);
    }
}

/// <summary>
/// A codex entry a rule displayed, with the object definition it tells of; rules that act on it
/// read that definition (RulesSystemCallbacks.GetObjectDefinition).
/// </summary>
public class CodexMapEntry
{
    public Rules.Object codexObjectDefinition;
}
