/*
 * Defines the match stat type, which turns a name-to-value dictionary into an array, and two empty
 * match responses.
 */
using System.Collections.Generic;
using System.Linq;

namespace online.common.services.matches
{
    /// <summary>
    /// A named stat of a match report.
    /// </summary>
    public class Stat
    {
        public string name { get; set; }
        public float value { get; set; }

        public static Stat[] FromDictionary(Dictionary<string, float> stats)
        {
            // Makes one Stat per entry, in the dictionary's enumeration order; an empty dictionary
            // gives an empty array.
            return stats.Select(x => new Stat { name = x.Key, value = x.Value }).ToArray();
        }
    }

    public class CreateMatchResponse
    {
    }

    public class MatchReportResponse
    {
    }
}
