using UnityEngine;

/// <summary>
/// This channels mouse input into character rotation
/// </summary>
public class CharacterRotationArea : MonoBehaviour
{
	public static CharacterRotationArea Instance = null;

	/// <summary>
	/// determines how mouse delta translates into rotation values. Use larger numbers to create quicker rotation.
	/// </summary>
	public float dragScaler = 1.0f;

	/// <summary>
	/// Controller button management
	/// </summary>
	public ControllerButtons rotateLeftButton = ControllerButtons.None;
	public ControllerButtons rotateRightButton = ControllerButtons.None;
	public ControllerAnalogs rotateLeftAxis = ControllerAnalogs.None;
	public ControllerAnalogs rotateRightAxis = ControllerAnalogs.None;
	
	public float controllerAcceleration = 10.0f;

	Vector3 m_characterEulerRotation;
	Transform m_characterTransform;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (GamepadManager.Instance.PadCount() > 0)
		{
			// Buttons win over axes; each pair is only used when both of its sides are assigned.
			if (rotateLeftButton != ControllerButtons.None && rotateRightButton != ControllerButtons.None)
			{
				if( GamepadManager.Instance.isDown(rotateLeftButton) ) {
					// A digital press turns one unit per frame, scaled by dragScaler.
					OnDrag( -Vector2.right );
				}
				else if( GamepadManager.Instance.isDown(rotateRightButton) ) {
					OnDrag( Vector2.right );
				}
			}
			else if (rotateLeftAxis != ControllerAnalogs.None && rotateRightAxis != ControllerAnalogs.None)
			{
				Vector2 v = Vector2.zero;
				// Right axis minus left axis gives a signed turn; equal input on both sides
				// cancels out.
				v.x = GamepadManager.Instance.getAnalog(rotateRightAxis) - GamepadManager.Instance.getAnalog(rotateLeftAxis);

				OnDrag (controllerAcceleration * v); 
			}

		}

	}
	
	/// <summary>
	/// attached to the collider for this gameobject, using On Drag Event Delegate
	/// </summary>
	public void OnDrag(Vector2 delta)
	{
		// The character is looked up lazily, since it may not exist yet when this component wakes.
		if (m_characterTransform == null)
		{
			m_characterTransform = GameManager.Instance.SessionData.InventoryPlayerObject.go.transform;
		}

		if (m_characterTransform)
		{
			m_characterEulerRotation = m_characterTransform.localRotation.eulerAngles;
			// Only yaw changes, so the character spins in place about its vertical axis.
			m_characterEulerRotation.y += delta.x * dragScaler;
			m_characterTransform.localRotation = Quaternion.Euler(m_characterEulerRotation);
		}
	}

	/// <summary>
	/// attached to the collider for this gameobject, using On Press Event Delegate
	/// </summary>
	public void OnPress( bool isDown )
	{
		if (isDown) {
			EventBus.Instance.Send<SelectInventoryCharacterEventArgs>(new SelectInventoryCharacterEventArgs());
		}
	}
}
