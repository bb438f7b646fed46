/*
 * Serialized settings for one campaign spline section: position and color adjustment flags, a link
 * to the next section, and node and dotted-path object arrays.
 */
using UnityEngine;

public class CampaignSection : Spline 
{
	public bool m_adjustPositions = true;
	public bool m_adjustColor = false;
	public Color m_sectionColor = Color.white;
	public CampaignSection m_nextSection;
	//node fields
	public bool m_createDottedPath = false;
	public GameObject[] m_nodes = new GameObject[0];
	public int m_dotsPerInterval = 3;
	public GameObject m_dottedPathNodePrefab;
	public GameObject[] m_dottedPath = new GameObject[0];
	//path fields
	public bool m_updateNodes = false;
}
