/*
 * Exposes a static scene-name list that anyone can read but only this class can set.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CarnageSceneManager : MonoBehaviour
{
    public static List<string> Scenes { get; private set; }
}
