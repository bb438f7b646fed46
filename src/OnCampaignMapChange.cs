/*
 * Event payload carrying the new CampaignMap when the campaign map changes.
 */
using UnityEngine;
using System;
using Rules;

public class OnCampaignMapChange : EventArgs
{
	public CampaignMap NewMap;
}
