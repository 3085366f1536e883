/*
 * Settles the end of each fight. StageClear pays experience, gold, best stage and chapter
 * progress, then Drop spawns loot. Drop either opens a reward popup or lets CharacterRun walk on
 * to the next stage; raids go through RaidClear instead. StageOver opens the game-over popup once.
 * Talk and GameEnding play the localized dialogue before the chapter-clear popup or the return to
 * Main. Fields carry state between these coroutines: cleared stops double pay, bossCleared links a
 * boss kill to the chapter advance in CharacterRun, and the static levelUp makes CharacterRun open
 * the stat popup first.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class GameResultSystem : MonoBehaviour
{
	public GameObject treasure;
	public bool comboFinish = false;
	public GameObject gameoverpopup;
	public TalkControl talk;

	// Kept across games: levels whose run never comes (a chapter's end, the story's end) wait for the next clear.
	static bool levelUp = false;
	/// <summary>
	/// over keeps StageOver from starting twice while it waits its one second.
	/// </summary>
	bool bossCleared = false, over = false;
	MonsterControl cleared;

	public void StageClear()
	{
		GameManager.touchEnable = false;
		GameManager gm = GameManager.instance;
		// Late hits on a fallen monster must not pay twice.
		if (gm.monster == cleared)
		{
			return;
		}
		cleared = gm.monster;
		if (RaidData.RaidBattle)
		{
			StartCoroutine(RaidClear());
			return;
		}

		int chapter = GameManager.SelectChapter;
		int sel = UserData.SelectCharacter;
		int level = UserData.UserLevelExpDemandExp()[0];
		// Monster exp is doubled with ExpBonus. Comparing the level before and after gives the
		// gain: going from level 4 to level 6 gives 2.
		UserData.EncPlus(ref UserData.charInfo[sel].exp, UserData.EncToDecInt(MonsterData.Exp) * (UserData.inapplist.ExpBonus ? 2 : 1));
		UserData.ClassDataSave(UserData.charInfo, "charInfo");
		int gained = UserData.UserLevelExpDemandExp()[0] - level;
		if (gained > 0)
		{
			// Levels still pending from an earlier clear are added to; otherwise the count starts
			// at this gain.
			StatPointPopup.levelupCount = levelUp ? StatPointPopup.levelupCount.EncPlus(gained) : Lock.Encrypt(gained + "");
			levelUp = true;
		}

		// For example, maxGold 50 with an artifact factor of 1 and a combo finish pays 50 × 1 × 2
		// = 100.
		int gold = UserData.EncToDecInt(MonsterData.maxGold) * Artifact.Gold() * (comboFinish ? 2 : 1);
		// UserGold is read here before the addition below, so Common.Increase gets the old total
		// along with the gain.
		StartCoroutine(Common.Increase(UserData.UserGold, gold, gm.t_Gold, null, 0));
		UserData.UserGold += gold;

		int monsterLevel = UserData.EncToDecInt(MonsterData.Level);
		if (monsterLevel > UserData.UserBestStage)
		{
			UserData.UserBestStage = monsterLevel;
		}

		bossCleared = gm.LastStage;
		if (bossCleared)
		{
			// The chapter only advances from the furthest one reached, below 21 and for a boss
			// type other than "11". Clearing chapter 3 while UserChapter is 5 leaves it at 5.
			if (MonsterData.Type != "11" && chapter < 21 && chapter == UserData.UserChapter)
			{
				UserData.UserChapter = chapter + 1;
			}
			gm.talkSituation = TalkType.End;
		}
		StartCoroutine(Drop(chapter));
	}

	IEnumerator Drop(int chapter)
	{
		GameManager gm = GameManager.instance;
		Vector3 pos = gm.monster.transform.position + Vector3.up * 0.3f;
		// The kill runs in slow motion (time scale 0.5) for this wait.
		yield return new WaitForSeconds(1f);
		Time.timeScale = 1;

		// There is a 20 in 100 chance of a potion.
		if (Random.Range(0, 100) < 20)
		{
			PoolManager.Pools["Effect"].Spawn("Potion", pos, Quaternion.identity);
		}

		// A boss chest adds the DropItem row for this chapter to the equipment. Column 1 names the
		// stat and column 3 gives the amount, and any other name counts as evasion.
		if (bossCleared && chapter < 21)
		{
			Transform t = PoolManager.Pools["Effect"].Spawn("Treasure", pos, Quaternion.identity);
			yield return new WaitForSeconds(0.8f);
			treasure = t.gameObject;
			// The chest is made kinematic once it has had 0.8 s to fall.
			treasure.GetComponent<Rigidbody2D>().isKinematic = true;
			string[] row = MonsterData.DropItem[chapter];
			int amount = int.Parse(row[3]);
			switch (row[1].Trim())
			{
				case "minatk": UserData.EncPlus(ref UserData.equipItem.minAtk, amount); break;
				case "maxatk": UserData.EncPlus(ref UserData.equipItem.maxAtk, amount); break;
				case "hp": UserData.EncPlus(ref UserData.equipItem.hp, amount); break;
				case "cri": UserData.EncPlus(ref UserData.equipItem.cri, amount); break;
				case "cp": UserData.EncPlus(ref UserData.equipItem.cp, amount); break;
				default: UserData.EncPlus(ref UserData.equipItem.evs, amount); break;
			}
			UserData.ClassDataSave(UserData.equipItem, "equipItem");
			gm.character.Init();
			SoundManager.PlaySFX("GameClear");
			Common.PopupCreate("Popup_Treasure").GetComponent<TreasurePopup>().Init(treasure, chapter, chapter);
		}
		else if (chapter > 10 && chapter < 21 && Random.Range(0, 100) < 30)
		{
			// Abyss stages (not the deep abyss, where every stage is a boss stage) now and then drop a power stone worth
			// the stone row's amount.
			PowerStoneControl stone = PoolManager.Pools["Effect"].Spawn("PowerStone", pos, Quaternion.identity).GetComponent<PowerStoneControl>();
			stone.CurrentChapter = chapter;
			stone.Amount = MonsterData.DropItem[0][3];
			yield return new WaitForSeconds(0.8f);
			stone.GetTweenPlay();
		}
		else
		{
			StartCoroutine(CharacterRun());
		}
	}

	/// <summary>
	/// Raid 1 gives 1 dragon piece and the other raids 3. Character 16 is unlocked at 30 pieces.
	/// Once it is owned, reaching 180 pieces grants LegendSword, and only in a later clear.
	/// </summary>
	IEnumerator RaidClear()
	{
		GameManager gm = GameManager.instance;
		gm.raidData.GetComponent<FireBreathEvent>().AllStop();
		int raid = RaidMapControl.SelectRaid;
		MainManager.situ = raid == 3 ? HelpPopup.Situation.Raid3Clear : raid == 2 ? HelpPopup.Situation.Raid2Clear : HelpPopup.Situation.Raid1Clear;
		if (raid == 1)
		{
			UserData.Raid1Clear = true;
		}

		int pieces = raid == 1 ? 1 : 3;
		UserData.RaidDragonPiece += pieces;
		bool own = UserData.EnctoDecBool(UserData.charInfo[16].own);
		if (!own && UserData.RaidDragonPiece >= 30)
		{
			UserData.charInfo[16].own = Common.True;
			UserData.ClassDataSave(UserData.charInfo, "charInfo");
		}
		else if (own && !UserData.LegendSword && UserData.RaidDragonPiece >= 180)
		{
			UserData.LegendSword = true;
		}
		gm.talkSituation = TalkType.RaidEnd;

		yield return new WaitForSeconds(1f);
		Time.timeScale = 1;
		Common.PopupCreate("Popup_Treasure").GetComponent<TreasurePopup>().Init(null, 0, GameManager.SelectChapter, "dragonpiece", pieces);
	}

	IEnumerator CharacterRun()
	{
		Time.timeScale = 1;
		// A pending level-up opens Popup_StatPoint and stops here, so the stage does not move on
		// yet.
		if (levelUp)
		{
			// The level-up popup comes first; its End starts this run again.
			levelUp = false;
			Common.PopupCreate("Popup_StatPoint");
			yield break;
		}

		GameManager gm = GameManager.instance;
		gm.character.PlayAnimation("Run", true);
		yield return new WaitForSeconds(1.5f);
		gm.character.PlayAnimation("Wait", true);

		// After a boss below chapter 21 the next chapter starts at stage 1; otherwise only the
		// stage number goes up.
		if (bossCleared && GameManager.SelectChapter < 21)
		{
			GameManager.SelectChapter++;
			gm.Stage = 1;
		}
		else
		{
			gm.Stage++;
		}
		bossCleared = false;
		comboFinish = false;
		// The new stage is set up before the bar moves and touch returns.
		MonsterData.StageSetting();
		gm.stageBar.Move();
		GameManager.touchEnable = true;
	}

	IEnumerator StageOver()
	{
		// Ignored while one is pending or a game-over popup already exists.
		if (over || gameoverpopup)
		{
			yield break;
		}
		over = true;
		GameManager.touchEnable = false;
		yield return new WaitForSeconds(1f);
		Time.timeScale = 1;
		gameoverpopup = Common.PopupCreate("Popup_GameOver");
		over = false;
	}

	public void Talk()
	{
		StartCoroutine(TalkPlay(false));
	}

	public void GameEnding()
	{
		UserData.BossClear = true;
		GameManager.instance.talkSituation = TalkType.Ending;
		StartCoroutine(TalkPlay(true));
	}

	IEnumerator TalkPlay(bool ending)
	{
		// The key is "talk" plus the TalkType name, so End reads talkEnd0, talkEnd1 and so on.
		// There are at most 20 lines, 2.5 s each.
		string situation = "talk" + GameManager.instance.talkSituation;
		talk.gameObject.SetActive(true);
		talk.t_name.text = Localization.Get("charname" + UserData.SelectCharacter);
		talk.t_bossname.text = GameManager.instance.monster.t_name.text;
		// Lines run talk<situation>0, 1, ... until a key has no text.
		for (int i = 0; i < 20; i++)
		{
			string line = Localization.Get(situation + i);
			if (line == situation + i)
			{
				break;
			}
			talk.t_talk.text = line;
			yield return new WaitForSeconds(2.5f);
		}
		talk.gameObject.SetActive(false);

		// The ending and raids return to Main; a chapter boss opens the chapter-clear popup.
		if (ending || RaidData.RaidBattle)
		{
			Application.LoadLevel("Main");
		}
		else
		{
			Common.PopupCreate("Popup_ChapterClear");
		}
	}
}
