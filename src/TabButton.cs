/*
 * Tab header that passes its button click to the parent TabPanel, which decides selection.
 * SetSelected and SetDeselected swap two state objects, and only SetSelected runs the optional
 * callback.
 */
using UnityEngine;
using TalviNia;

public class TabButton : MonoBehaviour
{
    public delegate void OnSelectedCallback();

    public GameObject m_SelectedStateObject;
    public GameObject m_DeselectedStateObject;

    public TabPanel m_ParentTabPanel;

    /// <summary>
    /// Optional; when it is null, SetSelected skips it.
    /// </summary>
    OnSelectedCallback m_selectedCallback;

    private UIButton m_Button;
    public void Awake()
    {
        m_Button = GetComponent<UIButton>();
        // Registered by method name, so renaming OnButtonClick breaks the click link.
        m_Button.onClick.Add(new EventDelegate(this, "OnButtonClick"));
    }

    public void SetOnSelectedCallback( OnSelectedCallback callback ) 
    {
        m_selectedCallback = callback;
    }

    public void OnButtonClick()
    {
        m_ParentTabPanel.TabButtonClicked(this);
    }

    public void SetSelected()
    {
        m_SelectedStateObject.SetActive(true);
        m_DeselectedStateObject.SetActive(false);

        if( m_selectedCallback != null )
            m_selectedCallback();
    }

    public void SetDeselected()
    {
        m_SelectedStateObject.SetActive(false);
        m_DeselectedStateObject.SetActive(true);
    }
}
