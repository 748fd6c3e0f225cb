using System.Collections.Generic;

/// <summary>
/// Localized texts of the interface, looked up by key.
/// </summary>
public static class RecordLocalization
{
	private static Dictionary<string, StringLocalized> strings = new Dictionary<string, StringLocalized>
	{
		{ "sec", new StringLocalized { ru = "сек", en = "sec" } },
		{ "min", new StringLocalized { ru = "мин", en = "min" } },
		{ "time", new StringLocalized { ru = "время", en = "time" } },
		{ "no", new StringLocalized { ru = "нет", en = "no" } },
		{ "mistakes", new StringLocalized { ru = "ошибки", en = "mistakes" } },
		{ "missed", new StringLocalized { ru = "пропущено", en = "missed" } },
		{ "score", new StringLocalized { ru = "очки", en = "score" } },
		{ "other-games", new StringLocalized { ru = "Другие игры", en = "Other games" } },
		{ "parent-control", new StringLocalized { ru = "Родительский контроль", en = "Parental control" } }
	};

	/// <summary>
	/// Never null: an unknown key gives a text that is the key itself in both languages.
	/// </summary>
	public static StringLocalized getStringLoc(string key)
	{
		StringLocalized result;
		if (key != null && strings.TryGetValue(key, out result))
			return result;
		return new StringLocalized { ru = key, en = key };
	}
}
