using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup_GachaStone: the stones drawn go into the equipment.
/// </summary>
public class GachaStonePopup : MonoBehaviour
{
	public enum Path
	{
		Gacha,
	}

	public enum Type
	{
		MINATK,
		HP,
	}

	public static Path Upgrade = Path.Gacha;
	public static List<Type> type = new List<Type>();

	public UILabel t_info;

	void Start()
	{
		// A stone gives the amount of the first DropItemDB row of its stat (row 0, the power stone, when none).
		List<string[]> items = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("DropItemDB").text);
		string text = "";

		for (int i = 0; i < type.Count; i++)
		{
			string stat = type[i].ToString().ToLower();
			int amount = int.Parse(items.Find(row => row[1] == stat)[3]);

			if (type[i] == Type.MINATK)
			{
				UserData.EncPlus(ref UserData.equipItem.minAtk, amount);
			}
			else
			{
				UserData.EncPlus(ref UserData.equipItem.hp, amount);
			}
			text += Localization.Get(stat) + " +" + amount + "\n";
		}

		UserData.ClassDataSave(UserData.equipItem, "equipItem");
		t_info.text = text.TrimEnd('\n');
	}

	public void OnOk()
	{
		Destroy(gameObject);
	}
}
