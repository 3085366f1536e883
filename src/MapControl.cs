/*
 * Drives the chapter map popup. Chapters before the player's progress are marked cleared, the
 * current one gets the finger pointer and a chapter or abyss label, and later ones are locked; a
 * chapter click hands off to the Game scene through GameManager.SelectChapter. Chapter 11 instead
 * opens an abyss panel whose buttons set beginAbyss or beginDeepAbyss before loading Game.
 * ChapterPoint also runs inside Game with SceneLoading false, where it resets the character and
 * calls LoadingEnd two seconds later.
 */
using UnityEngine;
using UnionAssets.FLE;
using System;

public class MapControl : MonoBehaviour 
{
	Transform tt_map;

	int chapter = 0;

	public static bool beginAbyss = false;
	public static bool beginDeepAbyss = false;

	public GameObject	bt_main;
	public GameObject	sp_finger;

	public UIPanel pl_abyss;
	public UIButton bt_beginAbyss;
	public UIButton bt_beginDeepAbyss;
	public UIButton bt_beginCurrentAbyss;

	void Start()
	{
		RaidMapControl.SelectRaid = 0;
		RaidData.RaidBattle = false;

		// The abyss panel sits one depth above this panel so it draws on top of the map.
		pl_abyss.depth = GetComponent<UIPanel>().depth+1;
		pl_abyss.gameObject.SetActive(false);
	}

	public void OnClose()
	{
		MainManager.ButtonSwitch = true;

		// In Main the map object is destroyed in place; from Game the Main scene is reloaded
		// instead.
		if(Application.loadedLevelName == "Main")
		{
			Destroy(gameObject);
		}
		else if(Application.loadedLevelName == "Game")
		{
			Application.LoadLevel("Main");
		}
	}

	public void ChapterPoint(bool SceneLoading = true, bool click = false)
	{
		tt_map = transform.FindChild ("TT_Map");

		gameObject.SetActive(true);

		SoundManager.StopMusic();

		// All progress past chapter 10 shows on button 11: a UserChapter of 14 gives chapter 11.
		chapter = UserData.UserChapter > 10 ? 11 : UserData.UserChapter;

		UIButton[] chaptering = new UIButton[12];
		UILabel[] labels = new UILabel[12];

		for (int i = 1; i < 12; ++i)
		{
			chaptering[i-1] = tt_map.FindChild("BT_Chapter_" + i).GetComponent<UIButton>();
			labels[i-1] = chaptering[i-1].transform.FindChild("Label").GetComponent<UILabel>();
		}

		for(int i = 1; i < 12; ++i)
		{
			if(i < chapter)
			{
				chaptering[i-1].normalSprite = "Map_Clear";
				labels[i-1].text = Localization.Get("clear");
			}
			else if(i == chapter)
			{
				sp_finger.transform.parent = chaptering[i-1].transform;
				sp_finger.transform.localPosition = new Vector2(20f, -20f);

				chaptering[i-1].normalSprite = "Map_on";
				labels[i-1].text = Localization.Get("chapter");

				if(UserData.UserChapter > 20)
				{
					labels[i-1].text = Localization.Get("deepabyss");
					// The deep abyss number counts from stage 300: a best stage of 305 shows 6,
					// and any best stage up to 300 shows 1.
					labels[i-1].text += UserData.UserBestStage > 300 ? UserData.UserBestStage-299 : 1;
				}
				else if(UserData.UserChapter > 10)
				{
					labels[i-1].text = Localization.Get("abyss");
					// A UserChapter of 14 shows abyss 4.
					labels[i-1].text += UserData.UserChapter-10;
				}
				else
				{
					labels[i-1].text += i;
				}

			}
			else
			{
				chaptering[i-1].enabled = false;
				chaptering[i-1].normalSprite = "Map_off";
				labels[i-1].text = Localization.Get("chapter");
				labels[i-1].text += i;
			}
		}

		// On the in-game path, buttons up to the current chapter are disabled and the map closes
		// itself through LoadingEnd.
		if(!SceneLoading)
		{
			bt_main.SetActive(false);

			MainManager.BgChange(chapter);

			GameManager.instance.character.StatusReset ();
			
			Invoke ("LoadingEnd", 2f);

			for(int i = 0 ; i < chapter ; ++i)
			{
				chaptering[i].enabled = false;
			}
		}
		else
		{
			for(int i = 0 ; i < chapter ; ++i)
			{
				// Buttons 1 to chapter become clickable only when click is true.
				chaptering[i].enabled = click;
			}
		}
	}

	public void OnChapter(GameObject button)
	{
		if(button.name == "BT_Chapter_11")
		{
			pl_abyss.gameObject.SetActive(true);

			beginAbyss = false;
			beginDeepAbyss = false;

			bt_beginAbyss.GetComponentInChildren<UILabel>().text = Localization.Get("abyss") + "1";
			bt_beginDeepAbyss.GetComponentInChildren<UILabel>().text = Localization.Get("deepabyss") + "1";
			bt_beginCurrentAbyss.GetComponentInChildren<UILabel>().text = button.GetComponentInChildren<UILabel>().text;

			bt_beginAbyss.gameObject.SetActive(true);  
			bt_beginDeepAbyss.gameObject.SetActive(true);  

			MainManager.ButtonSwitch = true;

			// Deep abyss stays locked until UserChapter reaches 21.
			if(UserData.UserChapter < 21)
			{
				bt_beginDeepAbyss.isEnabled = false;
				bt_beginDeepAbyss.normalSprite = "Map_off";
			}
		}
		else
		{
			MainManager.ButtonSwitch = true;

			GameManager.SelectChapter = int.Parse(button.name.Replace("BT_Chapter_", ""));

			if(GameManager.SelectChapter > 10)
			{
				GameManager.SelectChapter = UserData.UserChapter;
			}

			Application.LoadLevel("Game");
		}
	}

	public void OnCurrentAbyss()
	{
		GameManager.SelectChapter = UserData.UserChapter;
		Application.LoadLevel("Game");
	}

	public void OnBeginAbyss()
	{
		beginAbyss = true;
		GameManager.SelectChapter = 11;
		Application.LoadLevel("Game");
	}

	public void OnBeginDeepAbyss()
	{
		beginDeepAbyss = true;
		GameManager.SelectChapter = 21;
		Application.LoadLevel("Game");
	}

	public void OnAbyssPanelClick()
	{
		beginAbyss = false;
		beginDeepAbyss = false;

		pl_abyss.gameObject.SetActive(false);
	}

	public void LoadingEnd()
	{
		// The character run is started on the result system by name before the map is destroyed.
		GameManager.gameResultSystem.StartCoroutine ("CharacterRun");
		Destroy (gameObject);
	}
}
