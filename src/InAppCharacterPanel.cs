/*
 * Success hides this panel by deactivating its own object.
 */
using UnityEngine;

public class InAppCharacterPanel : MonoBehaviour
{
	public void Success()
	{
		gameObject.SetActive(false);
	}
}
