/*
 * Fills the character popup with the stats of whichever character SelectCharacterScrolling points
 * at, and lets the player raise that character's limit overcome with gold. Awake puts this object
 * in the static popup, so the scroller can ask it to redraw after each move. Start draws the first
 * character, and OnOverCome draws again after a purchase. Every figure is read fresh from
 * UserData, so the popup never holds stats of its own.
 */
using UnityEngine;

/// <summary>
/// Popup_Character: the stats of the character browsed by selectCharacterScrolling, its selection and limit overcome.
/// </summary>
public class CharacterPopup : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; opening a second popup would replace it with the newer object.
	/// </summary>
	public static GameObject popup;

	public SelectCharacterScrolling selectCharacterScrolling;

	public UILabel t_name;
	public UILabel t_level;
	public UILabel t_dmg;
	public UILabel t_hp;
	public UILabel t_cri;
	public UILabel t_cp;
	public UILabel t_evs;
	public UILabel t_combo;
	public UILabel t_price;

	public GameObject bt_select;
	public GameObject bt_overcome;

	void Awake()
	{
		popup = gameObject;
	}

	void Start()
	{
		CharacterInfoSetting();
	}

	public void CharacterInfoSetting()
	{
		int select = selectCharacterScrolling.index;
		UserData.CharacterInfo info = UserData.charInfo[select];
		bool own = UserData.EnctoDecBool(info.own);

		// As SoloCharacterPopup shows them: green "(+…)" is the equipment, artifact and overcome bonus.
		t_name.text = Localization.Get("charname" + select);
		// The level is element 0 of UserLevelExpDemandExp for the browsed character, not for the
		// selected one.
		t_level.text = "LV." + UserData.UserLevelExpDemandExp(select)[0];
		// GetMinAtk and GetMaxAtk already add this same sum through BonusAtk, so the green figure
		// shows how much of the range comes from equipment, artifacts and overcome.
		t_dmg.text = UserData.GetMinAtk(select) + " - " + UserData.GetMaxAtk(select) + Bonus(UserData.equipItem.MinAtk(true) + Artifact.Atk() + info.overcome.Atk(0));
		t_hp.text = UserData.GetHp(select) + Bonus(UserData.equipItem.Hp(true) + Artifact.Hp() + info.overcome.Hp(0));
		t_cri.text = UserData.GetCri(select).ToString("f1") + "%" + Bonus(UserData.equipItem.Cri(true) + Artifact.Cri() + info.overcome.Cri(0));
		t_cp.text = UserData.GetCp(select).ToString("f1") + "%" + Bonus(UserData.equipItem.Cp(true) + Artifact.Cp() + info.overcome.Cp(0));
		t_evs.text = UserData.GetEvs(select).ToString("f1") + "%" + Bonus(UserData.equipItem.Evs(true) + Artifact.Evs() + info.overcome.Evs(0));
		t_combo.text = Localization.Get("characterskillname" + select);
		t_price.text = info.overcome.Price().ToString("N0");

		// Select shows only for an owned character that is not already the selected one; overcome
		// shows for any owned character.
		bt_select.SetActive(own && select != UserData.SelectCharacter);
		bt_overcome.SetActive(own);
	}

	static string Bonus(int bonus)
	{
		return " [00ff00](+" + bonus + ")[-]";
	}

	/// <summary>
	/// Unowned characters are ignored. Otherwise the price is checked against gold, and a shortfall
	/// opens the message popup and changes nothing.
	/// </summary>
	public void OnOverCome()
	{
		UserData.CharacterInfo info = UserData.charInfo[selectCharacterScrolling.index];
		if (!UserData.EnctoDecBool(info.own))
		{
			return;
		}

		int price = info.overcome.Price();
		if (UserData.UserGold >= price)
		{
			// The UserGold setter saves the new total at once. It is paid before OverCome, then
			// the main screen and this popup are redrawn.
			UserData.UserGold -= price;
			info.overcome.OverCome();
			MainManager.Refresh();
			CharacterInfoSetting();
		}
		else
		{
			Common.PopupCreate("Popup_Message").GetComponent<MessagePopup>().Init("notenoughgold");
		}
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
