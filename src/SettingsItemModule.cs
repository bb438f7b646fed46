/*
 * Cycles a setting through the localised strings in LocIDs, shows the current one on a label, and
 * reports user-driven index changes to one registered callback.
 */
using UnityEngine;

public class SettingsItemModule : MonoBehaviour
{
    public string ID;
    public string[] LocIDs;

    public UILabel currentString;
    public delegate void OnToggleCallback(int currentSetting);

    private int m_currentIndex = 0;
    private OnToggleCallback m_callback;

    public void SetOnToggleCallback(OnToggleCallback callback)
    {
        m_callback = callback;
    }

    public void SetCurrentSetting(int index)
    {
        m_currentIndex = index;
        ButtonToggle(0);
    }

    public void ButtonToggle(int delta)
    {
        if ((LocIDs == null) || (LocIDs.Length == 0))
            return;

        // Wraps by one step only: with 2 LocIDs, index 1 plus 1 becomes 0, and 0 minus 1 becomes
        // 1.
        m_currentIndex += delta;

        if (m_currentIndex < 0)
        {
            m_currentIndex = LocIDs.Length - 1;
        }
        else if (m_currentIndex == LocIDs.Length)
        {
            m_currentIndex = 0;
        }

        currentString.text = TalviNia.LocManager.Instance.GetLocString(LocIDs[m_currentIndex]);

        // A zero delta only refreshes the label, so SetCurrentSetting never echoes back into the
        // callback.
        if (m_callback != null && delta != 0)
            m_callback.Invoke(m_currentIndex);
    }

	void LeftButtonToggle()
	{
		ButtonToggle(-1);
	}

	void RightButtonToggle()
	{
		ButtonToggle(1);
	}
}
