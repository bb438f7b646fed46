/*
 * Resolves a currency from a code, an alias or an ISO 4217 number against a fixed static table,
 * and keeps the matched code, number and conversion rate in readonly fields. Both constructors
 * scan the table front to back, take the first matching row and hand it to SetRealCurrency.
 * SetRealCurrency fills the fields or, when nothing matched, falls back to an "ERR" currency coded
 * as USD with rate 0.01. Alias rows such as Kreds share USD's code and number but carry their own
 * rate, so GetCorrectedName reports USD while GetActualName keeps the alias.
 * CurrencyAmount.GetCorrectedAmount multiplies an amount by the rate read here.
 */
namespace PelreTor
{
	public class RealCurrency : Currency
	{
		#region Static Attributes
		#region isoCodes
		/// <summary>
		/// One table row: an ISO code, its number, an optional alias that the name lookup also
		/// accepts, and the rate returned by GetConversionRate.
		/// </summary>
		private class CurrencyISOCode
		{
			public string name;
			public int num;
			public string alias = "";
			/// <summary>
			/// Rows that set no rate keep 1, so GetCorrectedAmount passes their amounts through
			/// unchanged.
			/// </summary>
			public float conversionRate = 1;
		}
		
		//http://www.npmjs.com/package/currency-symbol-map
		//http://en.wikipedia.org/wiki/ISO_4217
		private static CurrencyISOCode[] isoCodes = { 
			new CurrencyISOCode { name="AED", num=784 }, 
			new CurrencyISOCode { name="AFN", num=971 }, 
			new CurrencyISOCode { name="ALL", num=8 }, 
			new CurrencyISOCode { name="AMD", num=51 },  
			new CurrencyISOCode { name="ANG", num=532 }, 
			new CurrencyISOCode { name="AOA", num=973 }, 
			new CurrencyISOCode { name="ARS", num=32 },
			new CurrencyISOCode { name="AUD", num=36 }, 
			new CurrencyISOCode { name="AUD", num=3600 }, 
			new CurrencyISOCode { name="AWG", num=533 }, 
			new CurrencyISOCode { name="AZN", num=944 }, 
			new CurrencyISOCode { name="BAM", num=977 },	 
			new CurrencyISOCode { name="BBD", num=52 },
			new CurrencyISOCode { name="BDT", num=50 },	 
			new CurrencyISOCode { name="BGN", num=975 },	 
			new CurrencyISOCode { name="BHD", num=48 },	 
			new CurrencyISOCode { name="BIF", num=108 },	 
			new CurrencyISOCode { name="BMD", num=60 },	 
			new CurrencyISOCode { name="BND", num=96 },	 
			new CurrencyISOCode { name="BOB", num=68 },	 
			new CurrencyISOCode { name="BOV", num=984 },	 
			new CurrencyISOCode { name="BRL", num=986 },	 
			new CurrencyISOCode { name="BSD", num=44 },	 
			new CurrencyISOCode { name="BTN", num=64 },	 
			new CurrencyISOCode { name="BWP", num=72 },	 
			new CurrencyISOCode { name="BYR", num=974 },	 
			new CurrencyISOCode { name="BZD", num=84 },	 
			new CurrencyISOCode { name="CAD", num=124 },	
			new CurrencyISOCode { name="CDF", num=976 },	 
			new CurrencyISOCode { name="CHE", num=947 },	 
			new CurrencyISOCode { name="CHF", num=756 },	
			new CurrencyISOCode { name="CHF", num=756 },	
			new CurrencyISOCode { name="CHW", num=948 },	 
			new CurrencyISOCode { name="CLF", num=990 },	 
			new CurrencyISOCode { name="CLP", num=152 },	 
			new CurrencyISOCode { name="CNY", num=156 },	 
			new CurrencyISOCode { name="COP", num=170 },
			new CurrencyISOCode { name="COU", num=970 },	 
			new CurrencyISOCode { name="CRC", num=188 },	 
			new CurrencyISOCode { name="CUC", num=931 },	 
			new CurrencyISOCode { name="CUP", num=192 },	 
			new CurrencyISOCode { name="CVE", num=132 },	 
			new CurrencyISOCode { name="CZK", num=203 },	
			new CurrencyISOCode { name="CZK", num=20300 },	
			new CurrencyISOCode { name="DJF", num=262 },	 
			new CurrencyISOCode { name="DKK", num=208 },	
			new CurrencyISOCode { name="DKK", num=20800 },	
			new CurrencyISOCode { name="DKK", num=208 },	
			new CurrencyISOCode { name="DKK", num=208 },	
			new CurrencyISOCode { name="DOP", num=214 },	 
			new CurrencyISOCode { name="DZD", num=12 },	 
			new CurrencyISOCode { name="EGP", num=818 },	 
			new CurrencyISOCode { name="ERN", num=232 },	 
			new CurrencyISOCode { name="ETB", num=230 },	 
			new CurrencyISOCode { name="EUR", num=978 },	 
			new CurrencyISOCode { name="FJD", num=242 },	 
			new CurrencyISOCode { name="FKP", num=238 },	 
			new CurrencyISOCode { name="GBP", num=826 },	 
			new CurrencyISOCode { name="GEL", num=981 },	 
			new CurrencyISOCode { name="GHS", num=936 },	 
			new CurrencyISOCode { name="GIP", num=292 },	 
			new CurrencyISOCode { name="GMD", num=270 },	 
			new CurrencyISOCode { name="GNF", num=324 },	 
			new CurrencyISOCode { name="GTQ", num=320 },	 
			new CurrencyISOCode { name="GYD", num=328 },	 
			new CurrencyISOCode { name="HKD", num=344 },	
			new CurrencyISOCode { name="HKD", num=34400 },	
			new CurrencyISOCode { name="HNL", num=340 },	 
			new CurrencyISOCode { name="HRK", num=191 },	 
			new CurrencyISOCode { name="HTG", num=332 },	 
			new CurrencyISOCode { name="HUF", num=348 },	 
			new CurrencyISOCode { name="IDR", num=360 },	 
			new CurrencyISOCode { name="ILS", num=376 },	 
			new CurrencyISOCode { name="INR", num=356 },
			new CurrencyISOCode { name="INR", num=35600 },
			new CurrencyISOCode { name="IQD", num=368 },	 
			new CurrencyISOCode { name="IRR", num=364 },	 
			new CurrencyISOCode { name="ISK", num=352 },	 
			new CurrencyISOCode { name="JMD", num=388 },	 
			new CurrencyISOCode { name="JOD", num=400 },	 
			new CurrencyISOCode { name="JPY", num=392 },	 
			new CurrencyISOCode { name="KES", num=404 },	 
			new CurrencyISOCode { name="KGS", num=417 },	 
			new CurrencyISOCode { name="KHR", num=116 },	 
			new CurrencyISOCode { name="KMF", num=174 },	 
			new CurrencyISOCode { name="KPW", num=408 },	 
			new CurrencyISOCode { name="KRW", num=410 },	
			new CurrencyISOCode { name="KRW", num=4100 },	
			new CurrencyISOCode { name="KWD", num=414 },	 
			new CurrencyISOCode { name="KYD", num=136 },	 
			new CurrencyISOCode { name="KZT", num=398 },	 
			new CurrencyISOCode { name="LAK", num=418 },	 
			new CurrencyISOCode { name="LBP", num=422 },	 
			new CurrencyISOCode { name="LKR", num=144 },	 
			new CurrencyISOCode { name="LRD", num=430 },	 
			new CurrencyISOCode { name="LSL", num=426 },	 
			new CurrencyISOCode { name="LTL", num=440 },	 
			new CurrencyISOCode { name="LYD", num=434 },	 
			new CurrencyISOCode { name="MAD", num=504 },	 
			new CurrencyISOCode { name="MDL", num=498 },	 
			new CurrencyISOCode { name="MGA", num=969 },	 
			new CurrencyISOCode { name="MKD", num=807 },	 
			new CurrencyISOCode { name="MMK", num=104 },	 
			new CurrencyISOCode { name="MNT", num=496 },	 
			new CurrencyISOCode { name="MOP", num=446 },	 
			new CurrencyISOCode { name="MRO", num=478 },	 
			new CurrencyISOCode { name="MUR", num=480 },	 
			new CurrencyISOCode { name="MVR", num=462 },	 
			new CurrencyISOCode { name="MWK", num=454 },	 
			new CurrencyISOCode { name="MXN", num=484 },	
			new CurrencyISOCode { name="MXN", num=48400 },	
			new CurrencyISOCode { name="MXV", num=979 },	 
			new CurrencyISOCode { name="MYR", num=458 },	 
			new CurrencyISOCode { name="MZN", num=943 },	 
			new CurrencyISOCode { name="NAD", num=516 },	 
			new CurrencyISOCode { name="NGN", num=566 },	 
			new CurrencyISOCode { name="NIO", num=558 },	 
			new CurrencyISOCode { name="NOK", num=578 },	
			new CurrencyISOCode { name="NOK", num=578 },	
			new CurrencyISOCode { name="NOK", num=57800 },	
			new CurrencyISOCode { name="NOK", num=578 },	
			new CurrencyISOCode { name="NPR", num=524 },	 
			new CurrencyISOCode { name="NZD", num=554 },	 
			new CurrencyISOCode { name="OMR", num=512 },	 
			new CurrencyISOCode { name="PAB", num=590 },	 
			new CurrencyISOCode { name="PEN", num=604 },	 
			new CurrencyISOCode { name="PGK", num=598 },	 
			new CurrencyISOCode { name="PHP", num=608 },	 
			new CurrencyISOCode { name="PKR", num=586 },	 
			new CurrencyISOCode { name="PLN", num=985 },	 
			new CurrencyISOCode { name="PYG", num=600 },	 
			new CurrencyISOCode { name="QAR", num=634 },	 
			new CurrencyISOCode { name="RON", num=946 },	 
			new CurrencyISOCode { name="RSD", num=941 },	 
			new CurrencyISOCode { name="RUB", num=643 },	
			new CurrencyISOCode { name="RUB", num=64300 },	
			new CurrencyISOCode { name="RWF", num=646 },	 
			new CurrencyISOCode { name="SAR", num=682 },	 
			new CurrencyISOCode { name="SBD", num=90 },	 
			new CurrencyISOCode { name="SCR", num=690 },	 
			new CurrencyISOCode { name="SDG", num=938 },	 
			new CurrencyISOCode { name="SEK", num=752 },	 
			new CurrencyISOCode { name="SGD", num=702 },	 
			new CurrencyISOCode { name="SHP", num=654 },	 
			new CurrencyISOCode { name="SLL", num=694 },	 
			new CurrencyISOCode { name="SOS", num=706 },	 
			new CurrencyISOCode { name="SRD", num=968 },	 
			new CurrencyISOCode { name="SSP", num=728 },	 
			new CurrencyISOCode { name="STD", num=678 },	 
			new CurrencyISOCode { name="SVC", num=222 },	 
			new CurrencyISOCode { name="SYP", num=760 },	 
			new CurrencyISOCode { name="SZL", num=748 },	 
			new CurrencyISOCode { name="THB", num=764 },	 
			new CurrencyISOCode { name="TJS", num=972 },	 
			new CurrencyISOCode { name="TMT", num=934 },	 
			new CurrencyISOCode { name="TND", num=788 },	 
			new CurrencyISOCode { name="TOP", num=776 },	 
			new CurrencyISOCode { name="TRY", num=949 },	 
			new CurrencyISOCode { name="TTD", num=780 },	 
			new CurrencyISOCode { name="TWD", num=901 },	
			new CurrencyISOCode { name="TWD", num=90100 },	
			new CurrencyISOCode { name="TZS", num=834 },	 
			new CurrencyISOCode { name="UAH", num=980 },	 
			new CurrencyISOCode { name="UGX", num=800 },	 
			new CurrencyISOCode { name="USD", num=840 },	 
			new CurrencyISOCode { name="USN", num=997 },	 
			new CurrencyISOCode { name="USS", num=998 },	 
			new CurrencyISOCode { name="UYI", num=940 },	 
			new CurrencyISOCode { name="UYU", num=858 },	 
			new CurrencyISOCode { name="UZS", num=860 },	 
			new CurrencyISOCode { name="VEF", num=937 },	 
			new CurrencyISOCode { name="VND", num=704 },	 
			new CurrencyISOCode { name="VUV", num=548 },	 
			new CurrencyISOCode { name="WST", num=882 },	 
			new CurrencyISOCode { name="XAF", num=950 },	 
			new CurrencyISOCode { name="XAG", num=961 },	 
			new CurrencyISOCode { name="XAU", num=959 },	 
			new CurrencyISOCode { name="XBA", num=955 },	 
			new CurrencyISOCode { name="XBB", num=956 },	 
			new CurrencyISOCode { name="XBC", num=957 },	 
			new CurrencyISOCode { name="XBD", num=958 },	 
			new CurrencyISOCode { name="XCD", num=951 },	 
			new CurrencyISOCode { name="XDR", num=960 },	 
			new CurrencyISOCode { name="XOF", num=952 },	 
			new CurrencyISOCode { name="XPD", num=964 },	 
			new CurrencyISOCode { name="XPF", num=953 },	 
			new CurrencyISOCode { name="XPT", num=962 },	 
			new CurrencyISOCode { name="XSU", num=994 },	 
			new CurrencyISOCode { name="XTS", num=963 },	 
			new CurrencyISOCode { name="XUA", num=965 },	 
			new CurrencyISOCode { name="XXX", num=999 },	 
			new CurrencyISOCode { name="YER", num=886 },	 
			new CurrencyISOCode { name="ZAR", num=710 },	 
			new CurrencyISOCode { name="ZMW", num=967 },	 
			new CurrencyISOCode { name="ZWL", num=932 },	
			new CurrencyISOCode { name="USD", num=840, alias="Playcredits", conversionRate=0.01f },
			new CurrencyISOCode { name="USD", num=840, alias="Kreds", conversionRate=0.092f },	
			new CurrencyISOCode { name="USD", num=840, alias="Test", conversionRate=0.1f }	
		};
		#endregion

