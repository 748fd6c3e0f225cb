/// <summary>
/// Best result of one level, kept in RecordAccount.results.
/// </summary>
public class RecordResult
{
	public string scene_id;
	public int stars;
	/// <summary>
	/// Consecutive attempts that ended with no stars.
	/// </summary>
	public int fails_inrow;
	/// <summary>
	/// FILETIME (UTC) of the first attempt.
	/// </summary>
	public long first_win_time;
}
