/*
 * A Popup subclass with no fields or methods of its own.
 */
using UnityEngine;
using TalviNia;

public class GenericTutorialPopup : Popup
{
}
