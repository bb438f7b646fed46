using System.Linq;

/// <summary>
/// A dialog with a title, a message and up to three buttons that each close it. Fill takes loc
/// ids when localise is set, plain text otherwise.
/// </summary>
public class GenericPopupThree : UIDialogScreen
{
    public void Fill(string title, string message, bool localise, params string[] buttonTexts)
    {
        Setup(Text(title, localise), Text(message, localise), buttonTexts.Take(3).Select(buttonText => new ButtonParams(Text(buttonText, localise), OK_COLOR, PopMe)).ToArray());
    }

    private static string Text(string text, bool localise)
    {
        return localise ? TalviNia.LocManager.Instance.GetLocString(text) : text;
    }
}
