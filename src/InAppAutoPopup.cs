using UnityEngine;

/// <summary>
/// Popup_InAppAuto: the offer of the auto-play purchase.
/// </summary>
public class InAppAutoPopup : MonoBehaviour
{
	public static GameObject popup;

	void Awake()
	{
		popup = gameObject;
	}

	public void OnBuy()
	{
		ShopManager.Instance.Purchase("Auto", "");
	}

	public void Success()
	{
		UserData.Auto = true;
		if (GameManager.instance)
		{
			GameManager.instance.tg_auto.value = true;
		}
		Destroy(gameObject);
	}
}
