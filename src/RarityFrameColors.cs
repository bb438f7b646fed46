/*
 * Maps a rarity number to a name color and a frame color set on a prefab. On first use, the static
 * Instance loads the RarityFrameColors prefab from the asset manager, instantiates it and keeps
 * its component for later calls.
 */
using System;
using UnityEngine;

public class RarityFrameColors : MonoBehaviour
{
	[Serializable]
	public class ColorEntry
	{
		public string ID;

		public Color color;
	}

	private static RarityFrameColors instance = null;

	/// <summary>
	/// The prefab's serialized entries decide the real lengths of these arrays.
	/// </summary>
	public ColorEntry[] nameColorEntries = new ColorEntry[3];

	public ColorEntry[] frameColorEntries = new ColorEntry[3];

	public static RarityFrameColors Instance
	{
		get
		{
			if (instance == null)
			{
				UnityEngine.Object asset = Singleton<AssetManager>.Instance.GetAsset("RarityFrameColors", "Prefabs/");
				GameObject colorsObject = UnityEngine.Object.Instantiate(asset) as GameObject;
				instance = colorsObject.GetComponent<RarityFrameColors>();
			}
			return instance;
		}
	}

	public Color GetNameColor(int rarity)
	{
		// Rarity is 1-based: rarity 1 reads entry 0 and rarity 3 reads entry 2. A rarity of 0 or
		// below clamps to entry 0.
		int index = Math.Max(0, rarity - 1);
		if (rarity == 7)
		{
			// Rarity 7 reads entry 4 directly and bypasses the rarity-minus-one mapping.
			return nameColorEntries[4].color;
		}
		if (index >= nameColorEntries.Length)
		{
			GARLETORDebug.LogError("RarityFrameColors was requested a rarity that doesn't exist/can't be mapped. Rarity submitted: " + rarity);
		}
		return nameColorEntries[index].color;
	}

	public Color GetFrameColor(int rarity)
	{
		// Uses the same 1-based mapping as the name colors, with no special case for rarity 7.
		int index = Math.Max(0, rarity - 1);
		if (index >= frameColorEntries.Length)
		{
			GARLETORDebug.LogError("RarityFrameColors was asked for a bad rarity value of: " + index);
		}
		return frameColorEntries[index].color;
	}
}
