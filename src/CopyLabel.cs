using UnityEngine;

/// <summary>
/// Keeps the label on this object showing the text of otherLabel.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class CopyLabel : MonoBehaviour
{
    public UILabel otherLabel;

    private UILabel m_label;

    void Awake()
    {
        m_label = GetComponent<UILabel>();
    }

    void LateUpdate()
    {
        if (otherLabel != null)
        {
            m_label.text = otherLabel.text;
        }
    }
}
