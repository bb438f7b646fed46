using System;

namespace TalviNia.Tags
{
    /// <summary>
    /// Marks a field that RagTagAssembler fills from the part tagged tagID.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RagTagAttribute : Attribute
    {
        public readonly string tagID;

        public RagTagAttribute(string tagID)
        {
            this.tagID = tagID;
        }
    }
}
