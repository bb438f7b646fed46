/*
 * Converts a decorator payload, given as a string-to-string dictionary, into a typed Decorator by
 * explicit cast. The base cast reads the "type" key and hands the same dictionary to the matching
 * subclass's own cast. Winners is one such subclass and fills its fields from that dictionary.
 */
#region Using
using System;
using System.Collections.Generic;
#endregion

namespace online.common.services.cms.lobby
{
    public abstract class Decorator
    {
        public abstract string type { get; set; }

        public static explicit operator Decorator (Dictionary<string,string> decoratorJson)
        {
            string dType;
            // A payload without a "type" key throws rather than returning null, as does an
            // unmatched value.
            if (decoratorJson.TryGetValue("type", out dType))
            {
                switch (dType)
                {
                    case "image":
                        return (Image)decoratorJson;
                    case "label":
                        return (Label)decoratorJson;
                    case "localize":
                        return (Localize)decoratorJson;
                    case "countdown":
                        return (Countdown)decoratorJson;
                    case "winners":
                        return (Winners)decoratorJson;
                    default:
                        throw new Exception("Unrecognized 'type' - " + dType);
                }
            }
            else
            {
                throw new Exception("'type' not found, corrupted decorator payload?");
            }
        }
    }

    public class Winners : Decorator
    {
        public Winners(){}
        /// <summary>
        /// The setter discards assignments, so type always reads "winners".
        /// </summary>
        public override string type { get{ return "winners"; } set{;} }
        public string target{ get; private set;}
        public long contestId{ get; private set;}

        public static explicit operator Winners (Dictionary<string,string> decoratorJson)
        {
            var wnrl = new Winners();
            // The indexers throw KeyNotFoundException when a key is absent. long.Parse throws on
            // non-numeric text; "42" becomes 42.
            wnrl.target = decoratorJson["target"];
            wnrl.contestId = long.Parse(decoratorJson["contestId"]);
            return wnrl;
        }
    }
}
