/*
 * Signature for selection events that passes the sender GameObject.
 */
using UnityEngine;

public delegate void SelectionEventDelegate(GameObject sender);
