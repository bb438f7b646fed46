/*
 * Event payload for node registration, carrying a single int, NewNodeComing.
 */
using System;
using TalviNia;
using UnityEngine;
using Rules;

public class NodesRegisterEventArgs : EventArgs
{
    public int NewNodeComing;
}
