using UnityEngine;
using System;

/// <summary>
/// The Main scene's controller: the gold label, the popups of the main screen's buttons and the daily reward.
/// </summary>
public class MainManager : MonoBehaviour
{
	public static MainManager instance;
	public static bool ButtonSwitch = true;
	public static HelpPopup.Situation situ = HelpPopup.Situation.None;
	public static GameObject loadingPopup;
	public static GameObject LoopSound;

	public GameObject ui_popup;
	public UILabel t_gold;

	void Awake()
	{
		instance = this;
		LoopSound = gameObject;
	}

	void Start()
	{
		Refresh();
		// After a raid the player's own pick comes back from the save (a raid's stand-in heroes are not saved).
		if (RaidData.RaidBattle)
		{
			UserData.selectCharacter = Common.Zero;
			UserData.DataLoad(ref UserData.selectCharacter, "selectCharacter");
		}

		if (situ >= HelpPopup.Situation.Raid1Clear)
		{
			Common.PopupCreate("Popup_RaidSuccess").GetComponent<RaidSuccessPopup>().Init();
		}

		// A new calendar day since the last play gives the daily reward, once.
		if (Convert.ToDateTime(Lock.Decrypt(UserData.time)).Date != Convert.ToDateTime(Lock.Decrypt(UserData.currentTime)).Date)
		{
			new DailyAttendance().DailyReward();
			UserData.time = UserData.currentTime;
		}
	}

	public static void Refresh()
	{
		if (instance)
		{
			instance.t_gold.text = UserData.UserGold.ToString("N0");
		}
	}

	public static void MapShow(bool sceneLoading, bool click)
	{
		Common.PopupCreate("Popup_Map").GetComponent<MapControl>().ChapterPoint(sceneLoading, click);
	}

	public static void BgChange(int chapter)
	{
		GameObject bg = GameObject.Find("BG");
		if (bg && bg.GetComponent<UISprite>())
		{
			bg.GetComponent<UISprite>().spriteName = "BG_" + chapter;
		}
	}

	public void OnPlay()
	{
		Common.PopupCreate("Popup_ModeSelect");
	}

	public void OnShop()
	{
		Common.PopupCreate("Popup_Shop");
	}

	public void OnOption()
	{
		Common.PopupCreate("Popup_Option");
	}

	public void OnCharacter()
	{
		Common.PopupCreate("Popup_Character");
	}

	public void OnCharacterPack()
	{
		Common.PopupCreate("Popup_CharacterPack");
	}

	public void OnGacha()
	{
		if (!ButtonSwitch)
		{
			return;
		}

		int price = UserData.EncToDecInt(GachaControl.gachaGold);
		if (UserData.UserGold >= price)
		{
			UserData.UserGold -= price;
			Refresh();
			ButtonSwitch = false;
			Common.Create("Gacha", Vector3.zero);
		}
		else
		{
			Common.PopupCreate("Popup_Message").GetComponent<MessagePopup>().Init("notenoughgold");
		}
	}
}
