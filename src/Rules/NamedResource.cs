namespace Rules
{
    /// <summary>
    /// Base of every rules record that is found by name. The id is the Jenkins96 hash of the name,
    /// set when the record is registered with RulesManager.
    /// </summary>
    public class NamedResource
    {
        public string name = string.Empty;
        public int id;
    }
}
