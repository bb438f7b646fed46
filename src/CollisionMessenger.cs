/*
 * Relays this object's trigger enter, stay and exit events as CollisionMessageData to an optional
 * EntityController on the same object and to an optional receiver object. Trigger colliders and
 * the creator object are ignored. Start reads the creator from ObjectDescription unless
 * OverrideCreator has already been called, so an override made before Start survives it. Each
 * handler builds a fresh message, wraps it in a Hashtable for the controller, and sends it to the
 * receiver as "CollisionMessage".
 */
using UnityEngine;

public class CollisionMessenger : MonoBehaviour
{
    /// <summary>
    /// Payload shared by both delivery paths; message names the event kind as OnCollisionEnter,
    /// OnCollisionStay or OnCollisionExit.
    /// </summary>
    public class CollisionMessageData
    {
        public GameObject collider;
        public GameObject messenger;
        public string message;
        public Vector3 collisionPoint;
    }

    public GameObject m_messageReceiver;

    private EntityController m_entityController;
    private GameObject m_creator;
    /// <summary>
    /// Set by OverrideCreator so that Start won't replace the chosen creator with
    /// ObjectDescription.Creator.
    /// </summary>
    private bool m_creatorOverridden;
    
    public void Start()
    {
        m_entityController = GetComponent<EntityController>();

        ObjectDescription objectDescription = GetComponent<ObjectDescription>();
        if(objectDescription != null && !m_creatorOverridden)
		{
			m_creator = objectDescription.Creator;
		}
	}

    /// <summary>
    /// Changes which object is ignored, and wins whether it is called before or after Start.
    /// </summary>
    public void OverrideCreator(GameObject newCreator)
    {
        m_creator = newCreator;
        m_creatorOverridden = true;
    }

    public void OnTriggerEnter(Collider collider)
    {
        // Only non-trigger colliders that are not the creator produce messages.
        if(collider.isTrigger == true || collider.gameObject == m_creator)
        {
            return;
        }

        CollisionMessageData message = new CollisionMessageData();
        message.messenger = this.gameObject;
        message.message = "OnCollisionEnter";
        message.collider = collider.gameObject;

        if (m_entityController != null)
        {
            // The controller receives the message under the ENTITY_DATA_COLLISION_MESSAGE key.
            System.Collections.Hashtable uoData = new System.Collections.Hashtable();
            uoData[EntityEventData.ENTITY_DATA_COLLISION_MESSAGE] = message;
            m_entityController.OnEnterCollision(uoData);
        }

        // send message  
        if(m_messageReceiver != null)
		{
			// DontRequireReceiver means a receiver without a CollisionMessage method raises no
			// error.
			m_messageReceiver.SendMessage("CollisionMessage", message, SendMessageOptions.DontRequireReceiver);
		}
	}
    
    /// <summary>
    /// Runs on every physics step while the collider stays inside, allocating a new message and
    /// table each time.
    /// </summary>
    public void OnTriggerStay(Collider collider)
    {
        if (collider.isTrigger == true || collider.gameObject == m_creator)
        {
            return;
        }

        CollisionMessageData message = new CollisionMessageData();
        message.messenger = this.gameObject;
        message.message = "OnCollisionStay";
        message.collider = collider.gameObject;

        if (m_entityController != null)
        {
            System.Collections.Hashtable uoData = new System.Collections.Hashtable();
            uoData[EntityEventData.ENTITY_DATA_COLLISION_MESSAGE] = message;
            m_entityController.OnStayCollision(uoData);
        }

        // send message  
        if (m_messageReceiver != null)
        {
            m_messageReceiver.SendMessage("CollisionMessage", message, SendMessageOptions.DontRequireReceiver);
        }
    }

     
    public void OnTriggerExit(Collider collider)
    {
        if (collider.isTrigger == true || collider.gameObject == m_creator)
        {
            return;
        }

        CollisionMessageData message = new CollisionMessageData();
        message.messenger = this.gameObject;
        message.message = "OnCollisionExit";
        message.collider = collider.gameObject;

        if (m_entityController != null)
        {
            System.Collections.Hashtable uoData = new System.Collections.Hashtable();
            uoData[EntityEventData.ENTITY_DATA_COLLISION_MESSAGE] = message;
            m_entityController.OnExitCollision(uoData);
        }

        // send message  
        if(m_messageReceiver != null)
		{
			m_messageReceiver.SendMessage("CollisionMessage", message, SendMessageOptions.DontRequireReceiver);
		}
    }
}
