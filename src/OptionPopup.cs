/*
 * Settings popup that pauses play while open and saves each choice straight into UserData. Start
 * fills the controls from stored values: language, flags, music and sound in the Main scene, and
 * the Auto switch in the Game scene. It then sets Time.timeScale to 0. Each toggle or list
 * callback saves one setting as it changes. OnQuit, OnResume and OnClose set the time scale back
 * to 1 before leaving. The popup-list path and the flag-toggle path for language share the same
 * early return, save and Localization update.
 */
using UnityEngine;

public class OptionPopup : MonoBehaviour {

	/// <summary>
	/// Set to this popup's object in Start so other code can reach the open instance.
	/// </summary>
	public static GameObject popup;

    public UIToggle[] tg_national_flag;

    public UIToggle tg_bgm;
	public UIToggle tg_sfx;
    public UIPopupList popupList_Language;
    public GameObject bt_tutorial;
    public GameObject bt_restore;
    public GameObject bt_save;
    public GameObject bt_load;
    public GameObject nationalFlag;

    public UIToggle tg_Auto;

    /// <summary>
    /// Last language picked by OnPopupList or LanguageChange, compared with UserData.Language to
    /// skip a save when nothing changed.
    /// </summary>
    SystemLanguage language;

	void Start(){
		SoundManager.StopSFX ();

		popup = gameObject;

		if (Application.loadedLevelName == "Main") {
			nationalFlag.transform.localScale = Vector3.one*0.8f;
			
			// Swaps the places of the first two flag toggles; selection below still goes by array
			// index, so index 0 stays Korean and index 1 English wherever they sit on screen.
			Vector3 temp = tg_national_flag[0].transform.localPosition;
			tg_national_flag[0].transform.localPosition = tg_national_flag[1].transform.localPosition;
            tg_national_flag[1].transform.localPosition = temp;

            // Turns on the flag whose index matches the stored language; a language outside these
            // eleven leaves every flag off.
            if (UserData.Language == SystemLanguage.Korean)
                tg_national_flag[0].value = true;
            else if (UserData.Language == SystemLanguage.English)
                tg_national_flag[1].value = true;
            else if (UserData.Language == SystemLanguage.Japanese)
                tg_national_flag[2].value = true;
            else if (UserData.Language == SystemLanguage.Chinese)
                tg_national_flag[3].value = true;
            else if (UserData.Language == SystemLanguage.Spanish)
                tg_national_flag[4].value = true;
            else if (UserData.Language == SystemLanguage.Indonesian)
                tg_national_flag[5].value = true;
            else if (UserData.Language == SystemLanguage.Thai)
                tg_national_flag[6].value = true;
            else if (UserData.Language == SystemLanguage.Vietnamese)
                tg_national_flag[7].value = true;
            else if (UserData.Language == SystemLanguage.Portuguese)
                tg_national_flag[8].value = true;
            else if (UserData.Language == SystemLanguage.Russian)
                tg_national_flag[9].value = true;
            else if (UserData.Language == SystemLanguage.German)
                tg_national_flag[10].value = true;
            

			// Shows the language in capitals, e.g. Korean as KOREAN; OnPopupList turns that form
			// back into the enum name.
			popupList_Language.value = UserData.Language.ToString().ToUpper();
			
			tg_bgm.value = UserData.BGM;
			tg_sfx.value = UserData.SFX;
		}

        if (Application.loadedLevelName == "Game")
        {
            tg_Auto.value = UserData.Auto;
            tg_Auto.GetComponentInChildren<UILabel>().text = UserData.Auto ? "ON" : "OFF";
            
            // The Auto toggle only responds when UserData.InAppAuto is set.
            tg_Auto.enabled = UserData.InAppAuto;
        }
        // Pauses time in every scene; each exit path below must restore timeScale to 1 or the
        // scene stays frozen.
        Time.timeScale = 0;
        
	}

    public void OnAuto(bool toggle)
    {
        tg_Auto.GetComponentInChildren<UILabel>().text = toggle ? "ON" : "OFF";
        UserData.Auto = toggle;
        // Also sets the in-game Auto toggle so both controls show the same state.
        GameManager.instance.tg_auto.value = toggle;
    }

    public void Save()
    {
        CloudManager.Instance.Save();
    }
    public void Load()
    {
        CloudManager.Instance.Load();
    }

	public void OnBGM(GameObject bt){
		bool on = bt.GetComponent<UIToggle> ().value;

        bt.GetComponentInChildren<UILabel>().text = on ? "ON" : "OFF";

		UserData.BGM = on;
		UserData.MusicSave ();
	}

	public void OnSFX(GameObject bt){
		bool on = bt.GetComponent<UIToggle> ().value;
		UserData.SFX = on;

		bt.GetComponentInChildren<UILabel>().text = on ? "ON" : "OFF";

		UserData.MusicSave ();
	}

	public void OnQuit(){
        Time.timeScale = 1;
        Application.LoadLevel("Main");
        GoogleAdsManager.Instance.Show();
	}

	public void OnResume(){
        Time.timeScale = 1;
        Destroy(this.gameObject);
	}

	public void OnClose(){
        Time.timeScale = 1;
        Destroy(this.gameObject);
	}

    public void Restore()
    {
        // The loading popup is stored in MainManager.loadingPopup, where other code can reach it,
        // before the store restore starts.
        MainManager.loadingPopup = Common.PopupCreate("Popup_Loading");
        ShopManager.Instance.Restore();
    }

    public void OnTutorial()
    {
        Common.PopupCreate("Popup_OptionTuto");
    }

    public void OnPopupList(UIPopupList popupList)
    {
        // Rebuilds the enum name from the capitalised list text by keeping the first letter and
        // lower-casing the rest, e.g. KOREAN gives K + orean = Korean, which Enum.Parse then
        // matches.
        string firstText = popupList.value.Remove(1, popupList.value.Length - 1);
        string lastText = popupList.value.Remove(0, 1);
        lastText = lastText.ToLower();

        string finalText = firstText + lastText;
        language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), finalText);

        // Choosing the current language again saves nothing and leaves Localization as it is.
        if (language == UserData.Language)
            return;

        UserData.LanguageSave(language);

        Localization.language = language.ToString();
    }

    public void LanguageChange(GameObject control) {
        // Maps the toggle object's name to a language; any unlisted name, the English toggle
        // included, falls through to English.
        if      (control.name == "TG_Korea")        language = SystemLanguage.Korean;
        else if (control.name == "TG_Japan")        language = SystemLanguage.Japanese;
        else if (control.name == "TG_China")        language = SystemLanguage.Chinese;
        else if (control.name == "TG_Spain")        language = SystemLanguage.Spanish;
        else if (control.name == "TG_Indonesia")    language = SystemLanguage.Indonesian;
        else if (control.name == "TG_Thailand")     language = SystemLanguage.Thai;
        else if (control.name == "TG_Vietnam")      language = SystemLanguage.Vietnamese;
        else if (control.name == "TG_Portugal")     language = SystemLanguage.Portuguese;
        else if (control.name == "TG_Russia")       language = SystemLanguage.Russian;
        else if (control.name == "TG_Germany")      language = SystemLanguage.German;
        else language = SystemLanguage.English;

        if (language == UserData.Language)
            return;

        UserData.LanguageSave(language);

        Localization.language = language.ToString();
    }

}
