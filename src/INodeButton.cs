/*
 * Base for a map node button: subclasses report a world position, render each mission state from a
 * Mission (complete, in progress, their selected variants, collect, disabled, hidden, cooldown)
 * and show a description.
 */
using UnityEngine;
using Rules;

public abstract class INodeButton : MonoBehaviour
{
    public string nodeName = string.Empty;
    
	public abstract Vector3 GetPosition();

    public abstract void SetComplete(Mission mission);
	public abstract void SetSelectedComplete(Mission mission);

	public abstract void SetInProgress(Mission mission);
	public abstract void SetSelectedInProgress(Mission mission);
	
	public abstract void SetCollect(Mission mission);

	public abstract void SetDisabled(Mission mission);

	public abstract void SetHidden(Mission mission);

	public abstract void SetCooldown(Mission mission);

	public abstract void SetDescription(string desc);	
}
