/// <summary>
/// Player profile, saved by ACCOUNT through XMLStoreClass.
/// </summary>
public class RecordAccount
{
	public enum Version
	{
		LITE,
		FULL,
		DEMO,
		WILD
	}

	public enum SEX
	{
		BOY,
		GIRL
	}

	public Version version;
	public Money money;
	public bool musicOn;
	public bool soundOn;
	public bool microphoneOn;
	public bool xk;
	/// <summary>
	/// One entry per played level; null when nothing has been played.
	/// </summary>
	public RecordResult[] results;
	public int score;
	/// <summary>
	/// Quests whose completion has been announced; null when none.
	/// </summary>
	public string[] quest_complete_ids;
	public Language language;
	public SEX sex;
	public int[] puzzle_ixs;

	public override string ToString()
	{
		string strMoney = "null";
		if (money != null)
			strMoney = money.ToString();
		int resultCount = 0;
		if (results != null)
			resultCount = results.Length;
		return "RecordAccount[ version=" + version + " money=" + strMoney + " score=" + score
			+ " results=" + resultCount + " language=" + language + "]";
	}
}
