using System.Collections.Generic;
using GARLETORDebugNameSpace;
using UnityEngine;

[ExecuteInEditMode]
public class CarnageSceneManager : MonoBehaviour
{
    public static List<string> Scenes { get; private set; }
}
