/*
 * Moves registered objects under a second camera and back. Activate enables m_to's camera and UI
 * camera, disables m_from's UI camera, and reparents each registered object under m_to's camera.
 * Deactivate reverses the cameras and restores each object's parent and layer as recorded. The
 * recording happens once, when the object is registered.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class CullingCamera : MonoBehaviour
{
    public class CulledObjectData
    {
        public Transform parent;
        public int layer;
        public UIWidget[] widgets;
    }

    public CullingData           m_from            = new CullingData();
    public CullingData           m_to              = new CullingData();

    Dictionary<GameObject, CulledObjectData>    m_culledObjects   = new Dictionary<GameObject, CulledObjectData>();

    public void Awake()
    {
        Deactivate();
    }

    public void Activate()
    {
        m_to.camera.enabled     = true;
        m_to.uiCamera.enabled   = true;
        m_from.uiCamera.enabled = false;

        foreach(GameObject obj in m_culledObjects.Keys)
        {
            SetObjectToCull( obj );
        }
    }

    public void Deactivate()
    {
        m_to.camera.enabled     = false;
        m_to.uiCamera.enabled   = false;
        m_from.uiCamera.enabled = true;

        foreach(GameObject obj in m_culledObjects.Keys)
        {
            RestoreCulledObject( obj );
        }
    }

    public void AddCulledObject( GameObject obj )
    {
        if( obj == null )
        {
            return;
        }

        // Repeat registrations are ignored, so the first recorded parent and layer are kept.
        if( m_culledObjects.ContainsKey(obj) )
        {
            return;
        }

        CulledObjectData    objData  = new CulledObjectData();
        objData.parent      = obj.transform.parent;
        objData.layer       = obj.layer;
        // Widgets are collected once, so widgets added under the object later are not refreshed
        // when it is reparented.
        objData.widgets     = obj.GetComponentsInChildren<UIWidget>();

        m_culledObjects.Add( obj, objData );
    }

    public void RemoveCulledObject( GameObject obj )
    {
        // The object is restored before it is forgotten, so removing it while active returns it to
        // its recorded parent and layer.
        RestoreCulledObject( obj );
        m_culledObjects.Remove( obj );
    }

    void SetObjectToCull( GameObject obj )
    {
        if( !m_culledObjects.ContainsKey(obj) )
        {
            AddCulledObject( obj );
        }

        // World position is saved before reparenting and reapplied after, so the object does not
        // jump when its parent changes.
        Vector3 position    = obj.transform.position;

        obj.transform.parent = m_to.camera.transform;

        // Refresh Panel Info for UIWidgets
        foreach(UIWidget widget in m_culledObjects[ obj ].widgets )
        {
            // ParentHasChanged makes each NGUI widget look up its panel again under its new
            // parent.
            widget.ParentHasChanged();
        }        

        obj.transform.position = position;

        // The object is given the layer of m_to's camera object; the recorded layer is what
        // Deactivate puts back.
        Utilities.LayerHelpers.SetLayersRecursively(obj, m_to.camera.gameObject.layer, Mathf.Infinity );
    }

    void RestoreCulledObject( GameObject obj )
    {
        if( m_culledObjects.ContainsKey(obj) )
        {
            obj.transform.parent = m_culledObjects[ obj ].parent;

            // Refresh Panel Info for UIWidgets
            foreach(UIWidget widget in m_culledObjects[ obj ].widgets )
            {
                widget.ParentHasChanged();
            }

            // Restore layer
            Utilities.LayerHelpers.SetLayersRecursively(obj, m_culledObjects[ obj ].layer, Mathf.Infinity);
        }
    }

    [System.Serializable]
    public class CullingData
    {
        public Camera camera    = null;
        public UICamera uiCamera = null;
    }

}
