/// <summary>
/// Store product kinds: consumable, non-consumable and subscription.
/// </summary>
public enum PurchaseType
{
	Consumable,
	NonConsumable,
	Subscription
};
