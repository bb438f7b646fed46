/*
 * PvP event payloads: a battle selection with an id and text, and a match-end signal with no
 * fields.
 */
using UnityEngine;
using System;

public class OnPvPBattleSelect : EventArgs{
	public int id;
	public string text;
}

public class OnPvPMatchEnd : EventArgs{

}