		/// <summary>
		/// Static initializers run in textual order, so these instances are built only after
		/// isoCodes above is filled; placing them before the table would make the constructor scan
		/// a null array. Kreds, Playcredits and Test resolve through the alias rows, so each
		/// reports USD as its corrected name.
		/// </summary>
		public static readonly RealCurrency USD = new RealCurrency("USD");
		public static readonly RealCurrency CAD = new RealCurrency("CAD");
		public static readonly RealCurrency GBP = new RealCurrency("GBP");
		public static readonly RealCurrency AUD = new RealCurrency("AUD");
		public static readonly RealCurrency SGD = new RealCurrency("SGD");
		public static readonly RealCurrency Kreds = new RealCurrency("Kreds");
		public static readonly RealCurrency Playcredits = new RealCurrency("Playcredits");
		public static readonly RealCurrency Test = new RealCurrency("Test");
		#endregion

		/// <summary>
		/// These four are set once, by SetRealCurrency through ref arguments, which C# permits for
		/// readonly fields only inside a constructor.
		/// </summary>
		private readonly string _name;
		private readonly string _isoCode;
		private readonly int _isoNumber;
		private readonly float _conversionRate;

		/// <summary>
		/// Matches name against each row's code or alias and keeps the first hit. For example,
		/// "USD" stops at the plain USD row with rate 1, so the aliased USD rows are reached only
		/// through their alias names. A null name skips the scan and yields the ERR fallback.
		/// </summary>
		public RealCurrency(string name)
		{
			CurrencyISOCode foundCode = null;
			if (name != null)
			{
				for (int i = 0; i < isoCodes.Length; i++)
				{
					var code = isoCodes[i];
					// string.Equals here compares ordinally and case-sensitively, so "usd" or
					// "kreds" find no row.
					if (code.name.Equals(name) || code.alias.Equals(name))
					{
						foundCode = code;
						break;
					}
				}
			}
			SetRealCurrency(name, foundCode, ref _name, ref _isoCode, ref _isoNumber, ref _conversionRate);
		}

