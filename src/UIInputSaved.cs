/*
 * UIInput subclass adding no members, so it behaves like UIInput.
 */
using UnityEngine;

public class UIInputSaved : UIInput
{
}
