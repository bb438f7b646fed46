using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
    /// <summary>
    /// The root element of a rules file, &lt;GameData&gt;. XMLReader calls OnLoadComplete when
    /// the file (with what it includes) has been read: its records go into RulesManager, then its
    /// copy-changes are applied in file order.
    /// </summary>
    [XmlRoot("GameData")]
    public class GameData : GameDataTypes
    {
        [XmlElement("copyChange")]
        public List<CopyChange> copyChanges = new List<CopyChange>();

        public int copyChangeCount;

        public void OnLoadComplete(string fileName)
        {
            RulesManager.instance.Register(this);
            for (int i = 0; i < copyChanges.Count; i++)
            {
                copyChanges[i].Execute(this);
            }
            RulesManager.instance.callbacks.Log(string.Format("{0}: {1} copy-changes", fileName, copyChangeCount));
        }
    }
}
