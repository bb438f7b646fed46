/*
 * Looks up the rules ObjectDesc named by rulesObjectName once, in Awake, and exposes it as
 * read-only.
 */
using Rules;
using UnityEngine;

public class RulesObject : MonoBehaviour
{
	public string rulesObjectName;

	private ObjectDesc objectDesc;

	public ObjectDesc ObjectDesc
	{
		get
		{
			return objectDesc;
		}
	}

	public void Awake()
	{
		// The name must be set before Awake, because later changes are not looked up again.
		objectDesc = RulesManager.instance.GetByName<ObjectDesc>(rulesObjectName, true);
	}
}
