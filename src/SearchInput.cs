/*
 * Keeps the search field's buttons in step with its text every frame and posts the query on
 * EventBus when it is submitted or cleared.
 */
using UnityEngine;
using TalviNia;

public class SearchInput : MonoBehaviour {
	public UIInput	    m_InputTextField;
	public UIButton	    m_ClearInputButton;
	public GameObject	m_SearchButtonActiveState;
	public GameObject	m_SearchButtonInactiveState;

    /// <summary>
    /// Must match the text the input label shows when empty, because both Update and OnSubmit treat
    /// that text as no query.
    /// </summary>
    private string m_DefaultText = "ID / Email";
    public string DefaultText
    {
        get
        {
            return m_DefaultText;
        }
        set
        {
            m_DefaultText = value;
        }
    }

	public void Awake()
	{
	}
	
	// Use this for initialization
	public void Start ()
	{
	}
	
	// Update is called once per frame
	public void Update() {
		// Showing the default text counts as nothing typed.
		if( m_InputTextField.label.text.Length == 0 || m_InputTextField.label.text == m_DefaultText)
		{
			m_SearchButtonActiveState.SetActive(false);
			m_SearchButtonInactiveState.SetActive(true);
			m_ClearInputButton.gameObject.SetActive(false);
		}
		else
		{
			m_SearchButtonActiveState.SetActive(true);
			m_SearchButtonInactiveState.SetActive(false);
			m_ClearInputButton.gameObject.SetActive(true);
		}
	}

    public void OnSubmit()
    {
        string text = m_InputTextField.label.text;
        if (text == m_DefaultText)
        {
            text = string.Empty;
        }
        Singleton<EventBus>.Instance.Send<OnSearchFriendsTextSubmit>(new OnSearchFriendsTextSubmit() { Text = text });
    }

    public void OnClearInputButtonClicked()
	{
        // Clearing submits straight away, so listeners get an empty query and can reset their
        // results.
        m_InputTextField.value = string.Empty;
        OnSubmit();
	}
}
