/*
 * On start, each bonus icon is shown only when its matching flag in UserData.inapplist is set.
 */
using UnityEngine;

public class InAppPanelControl : MonoBehaviour {

    public GameObject sp_equip;
    public GameObject sp_exp;
    public GameObject sp_blood;

    void Start()
    {
        sp_equip.SetActive(UserData.inapplist.EquipBonus);
        sp_exp.SetActive(UserData.inapplist.ExpBonus);
        sp_blood.SetActive(UserData.inapplist.BloodStealBonus);
    }
}
