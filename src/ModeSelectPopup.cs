/*
 * Handles the mode choice buttons. Each acts only while MainManager.ButtonSwitch is true and
 * clears it before opening the scenario map or the raid map, so repeated presses are ignored.
 */
using UnityEngine;

public class ModeSelectPopup : MonoBehaviour{
    
    public void OnScenario()
    {
        if (MainManager.ButtonSwitch == true)
        {
            MainManager.ButtonSwitch = false;
            MainManager.MapShow(true,true);
            Destroy(gameObject);
        }
    }

    public void OnRaid()
    {
        if (MainManager.ButtonSwitch == true)
        {
            // Raid needs at least one artifact. Otherwise a localized warning popup opens, and
            // this popup and the switch stay as they are.
            if (UserData.ArtifactCount > 0)
            {
                MainManager.ButtonSwitch = false;
                
                GameObject popup = Common.PopupCreate("Popup_RaidMap");

                popup.GetComponent<RaidMapControl>().ChapterPoint();

                Destroy(gameObject);
            }
            else
            {
                GameObject temp = Common.PopupCreate("Popup_Message");
                temp.GetComponent<MessagePopup>().Init("raidwarning");
            }
        }
    }

    public void OnPanel()
    {
        Destroy(gameObject);
    }
}
