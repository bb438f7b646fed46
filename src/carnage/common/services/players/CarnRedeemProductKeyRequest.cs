/*
 * Route for redeeming a product key, using the base redeem request's fields unchanged and allowing
 * external authentication. The response pairs the base key result with the item transaction output
 * and the rewards granted.
 */
using System.Collections.Generic;
using online.common;
using online.common.services.itemtx;
using online.common.services.productkey;

namespace carnage.common.services.players
{
    [RhRoute("/carnRedeemProductKey/{prodKey}")]
    [RhAuthenticated(AllowExternalAuth = true)]
    public class CarnRedeemProductKeyRequest : RedeemProductKeyRequest
    {   
    }

    public class CarnRedeemProductKeyResponse
    {
        public RedeemProductKeyResponse keyResp { get; set; }
        public ItemTxResponse.TxOutputDTO txOuput { get; set; }
        public List<Reward> rewards { get; set; }
    }
}
