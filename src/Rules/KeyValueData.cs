using System.Collections;
using System.Collections.Generic;

namespace Rules
{
    /// <summary>
    /// One key and value of a record's data block, written as &lt;data key="..." value="..."/&gt;.
    /// </summary>
    public class KeyValue
    {
        public string key = string.Empty;
        public string value = string.Empty;
    }

    /// <summary>
    /// The free-form data block of a rules record. Add(KeyValue) comes first, as XMLReader fills a
    /// container through its first Add method. Get reports a missing key; GetMaybe does not.
    /// </summary>
    public class KeyValueData : IEnumerable<KeyValue>
    {
        private string owner = string.Empty;
        private string blockName = string.Empty;
        private List<KeyValue> entries = new List<KeyValue>();
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public KeyValueData()
        {
        }

        public KeyValueData(string owner, string blockName)
        {
            this.owner = owner;
            this.blockName = blockName;
        }

        public void Add(KeyValue entry)
        {
            entries.Add(entry);
            values[entry.key] = entry.value;
        }

        public void Add(string key, string value)
        {
            KeyValue entry = new KeyValue();
            entry.key = key;
            entry.value = value;
            Add(entry);
        }

        public string Get(string key)
        {
            string value;
            if (!values.TryGetValue(key, out value))
            {
                RulesManager.instance.callbacks.Error(string.Format("{0} {1} has no key {2}", owner, blockName, key));
            }
            return value;
        }

        public string GetMaybe(string key, string defaultValue = null)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public IEnumerator<KeyValue> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return entries.GetEnumerator();
        }
    }
}
