using System.Linq;
using online.common.services.itemtx;
using UnityEngine;

/// <summary>
/// Offers a stamina refill: shows why a level could not start (CurrentLevelFailReason, a loc id
/// set before the push and used once) and asks the server to replenish the stamina when the
/// player buys; a refill refused for want of gold leads to the premium store.
/// </summary>
public class PurchaseStaminaPopup : UIScreen
{
    public static string CurrentLevelFailReason = string.Empty;

    [SerializeField]
    UILabel m_failReasonLabel = null;

    public override void OnPush()
    {
        base.OnPush();
        m_failReasonLabel.text = string.IsNullOrEmpty(CurrentLevelFailReason) ? string.Empty : TalviNia.LocManager.Instance.GetLocString(CurrentLevelFailReason);
        CurrentLevelFailReason = string.Empty;
    }

    public void PurchaseButtonClicked()
    {
        LucyRequestDispatcher.Instance.Call(CarnageOnlineManager.Instance.Client.PlayerClient.ReplenishStamina().WithSuccessHandler(response =>
        {
            Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs());
            PopMe();
            if (response.txOutput.txInstanceOutputs.Single().result != ItemTxResponse.Result.Success)
            {
                GameLogicFunctions.SwitchToPurchaseScreen();
            }
        }));
    }
}
