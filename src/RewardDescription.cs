/*
 * Holds XML-serialized data for one reward; Reward.Generate reads its type, reference and
 * conditions, and the display code reads its names, icon, rarity and graph-scaled value.
 */
using Rules;
using GARLETOR;
using TalviNia;
using System.Xml.Serialization;

public class RewardDescription : NamedResource {

	public string reference = string.Empty;

	public float value;

	public IconInfo icon;

	public int rarity;

	public bool levelRelativeToAverageWargear;

	public LocString locName;
	public LocString locDescription;

	public Graph progressionGraph;

	public RewardType type;

	[XmlElement("condition")]
	public ConditionList conditions = new ConditionList ();
}
