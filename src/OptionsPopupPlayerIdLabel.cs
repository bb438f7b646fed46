/*
 * At Start, shows the online client's user id if logged in, otherwise "0".
 */
using UnityEngine;

public class OptionsPopupPlayerIdLabel : MonoBehaviour
{

    public UILabel m_playerIdValue;

    private void Start()
    {
        m_playerIdValue.text = "0";
        if ((CarnageOnlineManager.Instance != null) && CarnageOnlineManager.Instance.IsLoggedIn())
        {
            m_playerIdValue.text = CarnageOnlineManager.Instance.Client.UserId;
        }
    }
}
