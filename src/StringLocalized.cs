/// <summary>
/// A text in Russian and English. Built with object initializers in LEVELS.cs.
/// </summary>
public class StringLocalized
{
	public string ru;
	public string en;

	/// <summary>
	/// Text for PUBLIC.language: en for EN, ru otherwise. When the chosen text is null or empty the
	/// other one is used; when both are missing the result is "".
	/// </summary>
	public string getString()
	{
		string first = ru;
		string second = en;
		if (PUBLIC.language == Language.EN)
		{
			first = en;
			second = ru;
		}

		if (!string.IsNullOrEmpty(first))
			return first;
		if (second != null)
			return second;
		return "";
	}
}
