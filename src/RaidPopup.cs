/*
 * Raid entry popup that shows the chosen raid's name, dragon piece progress and remaining tickets,
 * and spends one ticket to start a raid battle. Both methods branch on RaidMapControl.SelectRaid,
 * which picks the localization key and which of the three ticket counters is read and spent.
 * Before it loads the Game scene, starting sets RaidData.RaidBattle and MainManager.ButtonSwitch.
 */
using UnityEngine;

public class RaidPopup : MonoBehaviour {

    public UILabel t_start;
    public UILabel t_info;
    public UILabel t_head;
    public UILabel t_piece;
    public UISprite fs_piece;
    public UISprite sp_sprite;
    public GameObject character;

    void Start()
    {
        t_head.text = Localization.Get("raidlongname" + RaidMapControl.SelectRaid);

        float max = 0;

        // Whether character 16 is owned sets the piece target: 30 if not, 180 if so. When it is
        // owned, reward art chosen by LegendSword replaces the character model.
        if (!UserData.EnctoDecBool(UserData.charInfo[16].own))
        {
            t_info.text = Localization.Get("raininfo1");
            max = 30;
        }
        else
        {
            max = 180;

            if (!UserData.LegendSword)
            {
                t_info.text = Localization.Get("raininfo2");
                sp_sprite.spriteName = "legenddragonsword";
            }
            else
            {
                t_info.text = Localization.Get("raininfo3");
                sp_sprite.spriteName = "Sack";
            }
            Destroy(character);
            sp_sprite.enabled = true;
        }

        t_piece.text = Localization.Get("dragonpiece") + "\n" + UserData.RaidDragonPiece + " / " + max;
        // max is a float, so this is float division, e.g. 15 pieces of 30 fill half the bar.
        fs_piece.fillAmount = UserData.RaidDragonPiece / max;

        // Each raid shows its own ticket counter against a fixed limit of 3; a SelectRaid outside
        // 1 to 3 leaves the start label unchanged.
        if (RaidMapControl.SelectRaid == 1)
        {
            t_start.text = Localization.Get("gamestart") + " (" + UserData.RaidTicket + "/3)";
        }
        else if (RaidMapControl.SelectRaid == 2)
        {
            t_start.text = Localization.Get("gamestart") + " (" + UserData.RaidTicket1 + "/3)";
        }
        else if (RaidMapControl.SelectRaid == 3)
        {
            t_start.text = Localization.Get("gamestart") + " (" + UserData.RaidTicket2 + "/3)";
        }
    }


    public void OnStart()
    {
        if (RaidMapControl.SelectRaid == 1)
        {
            // A ticket is spent only when one is left; with none, a ticketneed message popup opens
            // and nothing else changes.
            if (UserData.RaidTicket > 0)
            {
                RaidData.RaidBattle = true;
                MainManager.ButtonSwitch = true;
                UserData.RaidTicket--;
                Application.LoadLevel("Game");
            }else{
                GameObject ticketneedPopup = Common.PopupCreate("Popup_Message");
                ticketneedPopup.GetComponent<MessagePopup>().Init("ticketneed", true);
            }
        }
        else if (RaidMapControl.SelectRaid == 2)
        {
            if (UserData.RaidTicket1 > 0)
            {
                RaidData.RaidBattle = true;
                MainManager.ButtonSwitch = true;
                UserData.RaidTicket1--;
                Application.LoadLevel("Game");
            }else{
                GameObject ticketneedPopup = Common.PopupCreate("Popup_Message");
                ticketneedPopup.GetComponent<MessagePopup>().Init("ticketneed", true);
            }
        }
        else if (RaidMapControl.SelectRaid == 3)
        {
            if (UserData.RaidTicket2 > 0)
            {
                RaidData.RaidBattle = true;
                MainManager.ButtonSwitch = true;
                UserData.RaidTicket2--;
                Application.LoadLevel("Game");
            }else{
                GameObject ticketneedPopup = Common.PopupCreate("Popup_Message");
                ticketneedPopup.GetComponent<MessagePopup>().Init("ticketneed", true);
            }
        }
        
    }
    public void OnClose()
    {
        Destroy(this.gameObject);
    }
}
