// Stand-in for the ad, analytics, achievement, cloud-save and share-sheet services: they record what is asked.
using System;
using System.IO;
using UnityEngine;

namespace IgaworksUnityPluginAOS
{
	public enum CohortVariable { COHORT_1 }
}

namespace SWorker
{
	public enum SocialWorkerResult { Success, NotAvailable, Error }

	public class SocialWorker
	{
		public static void CreateChooser(string message, string imagePath, Action<SocialWorkerResult> onResult)
		{
			Engine.Record("Share: " + message + " " + imagePath);
			// No chooser opens in this stub: the request is only recorded and the callback runs at
			// once, with Success exactly when the image file exists.
			if (onResult != null) onResult(File.Exists(imagePath) ? SocialWorkerResult.Success : SocialWorkerResult.Error);
		}
	}
}

public class UnityAdsManager
{
	public static UnityAdsManager Instance { get; } = new UnityAdsManager();

	public void Show(string zoneId, GameObject caller)
	{
		Engine.Record("Ad: " + zoneId);
	}
}

public class GoogleAdsManager
{
	public static GoogleAdsManager Instance { get; } = new GoogleAdsManager();

	public void Show()
	{
		Engine.Record("Ad: interstitial");
	}
}

public class IgaworksManager
{
	public static void AdbrixRetention(string activityName) { Engine.Record("Analytics: retention " + activityName); }
	public static void AdbrixFirst(string activityName) { Engine.Record("Analytics: first " + activityName); }
	public static void AdbrixBuy(string productId) { Engine.Record("Analytics: buy " + productId); }
	public static void AdbrixCohort(IgaworksUnityPluginAOS.CohortVariable cohort, string value) { Engine.Record("Analytics: cohort " + cohort + " " + value); }
}

public class AchievementManager
{
	public static void SubmitCharacter()
	{
		Engine.Record("Achievement: characters submitted");
	}
}

// Cloud save: the PlayerPrefs file copied to and from <persistent data>/Cloud.
public class CloudManager
{
	public static CloudManager Instance { get; } = new CloudManager();
	static string Cloud { get { return Path.Combine(Engine.PersistentDataPath, "Cloud", "PlayerPrefs.json"); } }

	public void Save()
	{
		PlayerPrefs.Save();
		Directory.CreateDirectory(Path.GetDirectoryName(Cloud));
		File.Copy(PlayerPrefs.File, Cloud, true);
		Engine.Record("Cloud: saved");
	}

	public void Load()
	{
		bool any = File.Exists(Cloud);
		if (any)
		{
			File.Copy(Cloud, PlayerPrefs.File, true);
			PlayerPrefs.Reload();
		}
		Engine.Record(any ? "Cloud: loaded" : "Cloud: nothing to load");
	}
}
