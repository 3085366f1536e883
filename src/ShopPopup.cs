/*
 * In-app shop popup with a gold tab and an item tab. Each option callback records the chosen
 * product in m_SelectProduct and fills the info text. OnPurchase sends that product's name to
 * ShopManager. MainManager.ButtonSwitch acts as a one-shot guard: Start sets it true, and
 * OnPurchase clears it before buying, so further taps do nothing until other code sets it again.
 */
using UnityEngine;
public class ShopPopup : MonoBehaviour {

	public static GameObject popup;

    public UITable goldTable;

    public UIToggle tg_Gold_0;
    public UIToggle tg_Gold_1;
    public UIToggle tg_Gold_2;

    public UIButton tg_Exp;
    public UIButton tg_Equip;
    public UIButton tg_BloodSteal;

    public UILabel t_GoldInfo;
    public UILabel t_ItemInfo;
    public UILabel t_ItemTitle;

    /// <summary>
    /// Product that OnPurchase buys; None makes a purchase tap do nothing.
    /// </summary>
    InAppPurchaseType m_SelectProduct;

	void Start(){
		popup = gameObject;

        MainManager.ButtonSwitch = true;
	}

    public void OnItemTab(bool toggle)
    {
        ItemTabInit(toggle);
    }

    public void OnGoldTab(bool toggle)
    {
        if (toggle)
        {
            // Clears the other gold toggles, turns on the first and calls OnGold_0 directly, so
            // the text and product are set even if that toggle was already on.
            tg_Gold_1.Set(false, false);
            tg_Gold_2.Set(false, false);
            tg_Gold_0.value = true;
            OnGold_0(true);
        } 
    }

    void ItemTabInit(bool toggle)
    {
        if (toggle)
        {
            // Bonuses already bought get disabled buttons; the first still-enabled one, in the
            // order Equip, Exp, BloodSteal, is selected.
            tg_Equip.isEnabled = !UserData.inapplist.EquipBonus;
            tg_Exp.isEnabled = !UserData.inapplist.ExpBonus;
            tg_BloodSteal.isEnabled = !UserData.inapplist.BloodStealBonus;

            if (tg_Equip.isEnabled) tg_Equip.GetComponent<UIToggle>().value = true;
            else if (tg_Exp.isEnabled) tg_Exp.GetComponent<UIToggle>().value = true;
            else if (tg_BloodSteal.isEnabled) tg_BloodSteal.GetComponent<UIToggle>().value = true;
            else
            {
                // When all three are bought, the Exp text is shown but the product is None, so
                // OnPurchase does nothing.
                t_ItemTitle.text = Localization.Get("inappExp");
                t_ItemInfo.text = Localization.Get("inappExpinfo1");
                m_SelectProduct = InAppPurchaseType.None;
            }
        }
    }

    public void OnGold_0(bool state)
    {
        if (state)
        {
            m_SelectProduct = InAppPurchaseType.Gold;
            // The gold options share the buygold heading and differ only in info key,
            // goldpurchase1info to goldpurchase3info.
            t_GoldInfo.text = "[ " + Localization.Get("buygold") + " ]\n\n" + Localization.Get("goldpurchase1info");
        }
    }
    public void OnGold_1(bool state)
    {
        if (state)
        {
            m_SelectProduct = InAppPurchaseType.Gold_1;
            t_GoldInfo.text = "[ " + Localization.Get("buygold") + " ]\n\n" + Localization.Get("goldpurchase2info");
        }
    }
    public void OnGold_2(bool state)
    {
        if (state)
        {
            m_SelectProduct = InAppPurchaseType.Gold_2;
            t_GoldInfo.text = "[ " + Localization.Get("buygold") + " ]\n\n" + Localization.Get("goldpurchase3info");
        }
    }

    public void OnExp(bool state)
    {
        if (state)
        {
            m_SelectProduct = InAppPurchaseType.Exp;
            t_ItemTitle.text = Localization.Get("inappExp");
            t_ItemInfo.text = Localization.Get("inappExpinfo1");
        }
    }
    public void OnEquip(bool state)
    {
        if (state)
        {
            m_SelectProduct = InAppPurchaseType.Equip;
            t_ItemTitle.text = Localization.Get("inappEquip");
            t_ItemInfo.text = Localization.Get("inappEquipinfo1");
            tg_Equip.GetComponent<UIToggle>().value = UserData.inapplist.EquipBonus;
        }
    }
    public void OnBloodSteal(bool state)
    {
        if (state)
        {
            m_SelectProduct = InAppPurchaseType.BloodSteal;
            t_ItemTitle.text = Localization.Get("inappBloodSteal");
            t_ItemInfo.text = Localization.Get("inappBloodStealinfo1");
            tg_BloodSteal.GetComponent<UIToggle>().value = UserData.inapplist.BloodStealBonus;
        }
    }

	public void OnPurchase(){
        if (MainManager.ButtonSwitch)
        {
            if (m_SelectProduct == InAppPurchaseType.None) return;
            // Cleared before the store call so another tap cannot start a second purchase while
            // this one runs.
            MainManager.ButtonSwitch = false;
            if (m_SelectProduct != InAppPurchaseType.None)
                ShopManager.Instance.Purchase(m_SelectProduct.ToString(), "");
        }
	}

    public void InAppPanelDelete()
    {
        Destroy(this.gameObject);
    }

	public void OnClose(){
		Destroy(this.gameObject);
	}
}
