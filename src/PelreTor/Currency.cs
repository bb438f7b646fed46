namespace PelreTor
{
	/// <summary>
	/// Base class for currencies.
	/// 
	/// Allows for the use of virtual currencies and real currencies.
	/// </summary>
	public abstract class Currency
	{
		/// <summary>
		/// The name used when amounts are grouped or reported together. Real currencies return
		/// their ISO code here.
		/// </summary>
		public abstract string GetCorrectedName();
		/// <summary>
		/// The multiplier that turns an amount of this currency into the common scaled value.
		/// Virtual currencies return 1.
		/// </summary>
		public abstract float GetConversionRate();
		public abstract string GetActualName();
		public abstract bool IsVirtual();

		/// <summary>
		/// Real simply means not virtual, so a subclass only has to answer IsVirtual.
		/// </summary>
		public virtual bool IsReal()
		{
			return !this.IsVirtual();
		}
	}

	public class CurrencyAmount
	{
		public readonly Currency Currency;
		public readonly float Amount;

		public CurrencyAmount(Currency currency, float amount)
		{
			this.Currency = currency;
			this.Amount = amount;
		}
		
		/// <summary>
		/// Returns the amounts in USD scaled values e.g. 1 USD over... 
		/// will result in the amounts being multiplied by the currencies conversion rate.
		/// </summary>
		public float GetCorrectedAmount()
		{
			// Example: 250 Playcredits at rate 0.01 gives a corrected amount of 2.5.
			return Amount * this.Currency.GetConversionRate();
		}

		public string GetCorrectedName()
		{
			return Currency.GetCorrectedName();
		}

		public string GetActualName()
		{
			return Currency.GetActualName();
		}
		
	}
}
