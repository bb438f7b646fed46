/*
 * Marker event with no fields; sending it is the whole request.
 */
using System;
using UnityEngine;

public class OnToggleButtonRequested : EventArgs
{
}
