/*
 * Shows a modal message that pauses play: Start sets the time scale to zero and hides the
 * SkeletonAnimation objects it finds, and OnDestroy sets it back to one and reactivates those same
 * objects. The label shows either the Localization entry for the key or the raw text. The ad
 * button row appears only for the not-enough-gold key, when the default ad zone is ready and the
 * Main scene is loaded. Closing, or opening the shop, destroys the popup, and that triggers the
 * restore.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
public class MessagePopup : MonoBehaviour {
    public UILabel t_info;
    public GameObject buttonTable;

    SkeletonAnimation[] spineCharacter;
    private string m_Text;
    private bool m_Local;

	// Use this for initialization
	void Start () {
        Time.timeScale = 0;
        // FindObjectsOfType returns only active objects, so the array holds exactly the characters
        // hidden here and re-shown on destroy.
        spineCharacter = FindObjectsOfType<SkeletonAnimation>();
        for (int i = 0; i < spineCharacter.Length; i++)
        {
            spineCharacter[i].gameObject.SetActive(false);
        }
        
    }
	
    public void Init(string text, bool local = true)
    {
        m_Text = text;
        m_Local = local;

        t_info.text = "";

        if (local)
        {
            t_info.text = Localization.Get(text);
        }
        else
        {
            t_info.text = text;
        }

        //골드가 없을때 광고버튼
        if (text.Equals("notenoughgold") && Advertisement.IsReady("defaultZone") && 
            Application.loadedLevelName == "Main")
            buttonTable.SetActive(true);
        else
            buttonTable.SetActive(false);
    }

    /// <summary>
    /// Does the same as Init, but waits one frame first and calls MainManager.Refresh afterwards.
    /// </summary>
    IEnumerator Set(string text, bool local = true)
    {
        yield return null;

        m_Text = text;
        m_Local = local;

        t_info.text = "";

        if (local)
        {
            t_info.text = Localization.Get(text);
        }
        else
        {
            t_info.text = text;
        }

        //골드가 없을때 광고버튼
        if (text.Equals("notenoughgold") && Advertisement.IsReady("defaultZone") &&
            Application.loadedLevelName == "Main")
            buttonTable.SetActive(true);
        else
            buttonTable.SetActive(false);

        MainManager.Refresh();
    }

    public void OnWatchAD()
    {
        ADSManager.Situation = WatchAdSituationType.Gold;
        UnityAdsManager.Instance.Show("defaultZone", gameObject);
    }
    public void OnShop()
    {
        Common.PopupCreate("Popup_Shop");
        OnClose();
    }
    public void OnClose()
    {
        Destroy(gameObject);
    }
    void OnDestroy()
    {
        Time.timeScale = 1;
        for (int i = 0; i < spineCharacter.Length; i++)
        {
            spineCharacter[i].gameObject.SetActive(true);
        }
    }
}
