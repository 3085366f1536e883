/*
 * Shows the raid map. The selected raid number is stored through Lock.Encrypt and read back with
 * UserData.EncToDecInt. ChapterPoint enables the second raid only after Raid1Clear and points the
 * finger at the last enabled, active button. OnChapter takes the number from the button name and
 * opens the raid info popup.
 */
using UnityEngine;

public class RaidMapControl : MonoBehaviour 
{
	private static string selectRaid = Lock.Encrypt("1");
	public static int SelectRaid
	{
		get
		{
			return UserData.EncToDecInt(selectRaid);
		}

		set
		{
			selectRaid = Lock.Encrypt("" + value);
		}
	}

	Transform tt_map;

	int chapter = 0;

	public GameObject	bt_main;
	public GameObject	sp_finger;
	
	public UIButton[] bt_chapter = new UIButton[2];

	public void OnClose()
	{
		MainManager.ButtonSwitch = true;

		Destroy (gameObject);
	}

	public void ChapterPoint()
	{
		tt_map = transform.FindChild ("TT_Map");

		gameObject.SetActive(true);

		SoundManager.StopMusic();

		if(UserData.Raid1Clear)
		{
			bt_chapter[1].enabled = true;
		}
		else
		{
			bt_chapter[1].normalSprite = "Map_off";
			bt_chapter[1].enabled = false;
		}

		Transform trans = bt_chapter[0].transform;

		for(int i = 0 ; i < bt_chapter.Length ; ++i)
		{
			if(bt_chapter[i].enabled && bt_chapter[i].gameObject.activeSelf)
			{
				trans = bt_chapter[i].transform;
			}
		}

		sp_finger.transform.parent = trans;
		sp_finger.transform.localPosition = new Vector3(20f, -20f, 0f);
	}
	
	public void OnChapter(GameObject button)
	{
		// The button name BT_Raid_2 selects raid 2.
		SelectRaid = int.Parse(button.name.Replace("BT_Raid_", ""));
		Common.PopupCreate("Popup_RaidInfo");
	}
}
