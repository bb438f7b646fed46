namespace TalviNia
{
    /// <summary>
    /// A piece of display text: its id, and in the game data's locEntry records the text in one
    /// language (language left out: English). Data records that show text hold a LocString with
    /// only the id, which LocManager turns into the text of the selected language.
    /// </summary>
    public class LocString
    {
        public string id;
        public string text;
        public LanguageCode language;
    }
}
