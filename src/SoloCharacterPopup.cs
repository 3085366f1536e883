/*
 * Result popup for a character drawn from the gacha. Start reads the encoded GachaControl.already
 * and select values. A repeat draw shows the level-up text and adds one point each to minAtk and
 * hp through StatPlus; a new draw shows the new text. Both cases then fill the stat labels.
 * OnTweenComplete loads and places the character model, and OnOk chooses what closing leads to.
 */
using UnityEngine;

public class SoloCharacterPopup : MonoBehaviour {

	public static GameObject popup;

    public UILabel t_name;
    public UILabel t_level;
    public UILabel t_new;
    public UILabel t_bottomnew;
    public UILabel t_dmg;
    public UILabel t_hp;
    public UILabel t_evs;
    public UILabel t_cri;
    public UILabel t_cp;
    public UILabel t_combo;

    public GameObject character;
    public GameObject bt_free;

	void Start(){
		popup = gameObject;

        t_level.gameObject.SetActive(false);
        t_new.gameObject.SetActive(false);

        

        if (UserData.EnctoDecBool(GachaControl.already))
        {
            t_bottomnew.text = Localization.Get("characterlevelup");
            t_level.gameObject.SetActive(true);

            StatPlus();
        }
        else
        {
            t_bottomnew.text = Localization.Get("characternew");
            t_new.gameObject.SetActive(true);
        }
        
        // Runs after StatPlus, so a repeat draw shows stats that already include the +1.
        CharacterInfoSetting(UserData.EncToDecInt(GachaControl.select));
	}

    public void OnTweenComplete()
    {
        character = (GameObject)Instantiate(Resources.Load("Characters/Character" + Lock.Decrypt(GachaControl.select)));
        character.transform.parent = transform;
        // The model is parented to the popup, so this position is relative to it.
        character.transform.localPosition = new Vector3(0, -340, 0);
        character.layer = 10;
    }

    public void OnOk()
    {
        // When another character's play led here, the character screen re-selects its character
        // before this closes; in the Game scene OK loads Main instead of closing.
        if (MainManager.situ == HelpPopup.Situation.AnotherCharacterPlay)
        {
            CharacterPopup.popup.GetComponent<CharacterPopup>().selectCharacterScrolling.SelectCharacter();
            MainManager.situ = HelpPopup.Situation.None;
            Destroy(this.gameObject);
        }
        else  if (Application.loadedLevelName == "Game")
        {
            Application.LoadLevel("Main");
        }
        else
        {
            Destroy(this.gameObject);

        }
    }
    public void CharacterInfoSetting(int select)
    {
        t_name.text = Localization.Get("charname" + select);

        t_level.text = "LV." + UserData.UserLevelExpDemandExp(select)[0];
        // Each stat line shows the base value, then, in green NGUI colour markup, the bonus summed
        // from equipment, artifacts and the character's overcome data.
        t_dmg.text = UserData.GetMinAtk(select) + " - " + UserData.GetMaxAtk(select) + " [00ff00]" + "(+" + (UserData.equipItem.MinAtk(true) + Artifact.Atk() + UserData.charInfo[select].overcome.Atk(0)) + ")[-]";
        t_hp.text = UserData.GetHp(select) + " [00ff00]" + "(+" + (UserData.equipItem.Hp(true) + Artifact.Hp() + UserData.charInfo[select].overcome.Hp(0)) + ")[-]";
        // Rate stats are shown with one decimal and a percent sign.
        t_cri.text = UserData.GetCri(select).ToString("f1") + "%" + " [00ff00]" + "(+" + (UserData.equipItem.Cri(true) + Artifact.Cri() + UserData.charInfo[select].overcome.Cri(0))+ ")[-]";
        t_cp.text = UserData.GetCp(select).ToString("f1") + "%" + " [00ff00]" + "(+" + (UserData.equipItem.Cp(true) + Artifact.Cp() + UserData.charInfo[select].overcome.Cp(0)) + ")[-]";
        t_evs.text = UserData.GetEvs(select).ToString("f1") + "%" + " [00ff00]" + "(+" + (UserData.equipItem.Evs(true) + Artifact.Evs() + UserData.charInfo[select].overcome.Evs(0)) + ")[-]";

        t_combo.text = Localization.Get("characterskillname" + select);
    }

    private void StatPlus()
    {
        int select = UserData.EncToDecInt(GachaControl.select);

        // Values are stored encoded, so they are raised through EncPlus by reference, and the
        // whole charInfo array is then saved under the charInfo key.
        UserData.EncPlus(ref UserData.charInfo[select].minAtk, 1);
        UserData.EncPlus(ref UserData.charInfo[select].hp, 1);
        UserData.ClassDataSave(UserData.charInfo, "charInfo");
    }
}