		/// <summary>
		/// Takes the first row with this number, so 840 always lands on the plain USD row and never
		/// on an alias row; the stored name is that row's code. An unknown number, including 0,
		/// yields the ERR fallback.
		/// </summary>
		public RealCurrency(int isoNumber)
		{
			CurrencyISOCode foundCode = null;

			for (int i = 0; i < isoCodes.Length; i++)
			{
				var code = isoCodes[i];
				if (code.num == isoNumber)
				{
					foundCode = code;
					break;
				}
			}
			SetRealCurrency(foundCode != null ? foundCode.name : null, foundCode, ref _name, ref _isoCode, ref _isoNumber, ref _conversionRate);
		}

		/// <summary>
		/// Builds an integer from every decimal digit in the string, read left to right, and
		/// ignores all other characters: "CAD 12" gives 12 and "$4.99" gives 499. Digits are joined
		/// across separators rather than split into groups. A string with no digits gives 0, a null
		/// string throws when its Length is read, and a long digit run wraps around in C#'s default
		/// unchecked arithmetic.
		/// </summary>
		public static int GetIsoNumberFromGoogleDisplayPrice(string googleDisplayPrice)
		{
			int isoNumber = 0;
			for (int i = 0; i < googleDisplayPrice.Length; i++)
			{
				char letter = googleDisplayPrice[i];
				if (letter >= '0' && letter <= '9')
				{
					// Shifts the running value one decimal place before adding the new digit, so 4
					// then 9 gives 4*10+9 = 49.
					isoNumber *= 10;
					isoNumber += letter - '0';
				}
			}
			return isoNumber;
		}

