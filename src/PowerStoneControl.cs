/*
 * Drives a collectible stone. When re-enabled it pops upward. GetTweenPlay flies it to a fixed
 * point, then it plays a sound, adds its amount to the equipped item's minAtk, saves, and opens a
 * treasure popup. Chapter and amount are kept encrypted.
 */
using DG.Tweening;
using UnityEngine;

public class PowerStoneControl : MonoBehaviour
{
    private string currentChapter;
    public int CurrentChapter
    {
        get
        {
            return UserData.EncToDecInt(currentChapter);
        }
        set
        {
            currentChapter = Lock.Encrypt(""+value);
        }
    }
    private bool onlyOne = false;
    private string amount = Lock.Encrypt("0");
    /// <summary>
    /// The getter returns the stored encrypted string as is, while the setter expects plain text
    /// and encrypts it.
    /// </summary>
    public string Amount
    {
        get
        {
            return amount;
        }
        set
        {
            amount = Lock.Encrypt(value);
        }
    }
    private Vector3 arrivedPos = new Vector3(0f, 0.53f, 0f);

    void OnEnable()
    {
        // The first enable only sets the flag. Every later enable adds a random push, with x from
        // -40 to 9 and y from 150 to 199, because integer Random.Range excludes its maximum.
        if (onlyOne)
            this.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-40, 10), Random.Range(150, 200)));
        else
            onlyOne = !onlyOne;
    }

    public void GetTweenPlay()
    {
        // Kinematic so physics forces don't fight the tween's position writes.
        this.GetComponent<Rigidbody2D>().isKinematic = true;
        // Moves linearly in world space to arrivedPos over one second, then calls TweenComplete.
        DOTween.To(() => this.transform.position, (value) => this.transform.position = value, this.arrivedPos, 1).SetEase(Ease.Linear).OnComplete(() => TweenComplete()).Play();
    }

    private void Reward()
    {
        int amount = UserData.EncToDecInt(this.amount);
        // Decrypted amount is added to minAtk, then the character re-initialises and the item is
        // saved.
        UserData.EncPlus(ref UserData.equipItem.minAtk, amount);

        GameManager.instance.character.Init();
        UserData.ClassDataSave(UserData.equipItem, "equipItem");
    }

    private void TweenComplete()
    {
        SoundManager.PlaySFX("GameClear");
        this.Reward();

        GameObject popup = Common.PopupCreate("Popup_Treasure");
        popup.GetComponent<TreasurePopup>().Init(this.gameObject, 0, CurrentChapter, "powerstone", UserData.EncToDecInt(amount));
    }
}
