/*
 * Lets a gamepad user equip an inventory item by pressing it. The first press only marks the item
 * as showing pressed, and losing selection clears that mark. A later press sends the item through
 * its InventoryDragDropItem to the drop container of its wargear's first slot.
 */
using System.Collections;
using UnityEngine;

public class EquipOnPress : MonoBehaviour
{
    private bool                    m_isDisplayingPressed;
    private const int               m_animationFramesCount = 10;
    private UIGamepadNavigation     m_gamepadNavigation;

    private void Awake()
    {
        m_isDisplayingPressed = false;

    }

    private void Start()
    {
        m_gamepadNavigation = ScreenManager.Instance.MainUICamera.gameObject.GetComponent<UIGamepadNavigation>();
    }

    void OnSelect(bool selected)
    {
        if (selected == false)
        {
            m_isDisplayingPressed = false;
        }
    }

    void OnPress(bool isPressed) 
    {
        // With no gamepad counted, presses are ignored entirely.
        if (0 == GamepadManager.Instance.PadCount())
        {
            return;
        }

        // Equipping needs two presses. The first press down sets the flag and returns. The release
        // then gets past this check but fails the isPressed test below. The next press down equips
        // the item.
        if (!m_isDisplayingPressed)
        {
            m_isDisplayingPressed = true;
            return;
        }

        InventoryItemModule m_module = GetComponent<InventoryItemModule>();

        // Only items whose current slot is named "Inventory" are sent on; an item with several
        // wargear slots goes to the handler of the first one.
        if( m_module.GetCurrentSlot().GetSlotName().Equals("Inventory") && m_isDisplayingPressed && isPressed )
        {
            var wargear = m_module.Item.GetWargear();
            TalviNia.InventoryComponentHandler handler = TalviNia.InventoryComponentHandler.GetHandle( wargear.slots[0].slot );
 
            InventoryDragDropItem drag = GetComponent<InventoryDragDropItem>();
            drag.SendToTargetContainer(handler.gameObject.GetComponentInChildren<UIDragDropContainer>() );
        }
    }

    private IEnumerator DragToEquipAnimation()
    {
        // Gamepad navigation events stay muted until the loop below ends.
        m_gamepadNavigation.MuteEvents = true;

        Vector3 targetPosition  = CharacterRotationArea.Instance.gameObject.transform.position;
        Vector3 ownPosition     = gameObject.transform.position;

        Vector3 direction       = targetPosition - ownPosition;
        // z is zeroed, so distances and the step lie in the screen plane; each step is one tenth
        // of the distance, so the slide lasts about ten frames.
        direction.z             = 0f;
        float distanceToDrag    = direction.magnitude;

        float distanceToDragPerFrame    = distanceToDrag / m_animationFramesCount;

        Vector3 step = direction.normalized;
        step *= distanceToDragPerFrame;

        while (true)
        {
            Vector3 newPosition = gameObject.transform.position;
            newPosition         += step;

            gameObject.transform.position = newPosition;

            Vector3 newDirection    = targetPosition - newPosition;
            newDirection.z          = 0f;
            float newDistance       = newDirection.magnitude;

            Vector3 nextDirection   = targetPosition - (newPosition + step);
            nextDirection.z         = 0f;
            float nextDistance      = nextDirection.magnitude;

            // The loop stops at the frame closest to the target. For example, at 100 units with
            // steps of 10, after ten frames the distance is about 0 and the next step would make
            // it 10.
            if (nextDistance > newDistance)
            {
                // To finish the drop, the selected object is fed to ProcessTouch as a controller
                // touch being released. Touch and key state are then cleared so no touch lingers.
                UICamera.currentScheme  = UICamera.ControlScheme.Controller;

                UICamera.currentTouch.last      = UICamera.currentTouch.current;
                UICamera.currentTouch.current   = UICamera.selectedObject;

                
                ScreenManager.Instance.MainUICamera.ProcessTouch(false, true);
                                
                UICamera.currentTouch.last  = null;
                UICamera.currentTouch       = null;
                UICamera.currentKey         = KeyCode.None;

                UIGamepadAreaKeyNavigation aux = gameObject.GetComponent<UIGamepadAreaKeyNavigation>();

                if (aux != null)
                {
                    aux.ShouldUpdateGamepadArea = true;
                }

                break;
            }

            yield return null;
        }
        m_gamepadNavigation.MuteEvents = false;
    }
}
