/*
 * Runs once on entering: it gives the controller the first active gameplay scene node if a level
 * manager exists, then finishes immediately.
 */
using UnityEngine;

public class MovementSetup : MovementBehaviour
{
	public override void OnEnterBehaviour(CommonMovementController controller)
	{
		base.OnEnterBehaviour(controller);

		if (LevelManager.Instance != null)
		{
			CommonSceneNode node = LevelManager.Instance.GetFirstActiveSceneNode(Rules.PrefabGroupLayer.GAMEPLAY);
			m_controller.m_sceneNode = (SceneNode)node;
		}

		OnBehaviourFinish();
	}
}
