/*
 * Holds the player's progress as static state, loaded once in the static constructor from
 * PlayerPrefs and the CSV tables in Resources. Each value is saved again whenever its property is
 * set. Gold, the selected character and character stats are kept as Lock.Encrypt text and read
 * back through the EncToDec helpers. The stat getters combine a character's CharacterDB base,
 * level growth and spent points with bonuses from equipment, artifacts and limit overcome.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// The player's saved data, the character tables and the helpers for enciphered values.
/// </summary>
public static class UserData
{
	[Serializable]
	public class CharacterInfo
	{
		/// <summary>
		/// Every field holds enciphered text; own is the text of a bool.
		/// </summary>
		public string own = Common.False;
		public string exp = Common.Zero;
		public string minAtk = Common.Zero;
		public string maxAtk = Common.Zero;
		public string hp = Common.Zero;
		public string cri = Common.Zero;
		public string cp = Common.Zero;
		public string evs = Common.Zero;
		public LimitOverCome overcome = new LimitOverCome();

		// true (the equipment) doubles the points once the equipment bonus was bought.
		public int MinAtk(bool flag)
		{
			return Point(minAtk, flag);
		}

		/// <summary>
		/// MaxAtk takes no flag, so it is never doubled.
		/// </summary>
		public int MaxAtk()
		{
			return Point(maxAtk, false);
		}

		public int Hp(bool flag)
		{
			return Point(hp, flag);
		}

		public int Cri(bool flag)
		{
			return Point(cri, flag);
		}

		public int Cp(bool flag)
		{
			return Point(cp, flag);
		}

		public int Evs(bool flag)
		{
			return Point(evs, flag);
		}

		int Point(string value, bool flag)
		{
			// Five points with the equipment bonus bought and flag true count as 10.
			return EncToDecInt(value) * (flag && inapplist.EquipBonus ? 2 : 1);
		}
	}

	[Serializable]
	public class InAppList
	{
		public bool EquipBonus;
		public bool ExpBonus;
		public bool BloodStealBonus;
		public bool ContinueBonus;
	}

	public static string[][] characterAttribute;
	public static string[] gachaPB;
	static int[] expDB;

	public static CharacterInfo[] charInfo;
	/// <summary>
	/// Equipment bonuses reuse CharacterInfo; its getters are called with true, so they double once
	/// EquipBonus is bought.
	/// </summary>
	public static CharacterInfo equipItem = new CharacterInfo();
	public static InAppList inapplist = new InAppList();

	public static string userGold = Common.Zero;
	public static string selectCharacter = Common.Zero;
	public static string time;
	public static string currentTime;

	static int artifactCount = 0;
	static int gachaCount = 0;
	static int userChapter = 1;
	static int userBestStage = 0;
	static int raidDragonPiece = 0;
	static int raidTicket = 3;
	static int raidTicket1 = 3;
	static int raidTicket2 = 3;
	static bool raid1Clear = false;
	static bool legendSword = false;
	static bool bossClear = false;
	static bool bossEvent = false;
	static bool tutoClear = false;
	static bool levelTutoClear = false;
	static bool auto = false;
	static bool inAppAuto = false;
	static bool bgm = true;
	static bool sfx = true;
	static SystemLanguage language = SystemLanguage.English;

	static UserData()
	{
		characterAttribute = Table("CharacterDB").ToArray();
		// Each table keeps only column 1: ExpDB as integers, GachaDB enciphered.
		expDB = Table("ExpDB").ConvertAll(row => int.Parse(row[1])).ToArray();
		gachaPB = Table("GachaDB").ConvertAll(row => Lock.Encrypt(row[1])).ToArray();

		// There is one entry per CharacterDB row, and character 0 is owned by default.
		charInfo = new CharacterInfo[characterAttribute.Length];
		for (int i = 0; i < charInfo.Length; i++)
		{
			charInfo[i] = new CharacterInfo();
		}
		charInfo[0].own = Common.True;

		// A saved charInfo replaces the whole array from JSON, so the defaults above only hold
		// until the first save.
		ClassDataLoad(ref charInfo, "charInfo");
		ClassDataLoad(ref equipItem, "equipItem");
		ClassDataLoad(ref inapplist, "inapplist");

		// A missing key leaves the default above in place, such as 3 raid tickets or chapter 1.
		DataLoad(ref userGold, "UserGold");
		DataLoad(ref selectCharacter, "selectCharacter");
		DataLoad(ref artifactCount, "ArtifactCount");
		DataLoad(ref gachaCount, "GachaCount");
		DataLoad(ref userChapter, "UserChapter");
		DataLoad(ref userBestStage, "UserBestStage");
		DataLoad(ref raidDragonPiece, "RaidDragonPiece");
		DataLoad(ref raidTicket, "RaidTicket");
		DataLoad(ref raidTicket1, "RaidTicket1");
		DataLoad(ref raidTicket2, "RaidTicket2");
		DataLoad(ref raid1Clear, "Raid1Clear");
		DataLoad(ref legendSword, "LegendSword");
		DataLoad(ref bossClear, "BossClear");
		DataLoad(ref bossEvent, "BossEvent");
		DataLoad(ref tutoClear, "TutoClear");
		DataLoad(ref levelTutoClear, "LevelTutoClear");
		DataLoad(ref auto, "Auto");
		DataLoad(ref inAppAuto, "InAppAuto");
		DataLoad(ref bgm, "BGM");
		DataLoad(ref sfx, "SFX");
		DataLoad(ref language, "Language");
	}

	public static int UserGold
	{
		get { return EncToDecInt(userGold); }
		// Every set writes PlayerPrefs at once.
		set { userGold = Lock.Encrypt(value.ToString()); DataSave(userGold, "UserGold"); }
	}

	public static int SelectCharacter
	{
		get { return EncToDecInt(selectCharacter); }
		// GameOverPopup writes the field directly to change the hero without this save.
		set { selectCharacter = Lock.Encrypt(value.ToString()); DataSave(selectCharacter, "selectCharacter"); }
	}

	public static int ArtifactCount
	{
		get { return artifactCount; }
		set { artifactCount = value; DataSave(value, "ArtifactCount"); }
	}

	public static int GachaCount
	{
		get { return gachaCount; }
		set { gachaCount = value; DataSave(value, "GachaCount"); }
	}

	public static int UserChapter
	{
		get { return userChapter; }
		set { userChapter = value; DataSave(value, "UserChapter"); }
	}

	public static int UserBestStage
	{
		get { return userBestStage; }
		set { userBestStage = value; DataSave(value, "UserBestStage"); }
	}

	public static int RaidDragonPiece
	{
		get { return raidDragonPiece; }
		set { raidDragonPiece = value; DataSave(value, "RaidDragonPiece"); }
	}

	public static int RaidTicket
	{
		get { return raidTicket; }
		set { raidTicket = value; DataSave(value, "RaidTicket"); }
	}

	public static int RaidTicket1
	{
		get { return raidTicket1; }
		set { raidTicket1 = value; DataSave(value, "RaidTicket1"); }
	}

	public static int RaidTicket2
	{
		get { return raidTicket2; }
		set { raidTicket2 = value; DataSave(value, "RaidTicket2"); }
	}

	public static bool Raid1Clear
	{
		get { return raid1Clear; }
		set { raid1Clear = value; DataSave(value, "Raid1Clear"); }
	}

	public static bool LegendSword
	{
		get { return legendSword; }
		set { legendSword = value; DataSave(value, "LegendSword"); }
	}

	public static bool BossClear
	{
		get { return bossClear; }
		set { bossClear = value; DataSave(value, "BossClear"); }
	}

	public static bool BossEvent
	{
		get { return bossEvent; }
		set { bossEvent = value; DataSave(value, "BossEvent"); }
	}

	public static bool TutoClear
	{
		get { return tutoClear; }
		set { tutoClear = value; DataSave(value, "TutoClear"); }
	}

	public static bool LevelTutoClear
	{
		get { return levelTutoClear; }
		set { levelTutoClear = value; DataSave(value, "LevelTutoClear"); }
	}

	public static bool Auto
	{
		get { return auto; }
		set { auto = value; DataSave(value, "Auto"); }
	}

	public static bool InAppAuto
	{
		get { return inAppAuto; }
		set { inAppAuto = value; DataSave(value, "InAppAuto"); }
	}

	public static bool BGM
	{
		get { return bgm; }
		set { bgm = value; DataSave(value, "BGM"); }
	}

	public static bool SFX
	{
		get { return sfx; }
		set { sfx = value; DataSave(value, "SFX"); }
	}

	public static SystemLanguage Language
	{
		get { return language; }
		set { language = value; DataSave(value, "Language"); }
	}

	/// <summary>
	/// int.Parse throws when the deciphered text is not an integer.
	/// </summary>
	public static int EncToDecInt(this string enc)
	{
		return int.Parse(Lock.Decrypt(enc));
	}

	public static float EncToDecFloat(this string enc)
	{
		return float.Parse(Lock.Decrypt(enc));
	}

	public static bool EnctoDecBool(string enc)
	{
		return bool.Parse(Lock.Decrypt(enc));
	}

	public static void EncPlus(ref string enc, int plus)
	{
		enc = enc.EncPlus(plus);
	}

	/// <summary>
	/// Deciphers the value, adds to it and enciphers the sum again; "5" plus 3 becomes the cipher
	/// of "8".
	/// </summary>
	public static string EncPlus(this string enc, int plus)
	{
		return Lock.Encrypt((EncToDecInt(enc) + plus).ToString());
	}

	// One value a key, kept as its text (enciphered values as their cipher); a missing key leaves data as it is.
	public static void DataSave<T>(T data, string key)
	{
		PlayerPrefs.SetString(key, data.ToString());
	}

	public static void DataLoad<T>(ref T data, string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string value = PlayerPrefs.GetString(key);
			// Enums are parsed by name and anything else with Convert.ChangeType, so a saved
			// "True" reads back as a bool.
			data = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value) : (T)Convert.ChangeType(value, typeof(T));
		}
	}

	public static void ClassDataSave<T>(T data, string key)
	{
		PlayerPrefs.SetString(key, JsonWriter.Serialize(data));
	}

	static void ClassDataLoad<T>(ref T data, string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Replaces the whole object, so fields missing from the JSON fall back to the class
			// defaults.
			data = JsonReader.Deserialize<T>(PlayerPrefs.GetString(key));
		}
	}

	static List<string[]> Table(string name)
	{
		return CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>(name).text);
	}

	public static void LanguageLoad()
	{
		DataLoad(ref language, "Language");
		Localization.language = language.ToString();
	}

	public static void LanguageSave(SystemLanguage lang)
	{
		Language = lang;
		Localization.language = lang.ToString();
	}

	public static void MusicSave()
	{
		DataSave(bgm, "BGM");
		DataSave(sfx, "SFX");
	}

	// time = the last play (now on the first run), currentTime = now; now becomes the last play.
	public static void SetTime()
	{
		currentTime = Lock.Encrypt(DateTime.Now.ToString());
		time = currentTime;
		// On the first run there is no saved time, so time keeps the value of now.
		DataLoad(ref time, "time");
		DataSave(currentTime, "time");
	}

	public static int GetOwnCharacter()
	{
		int count = 0;
		for (int i = 0; i < charInfo.Length; i++)
		{
			if (EnctoDecBool(charInfo[i].own))
			{
				count++;
			}
		}
		return count;
	}

	public static int[] UserLevelExpDemandExp()
	{
		return UserLevelExpDemandExp(SelectCharacter);
	}

	// {level, exp into this level, exp this level needs}; ExpDB row i is what level i+1 needs, the top level needs 0.
	public static int[] UserLevelExpDemandExp(int character)
	{
		// With ExpDB 100, 200, 400 and exp 250, level 1 takes 100, leaving 150 < 200, so the
		// result is {2, 150, 200}. With exp 800 the result is {4, 100, 0}.
		int rest = EncToDecInt(charInfo[character].exp);
		for (int i = 0; i < expDB.Length; i++)
		{
			if (rest < expDB[i])
			{
				return new int[] { i + 1, rest, expDB[i] };
			}
			rest -= expDB[i];
		}
		return new int[] { expDB.Length + 1, rest, 0 };
	}

	// CharacterDB columns: 2 minatk, 3 maxatk, 4 hp, 5 cri, 6 cp, 7 evs, 8 growth.
	static float Attribute(int character, int column)
	{
		return float.Parse(characterAttribute[character][column]);
	}

	// The stat at its level: base + growth × (level − 1), growth being a share of the base (points count as base).
	static int Grown(int character, int column, int point)
	{
		// With base 10, 2 points, growth 0.1 and level 5, the factor is 1.4 and the stat is 12 ×
		// 1.4 = 16.8, rounded to 17.
		float factor = 1 + Attribute(character, 8) * (UserLevelExpDemandExp(character)[0] - 1);
		return Mathf.RoundToInt((Attribute(character, column) + point) * factor);
	}

	/// <summary>
	/// The same bonus is added to both ends of the attack range.
	/// </summary>
	static int BonusAtk(int character)
	{
		return equipItem.MinAtk(true) + Artifact.Atk() + charInfo[character].overcome.Atk(0);
	}

	public static int GetMinAtk()
	{
		return GetMinAtk(SelectCharacter);
	}

	public static int GetMinAtk(int character)
	{
		return GetMinAtk(character, charInfo[character].MinAtk(false));
	}

	public static int GetMinAtk(int character, int point)
	{
		return Grown(character, 2, point) + BonusAtk(character);
	}

	public static int GetMaxAtk()
	{
		return GetMaxAtk(SelectCharacter);
	}

	public static int GetMaxAtk(int character)
	{
		return GetMaxAtk(character, charInfo[character].MaxAtk());
	}

	public static int GetMaxAtk(int character, int point)
	{
		return Grown(character, 3, point) + BonusAtk(character);
	}

	public static int GetHp()
	{
		return GetHp(SelectCharacter);
	}

	public static int GetHp(int character)
	{
		return GetHp(character, charInfo[character].Hp(false));
	}

	public static int GetHp(int character, int point)
	{
		return Grown(character, 4, point) + equipItem.Hp(true) + Artifact.Hp() + charInfo[character].overcome.Hp(0);
	}

	public static float GetCri()
	{
		return GetCri(SelectCharacter);
	}

	public static float GetCri(int character)
	{
		return GetCri(character, charInfo[character].Cri(false));
	}

	public static float GetCri(int character, int point)
	{
		// Rates do not grow with level: each point adds 0.1, so base 5 with 20 points gives 7
		// before bonuses.
		return Attribute(character, 5) + 0.1f * point + equipItem.Cri(true) + Artifact.Cri() + charInfo[character].overcome.Cri(0);
	}

	public static float GetCp()
	{
		return GetCp(SelectCharacter);
	}

	public static float GetCp(int character)
	{
		return GetCp(character, charInfo[character].Cp(false));
	}

	public static float GetCp(int character, int point)
	{
		return Attribute(character, 6) + 0.1f * point + equipItem.Cp(true) + Artifact.Cp() + charInfo[character].overcome.Cp(0);
	}

	public static float GetEvs()
	{
		return GetEvs(SelectCharacter);
	}

	public static float GetEvs(int character)
	{
		return GetEvs(character, charInfo[character].Evs(false));
	}

	public static float GetEvs(int character, int point)
	{
		return Attribute(character, 7) + 0.1f * point + equipItem.Evs(true) + Artifact.Evs() + charInfo[character].overcome.Evs(0);
	}
}
