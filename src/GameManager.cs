/*
 * Runs one battle in the Game scene. Awake loads the monster, stage and abyss tables the first
 * time and publishes the instance. Start spawns the chosen character and sets up either a raid or
 * a normal stage. Taps then become actions on the keys KeyBoardManager slides under the bar. Its
 * statics are shared by the other battle scripts: instance for access, touchEnable gating input
 * and key movement, slow scaling key speed, and combo kept as enciphered text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
	public static GameManager instance;
	public static GameResultSystem gameResultSystem;
	public static GameObject LoopSound;
	public static int SelectChapter = 1;
	public static bool touchEnable = false;
	public static float slow = 1f;
	/// <summary>
	/// Kept as Lock.Encrypt text; ComboReset and EncPlus keep it in that form.
	/// </summary>
	public static string combo = Lock.Encrypt("0");
	public static string powerSkill = Lock.Encrypt("false");
	public static string[][] StageType, StageDB;

	/// <summary>
	/// Deciphered from MonsterData.Speed on every read, so a stage change takes effect on the next
	/// frame.
	/// </summary>
	public static float speed
	{
		get { return UserData.EncToDecFloat(MonsterData.Speed); }
	}

	public CharacterControl character;
	public MonsterControl monster;
	public RaidData raidData;
	public GameObject ui_popup, ui_hudtext, comboBlackBG, pl_bottom, barBackGound;
	public KeyBoardManager keyBoards;
	public BarControl bar;
	public UISprite[] skilleff;
	public Camera camera;
	public UIToggle tg_auto, tg_UserStat;
	public UILabel t_Gold;
	public GameStageBarControl stageBar;

	public int Stage = 1;
	public bool LastStage = false;
	public bool ImmortalEnable = false;
	public TalkType talkSituation = TalkType.Start;

	void Awake()
	{
		instance = this;
		gameResultSystem = GetComponent<GameResultSystem>();
		LoopSound = gameObject;

		// The tables are static and outlive scenes, so an empty MonsterData.DB is the sign that
		// nothing has been loaded yet.
		if (MonsterData.DB.Count == 0)
		{
			MonsterData.DB = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("MonsterDB").text);
			foreach (string[] row in MonsterData.DB)
			{
				// Column 4 of every MonsterDB row is enciphered as it is loaded.
				row[4] = Lock.Encrypt(row[4]);
			}
			MonsterData.TypeDB = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("MonsterTypeDB").text);
			MonsterData.BossDB = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("BossDB").text);
			MonsterData.DropItem = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("DropItemDB").text);
			StageDB = new List<string[]>(CSVLoader.LoadCSV("StageDB").Values).ToArray();
			StageType = new List<string[]>(CSVLoader.LoadCSV("StageTypeDB").Values).ToArray();

			List<Dictionary<string, string>> abyss = new List<Dictionary<string, string>>();
			// Each DeepAbyssDB entry is a JSON object; its values are flattened to strings with
			// ToString, one dictionary per entry.
			foreach (object entry in (IEnumerable)CSVLoader.LoadJson("DeepAbyssDB", true)["DeepAbyssDB"])
			{
				Dictionary<string, string> db = new Dictionary<string, string>();
				foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)entry)
				{
					db.Add(pair.Key, pair.Value.ToString());
				}
				abyss.Add(db);
			}
			MonsterData.DeepAbyssDB = abyss.ToArray();
		}
	}

	void Start()
	{
		// These statics survive the scene change, so they are reset from a game that may have
		// ended slowed or stopped.
		Time.timeScale = 1;
		Stage = 1;
		slow = 1f;
		KeyBoardManager.stop = false;
		character = Instantiate(Resources.Load<GameObject>("Characters/Character" + UserData.SelectCharacter)).GetComponent<CharacterControl>();
		ImmortalEnable = Artifact.Immortal();

		if (RaidData.RaidBattle)
		{
			talkSituation = TalkType.RaidStart;
			raidData.StageSetting();
		}
		else
		{
			// The raid object (with FireBreathEvent) only plays in raids.
			raidData.gameObject.SetActive(false);
			talkSituation = TalkType.Start;
			MonsterData.StageSetting();
		}
		stageBar.Init();
		t_Gold.text = UserData.UserGold.ToString("N0");
		tg_auto.value = UserData.Auto;
		ComboReset();
		touchEnable = true;
	}

	public static void ComboReset()
	{
		combo = Lock.Encrypt("0");
	}

	public void OnAttack()
	{
		if (!touchEnable)
		{
			return;
		}

		// Destroyed keys test false in Unity, so their stale entries are dropped before counting.
		KeyBoardManager.keyBoards.RemoveAll(key => !key);
		if (KeyBoardManager.keyBoards.Count == 0)
		{
			// Nothing under the bar: a miss.
			ComboReset();
			return;
		}

		List<GameObject> keys = new List<GameObject>(KeyBoardManager.keyBoards);
		// Only the first key after sorting with KeyBoardTypeComparer is acted on.
		keys.Sort(new BarControl.KeyBoardTypeComparer());
		KeyBoardControl first = keys[0].GetComponent<KeyBoardControl>();

		if (first.type != KeyBoardManager.Type.Normal)
		{
			// Tapping a negative key makes the monster attack, with a boss flag for the Boss
			// kinds, and adds no combo.
			monster.Attack(first.type.ToString().Contains("Boss"));
			first.Disappear();
			return;
		}

		combo = combo.EncPlus(1);
		first.Disappear();
		// Random.Range(0, 100) gives 0 to 99. With GetCri at 12.5, values 0 to 12 pass, so 13 of
		// 100 taps are critical.
		if (Random.Range(0, 100) < UserData.GetCri())
		{
			character.AttackCritical();
		}
		else
		{
			character.Attack();
		}
	}

	public void OnSkill()
	{
		// A skill needs at least one combo. Touch stays off until the skill's own code turns it
		// back on.
		if (!touchEnable || UserData.EncToDecInt(combo) <= 0)
		{
			return;
		}
		touchEnable = false;
		// The tutorial's skill events never resume the keyboard, so it keeps running there.
		if (!TutoControl.tuto)
		{
			keyBoards.enabled = false;
		}
		character.Skill1();
	}

	public void KeyBoardUnPause()
	{
		keyBoards.enabled = true;
	}

	public void Silent()
	{
		SoundManager.StopSFXObject(LoopSound);
	}

	public void StatAnimation(Transform pos)
	{
		if (pos)
		{
			// The stat label pops from 1.6 times its size back to 1 over 0.4 s, then the character
			// reloads its stats.
			DOTween.To(() => Vector3.one * 1.6f, scale => pos.localScale = scale, Vector3.one, 0.4f).SetEase(Ease.OutBounce).Play();
		}
		character.Init();
	}

	public void OnAuto(bool on)
	{
		// Without the auto purchase, switching on opens the purchase popup and forces the toggle
		// back off.
		if (on && !UserData.InAppAuto)
		{
			on = false;
			Common.PopupCreate("Popup_InAppAuto");
		}
		UserData.Auto = on;
		tg_auto.value = on;
	}

	public void OnOption()
	{
		Common.PopupCreate("Popup_Option");
	}
}
