/*
 * Raid clear popup. Init writes the clear text and grants gold based on which raid was cleared;
 * OnYes resets MainManager.situ and closes the popup.
 */
using UnityEngine;

public class RaidSuccessPopup : MonoBehaviour {

    public UILabel t_head;
    public UILabel t_info;
    public UILabel t_info2;

    public GameObject bt_ok;

    void Start()
    {
        bt_ok.SetActive(false);
        // The OK button appears after 1.5 seconds; Invoke finds Button by name, so renaming it
        // breaks this.
        Invoke("Button", 1.5f);
    }
    void Button()
    {
        bt_ok.SetActive(true);
    }

	public void Init()
	{
		t_head.text = Localization.Get("endRaidClearheader");
		t_info.text = Localization.Get("end" + MainManager.situ + "info1");
		t_info2.text = Localization.Get("endRaidClearinfo2");

        int addGold = 0;

        // Raid 1 pays 500, raids 2 and 3 pay 1500 and any other situation 0; the amount replaces
        // ## in the text.
        if (MainManager.situ == HelpPopup.Situation.Raid1Clear)
        {
            addGold = 500;
        }
        else if (MainManager.situ == HelpPopup.Situation.Raid2Clear)
        {
            addGold = 1500;
        }
        else if (MainManager.situ == HelpPopup.Situation.Raid3Clear)
        {
            addGold = 1500;
        }

        t_info2.text = t_info2.text.Replace("##", addGold + "");
        UserData.UserGold += addGold;
		MainManager.Refresh();
	}

	public void OnYes(){

		MainManager.situ = HelpPopup.Situation.None;
		Destroy(this.gameObject);
	}

}
