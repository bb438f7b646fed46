using UnityEngine;
using System.Collections;
using TalviNia;
using Utilities;
using Rules;

/// <summary>
/// A lore pickup that unlocks a named codex the first time any player touches it.
/// </summary>
public class CodexMarker : MonoBehaviour 
{
    public GameObject activeVFX;                                        // reference so we can toggle them
    public GameObject pickUpVFX;                                        // reference so we can toggle them
    
    public string CodexName = string.Empty;                             // codex that this will unlock, name must match codex name from server
    private string pickUpSFXTrigger = "TreasureChest";                  // press SFX trigger
    private bool _triggered = false;                                    // has this already triggered 
    private UnityEngine.Color kickerColor = UnityEngine.Color.white; //Default to white

    void Start()
    {
        // Codexes the player already has are hidden right away, so they cannot be collected again.
        if(CarnageOnlineManager.Instance.Client.PlayerClient.player.IsCodexUnlocked (CodexName) )
        {
            gameObject.SetActive(false);
        }
        else
        {
            pickUpVFX.SetActive(false);
        }
    }
     
    public void OnTriggerEnter(Collider other)
    {
        // disabled? get out
        if (!_triggered && Singleton<LevelManager>.Exists)
        {
            // go through all the players
            for (int i = 0; i < Singleton<LevelManager>.Instance.Players.Count; i++)
            {
                // Only player transforms count. Other colliders pass through without effect.
                if (other.transform == Singleton<LevelManager>.Instance.Players[i].go.transform)
                {
                    UnlockCodex();

                    // Set after the loop, so a player listed twice in the loop could call
                    // UnlockCodex twice.
                    _triggered = true;
                }
            }
        }
    }

    // give the player access to a codex
    void UnlockCodex()
    {
        // unlock the codex client-side
        CodexManager.UnlockCodexWithCodexName(CodexName);

        UnityEngine.Vector3 uiPos = WorldObjectHelpers.ConvertWorldPosToUIPos(transform.position);
        string locstring = LocManager.Instance.GetLocString("codexUnlocked_id");
        TextKickerGroup.Instance.AddKicker(uiPos, 1.14f, locstring, kickerColor);

        // disable itself
        StartCoroutine(PickupVFXAndDisable(0.5f));

        // mark it as collected for environemnt sets that get reloaded
        if (Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.m_currentSceneNode.ContainsKey(PrefabGroupLayer.GAMEPLAY))
        {
            CommonSceneNode commonNode = Singleton<LevelManager>.Instance.m_currentSceneNode[PrefabGroupLayer.GAMEPLAY];
            if (!commonNode.collectables.ContainsKey(CodexName))
            {
                commonNode.collectables.Add(CodexName, true);
            }
        }

        LevelPickup levelpickup = new LevelPickup();
        // The type comes from the object's name, not from an enum.
        levelpickup.type = UnityObjectNameCache.GetName(this);
        levelpickup.name = CodexName;
        levelpickup.value = 0.0f;
        levelpickup.quantity = 1;
        
        Singleton<EventBus>.Instance.Send(new OnPickupAwardedEvent() { pickup = levelpickup });
    }

    IEnumerator PickupVFXAndDisable(float waitTime)
    {
        // change the vfx
        activeVFX.SetActive(false);
        pickUpVFX.SetActive(true);

        //trigger vfx
        SFXTrigger SFXSettings = RulesManager.Instance().GetByName<SFXTrigger>(pickUpSFXTrigger, true);
        if (SFXSettings != null)
        {
            Audio.AudioManager.Instance.QueueSFX(SFXSettings, Singleton<LevelManager>.Instance.MainPlayer.go.transform, null, SFXSettings.sfxAlterList);
        }

        // wait some amount of time before becoming disabled.  pause for vfx to play out
        yield return new WaitForSeconds(waitTime);

        // disable game object, work is done
        gameObject.SetActive(false);
    }

    //This is just here to make it easy to see in the editor
    public void OnDrawGizmos()
    {
        Gizmos.color = new UnityEngine.Color(1, 0, 1, 0.75F); // hot pink
        Gizmos.DrawSphere(transform.position, 1f);
        Gizmos.color = UnityEngine.Color.blue;
        Gizmos.DrawWireSphere(transform.position, 1f);
    }
}
