/*
 * Describes a supply cache and drives the UI panel that shows and opens it. SupplyCache holds the
 * cache type, the character level and a wargear description. Its Open method finds the matching
 * unopened cache of the active character and sends that cache's id on the event bus.
 * SupplyCacheModule fills in labels, sprites and effects for a cache in VisualSupplyCacheDetails.
 * OpenSupplyCache then blocks input, plays a sound and starts a coroutine that calls Open and
 * waits for an inventory server success event before invoking the registered callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalviNia;
using System.Linq;
using Rules;
using common;
using System;
using carnage.common.services.players;
using online.common.services.itemtx;

public class SupplyCache {
	public CarnTxUtil.SupplyCacheType m_CacheType;
	public int m_CharacterLevelWhenCacheIsObtained;
	public Wargear wargearDesc;

	public SupplyCache(CarnTxUtil.SupplyCacheType newCacheType, int charLevel, Wargear description) {
		m_CacheType = newCacheType;
		m_CharacterLevelWhenCacheIsObtained = charLevel;
		wargearDesc = description;
	}
	
	 public void Open(){
		// Takes the first unopened cache whose item definition maps to this wargear's id. Only
		// that instance id is sent; the opening itself is handled by whoever listens for the
		// event.
		long cacheInstanceId = CarnageOnlineManager.Instance.Client.GetActiveCharacterUnopenedSupplyCaches().Where(x => CarnTxUtil.GetWargearId(x.itemDef_id)==wargearDesc.id).FirstOrDefault().id;
		Singleton<EventBus>.Instance.Send( this, new SupplyCacheOpenedEventArgs(cacheInstanceId) );
	 }
	
	public string GetSupplyCacheName () {
		return LocManager.Instance.GetLocString(wargearDesc.locName.id);
	}
	
	/// <summary>
	/// Maps a cache type to a fixed id string. Unknown types get an error text instead of an
	/// exception.
	/// </summary>
	public static string GetNameIDFromType(CarnTxUtil.SupplyCacheType type){
		string nameID = string.Empty;
		switch (type){
			case CarnTxUtil.SupplyCacheType.mission:
				nameID = ("mission_supply_cache_id");
				break;
			case CarnTxUtil.SupplyCacheType.crude:
				nameID = ("crude_supply_cache_id");
				break;
			case CarnTxUtil.SupplyCacheType.superior:
				nameID = ("superior_supply_cache_id");
				break;
			case CarnTxUtil.SupplyCacheType.rare:
				nameID = ("rare_supply_cache_id");
				break;
			case CarnTxUtil.SupplyCacheType.epic:
				nameID = ("epic_supply_cache_id");
				break;
			case CarnTxUtil.SupplyCacheType.master:
				nameID = ("master_supply_cache_id");
				break;
			case CarnTxUtil.SupplyCacheType.bloodOre:
				nameID = ("bloodOreCache");
				break;
			default:
				nameID = ("Supply Cache Type Error");
				break;
		}
		return nameID;
	}
}

public class SupplyCacheModule : ModuleContext {
	public delegate void CacheOpened();
	/// <summary>
	/// Starts as an empty delegate so it can be invoked without a null check.
	/// VisualSupplyCacheDetails adds callbacks with +=, and this class never removes them.
	/// </summary>
	public CacheOpened OnCacheOpened = ()=>{};
	
	/// <summary>
	/// Set by the server event handler and polled by the opening coroutine. It is reset after each
	/// wait so the next opening waits again.
	/// </summary>
	private bool heardBackFromTheServer = false;

	private SupplyCache currentSupplyCache;
	
	public GameObject blockingOverlay;
	public UIKeyBinding backButton;


		
	 public void VisualSupplyCacheDetails(SupplyCache newSupplyCache, CacheOpened cacheOpenedCallback, Color rarityColor){
		if (newSupplyCache != null){
			currentSupplyCache = newSupplyCache;
			
			// Mission caches always use sprite index 2, whatever their rarity.
			int newSupplyCacheTypeIndex = GetCacheTypeIndex(newSupplyCache.wargearDesc.rarity);
			if (currentSupplyCache.m_CacheType == CarnTxUtil.SupplyCacheType.mission){
				newSupplyCacheTypeIndex = 2;
			}
			
			UILabel supplyCacheLabel = GetLabel("supply_cache_label");
			if(supplyCacheLabel != null){
				supplyCacheLabel.text = currentSupplyCache.GetSupplyCacheName();	
				supplyCacheLabel.color = rarityColor;
			}
			
			UISprite supplyCacheOpenedImage = GetSprite("supply_cache_opened_image");
			if(supplyCacheOpenedImage != null){
				// Sprite names are built from the index plus a letter: a for closed, b for opened
				// and c for the effects mask. For example, index 3 gives currencyBundle_cache_03b.
				// Blood ore caches use fixed names instead.
				string spriteOpenImage = "currencyBundle_cache_0" + newSupplyCacheTypeIndex.ToString() + "b";
				if (newSupplyCache.m_CacheType == CarnTxUtil.SupplyCacheType.bloodOre){
					spriteOpenImage = "currencyBundle_cache_blood_02b";
				}
				// The sprite changes only if the atlas has that name, so a missing name leaves the
				// previous sprite in place.
				if (supplyCacheOpenedImage.atlas.GetSprite(spriteOpenImage) != null){
					supplyCacheOpenedImage.spriteName = spriteOpenImage;
				}
			}
			
			UISprite supplyCacheClosedImage = GetSprite("supply_cache_closed_image");
			if(supplyCacheClosedImage != null){
				string spriteCloseImage = "currencyBundle_cache_0" + newSupplyCacheTypeIndex.ToString() + "a";
				if (newSupplyCache.m_CacheType == CarnTxUtil.SupplyCacheType.bloodOre){
					spriteCloseImage = "currencyBundle_cache_blood_02a";
				}
				if (supplyCacheClosedImage.atlas.GetSprite(spriteCloseImage) != null){
					supplyCacheClosedImage.spriteName = spriteCloseImage;
				}
				
			}
			
			UISprite supplyCacheClosedToOpenImage = GetSprite("supply_cache_closedToOpen_image");
			if(supplyCacheClosedToOpenImage != null){
				string spriteCloseImage = "currencyBundle_cache_0" + newSupplyCacheTypeIndex.ToString() + "a";
				if (newSupplyCache.m_CacheType == CarnTxUtil.SupplyCacheType.bloodOre){
					spriteCloseImage = "currencyBundle_cache_blood_02a";
				}
				if (supplyCacheClosedToOpenImage.atlas.GetSprite(spriteCloseImage) != null){
					supplyCacheClosedToOpenImage.spriteName = spriteCloseImage;
				}
			}
			
			UISprite supplyCacheVFXMask = GetSprite("supply_cache_vfx_mask");
			if(supplyCacheVFXMask != null){
				string spriteVFXMaskImage = "currencyBundle_cache_0" + newSupplyCacheTypeIndex.ToString() + "c";
				if (newSupplyCache.m_CacheType == CarnTxUtil.SupplyCacheType.bloodOre){
					spriteVFXMaskImage = "currencyBundle_cache_blood_02c";
				}
				if (supplyCacheVFXMask.atlas.GetSprite(spriteVFXMaskImage) != null){
					supplyCacheVFXMask.spriteName = spriteVFXMaskImage;
				}
			}			
			
			// Blood ore turns on the rarity-1 effect without turning the others off. Other caches
			// turn on only the effect whose number plus one equals the index, so index 3 enables
			// vfx_rarity_2.
			if (newSupplyCache.m_CacheType == CarnTxUtil.SupplyCacheType.bloodOre){
				GameObject supplyCacheVFXZeroElement = GetElement("vfx_rarity_1");
				supplyCacheVFXZeroElement.SetActive(true);
			} else {
				GameObject supplyCacheVFXZeroElement = GetElement("vfx_rarity_0");
				ShouldVFXbeActive(supplyCacheVFXZeroElement, 1, newSupplyCacheTypeIndex);
	
				GameObject supplyCacheVFXOneElement = GetElement("vfx_rarity_1");
				ShouldVFXbeActive(supplyCacheVFXOneElement, 2, newSupplyCacheTypeIndex);
				
				GameObject supplyCacheVFXTwoElement = GetElement("vfx_rarity_2");
				ShouldVFXbeActive(supplyCacheVFXTwoElement, 3, newSupplyCacheTypeIndex);
				
				GameObject supplyCacheVFXThreeElement = GetElement("vfx_rarity_3");
				ShouldVFXbeActive(supplyCacheVFXThreeElement, 4, newSupplyCacheTypeIndex);
				
				GameObject supplyCacheVFXFourElement = GetElement("vfx_rarity_4");
				ShouldVFXbeActive(supplyCacheVFXFourElement, 5, newSupplyCacheTypeIndex);
			}
		}
		
		OnCacheOpened += cacheOpenedCallback;

		GameObject openButton = GetElement("open_button");
		if(openButton != null){
			openButton.SetActive(true);		
		}
	}
	
	private void ShouldVFXbeActive(GameObject vfx, int vfxIndex, int cacheTypeIndex){
		if(vfx != null){
			if (vfxIndex == cacheTypeIndex){
			vfx.SetActive(true);
		} else {
			vfx.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The overlay, the back-button block and the gamepad block happen only when blockingOverlay is
	/// assigned, and nothing in this class turns them back off.
	/// </summary>
	public void OpenSupplyCache(){
		if(blockingOverlay != null){
			blockingOverlay.SetActive(true);
			backButton.enabled = false;

			if (GamepadManager.Instance != null) {
				GamepadManager.Instance.DisableGamepad();
			}
		}
		
		Singleton<OnboardingManager>.Instance.RunOpenSupplyCacheEvent();

		SFXTrigger newSFXtrigger = RulesManager.Instance().GetByName<SFXTrigger>("aud_ui_genericChestOpen_v1");
		Singleton<Audio.AudioManager>.Instance.PlaySFX(newSFXtrigger, null);

		GameObject openButton = GetElement("open_button");
		if(openButton != null){
			openButton.SetActive(false);		
		}
		
		// Without a cache shown first there is no opening sequence, but the open button is still
		// hidden and the inventory flag is still set.
		if (currentSupplyCache != null){
			Singleton<EventBus>.Instance.Send<OnSupplyCacheOpening>(new OnSupplyCacheOpening());
			StartCoroutine (SupplyCacheOpening());
		}
		
		InventoryScreen.openCache = true; 
	}
	
	private IEnumerator SupplyCacheOpening(){
		GameObject supplyCacheOpenedImage = GetElement("supply_cache_opened");
		if(supplyCacheOpenedImage != null){
			supplyCacheOpenedImage.SetActive(true);
		}
		// The opened image appears first. The closed image is hidden 1.25 s later, and only then
		// is the open request sent.
		yield return new WaitForSeconds(1.25f);

		GameObject supplyCacheClosedImage = GetElement("supply_cache_closed");
		if(supplyCacheClosedImage != null){
			supplyCacheClosedImage.SetActive(false);
		}
		
		currentSupplyCache.Open();
		
		Singleton<EventBus>.Instance.AddListener<InventoryScreenServerCallSuccessEvent>( OnHeardBackFromServer );
		// The flag is checked every 0.25 s with no time limit, so OnCacheOpened runs only after a
		// success event arrives.
		while(!heardBackFromTheServer){
			yield return new WaitForSeconds(0.25f);
		}
		heardBackFromTheServer = false; // once we have heard back from the server we need to set it back to false so sbusequent returns will work.
		OnCacheOpened();
	}

	private void OnHeardBackFromServer( object sender, InventoryScreenServerCallSuccessEvent args ) {
		heardBackFromTheServer = true;
		// The handler removes itself after the first event, so each opening listens only once.
		Singleton<EventBus>.Instance.RemoveListener<InventoryScreenServerCallSuccessEvent>( OnHeardBackFromServer );
	}
	
	/// <summary>
	/// Rarity 0 maps to 1 and rarity 7 maps to 5. Any other value is used unchanged, so rarity 3
	/// gives index 3.
	/// </summary>
	private int GetCacheTypeIndex(int rarity){
		switch (rarity){
		case 0:
			return 1;
			
		case 7:
			return 5;
			
		default :
			return rarity;
		}
	}
}
