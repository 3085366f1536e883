using UnityEngine;

/// <summary>
/// Situations handed between scenes through MainManager.situ; the names also make localization keys.
/// </summary>
public class HelpPopup
{
	public enum Situation
	{
		None,
		Lose,
		AnotherCharacterPlay,
		Raid1Clear,
		Raid2Clear,
		Raid3Clear,
	}
}
