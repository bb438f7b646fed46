using UnityEngine;
using System.Collections.Generic;

using Rules;

public class SceneNode : CommonSceneNode
{
	#region Game Logic Methods

	/// <summary>
	/// Place the character on a platform inside next platform if there is a next node inside
	/// </summary>
	/// <param name="character">Player character.</param>
	public override void AttachCharacter(GameObject character)
	{
		OnCharacterLand(null, character);
	}

	public override void OnCharacterLand(PlatformCollider collider, GameObject other)
	{
		MovementController mcntr = other.GetComponent<MovementController>();

		// this is the main entry point for player entering a new scene node
		// in player's update, it is checked that it has reached the spline end
		// when this point is hit, it will set up next scene node
		if (mcntr != null)
		{
			List<Transform> nodes = new List<Transform>();
			int laneIndex = 0;

			Spline mainSpline = m_laneData[laneIndex].splinePath;

			List<Spline> splines = new List<Spline>();
			if ((m_prev != null) && (laneIndex < m_prev.GetLaneCount()))
			{
				LaneData laneData = m_prev.GetLaneData(laneIndex);
				if (laneData != null)
				{
					splines.Add(laneData.splinePath);
				}
			}

			if (mainSpline != null)
			{
				splines.Add(mainSpline);
			}

			if ((m_next != null) && (laneIndex < m_next.GetLaneCount()))
			{
				LaneData laneData = m_next.GetLaneData(laneIndex);
				if (laneData != null)
				{
					splines.Add(laneData.splinePath);
				}
			}

			// work out a continuous path from the splines
			for (int index = 0; index < splines.Count; index ++)
			{
				Spline spline = splines[index];
				
				// assume all three splines are always there, but duplicate control
				// points are filtered out
				for (int i = 0; i < spline.m_controlPoints.Length; i ++)
				{
					if ((nodes.Count == 0) || 
					    (nodes[nodes.Count - 1].position != spline.m_controlPoints[i].position))
					{
						nodes.Add(spline.m_controlPoints[i]);
					}
				}
			}

			mcntr.m_sceneNode = this;
			mcntr.m_currentLaneID = laneIndex;

			mcntr.SetSplinePath(mainSpline, nodes.ToArray());
			mcntr.SceneNodeSet();
		}	
	}
	#endregion
}