		/// <summary>
		/// The parameters shadow the fields of the same name and are bound to them by ref from the
		/// constructors, so the assignments here write straight into the readonly fields.
		/// </summary>
		private void SetRealCurrency(string name, CurrencyISOCode code, ref string _name, ref string _isoCode, ref int _isoNumber, ref float _conversionRate)
		{
			// No row matched: the instance still behaves as USD-coded with rate 0.01, and only
			// GetActualName shows the "ERR" marker.
			if (code == null)
			{
				_name = "ERR";
				_conversionRate = 0.01f;
				_isoCode = "USD";
				_isoNumber = 840;
			}
			else
			{
				// Keeps the name the caller matched on, so "Kreds" stays the actual name while the
				// code and number come from its USD row, along with that row's rate of 0.092.
				_name = name;
				_conversionRate = code.conversionRate;

				_isoCode = code.name;
				_isoNumber = code.num;
			}
		}

		/// <summary>
		/// Returns the code of the first row whose number matches, or string.Empty when none does;
		/// unlike the int constructor, it has no ERR fallback.
		/// </summary>
		public static string GetCurrencyCodeFromNumber(int number)
		{
			for (int i = 0; i < isoCodes.Length; i++)
			{
				if (isoCodes[i].num == number)
				{
					return isoCodes[i].name;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Always false, so Currency.IsReal returns true for every RealCurrency.
		/// </summary>
		public override bool IsVirtual()
        {
            return false;
        }

        /// <summary>
        /// Reports the ISO code, which for alias currencies is USD rather than the alias.
        /// </summary>
        public override string GetCorrectedName()
        {
            return _isoCode;
        }

        /// <summary>
        /// Returns the name passed to the string constructor, the row code when built from a
        /// number, or "ERR" when nothing matched.
        /// </summary>
        public override string GetActualName()
        {
            return _name;
        }

        /// <summary>
        /// CurrencyAmount.GetCorrectedAmount multiplies amounts by this rate; for example, 100
        /// Kreds become about 9.2, while plain codes stay at rate 1.
        /// </summary>
        public override float GetConversionRate()
        {
            return _conversionRate;
        }
    }
}
