/// <summary>
/// One level row of LEVELS.
/// </summary>
public class RecordLevel
{
	public string id;
	/// <summary>
	/// Scene name of the level.
	/// </summary>
	public string visual;
	public string pic;
	public StringLocalized txt_title;
	public StringLocalized txt_intro;
	public StringLocalized txt_finish;
	public StringLocalized txt_fail;
	public string audio_intro;
	public string audio_finish;
	public string audio_fail;
	public string video;
	/// <summary>
	/// Seconds for three, two and one star; timeCooper &lt;= 0 means the level has no timer.
	/// </summary>
	public float timeGold;
	public float timeSilver;
	public float timeCooper;
}
