/*
 * Runs one gacha draw and its reveal: Start picks the prize at once, saving a character win before
 * any animation plays, and records the choice in product and select. The castle drops in and
 * shakes, then AnimationStart opens the doors and lights the scene. One second later, Gacha fades
 * in the won character or power stone. Three seconds after that, Reward opens the matching popup
 * and destroys this object. The click object appears after two seconds and lets Skip jump straight
 * to Reward. The result stays in the static select, already and GachaStonePopup fields.
 */
using UnityEngine;
using Spine;
using DG.Tweening;
using Spine.Unity;


public class GachaControl : MonoBehaviour
{
    /// <summary>
    /// Static and held encrypted, so the won character's index is still there after Reward destroys
    /// this object.
    /// </summary>
    public static string select = Lock.Encrypt("0");
    /// <summary>
    /// Set to Common.True when the drawn character was already owned, Common.False when it is new.
    /// </summary>
    public static string already = Lock.Encrypt("false");
    public static string gachaGold = Lock.Encrypt("500");

    /// <summary>
    /// Either "char" or "stone" once Start has run; Gacha and Reward branch on it.
    /// </summary>
    string product = "";
    // One generator for every draw: a fresh one, seeded by the clock, would give a reroll the same
    // outcome again.
    static System.Random ramdom = new System.Random();
    public GameObject castle, leftdoor, rightdoor, light, backlight;
    public tk2dSprite stone;
    GameObject character;
    public GameObject click;
    // Use this for initialization
    void Start()
    {
       

        IgaworksManager.AdbrixRetention("Gacha");
        IgaworksManager.AdbrixFirst("Gacha");

        click.SetActive(false);
        // The click object stays hidden until SkipOn runs two seconds from now.
        Invoke("SkipOn", 2f);

        SoundManager.PlaySFX("Gacha_intro");
        // Moves the castle to (0, 0, -0.2) over one second after a one-second delay; CastleShake
        // starts only when this tween completes.
        DOTween.To(() => castle.transform.position, pNewValue => castle.transform.position = pNewValue, new Vector3(0, 0, -0.2f), 1F).SetDelay(1f).SetEase(Ease.OutBounce).OnComplete(CastleShakeStart).Play();



        // The first and third draws (count 0 and 2) always give character 1 or 2: the unowned one
        // if exactly one is unowned, otherwise either at random, since integer Random.Range
        // excludes its upper bound 3.
        if (UserData.GachaCount == 0 || UserData.GachaCount == 2)
        {
            int index = 0;
            if (UserData.EnctoDecBool(UserData.charInfo[1].own) == false && UserData.EnctoDecBool(UserData.charInfo[2].own) == false)
            {
                index = Random.Range(1, 3);
            }
            else if (UserData.EnctoDecBool(UserData.charInfo[1].own) == false && UserData.EnctoDecBool(UserData.charInfo[2].own) == true)
            {
                index = 1;
            }
            else if (UserData.EnctoDecBool(UserData.charInfo[1].own) == true && UserData.EnctoDecBool(UserData.charInfo[2].own) == false)
            {
                index = 2;
            }
            else
            {
                index = Random.Range(1, 3);
            }
            Char(index);
        }

        else
        {
            // Once every character is owned and each has exp of at least 7865858, a power stone is
            // given directly, because Draw rerolls every such character.
            bool bAllOwn = true;
            bool bAllMax = false;

            for (int i = 0; i < UserData.charInfo.Length; i++)
            {
                if (UserData.EnctoDecBool(UserData.charInfo[i].own) == false)
                {
                    bAllOwn = false;
                    break;
                }
            }
            if (bAllOwn == true)
            {
                bAllMax = true;
                for (int i = 0; i < UserData.charInfo.Length; i++)
                {
                    if (UserData.EncToDecInt(UserData.charInfo[i].exp) < 7865858)
                    {
                        bAllMax = false;
                        break;
                    }

                }
            }
            if(bAllMax == true && bAllOwn == true)
            {
                PowerStone();
            }
            else
            Draw();
        }
        // Incremented after the choice, so the very first call sees 0.
        UserData.GachaCount++;
    }

    /// <summary>
    /// Weighted pick over gachaPB, where index 0 is the power stone and any index i above 0 is
    /// charInfo[i]. With weights 50, 30, 20 the sum is 100; a roll of 65 is not below 50 but is
    /// below 80, so index 1 is chosen.
    /// </summary>
    void Draw()
    {
        int sum = 0, get = 0, comp = 0;
        for (int i = 0; i < UserData.gachaPB.Length; i++)
        {
            sum = sum + UserData.EncToDecInt(UserData.gachaPB[i]);
        }
        get = ramdom.Next(0, sum);

        for (int i = 0; i < UserData.gachaPB.Length; i++)
        {
            comp = comp + UserData.EncToDecInt(UserData.gachaPB[i]);
            if (get < comp)
            {
                if (i == 0)
                {
                    PowerStone();
                }
                else
                {
                    // A character with exp at or above 7865858 is not given; Draw runs again with
                    // a new roll instead.
                    if (UserData.EncToDecInt(UserData.charInfo[i].exp) >= 7865858)
                    {
                        Draw();
                        break;
                    }
                    else
                    {
                        Char(i);
                    }
                }
                break;
            }
        }
    }

