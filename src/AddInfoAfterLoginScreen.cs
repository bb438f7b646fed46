using UnityEngine;

/// <summary>
/// The profile screen reached after a social login, where the player fills in or edits the name
/// others see: saved, the name is linked with the identity of each platform the player is logged
/// in with, and the server gives it to the user.
/// </summary>
public class AddInfoAfterLoginScreen : UIScreen
{
    [SerializeField]
    UIInput m_nameInput = null;

    public void SaveButtonClicked()
    {
        foreach (BentoSocial.WrapperType wrapperType in System.Enum.GetValues(typeof(BentoSocial.WrapperType)))
        {
            if (BentoSocial.IsLoggedIn(wrapperType))
            {
                BentoSocial.Login(wrapperType, m_nameInput.value);
            }
        }
    }
}
