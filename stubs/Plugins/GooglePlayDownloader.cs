// Stand-in for the Google Play OBB downloader plugin (GooglePlayDownloader): the members
// src/GooglePlayPreload.cs uses, written from that caller. This is not Android, so there is no
// external storage and no expansion file; the preload scene goes straight on to "start".
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return false;
	}

	/// <summary>Null: no external storage here.</summary>
	public static string GetExpansionFilePath()
	{
		return null;
	}

	/// <summary>Null: no main OBB file here.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	/// <summary>Null: no patch OBB file here.</summary>
	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return null;
	}

	/// <summary>No download activity here: the request is logged.</summary>
	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader.FetchOBB: no expansion file download here");
	}
}
