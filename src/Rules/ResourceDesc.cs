/*
 * Holds serializable data for a resource: its localized name and description, its icon, and an
 * optional Loot for destruction.
 */
using System.Xml.Serialization;
using TalviNia;

namespace Rules
{
    public class ResourceDesc : NamedResource
    {
        public ResourceDesc()
        {

        }

        public LocString locName = new LocString();
        public LocString locDescription = new LocString();
        public IconInfo icon = new IconInfo();

        public Loot lootOnDestruction;
    }
}
