#region

using System.Collections.Generic;
using Rules;
using UnityEngine;

#endregion

/// <summary>
///     An SFX manager for a button that allows you to choose an SFX trigger.
/// </summary>
public class AudioButton : MonoBehaviour
{
    #region public Types

    /// <summary>
    ///     The trigger for the sound of the button.
    /// </summary>
    public enum Trigger
    {
        /// <summary>
        ///     Plays when the button is clicked
        /// </summary>
        OnClick,

        /// <summary>
        ///     Plays when the mouse rolls over the button
        /// </summary>
        OnMouseOver,

        /// <summary>
        ///     Plays when mouse leaves the hover.
        /// </summary>
        OnMouseOut,

        /// <summary>
        ///     Plays when the button is pressed.
        /// </summary>
        OnPress,

        /// <summary>
        ///     Plays when the button is released.
        /// </summary>
        OnRelease,
    };

    #endregion

    #region public fields

    /// <summary>
    ///     The SFX trigger name.
    /// </summary>
    public string sfxTriggerName;

    /// <summary>
    ///     The trigger for the sound.
    /// </summary>
    public Trigger trigger;

    #endregion

    #region Private Methods

    /// <summary>
    ///     Ons the hover.
    /// </summary>
    /// <param name="isOver"></param>
    private void OnHover(bool isOver)
    {
        // Disabling the component mutes the button without unhooking it from the NGUI event
        // messages.
        if (enabled)
            if (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut)
                PlaySound();
    }

    /// <summary>
    ///     Ons the press.
    /// </summary>
    /// <param name="isPressed"></param>
    private void OnPress(bool isPressed)
    {
        if (enabled)
            if (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)
                PlaySound();
    }

    /// <summary>
    ///     Ons the click.
    /// </summary>
    private void OnClick()
    {
        if (enabled)
            if (trigger == Trigger.OnClick)
                PlaySound();
    }

    /// <summary>
    ///     Plays the sound.
    /// </summary>
    private void PlaySound()
    {
        // The trigger is looked up by name on every play, so a renamed SFX rule is picked up
        // without relinking the button.
        var sfxTrigger = RulesManager.Instance().GetByName<SFXTrigger>(sfxTriggerName, true);
        // Played at this button's transform, with no status or sound alterations.
        Singleton<Audio.AudioManager>.Instance.PlaySFX(sfxTrigger, transform, (StatusInstance)null, (List<SoundAlter>)null);
    }

    #endregion
}
