using System.Collections;
using UnityEngine;
using common.x;

/// <summary>
/// On Android TV devices, turns some objects on and others off, and redoes the layout of their
/// UIGrid parents.
/// </summary>
[RequireComponent(typeof(AndroidDeviceInfo))]
public class AndroidTVOnlyObject : MonoBehaviour
{
    [SerializeField]
    GameObject[] enableObjects;

    [SerializeField]
    GameObject[] disableObjects;

    //The active state may need to change in the middle of the game when a controller is plugged in on android TV devices
    XHashSet<UIGrid> m_cachedGrids = new XHashSet<UIGrid>();

    private void OnEnable()
    {
        if (AndroidDeviceInfo.IsTVDeviceWithAndroidOS())
        {
            ChangeObjectsActive();
            StartCoroutine(RepositionGrids());
        }
    }

    private void ChangeObjectsActive()
    {
        for (int i = 0; i < enableObjects.Length; i++)
        {
            enableObjects[i].SetActive(true);

            UIGrid uiGrid = enableObjects[i].GetComponentInParents<UIGrid>();
            if (uiGrid != null)
            {
                m_cachedGrids.Add(uiGrid);
            }
        }

        for (int i = 0; i < disableObjects.Length; i++)
        {
            disableObjects[i].SetActive(false);

            UIGrid uiGrid = disableObjects[i].GetComponentInParents<UIGrid>();
            if (uiGrid != null)
            {
                m_cachedGrids.Add(uiGrid);
            }
        }
    }

    IEnumerator RepositionGrids()
    {
        // Waits one frame so that the activation changes take effect before the grids are
        // repositioned.
        yield return null;
        foreach (UIGrid grid in m_cachedGrids)
        {
            grid.Reposition();
        }
    }

    bool IsThisAndroidTV()
    {
        string androidTVDeviceIdentifier = "android tv";        
        string[] controllerNames = Input.GetJoystickNames();
        foreach (string controllerName in controllerNames)
        {
            if (controllerName.ToLower().Contains(androidTVDeviceIdentifier))
            {
                return true;
            }
        }

        return false;
    }

}
