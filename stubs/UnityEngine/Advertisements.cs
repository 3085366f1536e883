// Stand-in for UnityEngine.Advertisements: whether an ad is ready comes from the setting Engine.AdsReady (env UNITY_ADS_READY).
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool IsReady(string placementId) => Engine.AdsReady;
	}
}
