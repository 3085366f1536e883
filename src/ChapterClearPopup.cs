/*
 * Its OK button hides the map through MainManager.MapShow, then closes the popup.
 */
using UnityEngine;

public class ChapterClearPopup : MonoBehaviour
{
	public void OnOk()
	{
		MainManager.MapShow(false, false);
		Destroy(gameObject);
	}
}
