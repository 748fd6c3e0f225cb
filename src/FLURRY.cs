/*
 * Turns game events into Debug.Log lines starting with "FLURRY": start and abort read the id from
 * a RecordLevel through getLevelId, while complete, failed and custom events log their values as
 * given.
 */
using UnityEngine;

/// <summary>
/// Analytics events. No analytics service is reachable, so each event goes to the log.
/// </summary>
public static class FLURRY
{
	public static void levelStart(RecordLevel level)
	{
		Debug.Log("FLURRY levelStart: level=" + getLevelId(level));
	}

	public static void levelComplete(string levelId, int stars, float seconds)
	{
		Debug.Log("FLURRY levelComplete: level=" + levelId + " stars=" + stars + " seconds=" + seconds);
	}

	public static void levelFailed(string levelId)
	{
		Debug.Log("FLURRY levelFailed: level=" + levelId);
	}

	public static void levelAbort(RecordLevel level)
	{
		Debug.Log("FLURRY levelAbort: level=" + getLevelId(level));
	}

	public static void bufferEvent(string eventName, string value)
	{
		Debug.Log("FLURRY " + eventName + ": " + value);
	}

	private static string getLevelId(RecordLevel level)
	{
		// A null level logs as "none" rather than failing on level.id.
		if (level == null)
			return "none";
		return level.id;
	}
}
