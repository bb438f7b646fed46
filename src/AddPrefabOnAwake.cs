#region

using UnityEngine;

#endregion

/// <summary>
///     Adds the bundled prefab on awake.
/// </summary>
[ExecuteInEditMode]
public class AddPrefabOnAwake : MonoBehaviour
{
    #region public fields

    /// <summary>
    ///     The prefab.
    /// </summary>
    public GameObject prefab;

    /// <summary>
    ///     The replace.
    /// </summary>
    public GameObject replace;

    /// <summary>
    ///     The target panel adjuster.
    /// </summary>
    public UIPanel targetPanel;

    #endregion

    #region Private Methods

    /// <summary>
    ///     Ons the awake.
    /// </summary>
    private void Awake()
    {
        // Only execute at run-time
        if (!Application.isPlaying) return;

        // Runs once at startup; the component then removes itself so the swap is not repeated.
        AddPrefab();

        // Removes only this component, leaving the spawned prefab and this GameObject in place.
        Destroy(this);
    }

    #endregion

    #region public methods

    /// <summary>
    ///     Replaces with the prefab
    /// </summary>
    [ContextMenu("Replace Now")]
    public void AddPrefab()
    {
        if (prefab == null)
        {
            Debug.LogWarning("AddPrefabOnAwake has no prefab!");
            return;
        }

        Vector3 lPos;
        Quaternion lRot;
        Vector3 lSca;
        Transform lPar;
        string lName;

        // With a target to replace, the new object takes its local transform, parent and name;
        // otherwise it becomes a child of this object at the origin with unit scale.
        if (replace != null)
        {
            lPos = replace.transform.localPosition;
            lRot = replace.transform.localRotation;
            lSca = replace.transform.localScale;
            lPar = replace.transform.parent;
            lName = UnityObjectNameCache.GetName(replace);

            // At run time Destroy is deferred to the end of the frame, so the old object is
            // detached and hidden first to keep it from showing or being found under the parent
            // meanwhile.
            if (Application.isPlaying)
            {
                replace.transform.parent = null;
                replace.gameObject.SetActive(false);
                Destroy(replace);
            }
            else
            {
                // In edit mode Destroy is not allowed, so the context-menu swap removes the object
                // immediately.
                DestroyImmediate(replace);
            }
        }
        else
        {
            lPos = Vector3.zero;
            lRot = Quaternion.identity;
            lSca = Vector3.one;
            lPar = transform;
            lName = UnityObjectNameCache.GetName(prefab);
        }

        // Instantiate the prefab
        GameObject go = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
        go.transform.parent = lPar;
        go.transform.localPosition = lPos;
        go.transform.localRotation = lRot;
        go.transform.localScale = lSca;
        go.name = lName;

        // Keeps the new instance as the replace target, so running "Replace Now" again swaps it
        // rather than adding a second copy.
        replace = go;

        // Adjust all of the panels of the instantiated gameobject
        if (targetPanel != null)
        {
            UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
            // Shifts every nested panel above the target panel, e.g. target depth 5 turns child
            // depths 0 and 2 into 6 and 8.
            foreach (UIPanel panel in panels) panel.depth = panel.depth + targetPanel.depth + 1;
        }
    }

    #endregion
}
