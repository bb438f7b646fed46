/*
 * Registers every tagged UI object in a static dictionary keyed by its GameObject name, so other
 * code can find all objects with a given name through GetElements. Objects that share a name share
 * one list.
 */
using System.Collections.Generic;
using UnityEngine;



/* An NGUI unit for tagging easy-access elements */
public class UIElementTag : MonoBehaviour
{	
	public static Dictionary<string, List<UIElementTag>> ExistingTags = new Dictionary<string, List<UIElementTag>>();
	
	public bool automaticallyDeactivateOnAwake;
	
	//=================================================================================================
	public void Awake()
	{
		if(!ExistingTags.ContainsKey(UnityObjectNameCache.GetName(this.gameObject)))
			ExistingTags.Add(UnityObjectNameCache.GetName(this.gameObject), new List<UIElementTag>());
		ExistingTags[UnityObjectNameCache.GetName(this.gameObject)].Add(this);
		
		// Deactivation follows registration, so hidden elements can still be found.
		if(this.automaticallyDeactivateOnAwake)
			this.gameObject.SetActive(false);
	}
	
	//=================================================================================================
	public void OnDestroy()
	{
		if(ExistingTags.ContainsKey(UnityObjectNameCache.GetName(this.gameObject))) ExistingTags[UnityObjectNameCache.GetName(this.gameObject)].Remove(this);
	}
	
	//=================================================================================================
	public static List<UIElementTag> GetElements(string ID)
	{
		// Returns the live list, which remains, possibly empty, after its objects are destroyed;
		// unknown names give null.
		if(ExistingTags.ContainsKey(ID))
			return ExistingTags[ID];
		return null;
	}
}
