using UnityEngine;

namespace TalviNia.Tags
{
    /// <summary>
    /// Marks an object as the part named tagID for the RagTagAssemblers above it.
    /// </summary>
    public class RagTag : MonoBehaviour
    {
        public string tagID;

        /// <summary>
        /// Has the assemblers on this object and above it bind their fields again, so that a tag
        /// added or renamed at run time is picked up.
        /// </summary>
        public void RefreshTag(bool includeInactive)
        {
            for (Transform parent = transform; parent != null; parent = parent.parent)
            {
                RagTagAssembler assembler = parent.GetComponent<RagTagAssembler>();
                if (assembler != null && (includeInactive || assembler.gameObject.activeInHierarchy))
                {
                    assembler.Assemble();
                }
            }
        }
    }
}
