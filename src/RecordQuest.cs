/// <summary>
/// One quest row of LEVELS: the levels level_idx_from..level_idx_to (inclusive).
/// </summary>
public class RecordQuest
{
	public string id;
	public string pic;
	public StringLocalized txt_title;
	/// <summary>
	/// Stars on the previous quest that open this one before required_time has passed.
	/// </summary>
	public int required_prev_stars;
	/// <summary>
	/// Seconds after the previous quest's completion when this one opens.
	/// </summary>
	public int required_time;
	public int level_idx_from;
	public int level_idx_to;

	public override string ToString()
	{
		return id;
	}
}
