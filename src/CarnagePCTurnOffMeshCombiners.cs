/*
 * On platforms other than iPhone and Android, Start destroys each active MeshCombiner on this
 * object and its children. On those two, they stay.
 */
using UnityEngine;
using TalviNia;

public class CarnagePCTurnOffMeshCombiners : MonoBehaviour {

    private void Start()
    {
        if ((Application.platform != RuntimePlatform.IPhonePlayer) && (Application.platform != RuntimePlatform.Android))
        {
            MeshCombiner[] componentsInChildren = base.GetComponentsInChildren<MeshCombiner>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                Destroy(componentsInChildren[i]);
            }
        }
    }
}
