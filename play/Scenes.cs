// The three scenes, built in code as Unity would load them: the objects, components and field wiring the scripts
// expect (their content only; the scripts do the rest).
using UnityEngine;
using DG.Tweening;

public static class Scenes
{
	/// <summary>
	/// Program.Main calls this before it loads Intro, and these names are the ones passed to
	/// Engine.LoadScene.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("Intro", BuildIntro);
		Engine.RegisterScene("Main", BuildMain);
		Engine.RegisterScene("Game", BuildGame);
	}

	/// <summary>
	/// The parent is set before the position, so x and y are local to the parent. For example,
	/// Make("Left", keyboard, -1.2f) sits 1.2 to the left of the keyboard.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// Returns the new component rather than its object, so a script's fields can be wired on the
	/// same line.
	/// </summary>
	static T Add<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component
	{
		return Make(name, parent, x, y).AddComponent<T>();
	}

	/// <summary>
	/// A trigger collider only reports overlaps; a solid one blocks. The floor is solid and the bar
	/// is a trigger.
	/// </summary>
	static void Box(GameObject go, float width, float height, bool trigger)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
	}

	static void BuildIntro()
	{
		Add<Camera>("Main Camera");
		// The back scissor is a prefab loaded from Resources and handed to CameraMgr; it is not
		// placed in the scene here.
		Add<CameraMgr>("CameraMgr").m_objBackScissor = Resources.Load<GameObject>("BackScissor");
		Add<ShopManager>("ShopManager");
		IntroManager intro = Add<IntroManager>("IntroManager");
		GameObject root = Make("UI Root");
		intro.ALL = Make("ALL", root);
		intro.intro = Make("Intro", root);
		// Intro and its Warning child start inactive.
		intro.intro.SetActive(false);
		intro.warning = Make("Warning", intro.intro);
		intro.t_warninginfo = Add<UILabel>("T_WarningInfo", intro.warning);
		intro.sp_publish = Add<UITexture>("SP_Publish", root);
		intro.t_publish = Make("T_Publish", root);
		// The logo's alpha tween ends in the intro's handler, as the scene's tween component does.
		DOTween.To(() => Color.white, c => intro.sp_publish.color = c, new Color(1, 1, 1, 0), 2f).OnComplete(intro.OnPublicLogoTweenAlphaCompleted);
	}

	static void BuildMain()
	{
		Add<Camera>("Main Camera");
		GameObject root = Make("UI Root");
		Add<UISprite>("BG", root);
		MainManager main = Add<MainManager>("MainManager", root);
		main.t_gold = Add<UILabel>("T_Gold", root);
		InAppPanelControl panel = Add<InAppPanelControl>("InAppPanel", root);
		panel.sp_equip = Make("SP_Equip", panel.gameObject);
		panel.sp_exp = Make("SP_Exp", panel.gameObject);
		panel.sp_blood = Make("SP_Blood", panel.gameObject);
		// The popup root is a top-level object named by Common.UI_RootPopup, not a child of UI
		// Root.
		main.ui_popup = Make(Common.UI_RootPopup);
	}

	static void BuildGame()
	{
		GameObject world = Make("World");
		GameObject bg = Make("BG", world);
		// BG carries a Renderer, a BgOffset and a UISprite on the same object.
		bg.AddComponent<Renderer>();
		bg.AddComponent<BgOffset>();
		bg.AddComponent<UISprite>();
		// The floor is 4 wide and 0.1 tall, half a unit below the world origin.
		Box(Make("Col_Floor", world, 0, -0.5f), 4, 0.1f, false);

		GameObject root = Make("UI Root");
		GameObject hp = Make("Hp", root);
		foreach (string name in new[] { "PB_UserHp", "PB_MonsterHp" })
		{
			Add<UIProgressBar>(name, hp);
		}
		foreach (string name in new[] { "T_CharName", "T_UserLevel", "T_UserAtk", "T_UserHp", "T_UserCritical", "T_UserCriticalPower", "T_UserEvasion", "T_MonsterName", "T_MonsterLevel", "T_MonsterAtk", "T_MonsterHp", "T_MonsterExp" })
		{
			Add<UILabel>(name, hp);
		}

		GameObject gmObject = Make("GameManager");
		gmObject.AddComponent<GameResultSystem>();
		// TestMode is present but disabled.
		gmObject.AddComponent<TestMode>().enabled = false;
		gmObject.AddComponent<TutoControl>();
		GameManager gm = gmObject.AddComponent<GameManager>();
		gm.camera = Add<Camera>("Main Camera");
		// At z -5 the camera sits in front of the world objects, which are all at z 0.
		gm.camera.transform.position = new Vector3(0, 0, -5);
		gm.t_Gold = Add<UILabel>("T_Gold", root);
		gm.ui_hudtext = Make("UI HudText", root);
		gm.comboBlackBG = Make("ComboBlackBG", root);
		gm.comboBlackBG.SetActive(false);
		gm.pl_bottom = Make("PL_Bottom", root);
		gm.skilleff = new[] { Add<UISprite>("SP_SkillEff", gm.pl_bottom) };
		gm.tg_auto = Add<UIToggle>("TG_Auto", gm.pl_bottom);
		// Because OnAuto is listed here, tapping TG_Auto through Program.Tap flips the toggle and
		// lets the toggle run OnAuto itself; Tap then returns without calling it a second time.
		gm.tg_auto.onChange = new[] { "GameManager.OnAuto" };
		gm.tg_UserStat = Add<UIToggle>("TG_UserStat", gm.pl_bottom);

		gm.stageBar = Add<GameStageBarControl>("StageBar", root);
		gm.stageBar.p_sp_stage = Resources.Load<GameObject>("SP_Stage");
		gm.stageBar.sp_firstOn = Add<UISprite>("SP_FirstOn", gm.stageBar.gameObject);
		gm.stageBar.sp_On = Add<UISprite>("SP_On", gm.stageBar.gameObject);
		gm.stageBar.sp_bossOn = Add<UISprite>("SP_BossOn", gm.stageBar.gameObject);
		gm.stageBar.panel = Add<UIWidget>("PL_Stage", gm.stageBar.gameObject);
		// Unlike the other widgets, which default to 100, the stage panel is set to 300 wide.
		gm.stageBar.panel.width = 300;

		// The keyboard runs from Right to Left under the moving bar.
		gm.barBackGound = Make("BarBackGround", world, 0, -0.8f);
		gm.keyBoards = Add<KeyBoardManager>("KeyBoard", world, 0, -0.8f);
		Make("Left", gm.keyBoards.gameObject, -1.2f);
		Make("Right", gm.keyBoards.gameObject, 1.2f);
		// The keyboard sits at (0, -0.8), so Left is at world x -1.2 and Right at 1.2. The bar
		// starts at (-1.2, -0.8), directly over Left.
		gm.bar = Add<BarControl>("Bar", world, -1.2f, -0.8f);
		Box(gm.bar.gameObject, 0.3f, 0.3f, true);

		gm.raidData = Add<RaidData>("Raid", world);
		// FireBreathEvent shares the Raid object with RaidData.
		gm.raidData.gameObject.AddComponent<FireBreathEvent>();
		TalkControl talk = Add<TalkControl>("Talk", root);
		talk.t_talk = Add<UILabel>("T_Talk", talk.gameObject);
		talk.t_name = Add<UILabel>("T_Name", talk.gameObject);
		talk.t_bossname = Add<UILabel>("T_BossName", talk.gameObject);
		// The talk box is hidden only after its three labels are wired.
		talk.gameObject.SetActive(false);
		// GameResultSystem gets its talk box by direct reference rather than by a search.
		gmObject.GetComponent<GameResultSystem>().talk = talk;
		gm.ui_popup = Make(Common.UI_RootPopup);
	}
}
