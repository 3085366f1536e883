/*
 * Builds the single monster for the current stage from CSV tables held in static lists, and stores
 * its stats as encrypted strings in shared static fields. StageSetting picks a monster type and
 * level from chapter and stage, reads a stats row from DB and a type row from TypeDB or BossDB,
 * derives attack, health, gold and experience, replaces the monster prefab, fills the timers and
 * the input flag list, and ends by calling MonsterCreate. DeepAbyssSetting runs inside it for
 * levels 350 and up. RaidData writes these same fields for raids.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MonsterData : MonoBehaviour {

	public enum StageType
	{
		Normal,
		Boss,
		Random,
		Event
	}

	/// <summary>
	/// Encrypted monster speed; StageSetting resets it to this same value whenever any artifact is
	/// owned.
	/// </summary>
	public static string Speed = Lock.Encrypt("0.3");

	public static List<string[]> DB = new List<string[]>();

	public static List<string[]> TypeDB = new List<string[]>();

	public static List<string[]> BossDB = new List<string[]>();

	public static List<string[]> DropItem = new List<string[]>();

	/// <summary>
	/// One flag per input pattern slot for the current monster. Each stage setup clears the list
	/// and rebuilds it, here with 15 entries from a type row or from the deep abyss draw.
	/// </summary>
	public static List<bool> keyBoardEnableByStage = new List<bool>();
	
	public static StageType stageType = StageType.Normal;
	public static string Type = "";
	public static string Model = "";
	public static string ouch = "Ouch";
	public static string block = "Block";
	public static int hitSoundTrack = 1;
	public static int dieSoundTrack = 1;

	public static void StageSetting()
	{
		keyBoardEnableByStage.Clear();

		int Chapter = GameManager.SelectChapter;
		int Stage = GameManager.instance.Stage;
		int level;

		// Chapters 1 to 20 take the type code from the stage table; later chapters pick a random
		// boss.
		if (Chapter < 21)
		{
			Type = GameManager.StageType[Chapter - 1][Stage];

			if (Chapter < 11)
			{
				level = int.Parse(GameManager.StageDB[Chapter - 1][Stage]);
			}
			else
			{
				// Chapters 11 to 20 derive the level instead of reading it: chapter 13, stage 4
				// gives 120 + 20 + 4 = 144.
				level = (120 + (Chapter - 11) * 10 + Stage);
			}

			// Forces boss b11 at level 200. BossEvent is set here, so this branch is not taken
			// again while that flag stays set.
			if (Chapter == 11 && Stage == 1 && !UserData.BossClear && !UserData.BossEvent && !Artifact.JinBoss())//no compulsory
            {
                GameManager.instance.talkSituation = TalkType.JinBossNotFight;
                UserData.BossEvent = true;
                Type = "b11";

                level = 200;
            }
            else if (!UserData.BossClear && Artifact.JinBoss() && Chapter >= 11 && Stage == 1)
            {
				if(JinBossPopup.Fight != JinBossPopup.Status.NotFight)
				{
					GameManager.instance.talkSituation = TalkType.JinBossFight;
					Type = "b11";
					level = 200;
				}
			}
		}
		else
		{
			// The integer Range excludes its upper bound, so the boss code is b22 to b33.
			Type = "b" + UnityEngine.Random.Range(22, 34).ToString();
			// Below best stage 300 the level is fixed at 301. Otherwise deep abyss runs use 300 +
			// stage, and other runs use one past the best stage.
			if (UserData.UserBestStage < 300)
			{
				level = 301;
			} else if (MapControl.beginDeepAbyss)
			{
				level = 300 + GameManager.instance.Stage;
			}
			else
			{
				level = UserData.UserBestStage + 1;
			}
		}


		if (GameManager.instance.GetComponent<TestMode>().enabled)
		{
			GameManager.instance.GetComponent<TestMode>().MonsterInit();
			level = UserData.EncToDecInt(Level);
		}

		// The conditional binds looser than +, so levels over 300 read row 300 and other levels
		// read level plus 15 per artifact. For example, level 150 with 2 artifacts reads row 180,
		// which is index 179.
		string[] db = DB[(level > 300 ? 300 : (level) + UserData.ArtifactCount * 15) - 1];
		ouch = "Ouch";
		block = "Block";
		attackSoundTrack = "MonsterAttack";
		hitSoundTrack = 1;
		dieSoundTrack = 1;
		string[] setdata = null;

		// Type still has its prefix here: b marks a boss, r or e a random monster, and anything
		// else is a plain TypeDB index. The b is stripped so MonsterCreate can parse the number
		// later.
		if (Type.Contains("b"))
		{
			stageType = StageType.Boss;
			Type = Type.Replace("b", "");
			setdata = BossDB[int.Parse(Type) - 1];
			// This runs after the DB row is chosen, so it only moves this boss onto the level 300
			// formulas and into the stored Level.
			if (Type == "12")
			{
				level = 300;
			}
			GameManager.instance.LastStage = true;
			if (Chapter == 1)
			{
				UserData.TutoClear = true;
			}
			
		}
		else if (Type.Contains("r") || Type.Contains("e"))
		{
			stageType = StageType.Random;
			if (Chapter < 11)
			{
				// Random monsters draw type rows 0 to 31 in chapters below 11, and rows 37 to 66
				// in chapters 11 to 20.
				Type = UnityEngine.Random.Range(0, 32).ToString();
			}
			else if (Chapter < 21)
			{
				Type = UnityEngine.Random.Range(37, 67).ToString();
			}
			GameManager.instance.LastStage = false;

			setdata = TypeDB[int.Parse(Type)];
		}
		else//Normal
		{
			stageType = StageType.Normal;
			GameManager.instance.LastStage = false;
			setdata = TypeDB[int.Parse(Type)];
		}

		// Type row columns used: 2 and 3 are the attack and health multipliers, 4 to 18 the input
		// flags, 19 the model, 20 the sound suffix, and 21 and 22 the boss hit and die tracks.
		Model = setdata[19];
		ouch += setdata[20];
		block += setdata[20];
		attackSoundTrack += setdata[20];
		
		if (stageType == StageType.Boss)
		{
			hitSoundTrack = int.Parse(setdata[21]);
			dieSoundTrack = int.Parse(setdata[22]);
		}
		float atkrate = float.Parse(setdata[2]);
		float hprate = float.Parse(setdata[3]);
		// The product of the two multipliers picks a reward tier that scales experience and gold:
		// 1.2 times 2 is 2.4, giving 1, and 2 times 3 is 6, giving 1.8.
		float rate = atkrate * hprate;
		
		if (rate < 3.7)
		{
			rate = 1;
		}
		else if (rate < 5)
		{
			rate = 1.5f;
		}
		else if (rate < 9)
		{
			rate = 1.8f;
		}
		else if (rate < 16)
		{
			rate = 2;
		}
		else
		{
			rate = 2.5f;
		}
		

		Exp = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(db[4]) * rate) + "");

		// Level 300 and above, level 300 included, ignore the row's stat columns and use linear
		// formulas that also replace Exp. For level 301 with both multipliers at 1, min attack is
		// 587, max attack 1168, health 51200, gold 158 and experience 7878.
		if (level < 300)
		{
			minAtk = Lock.Encrypt(Mathf.RoundToInt(float.Parse(db[1]) * atkrate).ToString());
			maxAtk = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(minAtk) + float.Parse(db[2]) * atkrate).ToString());
			Hp = Lock.Encrypt(Mathf.RoundToInt(float.Parse(db[3]) * hprate).ToString());
			maxGold = Lock.Encrypt(Mathf.RoundToInt(int.Parse(db[5]) * rate * 0.5f).ToString());
		}
		else
		{
			minAtk = Lock.Encrypt(Mathf.FloorToInt((level * 2 - 15) * atkrate).ToString());
			maxAtk = Lock.Encrypt(Mathf.FloorToInt((level * 18 - 4250) * atkrate).ToString());
			Hp = Lock.Encrypt(Mathf.FloorToInt((level * 190 - 5990) * hprate).ToString());
			maxGold = Lock.Encrypt(Mathf.FloorToInt(level / 1.9f).ToString());
			Exp = Lock.Encrypt(Mathf.RoundToInt(Mathf.Pow(level,2) / 11.5f).ToString());	
		}
		Level = Lock.Encrypt(level.ToString());

		//Stage Setting
		if(GameManager.instance.monster)
			Destroy(GameManager.instance.monster.gameObject);
		// Models 10 to 12 also get a body attachment and a separate particle effect.
		if (stageType == StageType.Boss)
		{
			GameManager.instance.monster = Instantiate(Resources.Load<GameObject>("Monsters/Boss" + Model)).GetComponent<MonsterControl>();
			if(int.Parse(Model) > 9 && int.Parse(Model) < 13)
			{
				GameManager.instance.monster.AttachInfo("Body", Vector3.zero);
				GameManager.instance.monster.particle = Instantiate(Resources.Load<GameObject>("Effects/_eff/CharN/Boss" + Model));
			}
			
		}
		else
		{
			GameManager.instance.monster = Instantiate(Resources.Load<GameObject>("Monsters/Monster" + Model)).GetComponent<MonsterControl>();
		}

		// Row columns 6 to 15 give the speed, the hazard regen timers, and the base and modified
		// times.
		Speed = Lock.Encrypt(db[6]);
		badRegenTime = Lock.Encrypt(db[7]);
		boomRegenTime = Lock.Encrypt(db[8]);
		fastRegenTime = Lock.Encrypt(db[9]);
		shieldRegenTime = Lock.Encrypt(db[10]);
		scrapRegenTime = Lock.Encrypt(db[11]);
		holeRegenTime = Lock.Encrypt(db[12]);
		fastshieldRegenTime = Lock.Encrypt(db[13]);
		baseTime = Lock.Encrypt(db[14]);
		modTime = Lock.Encrypt(db[15]);

		// Owning any artifact drops the row's modified time and speed, and restores the base time
		// and 0.3.
		if (UserData.ArtifactCount > 0)
		{
			modTime = baseTime;
			Speed = Lock.Encrypt("0.3");
		}
		// Deep abyss levels replace the type row's flags with a random pattern. This step has to
		// come after the stats are stored and the new monster exists, because it scales those
		// stats and writes to the monster.
		if(level >= 350)
		{
			DeepAbyssSetting(level);
		}
		else
		{
			for (int count = 4; count < 19; count++)
			{
				if (setdata[count].Equals("1"))
				{
					keyBoardEnableByStage.Add(true);
				}
				else
				{
					keyBoardEnableByStage.Add(false);
				}
			}
		}
		
		MonsterCreate();

	}

	public static string minAtk, maxAtk, Hp, maxGold, Exp, Level;
	public static string badRegenTime, fastRegenTime, boomRegenTime, shieldRegenTime, fastshieldRegenTime, scrapRegenTime, holeRegenTime, fireRegenTime, wedgeRegenTime, fire2RegenTime;
	public static string baseTime, modTime;
	public static string attackSoundTrack;
	public static Dictionary<string, string>[] DeepAbyssDB = new Dictionary<string, string>[3];

	private static void DeepAbyssSetting(int monsterLevel)
	{
		Dictionary<string, string> db = new Dictionary<string, string>();
		// Levels 400 and up pick one of entries 3 to 5, and levels 350 to 399 one of entries 0 to
		// 2.
		if (monsterLevel >= 400)
		{
			db = DeepAbyssDB[UnityEngine.Random.Range(3,6)];
		}
		else if (monsterLevel >= 350)
		{
			db = DeepAbyssDB[UnityEngine.Random.Range(0, 3)];
		}

		//Create Check Monster Pattern
		bool[] pattern = new bool[15];
		for(int i = 0; i < pattern.Length;i++)
			pattern[i] = false;
		// Slot 0 is always enabled. Common.RandomDraw then picks the db normal count of slots
		// starting at 1 and the db boss count of slots starting at 7.
		pattern[0] = true;

		List<int> normalPattern = Common.RandomDraw(1, 7, int.Parse(db["normal"]));
		List<int> bossPattern = Common.RandomDraw(7, 15, int.Parse(db["boss"]));

		for (int i = 0; i < normalPattern.Count; i++)
		{
			pattern[normalPattern[i]] = true;
		}
		for (int i = 0; i < bossPattern.Count; i++)
		{
			pattern[bossPattern[i]] = true;
		}

		for (int i = 0; i < pattern.Length; i++)
		{
			if (pattern[i])
			{
				keyBoardEnableByStage.Add(true);
			}
			else
			{
				keyBoardEnableByStage.Add(false);
			}
		}

		baseTime = Lock.Encrypt(db["time"]);
		modTime = Lock.Encrypt(db["time"]);
		Speed = Lock.Encrypt(db["speed"]);
		float atkrate, hprate;
		// A coin flip picks a stronger-attack or a higher-health variant: at 400 and up the
		// multipliers are 1.2 and 1.5 or 0.9 and 2, and below that 1.2 and 0.8 or 0.7 and 1.4.
		if(UnityEngine.Random.Range(0,2) == 0)
		{
			if (monsterLevel >= 400)
			{
				atkrate = 0.9f;
				hprate = 2f;
			}
			else
			{
				atkrate = 0.7f;
				hprate = 1.4f;
			}
		}
		else
		{
			if (monsterLevel >= 400)
			{
				atkrate = 1.2f;
				hprate = 1.5f;
			}
			else
			{
				atkrate = 1.2f;
				hprate = 0.8f;
			}
		}

		// These lines scale the values StageSetting has just stored, so this method must not run
		// before they are set.
		minAtk = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(minAtk) * atkrate).ToString());
		maxAtk = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(maxAtk) * atkrate).ToString());
		Hp = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(Hp) * hprate).ToString());

		//Stealing
		if(monsterLevel >= 500)
		{
			// Blood steal rises with the level tier: 0.10 from 350, 0.15 from 400, 0.20 from 450
			// and 0.40 from 500.
			GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.40");
		}
		else if(monsterLevel >= 450)
		{
			GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.20");
		}
		else if(monsterLevel >= 400)
		{
			GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.15");
		}
		else if(monsterLevel >= 350)
		{
			GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.10");
		}
	}

	public static void MonsterCreate(bool restart = false)
	{
		GameManager.instance.monster.t_name.text = "";
		// After StageSetting, Type holds only digits. Boss types above 21 get the deep abyss
		// prefix, and types 13 to 21 get the abyss prefix.
		if (stageType == StageType.Boss)
		{
			if(int.Parse(Type) > 21)
			{
				GameManager.instance.monster.t_name.text = Localization.Get("deepabyss") +" ";
			}
			else if(int.Parse(Type) > 12)
			{
				GameManager.instance.monster.t_name.text = Localization.Get("abyss") + " ";
			}
		}
		if (stageType == StageType.Boss)
			GameManager.instance.monster.t_name.text += Localization.Get("bossname" + Model);
		else
			GameManager.instance.monster.t_name.text += Localization.Get("monstername" + Model);

		GameManager.instance.monster.gameObject.SetActive(true);
		GameManager.instance.monster.PlayAnimation("Wait", true);
		// A restart reattaches the monster's events; the first setup does not.
		if (restart)
		{
			GameManager.instance.monster.EventAttach();
		}
		// Collects garbage and unloads assets that are no longer referenced, such as those left by
		// the destroyed monster prefab.
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}
}
