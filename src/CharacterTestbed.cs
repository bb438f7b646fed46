/*
 * Lets gear on the player's inventory model be changed by editing string fields. Start reads the
 * model's equipment list, looks each item up in the rules data and files its name by its first
 * slot into both a private current field and the matching public field. It then rebuilds the
 * combined model and places it at the origin, turned to face back toward the camera. Each frame
 * Update compares each public field with its current partner and calls SwapGear when they differ.
 * SwapGear writes the new name back through its ref parameter, so the pair matches again.
 */
using System;
using UnityEngine;
using Rules;

public class CharacterTestbed : ScreenContext
{
    GameObject m_playerModel;
    ComponentAccessor playerModelca;

    /// <summary>
    /// Each slot has a private field holding what is equipped and a public field holding what is
    /// wanted; Update swaps gear whenever the two differ.
    /// </summary>
    private string currentHead;
    public string head;

    private string currentUpperBody;
    public string upperBody;

    private string currentLowerBody;
    public string lowerBody;

    private string currentOffhandWeapon;
    public string offhandWeapon;

    private string currentMainhandWeapon;
    public string mainhandWeapon;

    private string currentAccessory;
    public string accessory;

    private string currentCompanion;
    public string companion;
    

    private WargearManager m_playerWargearManager;

    public override void Start()
    {
        base.Start();

        m_playerModel = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go;
        playerModelca = ComponentAccessor.GetAccessor(m_playerModel);

        m_playerWargearManager = m_playerModel.GetComponent<WargearManager>();
        // Each name in this list is looked up below as a Wargear and filed by the slot it
        // occupies.
        String[] currentGear = m_playerWargearManager.EquipmentModule.GetEquipmentList() as string[];

        for (int i=0; i<currentGear.Length; i++)
        {
            var wargear = RulesManager.Instance().GetByName(currentGear[i], typeof(Wargear)) as Wargear;
            
            // Only the first entry in the item's slot list decides where it is filed; an item
            // listing several slots lands in the first one.
            switch(wargear.slots[0].slot)
            {
                case "Mainhand":
                    currentMainhandWeapon = currentGear[i];
                    // Setting the public field to the same name keeps Update from seeing a change
                    // until someone edits the public field.
                    mainhandWeapon = currentMainhandWeapon;
                    break;
                case "Offhand":
                    currentOffhandWeapon = currentGear[i];
                    offhandWeapon = currentOffhandWeapon;
                    break; 
                case "Head":
                    currentHead = currentGear[i];
                    head = currentHead;
                    break; 
                case "ArmorUpper":
                    currentUpperBody = currentGear[i];
                    upperBody = currentUpperBody;
                    break; 
                case "ArmorLower":
                    currentLowerBody = currentGear[i];
                    lowerBody = currentLowerBody;
                    break; 
                case "Accessory":
                    currentAccessory = currentGear[i];
                    accessory = currentAccessory;
                    break; 
                case "Companion":
                    currentCompanion = currentGear[i];
                    companion = currentCompanion;
                    break;
                default:
                    // Items whose first slot is not one of these seven names are logged and left
                    // out of every field.
                    GARLETORDebug.LogError("What slot is this item in : " + currentGear[i]);
                    break;
            }
        }

        // The combined model is rebuilt once, after every listed item has been filed.
        playerModelca.characterManager.BuildCombinedModel();

        m_playerModel.transform.position = Vector3.zero;
        Vector3 cameraDir = Camera.main.transform.forward;
        // Turning the camera's forward vector 180 degrees about Y makes the model face the camera;
        // a camera looking along (0,0,1) gives the model a forward of (0,0,-1).
        Vector3 newCamRot = Quaternion.Euler(0, 180, 0) * cameraDir;
        m_playerModel.transform.forward = newCamRot;
        m_playerModel.SetActive(true);
    }

    public void SwapGear(ref string oldgear, string newgear)
    {
        // A slot that held nothing at Start has no old item to compare against, so no swap happens
        // for it.
        if(String.IsNullOrEmpty(oldgear))
            return;

        Wargear currentWargear = RulesManager.Instance().GetByName(oldgear, typeof(Wargear)) as Wargear;
        Wargear newWargear = RulesManager.Instance().GetByName(newgear, typeof(Wargear)) as Wargear;

        // If either name is unknown to the rules data, nothing changes and the current field keeps
        // its old value.
        if(newWargear == null || currentWargear == null)
            return;

        // The swap only goes ahead when both items share a first slot; otherwise the current field
        // stays as it was, so Update calls again on the next frame.
        if(newWargear.slots[0].slot == currentWargear.slots[0].slot)
        {
            m_playerWargearManager.EquipmentModule.Equip(newWargear.name, 0, new AugmentorInstance[0]);
            // Writing through the ref parameter updates the caller's current field, so the check
            // in Update stops firing for this slot.
            oldgear = newgear;

            playerModelca.characterManager.BuildCombinedModel();
        }

    }


    private void Update()
    {  
        // The six checks run in this order each frame; an empty public field is ignored rather
        // than treated as removing gear.
        if(!String.IsNullOrEmpty(head) && !head.Equals(currentHead))
        {
            SwapGear(ref currentHead, head);           
        }

        if(!String.IsNullOrEmpty(upperBody) && !upperBody.Equals(currentUpperBody))
        {
            SwapGear(ref currentUpperBody, upperBody);          
        }

        if(!String.IsNullOrEmpty(lowerBody) && !lowerBody.Equals(currentLowerBody))
        {
            SwapGear(ref currentLowerBody, lowerBody);          
        }

        if(!String.IsNullOrEmpty(accessory) && !accessory.Equals(currentAccessory))
        {
            SwapGear(ref currentAccessory, accessory);          
        }

        if(!String.IsNullOrEmpty(offhandWeapon) && !offhandWeapon.Equals(currentOffhandWeapon))
        {
            SwapGear(ref currentOffhandWeapon, offhandWeapon);          
        }   

        if(!String.IsNullOrEmpty(mainhandWeapon) && !mainhandWeapon.Equals(currentMainhandWeapon))
        {
            SwapGear(ref currentMainhandWeapon, mainhandWeapon);          
        }   

    }

    
}
