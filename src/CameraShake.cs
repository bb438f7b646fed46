/*
 * Nudges a camera position each frame along the camera's right and up axes by two sine waves, with
 * amplitudes and speeds read as modifiers from the target's RulesMixin. The wave phases live in
 * the instance and carry over between calls, advancing by random steps, so one instance keeps one
 * shake going.
 */
using UnityEngine;

using Rules;

public class CameraShake
{
	// Constants
	private const float m_floatZero = 0.001f;

	private Camera cameraTarget;
	/// <summary>
	/// The phases start apart, so the horizontal and vertical offsets are out of step from the
	/// first frame.
	/// </summary>
	private float m_VertPosSinWavePosition = 0.0f;
	private float m_HorizPosSinWavePosition = 25.0f;
	/// <summary>
	/// Bounds of the random phase step, before scaling by speed and deltaTime.
	/// </summary>
	private float m_StepSizeMax = 80.0f;
	private float m_StepSizeMin = 5.0f;

	public CameraShake( Camera camTarget )
	{
		cameraTarget = camTarget;
	}

	public void ApplyCameraShake( ref Vector3 camPosition, GameObject go_Target )
	{
		// The position is left unchanged for a null target, one without a RulesHandle, or a null
		// mixin.
		if( go_Target != null )
		{
			RulesMixin ourRulesMixin = null;
			RulesHandle sourceRulesHandle = go_Target.GetComponent<RulesHandle> ();
			if( sourceRulesHandle != null )
			{
				ourRulesMixin = sourceRulesHandle.RulesMixin;
			}
			else
				return;

			if( ourRulesMixin != null )
			{
				float horizShakeAmp = ourRulesMixin.GetModifier( ModifierType.CameraHorizontalShakeAmp );
				float vertShakeAmp = ourRulesMixin.GetModifier( ModifierType.CameraVerticalShakeAmp );
				float horizShakeSpeed = ourRulesMixin.GetModifier( ModifierType.CameraHorizontalShakeSpeed );
				float vertShakeSpeed = ourRulesMixin.GetModifier( ModifierType.CameraVerticalShakeSpeed ); 

				// When both amplitudes are below the threshold, including negative ones, nothing
				// moves and the phases stay put.
				if( horizShakeAmp >= m_floatZero || vertShakeAmp >= m_floatZero )
				{
					// Apply horizontal shake
					camPosition = camPosition + Mathf.Sin( 0.017453292f * m_HorizPosSinWavePosition ) * horizShakeAmp * Time.deltaTime * cameraTarget.transform.right;

					// Apply vertical shake
					camPosition = camPosition + Mathf.Sin( 0.017453292f * m_VertPosSinWavePosition ) * vertShakeAmp * Time.deltaTime * cameraTarget.transform.up;

					// Update sine positions
					m_HorizPosSinWavePosition += Random.Range( m_StepSizeMin, m_StepSizeMax ) * horizShakeSpeed * Time.deltaTime;
					// For example, a random step of 40 at speed 2 and deltaTime 0.02 advances the
					// phase by 1.6.
					m_VertPosSinWavePosition += Random.Range( m_StepSizeMin, m_StepSizeMax ) * vertShakeSpeed * Time.deltaTime;

				}
			}
		}
	}
}
