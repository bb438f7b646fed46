/*
 * On start, sets the UI root's manual height to m_desiredWidth scaled by screen height over width,
 * e.g. 1280 on a 1920x1080 screen gives 720.
 */
using UnityEngine;

public class CampaignUICamera : MonoBehaviour 
{
	public UIRoot m_uiRoot;
	public float m_desiredWidth;
	public void Start()
	{
		if(m_uiRoot != null)
		{
			m_uiRoot.manualHeight = (int)((float)Screen.height / (float)Screen.width * m_desiredWidth);
		}
	}
}
