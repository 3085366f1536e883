// Stand-in for Stan's Assets iOS Native: the store manager's types and the native message box.
using System;
using UnityEngine;

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class ISN_Result
{
	public bool IsSucceeded { get; private set; }
	public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }
}

public class IOSStoreKitResponse
{
	public string productIdentifier, receipt;
	public InAppPurchaseState state;
}

public class IOSStoreKitVerificationResponse
{
}

public class IOSInAppPurchaseManager : MonoBehaviour
{
	static IOSInAppPurchaseManager _instance;
	public event Action<ISN_Result> OnStoreKitInitComplete = delegate { };

	public static IOSInAppPurchaseManager instance
	{
		get
		{
			if (!_instance)
			{
				_instance = new GameObject("IOSInAppPurchaseManager").AddComponent<IOSInAppPurchaseManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
}

public class IOSNativePopUpManager
{
	public static void showMessage(string title, string message)
	{
		// No alert appears in this stub; the message is only recorded, whereas the plugin shows a
		// native iOS dialog.
		Engine.Record("Dialog: " + title + ": " + message);
	}
}
