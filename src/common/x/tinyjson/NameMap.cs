using System;
using System.Collections.Generic;

namespace common.x.tinyjson
{
    /// <summary>
    /// A decoded JSON object: member names to decoded values (NameMap, List of object, string,
    /// long, double, bool or null), in the order the text gave them.
    /// </summary>
    public class NameMap : Dictionary<string, object>
    {
        public NameMap() : base(StringComparer.Ordinal) { }
    }
}
