namespace GameConst
{
	/// <summary>
	/// An amount of one currency: what an item costs, or what it sells for.
	/// </summary>
	public struct Price
	{
		public Currency Currency;
		public int Amount;

		public Price(Currency currency, int amount)
		{
			Currency = currency;
			Amount = amount;
		}
	}
}
