namespace PelreTor
{
	/// <summary>
	/// A class that represents a virtual currency.
	/// 
	/// Currency names, for example, could be Gold, Gems, Power.
	/// </summary>
	public class VirtualCurrency : Currency
	{
		/// <summary>
		/// The name is used unchanged for both corrected and actual names. Two instances with the
		/// same name report under the same label.
		/// </summary>
		private string _name = string.Empty;

		public VirtualCurrency(string name)
		{
			this._name = name;
		}

		public override bool IsVirtual()
		{
			return true;
		}

		public override string GetCorrectedName()
		{
			return _name;
		}

		public override string GetActualName()
		{
			return _name;
		}

		/// <summary>
		/// Virtual amounts are never scaled, so the corrected amount equals the raw amount.
		/// </summary>
		public override float GetConversionRate()
		{
			return 1;
		}
	}
}
