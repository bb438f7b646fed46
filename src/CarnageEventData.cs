using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The game data of a live event, named like the event in the server's schedule: the statuses
/// the event gives the players and the enemies while it runs.
/// </summary>
public class CarnageEventData : Rules.NamedResource
{
    [XmlElement("playerStatus")]
    public List<string> playerStatusNames = new List<string>();

    [XmlElement("enemyStatus")]
    public List<string> enemyStatusNames = new List<string>();
}
