using UnityEngine;

public class BackGroundManager
{
	// Whether the newest popup wants the dark background behind it.
	public static bool black;
}
