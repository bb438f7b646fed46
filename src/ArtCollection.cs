/*
 * Only holds an array of UI widgets assigned in the Inspector.
 */
using UnityEngine;

public class ArtCollection : MonoBehaviour
{
  public UIWidget[] uiWidgets;
}
