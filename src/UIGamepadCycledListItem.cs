using UnityEngine;

/// <summary>
/// Registers itself with the nearest parent UIGamepadCycleListItems in Start, and removes itself on
/// destroy.
/// </summary>
public class UIGamepadCycledListItem : MonoBehaviour
{
  // This is a way to skip over non-interactable items, because the cycle
  // list item is on the actual item itself (know the item's state) and we
  // don't have to write specific accessors to get at other components to
  // determine whether the item is selectable or not
  public bool SkipsSelection = false;
  
  void Awake()
  {
  }
  
  void Start()
  {
    UIGamepadCycleListItems cli = GetComponentInParent<UIGamepadCycleListItems>();
    if (cli != null)
    {
      cli.AddCycledListItem(this);
    }
  }
  
  void Update()
  {
  }
  
  void OnDestroy()
  {
    UIGamepadCycleListItems cli = GetComponentInParent<UIGamepadCycleListItems>();
    if (cli != null)
    {
      cli.RemoveCycledListItem(this);
    }
  }
}
