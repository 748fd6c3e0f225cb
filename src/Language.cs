/// <summary>
/// UI language. KO comes first, so a fresh RecordAccount holds KO, which ACCOUNT never pushes to
/// PUBLIC.language.
/// </summary>
public enum Language
{
	KO,
	RU,
	EN
}
