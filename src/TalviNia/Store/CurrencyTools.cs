/*
 * Maps ISO 4217 currency codes to display symbols, which PriceListProvider uses to format prices.
 * The table is static and filled once, when the class is first used.
 */
using System.Collections.Generic;


namespace TalviNia.Store
{
    public static class CurrencyTools
    {
        /// <summary>
        /// Returns false and a null symbol for codes not in the table. Lookup uses the default
        /// ordinal comparer, so "usd" does not match "USD", and a null code throws
        /// ArgumentNullException.
        /// </summary>
        public static bool TryGetCurrencySymbol(string ISOCurrencySymbol, out string symbol)
        {
            return hardCodedMapping.TryGetValue(ISOCurrencySymbol, out symbol);
        }

        /// <summary>
        /// Several codes share a symbol, such as "$" for USD, CAD and AUD, so a symbol alone does
        /// not tell the currency apart. A duplicate key in this initializer would throw when the
        /// type is initialized.
        /// </summary>
        static private Dictionary<string, string> hardCodedMapping =
            new Dictionary<string, string>{
        {"SAR", "ر.س.\u200f"},
        {"BGN", "лв."},
        {"EUR", "€"},
        {"TWD", "NT$"},
		{"CZK", "Kč"},
        {"DKK", "kr."},
        {"USD", "$"},
        {"ILS", "₪"},
        {"HUF", "Ft"},
        {"ISK", "kr."},
        {"JPY", "¥"},
        {"KRW", "₩"},
		{"NOK", "kr"},
        {"PLN", "zł"},
        {"BRL", "R$"},
        {"CHF", "fr."},
        {"RON", "lei"},
        {"RUB", "₽"},
        {"HRK", "kn"},
        {"ALL", "Lek"},
		{"SEK", "kr"},
		{"THB", "฿"},
		{"TRY", "₺"},
		{"PKR", "Rs"},
		{"IDR", "Rp"},
		{"UAH", "₴"},
		{"BYR", "р."},
		{"TJS", "т.р."},
		{"IRR", "ريال"},
		{"VND", "₫"},
		{"AMD", "դր."},
		{"AZN", "₼"},
		{"MKD", "ден."},
		{"ZAR", "R"},
		{"GEL", "₾"},
		{"INR", "₹"},
		{"MYR", "RM"},
		{"KZT", "Т"},
		{"KGS", "сом"},
		{"KES", "S"},
		{"TMT", "m."},
		{"UZS", "so'm"},
		{"MNT", "₮"},
		{"CNY", "¥"},
		{"GBP","£"},
        {"KHR", "៛"},
        {"LAK", "₭"},
        {"SYP", "ل.س.\u200f"},
        {"LKR", "රු."},
        {"CAD", "$"},
        {"ETB", "ETB"},
        {"NPR", "रु"},
        {"AFN", "؋"},
        {"PHP", "PhP"},
        {"MVR", "ރ."},
        {"NIO", "N"},
        {"BOB", "$b"},
        {"CLP", "$"},
        {"NZD", "$"},
        {"GTQ", "Q"},
        {"RWF", "RWF"},
        {"XOF", "XOF"},
        {"IQD", "د.ع.\u200f"},
        {"MXN", "$"},
        {"CSD", "Din."},
        {"BND", "$"},
        {"BDT", "৳"},
        {"DZD", "DZD"},
        {"EGP", "ج.م.\u200f"},
        {"HKD", "HK$"},
        {"AUD", "$"},
        {"PEN", "S/."},
        {"LYD", "د.ل.\u200f"},
        {"SGD", "$"},
        {"BAM", "KM"},
        {"MOP", "MOP"},
        {"CRC", "₡"},
        {"MAD", "د.م.\u200f"},
        {"PAB", "B/."},
        {"TND", "د.ت.\u200f"},
        {"DOP", "RD$"},
        {"OMR", "ر.ع.\u200f"},
        {"JMD", "J$"},
        {"VEF", "Bs. F."},
        {"YER", "ر.ي.\u200f"},
        {"COP", "$"},
        {"RSD", "Din."},
        {"BZD", "BZ$"},
        {"JOD", "د.ا.\u200f"},
        {"TTD", "TT$"},
        {"ARS", "$"},
        {"LBP", "ل.ل.\u200f"},
        {"ZWL", "Z$"},
        {"KWD", "د.ك.\u200f"},
        {"AED", "د.إ.\u200f"},
        {"UYU", "$U"},
        {"BHD", "د.ب.\u200f"},
        {"PYG", "Gs"},
        {"QAR", "ر.ق.\u200f"},
        {"HNL", "L."},
    };
    }
}
