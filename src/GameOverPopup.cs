/*
 * Shows the game-over screen with at most one purchase offer and, in raids, a way to go on with
 * another hero. Start picks the panels. InAppProductRandomShow stores the chosen product in the
 * enciphered static InAppItem, which OnBuy reads later. OnOk returns to Main, while OnRaidContinue
 * resumes the same fight.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOverPopup : MonoBehaviour
{
	public static string InAppItem = Lock.Encrypt("");

	public GameObject inappAD, inappEXP, inappEquip, inappBlood, inappcharacter;
	public GameObject inappraid, raid, result;
	public int raidSelectChar;

	void Start()
	{
		raidSelectChar = UserData.SelectCharacter;
		if (RaidData.RaidBattle)
		{
			foreach (GameObject offer in new GameObject[] { inappAD, inappEXP, inappEquip, inappBlood, inappcharacter, result })
			{
				offer.SetActive(false);
			}
			// With raid tries left the continue panel shows; otherwise the raid purchase panel
			// shows instead.
			raid.SetActive(RaidData.EnableCount > 0);
			inappraid.SetActive(RaidData.EnableCount <= 0);
		}
		else
		{
			raid.SetActive(false);
			inappraid.SetActive(false);
		}
		InAppProductRandomShow();
	}

	public void InAppProductRandomShow()
	{
		if (RaidData.RaidBattle)
		{
			// The raid's only offer is one more try.
			InAppItem = Lock.Encrypt("RaidOneMore");
			return;
		}

		List<string> characters = new List<string>();
		// Characters 1 to 14 that are not owned can be offered; character 0 is skipped.
		for (int i = 1; i < 15; i++)
		{
			if (!UserData.EnctoDecBool(UserData.charInfo[i].own))
			{
				characters.Add("Character" + i);
			}
		}
		GameObject[] offers = { inappAD, inappEXP, inappEquip, inappBlood, inappcharacter };
		// A true entry hides that offer: a bonus already bought, or no unowned character left.
		bool[] bought = { UserData.inapplist.ContinueBonus, UserData.inapplist.ExpBonus, UserData.inapplist.EquipBonus, UserData.inapplist.BloodStealBonus, characters.Count == 0 };
		string[] products = { "Continue", "Exp", "Equip", "BloodSteal", characters.Count > 0 ? characters[Random.Range(0, characters.Count)] : "" };

		List<int> open = new List<int>();
		for (int i = 0; i < offers.Length; i++)
		{
			offers[i].SetActive(false);
			if (!bought[i])
			{
				open.Add(i);
			}
		}
		// The result panel shows only when no offer is left. InAppItem is then empty, so OnBuy
		// does nothing.
		result.SetActive(open.Count == 0);
		InAppItem = Lock.Encrypt("");
		if (open.Count > 0)
		{
			int pick = open[Random.Range(0, open.Count)];
			offers[pick].SetActive(true);
			InAppItem = Lock.Encrypt(products[pick]);
		}
	}

	public void OnOk()
	{
		Time.timeScale = 1;
		MainManager.situ = HelpPopup.Situation.Lose;
		Application.LoadLevel("Main");
	}

	public void OnBuy()
	{
		string product = Lock.Decrypt(InAppItem);
		if (product != "")
		{
			ShopManager.Instance.Purchase(product, "");
		}
	}

	public void OnRaidContinue()
	{
		if (RaidData.EnableCount <= 0)
		{
			return;
		}
		int count = UserData.charInfo.Length;
		// Walks the roster after the current hero and wraps around, so the current hero comes
		// last. With 17 characters and hero 15, the order is 16, 0, 1, and so on up to 15.
		for (int i = 1; i <= count; i++)
		{
			int c = (raidSelectChar + i) % count;
			if (!UserData.EnctoDecBool(RaidData.EnableChar[c]))
			{
				continue;
			}
			// Each hero fights at most once per raid, and each continue uses one of EnableCount.
			RaidData.EnableChar[c] = Lock.Encrypt("false");
			raidSelectChar = c;
			// The stand-in hero is not saved: the player's own pick stays in the save.
			UserData.selectCharacter = Lock.Encrypt(c.ToString());
			RaidData.CharacterChange();
			RaidData.EnableCount--;

			// Undoes the state StageOver and the skill left behind: combo, key stop, paused
			// keyboard and touch.
			GameManager.ComboReset();
			KeyBoardManager.stop = false;
			GameManager.instance.KeyBoardUnPause();
			GameManager.touchEnable = true;
			GameManager.instance.raidData.GetComponent<FireBreathEvent>().ComeBack();
			Destroy(gameObject);
			return;
		}
	}
}
