using System;

/// <summary>
/// Something picked up in a level: its type and name, its value, and how many were picked up.
/// </summary>
[Serializable]
public class LevelPickup
{
    public string type { get; set; }
    public string name { get; set; }
    public float value { get; set; }
    public int quantity { get; set; }
}
