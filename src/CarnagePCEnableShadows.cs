/*
 * On platforms other than iPhone and Android, Start copies the two flags to this object's Renderer
 * shadow settings. On those two, it leaves the Renderer as it is.
 */
using UnityEngine;

public class CarnagePCEnableShadows : MonoBehaviour {

    public bool m_enableCaster = true;
    public bool m_enableReceiver = true;

    private void Start()
    {
        if ((Application.platform != RuntimePlatform.IPhonePlayer) && (Application.platform != RuntimePlatform.Android))
        {
            base.GetComponent<Renderer>().castShadows = this.m_enableCaster;
            base.GetComponent<Renderer>().receiveShadows = this.m_enableReceiver;
        }
    }
}
