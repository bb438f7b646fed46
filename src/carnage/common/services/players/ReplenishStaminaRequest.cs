/*
 * Stamina refill route with no parameters. The response carries only the item transaction output.
 */
using online.common;
using online.common.services.itemtx;

namespace carnage.common.services.players
{
    [RhRoute("/replenishStamina", "POST")]
    [RhAuthenticated]
    public class ReplenishStaminaRequest
    {
    }

    public class ReplenishStaminaResponse
    {
        public ItemTxResponse.TxOutputDTO txOutput { get; set; }
    }
}
