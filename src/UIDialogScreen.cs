using UnityEngine;

/// <summary>
/// A message dialog: a title, a message and a row of buttons, one per ButtonParams, each showing
/// its text in its colour and running its callback when clicked. The dialog stays up until a
/// callback pops it.
/// </summary>
public class UIDialogScreen : UIScreen
{
    public static readonly Color OK_COLOR = new Color(0.35f, 0.8f, 0.25f);

    public class ButtonParams
    {
        public string text;
        public Color color;
        public EventDelegate.Callback callback;

        public ButtonParams(string text, Color color, EventDelegate.Callback callback)
        {
            this.text = text;
            this.color = color;
            this.callback = callback;
        }
    }

    public UILabel m_titleLabel;
    public UILabel m_messageLabel;
    public UIGrid m_buttonGrid;

    public void Setup(string title, string message, params ButtonParams[] buttons)
    {
        m_titleLabel.text = title;
        m_messageLabel.text = message;
        foreach (ButtonParams buttonParams in buttons)
        {
            GameObject buttonObject = new GameObject(buttonParams.text);
            buttonObject.transform.parent = m_buttonGrid.transform;
            GameObject labelObject = new GameObject("Label");
            labelObject.transform.parent = buttonObject.transform;
            UILabel label = labelObject.AddComponent<UILabel>();
            label.text = buttonParams.text;
            label.color = buttonParams.color;
            EventDelegate.Set(buttonObject.AddComponent<UIButton>().onClick, buttonParams.callback);
        }
        m_buttonGrid.Reposition();
    }
}
