using UnityEngine;

public class JinBossPopup : MonoBehaviour
{
	public enum Status
	{
		None,
		NotFight,
		Fight
	}

	// None (never asked) counts as fighting.
	public static Status Fight = Status.None;
}
