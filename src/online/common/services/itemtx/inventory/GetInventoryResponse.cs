namespace online.common.services.itemtx.inventory
{
    /// <summary>
    /// The inventory part of the player start answer; the game reads nothing from it.
    /// </summary>
    public class GetInventoryResponse
    {
    }
}
