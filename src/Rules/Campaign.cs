/*
 * Campaign definition mapped by XmlSerializer: repeated node and mission elements fill the two
 * lists, and one data element fills the key-value block.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules {
public class Campaign : ObjectDesc
{
	public string backgroundPanel = string.Empty;

	[XmlElement ("data")]
	public KeyValueData data = new KeyValueData ("campaign", "data");

	[XmlElement ("node")]
	public List<Node> nodeList = new List<Node> ();

	[XmlElement ("mission")]
	public List<Mission> missionList = new List<Mission> ();
}
}
