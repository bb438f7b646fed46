using System;
using UnityEngine;

/// <summary>
/// A row of tab buttons of which one is selected at a time; a clicked tab becomes the selected one.
/// </summary>
public class TabPanel : MonoBehaviour
{
    public TabButton[] m_TabButtons;

    public void SetActiveTab(uint index)
    {
        for (int i = 0; i < m_TabButtons.Length; i++)
        {
            if (i != index)
            {
                m_TabButtons[i].SetDeselected();
            }
        }
        if (index < m_TabButtons.Length)
        {
            m_TabButtons[index].SetSelected();
        }
    }

    public void TabButtonClicked(TabButton tabButton)
    {
        int index = Array.IndexOf(m_TabButtons, tabButton);
        if (index >= 0)
        {
            SetActiveTab((uint)index);
        }
    }
}
