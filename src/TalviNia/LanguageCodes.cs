/*
 * Both enums list sixteen members in matching order from None = 0, so one integer names one
 * language in each, e.g. 3 is FR and Français.
 */
namespace TalviNia
{
	public enum LanguageCode
	{
		None = 0,
		EN,
		EN_CSV,
		FR,
		IT,
		DE,
		SP,
		RU,
		JA,
		KO,
		ZH,
		HI,
		PT,
		ID,
		TH,
		ZH_TW
	}

	public enum LanguageText
	{
		None = 0,
		English,
		English_csv,
		Français,
		Italiano,
		Deutsch,
		Español,
		Pусский,
		日本語,
		한국어,
		简体中文,				// simplified chinese
		Hindi,
		Português,
		Bahasa_indonesia,
		ภาษาไทย,
		正體中文					// traditional chinese
	}
}
