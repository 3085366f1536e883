using UnityEngine;

public class GoldPopup : MonoBehaviour
{
	// The open gold popup, closed by ShopManager when gold is bought.
	public static GameObject popup;
}
