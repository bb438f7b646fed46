/*
 * Picks a sound effect from the outcome of a virtual-currency purchase, read from the metadata
 * under "vcPurchaseFlowResult", and plays it through the audio manager; metadata without such a
 * result plays nothing.
 */
using System.Collections.Generic;
using TalviNia.Store;
using TalviNia.Store.VirtualCurrencyPurchaseFlow;
using UnityEngine;
using Rules;
using Audio;

public class CarnagePurchaseResultSFXDecorator : UIDecorator {
    public override void Decorate(Dictionary<string, object> metaData)
    {
        if(!metaData.ContainsKey("vcPurchaseFlowResult"))
            return;
        // This type check returns on null or on any other type, so the as-cast below cannot give
        // null.
        if(!(metaData["vcPurchaseFlowResult"] is VCPurchaseFlowResult))
            return;
        var result = metaData["vcPurchaseFlowResult"] as VCPurchaseFlowResult;
        switch(result.code)
        {
        case VCPurchaseFlowResult.Code.Success:
            Singleton<AudioManager>.Instance.PlaySFX("BuyButton");
            break;
        // Success plays "BuyButton"; every other code, including the default, plays "Button1".
        case VCPurchaseFlowResult.Code.Failed_InsufficientCurrency:
            Singleton<AudioManager>.Instance.PlaySFX("Button1");
            break;
        case VCPurchaseFlowResult.Code.Failed_ServerUnreachable:
            Singleton<AudioManager>.Instance.PlaySFX("Button1");
            break;
        default:
            Singleton<AudioManager>.Instance.PlaySFX("Button1");
            break;
        }
    }
}
