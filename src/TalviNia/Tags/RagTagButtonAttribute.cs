using System;

namespace TalviNia.Tags
{
    /// <summary>
    /// Marks a method that RagTagAssembler runs when the part tagged tagID is clicked.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RagTagButtonAttribute : Attribute
    {
        public readonly string tagID;

        public RagTagButtonAttribute(string tagID)
        {
            this.tagID = tagID;
        }
    }
}
