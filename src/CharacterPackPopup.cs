/*
 * Exposes this popup globally, starts a character pack purchase with an encrypted bonus, and
 * destroys itself on close.
 */
using UnityEngine;

public class CharacterPackPopup : MonoBehaviour
{
	public static GameObject popup;

	void Start()
	{
		popup = this.gameObject;
	}

	public void OnBuy()
	{
		ShopManager.Instance.bonus = Lock.Encrypt("2500");
		ShopManager.Instance.Purchase(InAppPurchaseType.CharacterPack1.ToString(), "");
	}

	public void OnClose()
	{
		Destroy (this.gameObject);
	}
}
