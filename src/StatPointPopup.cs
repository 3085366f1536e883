/*
 * Shows a level-up popup that offers three stat choices and applies the chosen one to a
 * character's saved stats. Start picks the character, draws three distinct stats, may raise their
 * multipliers, and fills each button with the gain it would give. On the tutorial path the stats
 * are fixed, and the player steps through text with OnTuto before the buttons are enabled. A
 * button handler calls StatUp, which adds the multiplier times the static level-up count to the
 * stored stat. End then resets that count, saves, and closes the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class StatPointPopup : MonoBehaviour {

    /// <summary>
    /// Start sets this to the popup's object, so other code can tell whether the popup is open.
    /// </summary>
    public static GameObject popup;
    /// <summary>
    /// Percent chance, for each of two rolls, that one drawn stat's multiplier rises by 1.
    /// </summary>
    const int s_BonusStatProbability = 30;
    const string s_StatLabelName = "T_Stat";
    const string s_StatBandName = "SP_StatBand";
    const string s_StatAmountLabelName = "T_StatAmount";
    const string s_BonusStatSpriteName = "Paper_3";
    public GameObject[] buttons;
    public GameObject sp_tuto;
    public UILabel t_text;
    public GameObject sp_touch;
    /// <summary>
    /// Encrypted count of levels gained, read as an int. Both the preview and the applied gain
    /// multiply by it, and End resets it to an encrypted 1.
    /// </summary>
    public static string levelupCount = Lock.Encrypt("1");
    int m_TutoCount = 0;
    int m_Character = 0;
    List<Stat> m_Stat = new List<Stat>();
    /// <summary>
    /// Encrypted multiplier per button slot, starting at 1. Its index matches m_Stat and buttons.
    /// </summary>
    string[] m_StatRatio = new string[3];
    float m_StartButtonPosX = 800.0f;

    // Use this for initialization
    void Start () {
        popup = gameObject;

        // Hides the battle HUD while the popup is open, and StatUp shows it again. GameUIOnOff
        // dereferences GameManager.instance directly.
        GameUIOnOff(false);

        //초기화
        for (int i = 0; i < buttons.Length; ++i)
        {
            buttons[i].transform.localScale = Vector3.zero;
        }
        for (int i = 0; i < m_StatRatio.Length; ++i)
        {
            m_StatRatio[i] = Lock.Encrypt("1");
        }
        sp_tuto.SetActive(false);

        // While the solo character popup exists, the character comes from the gacha selection
        // instead of the user's selected character.
        if (SoloCharacterPopup.popup)
        {
            m_Character = UserData.EncToDecInt(GachaControl.select);
        }
        else
        {
            m_Character = UserData.SelectCharacter;
        }

        UserData.CharacterInfo charInfo = UserData.charInfo[m_Character];

        // A stat already at these thresholds is kept out of the draw.
        bool cri = UserData.GetCri(m_Character) >= 100;
        bool evs = UserData.GetEvs(m_Character) >= 66;

        if (UserData.LevelTutoClear)
        {
            //스탯 뽑아오기
            for (int i = 0; i < 3; ++i)
            {
                Stat n = Stat.minatk;
                // Range(0, 8) returns 0 to 7. Results 6 and 7 are redrawn among the first three
                // enum values, which raises each of those to 1/8 + 2/8 × 1/3 = 5/24, against 1/8
                // for values 3 to 5.
                int randomStat = Random.Range(0, 8);
                if (randomStat > 5)
                {
                    n = (Stat)Random.Range(0, 3);
                }
                else n = (Stat)randomStat;

                // A capped or already-chosen stat decrements i so the same slot is drawn again.
                // The loop ends only after three distinct allowed stats.
                if (cri && n == Stat.cri) i--;
                else if (evs && n == Stat.evs) i--;
                else if (!m_Stat.Contains(n))
                {
                    m_Stat.Add(n);
                }
                else i--;
            }

            //확률따라 스탯 배율 증폭
            for (int i = 0; i < 2; ++i)
            {
                if (Random.Range(0, 100) < s_BonusStatProbability)
                {
                    int index = Random.Range(0, m_Stat.Count);
                    m_StatRatio[index] = UserData.EncPlus(m_StatRatio[index], 1);
                }
            }
        }
        else
        {
            // The tutorial uses fixed choices and gives the hp slot a multiplier of 2.
            m_Stat.Add(Stat.minatk);
            m_Stat.Add(Stat.maxatk);
            m_Stat.Add(Stat.hp);
            m_StatRatio[2] = UserData.EncPlus(m_StatRatio[2], 1);
        }

        int levelup = UserData.EncToDecInt(levelupCount);

        //각스탯별 값, 배율 부가
        for (int i = 0, j = buttons.Length; i < j; ++i)
        {
            // For example, a multiplier of 2 with a levelupCount of 3 gives 6 raw points.
            int ratio = UserData.EncToDecInt(m_StatRatio[i]) * levelup;
            //스탯이름
            buttons[i].transform.Find(s_StatLabelName).GetComponent<UILabel>().text = Localization.Get(m_Stat[i].ToString());

            // Each label shows the derived stat at base plus ratio minus the derived stat at base.
            // That is the effective gain, not the raw points. Percent stats are shown to one
            // decimal.
            if (m_Stat[i] == Stat.minatk)
            {
                buttons[i].transform.Find(s_StatAmountLabelName).GetComponent<UILabel>().text = "+" + (UserData.GetMinAtk(m_Character,(charInfo.MinAtk(false) + ratio)) - UserData.GetMinAtk(m_Character,charInfo.MinAtk(false)));
            }
            else if (m_Stat[i] == Stat.maxatk)
            {
                buttons[i].transform.Find(s_StatAmountLabelName).GetComponent<UILabel>().text = "+" + (UserData.GetMaxAtk(m_Character,charInfo.MaxAtk() + ratio) - UserData.GetMaxAtk(m_Character,charInfo.MaxAtk()));
            }
            else if (m_Stat[i] == Stat.hp)
            {
                buttons[i].transform.Find(s_StatAmountLabelName).GetComponent<UILabel>().text = "+" + (UserData.GetHp(m_Character,(charInfo.Hp(false) + ratio)) - UserData.GetHp(m_Character,charInfo.Hp(false)));
            }
            else if (m_Stat[i] == Stat.cri)
            {
                buttons[i].transform.Find(s_StatAmountLabelName).GetComponent<UILabel>().text = "+" + (UserData.GetCri(m_Character,(charInfo.Cri(false) + ratio)) - UserData.GetCri(m_Character,charInfo.Cri(false))).ToString("f1") + "%";
            }
            else if (m_Stat[i] == Stat.cp)
            {
                buttons[i].transform.Find(s_StatAmountLabelName).GetComponent<UILabel>().text = "+" + (UserData.GetCp(m_Character,(charInfo.Cp(false) + ratio)) - UserData.GetCp(m_Character,charInfo.Cp(false))).ToString("f1") + "%";
            }
            else if (m_Stat[i] == Stat.evs)
            {
                buttons[i].transform.Find(s_StatAmountLabelName).GetComponent<UILabel>().text = "+" + (UserData.GetEvs(m_Character,(charInfo.Evs(false) + ratio)) - UserData.GetEvs(m_Character,charInfo.Evs(false))).ToString("f1") + "%";
            }
        }
    
        // 배율 올라간놈 확인
        for (int i = 0, j = m_StatRatio.Length; i < j; ++i)
        {
            // Slots whose multiplier ended above 1 get the bonus band sprite.
            if(UserData.EncToDecInt(m_StatRatio[i]) > 1)
            {
                // 이미지 변경
                buttons[i].transform.Find(s_StatBandName).GetComponent<UISprite>().spriteName =s_BonusStatSpriteName;
            }
        }
        // Called directly so the tutorial overlay appears as soon as the popup opens.
        OnTweenComplete();

        // Turns the user stat toggle on if it is off.
        if (GameManager.instance != null)
        {
            if (!GameManager.instance.tg_UserStat.value)
            {
                GameManager.instance.tg_UserStat.Set(true, true);
            }
        }
    }
    void GameUIOnOff(bool on)
    {
        for (int i = 0; i < GameManager.instance.skilleff.Length; ++i)
        {
            GameManager.instance.skilleff[i].gameObject.SetActive(on);
        }
        GameManager.instance.pl_bottom.SetActive(on);
        GameManager.instance.keyBoards.gameObject.SetActive(on);

        GameManager.instance.barBackGound.SetActive(on);
        GameManager.instance.bar.gameObject.SetActive(on);
    }
    /// <summary>
    /// Grows each button from zero to full size over 0.2 s, each starting 0.1 s after the one
    /// before. When the last tween finishes, it runs OnTweenComplete.
    /// </summary>
    IEnumerator ButtonTweenEvent()
    {
        DOTween.To(() => Vector3.zero, x => buttons[0].transform.localScale = x, Vector3.one, 0.2f).SetEase(Ease.InQuad).Play();
        yield return new WaitForSeconds(0.1f);

        DOTween.To(() => Vector3.zero, x => buttons[1].transform.localScale = x, Vector3.one, 0.2f).SetEase(Ease.InQuad).Play();
        yield return new WaitForSeconds(0.1f);

        DOTween.To(() => Vector3.zero, x => buttons[2].transform.localScale = x, Vector3.one, 0.2f).SetEase(Ease.InQuad).OnComplete(OnTweenComplete).Play();
        yield return null;
    }
    public void OnTweenComplete()
    {
        // Until the tutorial is cleared, the buttons stay disabled and the first tutorial text is
        // shown. OnTuto enables them again at step 2.
        if (!UserData.LevelTutoClear)
        {
            //버튼함수들 비활성화
            for (int i = 0, j = buttons.Length; i < j; ++i)
            {
                buttons[i].GetComponent<UIButton>().enabled = false;
            }
            sp_tuto.SetActive(true);
            t_text.text = Localization.Get("leveltuto" + m_TutoCount);
            sp_touch.transform.localPosition = new Vector3(223, -62, 0);
        }
    }

    public void OnStatButton_0()
    {
        StatUp(m_Stat[0], 0);
    }
    public void OnStatButton_1()
    {
        StatUp(m_Stat[1], 1);
    }
    public void OnStatButton_2()
    {
        StatUp(m_Stat[2], 2);
    }
    /// <summary>
    /// Adds the multiplier times levelupCount to the chosen character's stored stat. It also picks
    /// the HUD label where the stat animation plays, and hp leaves that label null.
    /// </summary>
    void StatUp(Stat stat, int buttonNumber)
    {
        int levelup = UserData.EncToDecInt(levelupCount);
        Transform pos = null;
        int value = UserData.EncToDecInt(m_StatRatio[buttonNumber]) * levelup;

        if (stat == Stat.minatk)
        {
            UserData.EncPlus(ref UserData.charInfo[m_Character].minAtk, value);
            pos = GameManager.instance.character.t_atk.transform;
        }
        else if (stat == Stat.maxatk)
        {
            UserData.EncPlus(ref UserData.charInfo[m_Character].maxAtk, value);
            pos = GameManager.instance.character.t_atk.transform;
        }
        else if (stat == Stat.hp)
        {

            // Stores the playing character's max hp before the increase so it can react to the
            // change; a drawn character's hp leaves it unchanged.
            if (GameManager.instance)
            {
                GameManager.instance.character.agoMaxHP = UserData.GetHp();
            }

            UserData.EncPlus(ref UserData.charInfo[m_Character].hp, value);
        }
        else if (stat == Stat.cri)
        {
            UserData.EncPlus(ref UserData.charInfo[m_Character].cri, value);
            pos = GameManager.instance.character.t_critical.transform;
        }
        else if (stat == Stat.cp)
        {
            UserData.EncPlus(ref UserData.charInfo[m_Character].cp, value);
            pos = GameManager.instance.character.t_criticalpower.transform;
        }
        else if (stat == Stat.evs)
        {
            UserData.EncPlus(ref UserData.charInfo[m_Character].evs, value);
            pos = GameManager.instance.character.t_evasion.transform;
        }

        End(pos);
        GameUIOnOff(true);
    }

    /// <summary>
    /// Ends the level-up, whether the popup was opened in game or from the solo character popup.
    /// </summary>
    void End(Transform pos)
    {
        // Resetting here makes the next level-up count from a single level.
        levelupCount = Lock.Encrypt("1");
        SoundManager.PlaySFX("StatSound");
        UserData.LevelTutoClear = true;
        // Saves all character info, including the stat just raised.
        UserData.ClassDataSave(UserData.charInfo, "charInfo");

        // In game, plays the stat animation at pos and resumes the result flow's CharacterRun
        // coroutine. Otherwise it also destroys the solo character popup.
        if (!SoloCharacterPopup.popup)
        {
            UserData.LevelTutoClear = true;
            GameManager.instance.StatAnimation(pos);
            GameManager.gameResultSystem.StartCoroutine("CharacterRun");
            Destroy(gameObject);
        }
        else
        {
            Destroy(SoloCharacterPopup.popup);
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Moves the tutorial one step forward and shows that step's text.
    /// </summary>
    public void OnTuto()
    {
        ++m_TutoCount;
        t_text.text = Localization.Get("leveltuto" + m_TutoCount);
        sp_tuto.GetComponent<Collider>().enabled = false;
        sp_touch.SetActive(false);
        // The hint and the overlay collider stay off for one second, so taps during that second
        // don't skip a further step.
        Invoke("TutoTouchEnable", 1.0f);

        // At step 2 the hint moves over the stat buttons, and the buttons become clickable.
        if (m_TutoCount == 2)
        {
            sp_touch.transform.localPosition = new Vector3(80, -377, 0);
            //버튼함수들 활성
            for (int i = 0, j = buttons.Length; i < j; ++i)
            {
                buttons[i].GetComponent<UIButton>().enabled = true;
            }
        }

    }
    void TutoTouchEnable()
    {
        sp_touch.SetActive(true);

        // From step 2 on, the overlay collider stays off so taps reach the stat buttons.
        if (m_TutoCount != 2)
        {
            sp_tuto.GetComponent<Collider>().enabled = true;
        }
    }
}
