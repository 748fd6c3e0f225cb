/*
 * Exercises the account profile and the game data helpers on top of a fresh Scene.Reset for each
 * test. It covers saving and reloading the profile, rejecting a damaged file, star results and
 * fail streaks, quest and free-level rules, splitting rewards by stars, Money arithmetic, the Node
 * graph searches, hex conversion and Randomizer. ACCOUNT and LEVELS are static, so every test
 * changes the shared profile, and the constructor's reset is what keeps the tests apart.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ProfileTests
{
	public ProfileTests()
	{
		Scene.Reset();
	}

	/// <summary>
	/// Records the last message it receives. Awake parents it under ROOT, where ACCOUNT's change
	/// message is expected to reach it.
	/// </summary>
	class Listener : ObjBase
	{
		public string last;

		void Awake()
		{
			initROOT();
			transform.parent = ROOT.transform;
		}

		protected override void CatchMessage(string message)
		{
			last = message;
		}
	}

	static string SaveFile
	{
		get { return XMLStoreClass.getPath() + "account.save"; }
	}

	[Fact]
	public void ProfileSurvivesAReloadEncryptedAndADamagedFileGivesAFreshOne()
	{
		// A fresh profile is LITE with music and sound on, and its save file already exists.
		Assert.Equal(RecordAccount.Version.LITE, ACCOUNT.GetVersion());
		Assert.True(ACCOUNT.GetMusicState() && ACCOUNT.GetSoundState());
		Assert.True(File.Exists(SaveFile));

		Listener listener = Scene.Obj("listener", null).AddComponent<Listener>();
		ACCOUNT.AddResults("scene-1", 2);
		// A zero-star result counts as a failure, which shows up after the reload as a fail streak
		// of 1.
		ACCOUNT.AddResults("scene-2", 0);
		ACCOUNT.AddScore(40);
		ACCOUNT.AddMoney(new Money { ingame = 150 });
		Assert.Equal(ACCOUNT.MESSAGE_CHANGED, listener.last);
		ACCOUNT.SetMusicState(false);
		ACCOUNT.SetSoundState(false);
		ACCOUNT.SetMicState(true);
		ACCOUNT.SetLanguage(Language.EN);
		ACCOUNT.SetQuestComplete("game-1");
		ACCOUNT.Save();
		AudioClip name = Scene.Clip("name", 0.5f);
		name.SetData(new float[] { 0.25f, -0.5f, 0.75f }, 0);
		ACCOUNT.SaveAudioMyName(name);

		// Reset reads the profile back from disk, so every value set above has to come through the
		// save file.
		ACCOUNT.Reset();
		Assert.Equal(2, ACCOUNT.GetStars("scene-1"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-2"));
		Assert.Equal(40, ACCOUNT.GetScore());
		Assert.Equal(150, ACCOUNT.GetMoney().ingame);
		Assert.False(ACCOUNT.GetMusicState() || ACCOUNT.GetSoundState());
		Assert.True(ACCOUNT.GetMicState());
		Assert.Equal(Language.EN, PUBLIC.language);
		Assert.True(ACCOUNT.IsQuestComplete("game-1"));
		float[] data = new float[3];
		ACCOUNT.GetAudioMyName().GetData(data, 0);
		Assert.Equal(new float[] { 0.25f, -0.5f, 0.75f }, data);
		// The record's type name does not appear in the file text, so the save is not plain
		// readable serialization.
		Assert.DoesNotContain("RecordAccount", File.ReadAllText(SaveFile));

		// Five arbitrary bytes can't be read as a profile, and the reset falls back to a fresh
		// LITE one.
		File.WriteAllBytes(SaveFile, new byte[] { 1, 2, 3, 4, 5 });
		ACCOUNT.Reset();
		Assert.Equal(0, ACCOUNT.GetStars("scene-1"));
		Assert.Equal(RecordAccount.Version.LITE, ACCOUNT.GetVersion());
	}

	static void StarsOnLevels(int from, int to, int stars)
	{
		for (int i = from; i <= to; i++)
			ACCOUNT.AddResults(LEVELS.GetLevel(i).id, stars);
	}

	[Fact]
	public void LevelAndQuestRules()
	{
		// Level order runs from scene-0A through scene-1 to scene-12 at the end, and with no
		// results the last level index is 0.
		Assert.Equal("scene-1", LEVELS.GetNextLevel("scene-0A").id);
		Assert.Null(LEVELS.GetNextLevel("scene-12"));
		Assert.Equal("scene-0A", LEVELS.GetPreviousLevel("scene-1").id);
		Assert.Null(LEVELS.GetPreviousLevel("scene-0A"));
		Assert.Equal(0, LEVELS.GetLastLevelIndex());

		Assert.True(LEVELS.IsQuestAvailable("game-1"));
		Assert.False(LEVELS.IsQuestAvailable("game-2"));
		StarsOnLevels(0, 7, 1);
		Assert.Equal(8, LEVELS.GetLastLevelIndex());
		// With every first-quest level at one star the quest has one star, and the second quest
		// stays closed in LITE unless the full version or time opens it.
		Assert.Equal(1, ACCOUNT.GetQuestStars("game-1"));
		Assert.False(LEVELS.IsQuestAvailable("game-2"));
		ACCOUNT.SetVersion(RecordAccount.Version.FULL);
		Assert.True(LEVELS.IsQuestAvailable("game-2"));
		ACCOUNT.SetVersion(RecordAccount.Version.LITE);
		// A first win on scene-4 four hours ago opens game-2. A win just now closes it, with the
		// opening set three hours of 100 ns ticks after the first quest's completion.
		ACCOUNT.GetResults("scene-4").first_win_time = DateTime.UtcNow.AddHours(-4).ToFileTimeUtc();
		Assert.True(LEVELS.IsQuestAvailable("game-2"));
		ACCOUNT.GetResults("scene-4").first_win_time = DateTime.UtcNow.ToFileTimeUtc();
		Assert.False(LEVELS.IsQuestAvailable("game-2"));
		Assert.Equal(3600L * 3 * 10000000, ACCOUNT.GetQuestOpenTime("game-2") - ACCOUNT.GetQuestCompleteTime("game-1"));
		// Three stars on only some of the quest's levels still leave it at one star. Once the last
		// one reaches three, game-2 opens at once, without the wait.
		StarsOnLevels(0, 6, 3);
		Assert.Equal(1, ACCOUNT.GetQuestStars("game-1"));
		StarsOnLevels(7, 7, 3);
		Assert.True(LEVELS.IsQuestAvailable("game-2"));
		Assert.False(LEVELS.IsQuestAvailable("game-3"));
		StarsOnLevels(8, 23, 1);
		Assert.Equal(23, LEVELS.GetLastLevelIndex());

		// After cutting at index 8, scene-4 has no next level, yet the count stays 24.
		// RestoreLevels brings scene-4A back at index 8.
		LEVELS.CutLevels(8);
		Assert.Null(LEVELS.GetLevel(8));
		Assert.Null(LEVELS.GetNextLevel("scene-4"));
		Assert.Equal(24, LEVELS.GetLevelsCount());
		LEVELS.RestoreLevels();
		Assert.Equal("scene-4A", LEVELS.GetLevel(8).id);
	}

	[Fact]
	public void FreeLevelsAndAdsModeFollowTheUnlockedCountAndVersion()
	{
		Assert.True(LEVELS.IsFreeLevel("scene-1"));
		Assert.False(LEVELS.IsFreeLevel("scene-1A"));
		Assert.False(ACCOUNT.IsAdsMode());
		// Raising the unlocked count to 3 makes scene-12 free and turns ads mode on. FULL turns
		// ads mode off, while DEMO with 0 unlocked turns it on again.
		ACCOUNT.UpdateLevelsUnlocked(3);
		Assert.True(LEVELS.IsFreeLevel("scene-12"));
		Assert.True(ACCOUNT.IsAdsMode());
		ACCOUNT.SetVersion(RecordAccount.Version.FULL);
		Assert.False(ACCOUNT.IsAdsMode());
		ACCOUNT.SetVersion(RecordAccount.Version.DEMO);
		ACCOUNT.UpdateLevelsUnlocked(0);
		Assert.True(ACCOUNT.IsAdsMode());
	}

	[Fact]
	public void ResultsKeepTheBestStarsAndCountFailsInARow()
	{
		// The best star count is kept. Two zero results in a row give a streak of 2, and any
		// result with stars ends the streak.
		ACCOUNT.AddResults("scene-1", 3);
		ACCOUNT.AddResults("scene-1", 1);
		ACCOUNT.AddResults("scene-1", 0);
		ACCOUNT.AddResults("scene-1", 0);
		Assert.Equal(3, ACCOUNT.GetStars("scene-1"));
		Assert.Equal(2, ACCOUNT.GetFailsInRow("scene-1"));
		ACCOUNT.AddResults("scene-1", 2);
		Assert.Equal(0, ACCOUNT.GetFailsInRow("scene-1"));
		Assert.Equal(1, ACCOUNT.GetLevel());
		StarsOnLevels(1, 5, 3);
		Assert.Equal(2, ACCOUNT.GetLevel());
		StarsOnLevels(6, 6, 3);
		Assert.Equal(3, ACCOUNT.GetLevel());
	}

	/// <summary>
	/// Calls a non-public static ACCOUNT method taking (amount, stars, starsLast) by reflection and
	/// returns its int result.
	/// </summary>
	static int Split(string method, int amount, int stars, int starsLast)
	{
		MethodInfo m = typeof(ACCOUNT).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(int), typeof(int), typeof(int) });
		return (int)m.Invoke(null, new object[] { amount, stars, starsLast });
	}

	[Fact]
	public void RewardsAreSplitOverTheThreeStars()
	{
		// The share depends on both the stars now and the stars before. For example, a score of
		// 100 gives 33 for a first star, 67 for going from one to three stars and 100 for going
		// from none to three.
		Assert.Equal(6, Split("GetMoney", 10, 2, 0));
		Assert.Equal(4, Split("GetMoney", 10, 3, 2));
		Assert.Equal(3, Split("GetMoney", 10, 3, 3));
		Assert.Equal(1, Split("GetMoney", 10, 0, 1));
		Assert.Equal(33, Split("GetScore", 100, 1, 0));
		Assert.Equal(67, Split("GetScore", 100, 3, 1));
		Assert.Equal(100, Split("GetScore", 100, 3, 0));
		Assert.Equal(33, Split("GetScore", 100, 3, 3));
		Assert.Equal(2, Split("GetItemCount", 7, 1, 0));
		Assert.Equal(3, Split("GetItemCount", 7, 3, 2));
		Assert.Equal(0, Split("GetItemCount", 7, 2, 2));
	}

	[Fact]
	public void MoneyAddsAndCompares()
	{
		Money a = new Money { ingame = 5, real = 1 };
		// Add returns a new sum and leaves a unchanged. In More, one unit of real money outweighs
		// any amount of the other kinds, and equal amounts are not More.
		Money sum = a.Add(new Money { ingame = 3, special = 2 });
		Assert.Equal(new[] { 8, 1, 2 }, new[] { sum.ingame, sum.real, sum.special });
		Assert.Equal(5, a.ingame);
		Assert.True(new Money { real = 1 }.More(new Money { special = 99, ingame = 999 }));
		Assert.False(new Money { ingame = 1 }.More(new Money { ingame = 1 }));
	}

	[Fact]
	public void NodeSearchesOnAGraphWithACycle()
	{
		Node a = new Node(new Vector3(0, 0, 0), "a");
		Node b = new Node(new Vector3(1, 0, 0), "b");
		Node c = new Node(new Vector3(1, 1, 0), "c");
		// Links a, b and c both ways into a triangle, so every search has to cope with a cycle.
		foreach (Node[] link in new[] { new[] { a, b }, new[] { b, c }, new[] { c, a } })
		{
			link[0].addNode(link[1]);
			link[1].addNode(link[0]);
		}
		Assert.Same(c, a.findNode(new Vector3(1, 1, 0)));
		Assert.Null(a.findNode(new Vector3(5, 5, 0)));
		// With a 0.1 radius the point 1.05 finds b; without a radius nothing matches.
		Assert.Equal(new[] { b }, a.findNodes(new Vector3(1.05f, 0, 0), 0.1f));
		Assert.Null(a.findNodes(new Vector3(1.05f, 0, 0)));
		Assert.Equal(3, a.getNodeList().Length);
		Assert.Same(c, a.GetNearestNode(new Vector3(0.9f, 0.9f, 0)));
		Assert.Equal(12, a.collectLines().Length);
		Assert.Same(b, a.GetNodeTo(Vector3.right, Matrix4x4.identity));
		Assert.Null(a.GetNodeTo(Vector3.left, Matrix4x4.identity));
		Matrix4x4 mirror = Matrix4x4.identity;
		mirror.m00 = -1;
		// Flipping x in the matrix turns a left request into b, which lies to the right.
		Assert.Same(b, a.GetNodeTo(Vector3.left, mirror));
	}

	[Fact]
	public void HexRoundTripAndOddLength()
	{
		byte[] bytes = { 0x00, 0x1F, 0xA0, 0xFF };
		Assert.Equal("001FA0FF", HexHelper.ToHexString(bytes));
		Assert.Equal(bytes, HexHelper.HexStringToByteArray("001fa0ff"));
		// Output is upper case, lower-case input is accepted, and an odd number of digits throws.
		Assert.Throws<ArgumentException>(() => HexHelper.HexStringToByteArray("ABC"));
	}

	[Fact]
	public void RandomizerStaysInRangeAndGivesEveryValue()
	{
		Randomizer r = new Randomizer(3, 7);
		int[] seen = new int[7];
		for (int i = 0; i < 40; i++)
			seen[r.GetRandom()]++;
		// Forty draws from Randomizer(3, 7) give each of 3 through 6 exactly ten times and nothing
		// below 3.
		Assert.Equal(new[] { 0, 0, 0, 10, 10, 10, 10 }, seen);
		Assert.Equal(0, new Randomizer(0).GetRandom());
	}
}
