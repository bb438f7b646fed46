using UnityEngine;

/// <summary>
/// Asks for a marketing code; submitting sends it on (OnMarketingCodeSubmit) to be checked and
/// redeemed.
/// </summary>
public class RedeemInputPopup : UIScreen
{
    [SerializeField]
    UIInput m_codeInput = null;

    public void SetRedeemCode(string redeemCode)
    {
        m_codeInput.value = redeemCode;
    }

    public void SubmitButtonClicked()
    {
        Singleton<EventBus>.Instance.Send(new OnMarketingCodeSubmit() { MarketingCode = m_codeInput.value });
    }
}