    void Char(int index)
    {
        if (UserData.EnctoDecBool(UserData.charInfo[index].own))
        {
            // A duplicate becomes exp: the third value returned by UserLevelExpDemandExp(index) is
            // added to the character's exp.
            UserData.EncPlus(ref UserData.charInfo[index].exp, UserData.UserLevelExpDemandExp(index)[2]);
            already = Common.True;
        }
        else
        {
            UserData.charInfo[index].own = Common.True;
            already = Common.False;
        }
        // Saved here, before any animation, so the win is kept even if the reveal is skipped.
        UserData.ClassDataSave<UserData.CharacterInfo[]>(UserData.charInfo, "charInfo");
        AchievementManager.SubmitCharacter();
        select = Lock.Encrypt("" + index);
        product = "char";
    }

    void PowerStone()
    {
        product = "stone";
        GachaStonePopup.Upgrade = GachaStonePopup.Path.Gacha;
        // Cleared first so only this draw's stone type is listed; r is 0 or 1, so exactly one type
        // is added.
        GachaStonePopup.type.Clear();
        int r = ramdom.Next(0, 2);
        
        if (r == 0)
        {
            GachaStonePopup.type.Add(GachaStonePopup.Type.MINATK);
        }
        else if (r == 1)
        {
            GachaStonePopup.type.Add(GachaStonePopup.Type.HP);
        }
    }

    void CastleShakeStart()
    {
        GetComponent<Animation>().Play("CastleShake");
    }

    void AnimationStart()
    {
        SoundManager.PlaySFX("Gacha", false, 0.7f);

        // Both doors shrink to 0.3 of their width between 0.3 and 0.9 seconds; the light turns on
        // at 0.8 and the prize appears at 1 second.
        DOTween.To(() => Vector3.one, pNewValue => leftdoor.transform.localScale = pNewValue, new Vector3(0.3f, 1, 1), 0.6F).SetDelay(0.3f).SetEase(Ease.InExpo).Play();
        DOTween.To(() => Vector3.one, pNewValue => rightdoor.transform.localScale = pNewValue, new Vector3(0.3f, 1, 1), 0.6F).SetDelay(0.3f).SetEase(Ease.InExpo).Play();


        Invoke("Light",0.8f);
        DOTween.To(() => Color.white, pNewValue => backlight.GetComponent<tk2dSprite>().color = pNewValue, new Color(1,1,1,0), 0.5f).SetEase(Ease.Linear).SetDelay(0.5f).Play();

        Invoke("Gacha", 1f);
    }

    void Light()
    {
        light.SetActive(true);
    }

    void Gacha()
    {
        MainManager.ButtonSwitch = true;
        if (product == "char")
        {
            character = Instantiate(Resources.Load<GameObject>("Characters/Character"+ Lock.Decrypt(select)));
            character.transform.parent = transform;
            character.transform.localPosition = new Vector3(0, -149, -0.3f);
            character.layer = 10;
            // Each skeleton slot's alpha goes from 0 to 1 over one second, so the whole character
            // fades in.
            Skeleton skeleton = character.GetComponent<SkeletonAnimation>().skeleton;
            foreach (Slot slot in skeleton.Slots)
            {
                DOTween.To(() => 0, x => slot.A = x, 1, 1f).SetEase(Ease.Linear).Play();
            }
        }
        else if (product == "stone")
        {
            stone.gameObject.SetActive(true);
            DOTween.To(() => new Color(1, 1, 1, 0), pNewValue => stone.color = pNewValue, Color.white, 1f).SetEase(Ease.Linear).Play();
        }
        
        Instantiate(Resources.Load<GameObject>("Effects/_eff/Fanfare"));
        // Leaves three seconds for the reveal before the popup.
        Invoke("Reward", 3f);
    }

    void Reward()
    {
        click.SetActive(false);
        SoundManager.PlaySFX("GetGacha", false, 0f);
        if (product == "char")
            Common.PopupCreate("Popup_SoloCharacter");
        else if (product == "stone")
            Common.PopupCreate("Popup_GachaStone");
        Destroy(gameObject);
    }

    void SkipOn()
    {
        click.SetActive(true);
    }

    public void Skip()
    {
        SoundManager.StopSFX();
        MainManager.ButtonSwitch = true;
        // Cancelling the pending Reward keeps it from running a second time after this direct
        // call.
        CancelInvoke("Reward");
        Reward();
    }
}
