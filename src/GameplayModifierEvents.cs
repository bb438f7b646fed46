/*
 * Event payloads for gameplay moments: damage dealt, kills, boosts used and pickups awarded. The
 * damage and kill events both carry their damage types as a set of strings.
 */
using System;
using Rules;
using common.x;

public class OnDamageEvent : EventArgs
{
    public Rules.Object victim;
    public float damage;
	public XHashSet<string> damageTypes;
}

public class OnKillEvent : EventArgs
{
    public int victimId;
    public string victimName;
    public int victimLevel;
	public XHashSet<string> damageTypes;
	public int rarity;
}


public class OnBoostEvent : EventArgs
{
    public BoostDescription boostDesc;
    public int numUsed;
}

public class OnPickupAwardedEvent : EventArgs
{
    public LevelPickup pickup;
}
