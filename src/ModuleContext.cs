using UnityEngine;

/// <summary>
/// Base of a UI module: a group of widgets whose parts it finds by name. An element is looked up
/// among the direct children, or anywhere below the module when recursive is set; inactive parts
/// are found too. A part that isn't there gives null.
/// </summary>
public class ModuleContext : MonoBehaviour
{
    public virtual void Awake()
    {
    }

    public GameObject GetElement(string elementName, bool recursive = false)
    {
        Transform element = recursive ? FindDescendant(transform, elementName) : transform.Find(elementName);
        return element != null ? element.gameObject : null;
    }

    public T GetElement<T>(string elementName) where T : Component
    {
        GameObject element = GetElement(elementName, true);
        return element != null ? element.GetComponent<T>() : null;
    }

    public UILabel GetLabel(string elementName)
    {
        return GetElement<UILabel>(elementName);
    }

    public UISprite GetSprite(string elementName)
    {
        return GetElement<UISprite>(elementName);
    }

    public UISlicedSprite GetSlicedSprite(string elementName)
    {
        return GetElement<UISlicedSprite>(elementName);
    }

    public UISlider GetSlider(string elementName)
    {
        return GetElement<UISlider>(elementName);
    }

    public UITexture GetUITexture(string elementName)
    {
        return GetElement<UITexture>(elementName);
    }

    public LocaliseLabelNGUIHelpers GetLocaliseLabel(string elementName)
    {
        return GetElement<LocaliseLabelNGUIHelpers>(elementName);
    }

    public void SetElementActive(string elementName, bool active)
    {
        GameObject element = GetElement(elementName, true);
        if (element != null)
        {
            element.SetActive(active);
        }
    }

    private static Transform FindDescendant(Transform parent, string elementName)
    {
        foreach (Transform child in parent)
        {
            Transform found = child.name == elementName ? child : FindDescendant(child, elementName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
