/*
 * Keeps the player's saved progress in one RecordAccount, which is encrypted to a file through the
 * XMLStoreClass base. That progress covers per-scene stars and fail streaks, score, money,
 * version, quest completion and sound, language and microphone settings. The constructor loads the
 * record, or creates and saves defaults when none comes back, and also reads the audioMyName clip
 * from a separate raw file. Most access goes through static methods that build one shared ACCOUNT
 * on first use and then read or change its record. Only some of those methods save, so other
 * changes reach disk on the next saving call, and Reset drops the shared instance so the next
 * access reloads from disk.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class ACCOUNT : XMLStoreClass
{
    /// <summary>
    /// Идея извращённая. Поставил как сообщение, для того чтобы после возвращения в главное меню
    /// перерисовать цену
    /// </summary>
    public const string MESSAGE_CHANGED = "MESSAGE_ACCOUNT_CHANGED";
    public const string APP_ID = "mobi.fenvanex.bibi";
    const string audioMyNameFileName = "audioMyName";

 	/// <summary>
 	/// A value of -1 means not yet computed, and GetLevelsUnlocked fills it on first call. The
 	/// value lives only in memory and is never written to the record.
 	/// </summary>
 	private static int LEVELS_UNLOCKED = -1;
    /// <summary>
    /// Thresholds read by UpdateLevelsUnlocked. Only the entries before the last are compared, and
    /// the last entry is the count used once the level index passes them all.
    /// </summary>
    public static int[] FREE_LEVELS_COUNTS = new int[] { 2, 99 };
    /// <summary>
    /// Loading happens in the constructor, so every new ACCOUNT, including the shared one built by
    /// the static methods, reads the file and the audio clip again.
    /// </summary>
    public ACCOUNT()
    {
        load();
    }


    /// <summary>
    /// Holds all persisted state. After the constructor it is never null, because load creates a
    /// record when the file gives none.
    /// </summary>
    private RecordAccount record;

    /// <summary>
    /// Set by a successful load or save and reported by Exist. A fresh default record counts as
    /// existing too, since load saves it right away.
    /// </summary>
    private bool fileExist = false;
    private string getFileName()
    {
        return "account.save";
    }

    /// <summary>
	/// Save this instance.
	/// </summary>
    public void save()
    {
        SaveToEncrypted(record, getFileName());
        fileExist = true;
	}

	/// <summary>
	/// Load this instance.
	/// </summary>
	public void load()
    {
        // A null result leaves record as it was. Defaults are built and written only when there is
        // still no record at all.
        RecordAccount cRecord = (RecordAccount)LoadFromEncrypted(typeof(RecordAccount), getFileName());

        if (cRecord != null)
        {
            record = cRecord;
            fileExist = true;
        }

        if (record == null)
        {
            create();
            save();
        }

        // audioMyName is static, so each load replaces the clip shared by all instances.
        audioMyName = LoadAudioMyName();

        // A stored KO language is not pushed into PUBLIC.language; any other value is.
        if (record.language != Language.KO)
        {
            PUBLIC.language = record.language;
        }
    }

    /// <summary>
    /// Exist this instance.
    /// </summary>
    public bool Exist()
    {
        return fileExist;
    }

    /// <summary>
    /// Create this instance.
    /// </summary>
    public void create()
    {
		// The defaults are LITE version, music and sound on, and microphone and xk off. create
		// itself does not save; load saves right after calling it.
		record = new RecordAccount();
		record.money = new Money();
        record.version = RecordAccount.Version.LITE;
        record.musicOn = true;
        record.soundOn = true;
        record.microphoneOn = false;
        record.xk = false;

        PUBLIC.OutDebug("--->> ACCOUNT.create: " + record.ToString());
	}

	/// <summary>
	/// Searches results linearly by scene id, in insertion order, and returns the first match.
	/// Returns null when there are no results or none matches.
	/// </summary>
	public RecordResult getRecordResult(string sceneID)
	{
        if (record.results == null)
            return null;
        foreach (RecordResult result in record.results)
        {
            if (result.scene_id == sceneID)
                return result;
        }
        return null;
	}

    public int getStars(string scene_id)
    {
        RecordResult result = getRecordResult(scene_id);
        if (result != null)
        {
            return result.stars;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Sums stars over every stored result, skipping null entries and counting negative stars as 0.
    /// For example, results of 3, 2 and 0 stars give 5.
    /// </summary>
    public int getStars()
    {
        int stars = 0;
        if (record.results == null)
            return 0;
        foreach (RecordResult result in record.results)
        {
            if (result != null)
                stars += Mathf.Max(0, result.stars);
        }
        return stars;
    }
    /// <summary>
    /// One level per 9 stars, starting at 1. stars / 9 is integer division, so 0–8 stars give
    /// level 1 and 18 stars give level 3.
    /// </summary>
    public int getLevel()
    {
        int stars = getStars();
        return Mathf.Max(1, 1 + Mathf.FloorToInt(stars / 9));
    }

    /// <summary>
    /// An existing result keeps its best star count, while fails_inrow counts consecutive results
    /// under 1 star and resets on any success. For example, stars 2 then 0 then 0 leave stars at 2
    /// and fails_inrow at 2. A new scene gets its result appended by copying the array into one a
    /// slot longer. first_win_time is stamped only when the scene is first recorded, even if that
    /// result has 0 stars.
    /// </summary>
    public void addResults(string scene_id, int stars)
    {
        RecordResult result = getRecordResult(scene_id);
        if (result != null)
        {
            result.stars = Mathf.Max(result.stars, stars);
            if (stars < 1)
            {
                result.fails_inrow++;
            }
            else
            {
                result.fails_inrow = 0;
            }
        }
        else
        {
            result = new RecordResult();
            result.scene_id = scene_id;
            result.stars = stars;
            result.first_win_time = System.DateTime.UtcNow.ToFileTimeUtc();
            
            if (stars < 1)
            {
                result.fails_inrow = 1;
            }
            else
            {
                result.fails_inrow = 0;
            }

            if (record.results == null)
            {
                record.results = new RecordResult[1];
                record.results[0] = result;
            }
            else
            {
                RecordResult[] newResults = new RecordResult[record.results.Length + 1];
                record.results.CopyTo(newResults, 0);
                newResults[newResults.Length - 1] = result;
                record.results = newResults;
            }
        }
    }
    /// <summary>
    /// Counts results with at least one star; null entries are skipped.
    /// </summary>
    public uint getCompleteSceneCount()
    {
        if (record.results == null)
            return 0;
        uint result = 0;
        for (int i = 0; i < record.results.Length; i++)
        {
            RecordResult sceneResult = record.results[i];
            if (sceneResult != null && sceneResult.stars > 0)
            {
                result++;
            }
        }
        return result;
    }
    override public string ToString()
    {
        return "ACCOUNT[ money=" + record.money + "]";
    }
    #region Statics
    /// <summary>
    /// Shared instance created lazily by the static methods below; Reset sets it back to null.
    /// </summary>
    static ACCOUNT account = null;
    public static void AddResults(RecordResult result)
    {
        AddResults(result.scene_id, result.stars);
    }
    /// <summary>
    /// Records the result and saves at once, so a scene result reaches disk even if nothing else
    /// saves later.
    /// </summary>
    public static void AddResults(string scene_id, int stars)
    {
        if (account == null)
            account = new ACCOUNT();

        account.addResults(scene_id, stars);
        account.save();
    }
    public static RecordResult GetResults(string scene_id)
    {
        if (account == null)
            account = new ACCOUNT();
        return account.getRecordResult(scene_id);
    }
    public static int GetFailsInRow(string scene_id)
    {
        if (account == null)
            account = new ACCOUNT();

        RecordResult result = account.getRecordResult(scene_id);
        if (result != null)
        {
            return result.fails_inrow;
        }
        else
        {
            return 0;
        }
    }
    public static int GetLevel()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.getLevel();
    }
    public static int GetScore()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.score;
    }
    public static void AddScore(int count)
    {
        if (account == null)
            account = new ACCOUNT();
        // Changes only the in-memory score; it reaches the file on the next call that saves.
        account.record.score += count;
    }
    public static void AddMoney(Money dMoney)
    {
        if (account == null)
            account = new ACCOUNT();

        // The new balance is whatever dMoney.Add returns for the current money. It is saved first,
        // and only then is MESSAGE_CHANGED sent to the ROOT component, if a ROOT object exists.
        account.record.money = dMoney.Add(account.record.money);
        account.save();

        if (ObjBase.ROOT != null)
        {
            ObjBase.ROOT.GetComponent<ROOT>().MessageManager(MESSAGE_CHANGED);
        }
    }
    public static void DecMoney(Money dMoney)
    {
        if (account == null)
            account = new ACCOUNT();
        // Builds a negated copy of all three currencies, so subtraction goes through AddMoney and
        // gets the same save and change message. For example, ingame 5 becomes an AddMoney of
        // ingame -5.
        Money transactionMoney = new Money();
        transactionMoney.ingame = -dMoney.ingame;
        transactionMoney.real = -dMoney.real;
        transactionMoney.special = -dMoney.special;
        AddMoney(transactionMoney);
    }
    public static Money GetMoney()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.money;
    }
    public static uint GetCompleteSceneCount()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.getCompleteSceneCount();
    }

    public static bool GetXK()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.xk;
    }
    
    public static bool IsFull()
    {
        if (account == null)
            account = new ACCOUNT();

        if (account.record.version == RecordAccount.Version.FULL)
            return true;
        else
            return false;
    }
    public static void SetFull()
    {
        if (account == null)
            account = new ACCOUNT();

        // Saved immediately; SetVersion below changes memory only.
        account.record.version = RecordAccount.Version.FULL;
        account.save();
    }
    public static RecordAccount.Version GetVersion()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.version;
    }
    public static void SetVersion(RecordAccount.Version version)
    {
        if (account == null)
            account = new ACCOUNT();
        account.record.version = version;
    }


    /// <summary>
    /// Computes the reward for a scene result. When stars improve on starsLast, money is split in
    /// thirds, with money / 3 as integer division: money 30, stars 2, starsLast 0 gives 10 * 2 =
    /// 20. Reaching 3 stars pays the rest, so starsLast 1 gives 30 - 10 = 20. Without improvement
    /// it pays a tenth per star, at least 1, so 2 stars of 30 give 6.
    /// </summary>
    private static int GetMoney(int money, int stars, int starsLast)
    {
        if (stars > starsLast)
        {
            int dm = Mathf.FloorToInt(money / 3);
            if (stars < 3)
                return dm * (stars - starsLast);
            else
                return money - dm * starsLast;
        }
        else
            return Mathf.Max(1, Mathf.FloorToInt(stars * money / 10));
    }
    /// <summary>
    /// Splits scoreBase into two equal thirds plus a tail holding the remainder, so the three parts
    /// sum to scoreBase. With 100 the thirds are 33 and the tail is 34: going from 0 to 2 stars
    /// gives 66, 2 to 3 gives 34, 1 to 3 gives 67, and 0 to 3 gives 100. Any other case, including
    /// no improvement, falls to stars * scoreBase / 9 with integer division, so 3 stars again give
    /// 33.
    /// </summary>
    private static int GetScore(int scoreBase, int stars, int starsLast)
    {
        int third = Mathf.FloorToInt(scoreBase / 3); // Дробная составляющая очков в 1 и 2 звезды.
        int tail = scoreBase - third * 2; // Остаток. 
        if (stars > starsLast)
        {
            int dStar = stars - starsLast;
            if (dStar == 3)
                return scoreBase;

            if (stars < 3)
            {
                if (dStar < 2)
                    return third;
                else if (dStar < 3)
                    return third*2;
            }
            else
            {
                if (dStar == 1)
                    return tail;
                else if (dStar == 2)
                    return third + tail;
            }
        }
        return Mathf.FloorToInt(stars * scoreBase / 9);
    }

    /// <summary>
    /// Uses the same thirds split as GetMoney, applied to an item count. Count 9 gives 3 per new
    /// star below 3, reaching 3 from 1 star gives 9 - 3 = 6, and no improvement gives 0.
    /// </summary>
    private static int GetItemCount(int count, int stars, int starsLast)
    {
        if (stars > starsLast)
        {
            int part = Mathf.FloorToInt(count / 3);
            if (stars < 3)
                return part * (stars - starsLast);
            else
                return count - part * starsLast;
        }
        else
            return 0;
    }

    public static int GetStars(string scene_id)
    {
        if (account == null)
            account = new ACCOUNT();
        return account.getStars(scene_id);
    }
    public static int GetStars()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.getStars();
    }
    public static int GetQuestStars(string quest_id)
    {
        return GetQuestStars(LEVELS.GetQuest(quest_id));
    }

    /// <summary>
    /// A quest's stars are the lowest star count over its levels from level_idx_from to
    /// level_idx_to inclusive, capped at 3. A null quest or a missing level gives 0, and an
    /// unplayed level gives 0 through getStars. If level_idx_from is above level_idx_to the loop
    /// never runs and the result stays 3.
    /// </summary>
    public static int GetQuestStars(RecordQuest quest)
    {
        int res = 3;
        if (quest != null)
        {
            for (int levelIdx = quest.level_idx_from; levelIdx <= quest.level_idx_to; levelIdx++)
            {
                RecordLevel level = LEVELS.GetLevel(levelIdx);
                if (level != null)
                {
                    res = Mathf.Min(res, GetStars(level.id));
                }
                else
                {
                    res = 0;
                }
            }
        }
        else
        {
            res = 0;
        }
        return res;
    }
    public static long GetQuestCompleteTime(string quest_id)
    {
        return GetQuestCompleteTime(LEVELS.GetQuest(quest_id));
    }
    /// <summary>
    /// A quest counts as completed at the first_win_time of its last level, stored as a UTC file
    /// time. The result is 0 when the quest, level or result is missing.
    /// </summary>
    public static long GetQuestCompleteTime(RecordQuest quest)
    {
        long result = 0;
        if (quest != null)
        {
            RecordLevel level = LEVELS.GetLevel(quest.level_idx_to);
            if (level != null)
            {
                RecordResult levelResult = GetResults(level.id);
                if (levelResult != null)
                {
                    result = levelResult.first_win_time;
                }
            }
        }
        return result;
    }

    public static long GetQuestOpenTime(string quest_id)
    {
        return GetQuestOpenTime(LEVELS.GetQuest(quest_id));
    }
    public static long GetQuestOpenTime(RecordQuest quest)
    {
        RecordQuest prevQuest = LEVELS.GetQuestPrevious(quest.id);
        long completeTime = GetQuestCompleteTime(prevQuest);
        // The quest opens required_time seconds after the previous quest's completion time. When
        // that time is 0, the result is counted from the file-time origin.
        return System.DateTime.FromFileTimeUtc(completeTime).AddSeconds(quest.required_time).ToFileTimeUtc();
    }

    /// <summary>
    /// A quest counts as started when its first level has any stored result, even one with 0 stars.
    /// </summary>
    public static bool IsQuestStarted(RecordQuest quest)
    {
        if (quest == null)
            return false;

        if (account == null)
            account = new ACCOUNT();
        
        RecordLevel firstLevel = LEVELS.GetLevel(quest.level_idx_from);
        if (firstLevel != null && ACCOUNT.GetResults(firstLevel.id) != null)
            return true;
        return false;
    }

    public static bool IsQuestStarted(string quest_id)
    {
        return IsQuestStarted(LEVELS.GetQuest(quest_id));
    }


    /// <summary>
    /// Reads only quest_complete_ids, which SetQuestComplete fills; it does not look at stars.
    /// </summary>
    public static bool IsQuestComplete(string quest_id)
    {
        if (account == null)
            account = new ACCOUNT();

        string[] complete_ids = account.record.quest_complete_ids;
        if (complete_ids != null)
        {
            foreach (string completed_id in complete_ids)
            {
                if (completed_id == quest_id)
                    return true;
            }
        }
        return false;
    }
    public static void SetQuestComplete(string quest_id)
    {
        if (!IsQuestComplete(quest_id))
        {
           // IsQuestComplete above has already created account, so it is non-null here. Ids are
           // appended without duplicates, and the change is not saved here.
           string[] complete_ids = account.record.quest_complete_ids;
           if (complete_ids == null)
                account.record.quest_complete_ids = new string[] { quest_id };
           else
           {
               string[] newArray = new string[complete_ids.Length + 1];
               complete_ids.CopyTo(newArray, 0);
               newArray[newArray.Length - 1] = quest_id;
               account.record.quest_complete_ids = newArray;
           }
        }
    }

    public static bool GetMusicState()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.musicOn;
    }
    /// <summary>
    /// These setters, like those for sound, language, sex, puzzle and microphone, change only the
    /// in-memory record.
    /// </summary>
    public static void SetMusicState(bool on)
    {
        if (account == null)
            account = new ACCOUNT();
        account.record.musicOn = on;
    }
    public static bool GetSoundState()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.soundOn;
    }
    public static void SetSoundState(bool on)
    {
        if (account == null)
            account = new ACCOUNT();
        account.record.soundOn = on;
    }
    public static void SetLanguage(Language language)
    {
        if (account == null)
            account = new ACCOUNT();
        account.record.language = language;
    }
    static private float getSeconds(System.DateTime dateTime)
    {
        return dateTime.Second + dateTime.Minute * 60 + dateTime.Hour * 3600 + dateTime.Day * 3600.0f * 24.0f;
    }

    public static void SetSex(RecordAccount.SEX sex)
    {
        if (account == null)
            account = new ACCOUNT();
        account.record.sex = sex;
    }

    public static RecordAccount.SEX GetSex()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.sex;
    }

    /// <summary>
    /// Counts stored results with stars above 0.
    /// </summary>
    public static int GetSolvedNumber()
    {
        if (account == null)
            account = new ACCOUNT();

        if (account.record.results == null)
        {
            return 0;
        }
        else
        {
            int solved = 0;
            foreach (RecordResult result in account.record.results)
            {
                if (result.stars > 0)
                {
                    solved++;
                }
            }
            return solved;
        }
    }

    public static int[] GetPuzzle()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.puzzle_ixs;
    }
    public static void SetPuzzle(int[] puzzle_ixs)
    {
        if (account == null)
            account = new ACCOUNT();
        account.record.puzzle_ixs = puzzle_ixs;
    }
    /// <summary>
    /// Computed once from LEVELS and cached. Later changes in LEVELS show up only after
    /// UpdateLevelsUnlocked or SetLevelsUnlocked.
    /// </summary>
    public static int GetLevelsUnlocked()
    {
        if (LEVELS_UNLOCKED < 0)
            UpdateLevelsUnlocked();
        return LEVELS_UNLOCKED;
    }
    public static void UpdateLevelsUnlocked()
    {
        if (account == null)
            account = new ACCOUNT();
       int lastLevelIndex = LEVELS.GetLastLevelIndex();
       UpdateLevelsUnlocked(lastLevelIndex);
    }
    /// <summary>
    /// Picks the entry after the last threshold that maxLevelIndex exceeds. With {2, 99} only 2 is
    /// compared, so index 2 gives 2 and index 5 gives 99.
    /// </summary>
    public static void UpdateLevelsUnlocked(int maxLevelIndex)
    {
        int n = 0;
        for (int i = 0; i < FREE_LEVELS_COUNTS.Length - 1; i++)
        {
            if (maxLevelIndex > FREE_LEVELS_COUNTS[i])
                n = i + 1;
        }
        SetLevelsUnlocked(FREE_LEVELS_COUNTS[n]);
    }
    /// <summary>
    /// True when more than the first free count is unlocked and the version is not FULL. A DEMO
    /// with 2 unlocked gives false here but true in IsAdsMode.
    /// </summary>
    public static bool IsAdsAvailable()
    {
        // Если версия LITE
        if (GetLevelsUnlocked() > FREE_LEVELS_COUNTS[0] && GetVersion() != RecordAccount.Version.FULL)
            return true;
        else
            return false;
    }
    public static void SetLevelsUnlocked(int n)
    {
        LEVELS_UNLOCKED = n;
    }
    public static bool IsAdsMode()
    {
        // FULL is checked first, so it wins over any unlock count; DEMO is ads mode regardless of
        // unlocks.
        if (GetVersion() == RecordAccount.Version.FULL)
            return false;
        if (GetVersion() == RecordAccount.Version.DEMO)
            return true;
        if (GetLevelsUnlocked() > FREE_LEVELS_COUNTS[0])
            return true;
        return false;
    }
    public static bool GetMicState()
    {
        if (account == null)
            account = new ACCOUNT();
        return account.record.microphoneOn;
    }
    public static void SetMicState(bool state)
    {
        if (account == null)
            account = new ACCOUNT();
        account.record.microphoneOn = state;
    }
    public static string GetStoreURL()
    {
        return "https://play.google.com/store/apps/details?id=mobi.fenvanex.cuisine";
    }
    static AudioClip audioMyName = null;
    public static AudioClip GetAudioMyName()
    {
        return audioMyName;
    }
    /// <summary>
    /// The file holds raw 4-byte floats back to back, and they become a one-channel clip at the
    /// device frequency from VoiceCatch. Trailing bytes short of a full float are dropped, and null
    /// is returned when the file is absent.
    /// </summary>
    public static AudioClip LoadAudioMyName()
    {
        AudioClip clip = null;
        string path = XMLStoreClass.getPath() + audioMyNameFileName;
        if (File.Exists(path))
        {
            byte[] dataByte = File.ReadAllBytes(path);
            float[] data = new float[dataByte.Length / 4];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = System.BitConverter.ToSingle(dataByte, i * 4);
            }
            clip = AudioClip.Create("myname", data.Length, 1, VoiceCatch.getDeviceFrequency(), false);
            clip.SetData(data, 0);
        }
        return clip;
    }
    /// <summary>
    /// Writes every sample of every channel as 4 bytes in BitConverter order, the layout
    /// LoadAudioMyName reads. The given clip is kept as the current one without reloading it.
    /// </summary>
    public static void SaveAudioMyName(AudioClip clip)
    {
        float[] data = new float[clip.samples * clip.channels];
        clip.GetData(data, 0);
        byte[] dataByte = new byte[data.Length * 4];
        for (int i = 0; i < data.Length; i++)
        {
            byte[] byte4 = System.BitConverter.GetBytes(data[i]);
            byte4.CopyTo(dataByte, i * 4);
        }
        File.WriteAllBytes(XMLStoreClass.getPath() + audioMyNameFileName, dataByte);
        audioMyName = clip;
    }

    public static void Save()
    {
        if (account == null)
            account = new ACCOUNT();
        account.save();
    }
    /// <summary>
    /// Drops the shared instance without saving, so unsaved changes are lost and the next static
    /// call reloads from the file.
    /// </summary>
    public static void Reset()
    {
        if (account != null)
        {
            account = null;
        }
    }
    #endregion
}
