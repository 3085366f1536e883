/*
 * Sets up raid fights by writing the same shared static fields as MonsterData, so the battle code
 * reads raid monsters and stage monsters the same way. StageSetting resets those fields, picks a
 * boss type and level from the selected raid, derives stats from level formulas, swaps in the boss
 * prefab, sets timers and input flags, and then calls this class's MonsterCreate. EnableCharInit
 * records which owned characters, other than the selected one, are available.
 */
using UnityEngine;
using System;

public class RaidData : MonoBehaviour {

	public static string[] EnableChar;
	public static int EnableCount;

	public static void CharacterChange()
	{
		// Replaces the active character object with the prefab for the currently selected
		// character.
		Destroy(GameManager.instance.character.gameObject);
		GameManager.instance.character = Instantiate(Resources.Load<GameObject>("Characters/Character" + UserData.SelectCharacter)).GetComponent<CharacterControl>();
	}

	

	public void StageSetting()
	{
		EnableCount = EnableCharInit();
		MonsterData.keyBoardEnableByStage.Clear();
		// The names are reset first because the boss row's suffix is appended to them below.
		MonsterData.ouch = "Ouch";
		MonsterData.block = "Block";
		MonsterData.attackSoundTrack = "MonsterAttack";
		MonsterData.hitSoundTrack = 1;
		MonsterData.dieSoundTrack = 1;
		MonsterData.stageType = MonsterData.StageType.Boss;

		int monsterLevel;

		// Raid 1 is level 150 with type 34, raid 2 is level 250 with type 35, and raid 3 is level
		// 300 with type 36 and a wedge timer; any other value falls back to level 1000 with type
		// 35.
		if(RaidMapControl.SelectRaid == 1)
		{
			monsterLevel = 150;
			MonsterData.Type = "34";
			MonsterData.fireRegenTime = Lock.Encrypt("2.7");
		}
		else if(RaidMapControl.SelectRaid == 2)
		{
			monsterLevel = 250;
			MonsterData.Type = "35";
			MonsterData.fireRegenTime = Lock.Encrypt("2.4");
		}
		else if(RaidMapControl.SelectRaid == 3)
		{
			monsterLevel = 300;
			MonsterData.Type = "36";
			MonsterData.fireRegenTime = Lock.Encrypt("2.4");
			MonsterData.wedgeRegenTime = Lock.Encrypt("3");
		}
		else
		{
			monsterLevel = 1000;
			MonsterData.Type = "35";
		}

		// Levels above 300 read row 300, and the type string is a one-based BossDB index.
		string[] db = MonsterData.DB[(monsterLevel > 300 ? 300 : monsterLevel) - 1];
		string[] setdata = MonsterData.BossDB[int.Parse(MonsterData.Type) - 1];

		MonsterData.Model = setdata[19];
		MonsterData.ouch += setdata[20];
		MonsterData.block += setdata[20];
		MonsterData.attackSoundTrack += setdata[20];
		MonsterData.hitSoundTrack = int.Parse(setdata[21]);
		MonsterData.dieSoundTrack = int.Parse(setdata[22]);
		float atkrate = float.Parse(setdata[2]);
		float hprate = float.Parse(setdata[3]);
		// Raids 1 to 3 replace the row's multipliers; other raids keep them.
		if(RaidMapControl.SelectRaid == 1)
		{
			atkrate = 1;
			hprate = 12;
		}
		else if(RaidMapControl.SelectRaid == 2)
		{
			atkrate = 1;
			hprate = 16;
		}
		else if(RaidMapControl.SelectRaid == 3)
		{
			atkrate = 1.2f;
			hprate = 32;
		}


		// Stats come from the level alone. For raid 1 (level 150, attack multiplier 1), min attack
		// is 150^1.85/13 + 149 × 2.5, about 816 + 372.5, which rounds to 1189. Max attack adds a
		// second curve on top of min attack.
		MonsterData.minAtk = Lock.Encrypt(Mathf.RoundToInt((Mathf.Pow(monsterLevel, 1.85f)/13 + (monsterLevel - 1) * 2.5f) * atkrate).ToString());
		MonsterData.maxAtk = Lock.Encrypt((UserData.EncToDecInt(MonsterData.minAtk) + Mathf.RoundToInt((Mathf.Pow(monsterLevel, 1.75f) / 7f + (monsterLevel - 1) * 2.5f) * atkrate)).ToString());
		MonsterData.Hp = Lock.Encrypt(Mathf.RoundToInt(Mathf.Pow(monsterLevel,1.45f)* 20 * hprate).ToString());
		// Raids give a fixed gold value of 1 and no experience.
		MonsterData.maxGold = Lock.Encrypt("1");
		MonsterData.Exp = Lock.Encrypt("0");
		MonsterData.Level = Lock.Encrypt(monsterLevel.ToString());

		//Stage Setting
		if (GameManager.instance.monster)
			Destroy(GameManager.instance.monster.gameObject);
		// stageType was set to Boss above, so this branch is always taken.
		if (MonsterData.stageType == MonsterData.StageType.Boss)
		{
			GameManager.instance.monster = Instantiate(Resources.Load<GameObject>("Monsters/Boss" + MonsterData.Model)).GetComponent<MonsterControl>();
			if (int.Parse(MonsterData.Model) > 9 && int.Parse(MonsterData.Model) < 13)
			{
				GameManager.instance.monster.AttachInfo("Body", Vector3.zero);
				GameManager.instance.monster.particle = Instantiate(Resources.Load<GameObject>("Effects/_eff/CharN/Boss" + MonsterData.Model));
			}
		}

		// The row timers are read first. Speed, bad, boom, base and modified times are then
		// overwritten below, while the other timers keep the row values.
		MonsterData.Speed = Lock.Encrypt(db[6]);
		MonsterData.badRegenTime = Lock.Encrypt(db[7]);
		MonsterData.boomRegenTime = Lock.Encrypt(db[8]);
		MonsterData.fastRegenTime = Lock.Encrypt(db[9]);
		MonsterData.shieldRegenTime = Lock.Encrypt(db[10]);
		MonsterData.scrapRegenTime = Lock.Encrypt(db[11]);
		MonsterData.holeRegenTime = Lock.Encrypt(db[12]);
		MonsterData.fastshieldRegenTime = Lock.Encrypt(db[13]);
		MonsterData.baseTime = Lock.Encrypt(db[14]);
		MonsterData.modTime = Lock.Encrypt(db[15]);

		MonsterData.Speed = Lock.Encrypt("0.4");
		MonsterData.badRegenTime = Lock.Encrypt("3.0");
		MonsterData.boomRegenTime = Lock.Encrypt("2.3");
		MonsterData.baseTime = Lock.Encrypt("1.8");
		MonsterData.modTime = Lock.Encrypt("1.8");

		for (int count = 4; count < 19; count++)
		{
			if (setdata[count].Equals("1"))
			{
				MonsterData.keyBoardEnableByStage.Add(true);
			}
			else
			{
				MonsterData.keyBoardEnableByStage.Add(false);
			}
		}
		// Raids 1 to 3 add a sixteenth enabled slot after the 15 flags from the boss row; other
		// raids keep 15.
		if(RaidMapControl.SelectRaid == 1 || RaidMapControl.SelectRaid == 2)
		{
			MonsterData.keyBoardEnableByStage.Add(true);
		}
		else if(RaidMapControl.SelectRaid == 3)
		{
			MonsterData.keyBoardEnableByStage.Add(true);
		}

		// This calls this class's MonsterCreate, which names the boss without an abyss prefix.
		MonsterCreate();
		
	}

	public static void MonsterCreate(bool restart = false)
	{
		GameManager.instance.monster.t_name.text = Localization.Get("bossname" + MonsterData.Model);

		GameManager.instance.monster.gameObject.SetActive(true);
		GameManager.instance.monster.PlayAnimation("Wait", true);
		if (restart)
		{
			GameManager.instance.monster.EventAttach();
		}
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	public static bool RaidBattle = false;

	public static int EnableCharInit()
	{
		// Starting at -1 leaves out one character from the count, so four owned characters give 3.
		int enableCount = -1;
		EnableChar = new string[UserData.charInfo.Length];
		for (int count = 0; count < UserData.charInfo.Length; count++)
		{
			if (UserData.EnctoDecBool(UserData.charInfo[count].own))
			{
				EnableChar[count] = Lock.Encrypt("true");
				enableCount++;
			}
			else
			{
				EnableChar[count] = Lock.Encrypt("false");
			}
		}
		// The selected character is marked unavailable whether or not it is owned.
		EnableChar[UserData.SelectCharacter] = Lock.Encrypt("false");
		return enableCount;
	}
}
