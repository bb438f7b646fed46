/*
 * Extension helpers for item, player and client data: they parse digit strings, look up codex
 * entries on a player, turn an item instance's JSON metadata string into an object and back,
 * resolve wargear and augmentor rule definitions from an item def id, and copy user fields from
 * the login response. The level helpers depend on the metadata helpers. IncrementMaxLevel
 * deserializes the metadata, changes it and serializes it back into the item's meta string.
 */
using carnage.client;
using carnage.common.services.carnquest;
using carnage.common.services.players;
using Rules;
using System;
using System.Linq;
using common.x;
using common.x.tinyjson;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services;
using online.common.services.itemtx;
using UnityEngine;

public static class CarnageClientExtensions
{
	/// <summary>
	/// Each character maps to one element by position, and any non-digit stays 0, so "4a2" gives
	/// [4, 0, 2] and "-1" gives [0, 1]; a null or empty string gives an empty array.
	/// </summary>
	public static int[] ToIntegerArray(this string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return new int[0];
		}

		int[] intArray = new int[str.Length];
		for (int i = 0; i < str.Length; i++)
		{
			int result = 0;
			bool parsed = int.TryParse(str[i].ToString(), out result);
			if (parsed)
			{
				intArray[i] = result;
			}
		}
		return intArray;
	}
	
	public static CodexEntry GetCodexEntry(this Player ply, string entryName)
	{
		if (ply.Codex != null)
		{
			// Array.Find returns the first entry whose name matches, or null when none does; a
			// player with a null Codex also gets null.
			return Array.Find(ply.Codex, codex => codex.name == entryName);
		}
		
		return null;
	}
	
	public static bool IsCodexUnlocked(this Player ply, string entryName)
	{
		CodexEntry entry = GetCodexEntry(ply, entryName);
		
		if (null != entry)
		{
			// Both Unlocked and Read count as unlocked; a missing entry counts as locked.
			return entry.state != CodexEntry.State.Locked;
		}
		
		return false;
	}
	
	public static bool IsCodexViewed(this Player ply, string entryName)
	{
		CodexEntry entry = GetCodexEntry(ply, entryName);
		
		if (null != entry)
		{
			// Only the Read state counts as viewed, so an Unlocked entry returns false here.
			return entry.state == CodexEntry.State.Read;
		}
		
		return false;
	}

	public static ItemInstanceMetadata GetMetaData(this ItemInstanceDTO itemInstance)
	{
		return Json.FromJson<ItemInstanceMetadata>(itemInstance.meta);
	}

	public static void SetMetaData(this ItemInstanceDTO itemInstance, ItemInstanceMetadata meta)
	{
		itemInstance.meta = Json.ToJson(meta);
	}

	public static Wargear GetWargear(this ItemInstanceDTO dto)
	{
		if (CarnTxUtil.IsTxIdWargear(dto.itemDef_id))
		{
			return RulesManager.instance.GetByID<Wargear>(CarnTxUtil.GetWargearId(dto.itemDef_id), true);
		}
		return null;
	}

	public static AugmentorInstance CreateAugmentorInstance(this ItemInstanceDTO dto)
	{
		if (CarnTxUtil.IsTxIdAugmentor(dto.itemDef_id))
		{
			return new AugmentorInstance
			(
				RulesManager.Instance().GetByID<Rules.Augmentor>(CarnTxUtil.GetAugmentorId(dto.itemDef_id), true),
				dto.level
			);
		}
		return null;
	}

	public static int GetMaxLevel(this ItemInstanceDTO dto)
	{
		return dto.GetMetaData().maxLvl;
	}
	
	/// <summary>
	/// Works on a fresh copy of the metadata and stores it again, so the change persists only
	/// through SetMetaData; for example maxLvl 5 with num 2 becomes 7 in the JSON.
	/// </summary>
	public static void IncrementMaxLevel(this ItemInstanceDTO dto, int num)
	{
		var meta = dto.GetMetaData();
		meta.maxLvl += num;
		dto.SetMetaData(meta);
	}
	
	public static UserInfo GetUserInfo(this CarnageClient client)
	{
		// Dereferences loginResponse.user, so a login must have filled the response before this is
		// called.
		var userInfo = client.AccountsClient.loginResponse;
		return new UserInfo
		{
			id = userInfo.user.id,
			displayName = userInfo.user.displayName,
			avatar = userInfo.user.avatar,
			meta = userInfo.user.meta
		};

	}
	
		
	public static XHashSet<long> GetTags(this ItemSlotDTO dto)
	{
		return new XHashSet<long>(dto.itemDefTagsAllowed.Select(x => (long)x));
	}
    /// <summary>
    /// True when at least one tag the slot allows is in the given set; a slot with no allowed tags
    /// always returns false.
    /// </summary>
    public static bool CompareTags(this ItemSlotDTO dto, XHashSet<long> tags)
	{
		return dto.GetTags().Any(tags.Contains);
	}


}
