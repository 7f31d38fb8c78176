/// <summary>
/// Level locales, in the row order of LocaleHelper's scene table (cast to int to index it).
/// </summary>
public enum eLocale
{
	CITY = 0,
	INDUSTRIAL,
	FAVELA,
	SWAMP,
	DOWNTOWN,
}
