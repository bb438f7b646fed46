using System.Collections.Generic;
using Rules;

/// <summary>
/// Finds rules records by what they hold.
/// </summary>
public static class RulesHelper
{
    /// <summary>
    /// Every object definition of the game data that carries the tag, in load order.
    /// </summary>
    public static Rules.Object[] GetRulesObjectWithTag(string tag)
    {
        List<Rules.Object> found = new List<Rules.Object>();
        foreach (Rules.Object definition in RulesManager.Instance().GetAllOfType<Rules.Object>())
        {
            if (definition.tags.Contains(tag))
            {
                found.Add(definition);
            }
        }
        return found.ToArray();
    }
}
