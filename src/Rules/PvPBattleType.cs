namespace Rules
{
    /// <summary>
    /// A kind of PvP battle the player can pick: its icon, its texts and what entering costs.
    /// </summary>
    public class PvPBattleType : NamedResource
    {
        public int cost;
        public IconInfo icon = new IconInfo();
        public TalviNia.LocString locTitle = new TalviNia.LocString();
        public TalviNia.LocString locButtonDesc = new TalviNia.LocString();
        public TalviNia.LocString locContextualText = new TalviNia.LocString();
    }
}
