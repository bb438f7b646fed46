/*
 * Holds the two objects shown while a search runs and when it finds nothing.
 */
using UnityEngine;

public class SearchProgressEntry : MonoBehaviour
{
    public GameObject m_SearchInProgress = null;
    public GameObject m_SearchNoResults = null;

    public SearchProgressEntry()
    {
    }
}
