using UnityEngine;

public class ADSManager
{
	// Why the ad being watched was asked for.
	public static WatchAdSituationType Situation = WatchAdSituationType.None;
}
