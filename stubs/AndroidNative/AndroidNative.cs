// Stand-in for Stan's Assets Android Native: event dispatcher, singletons, package info and native dialogs.
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();

	public class EventDispatcher : MonoBehaviour
	{
		// The scripts only remove a listener and none adds one, so there is none to remove.
		public void removeEventListener(string eventName, EventHandlerFunction handler)
		{
		}
	}
}

// The one instance of T: found in the scene, else made on a kept GameObject.
public abstract class SA_Singleton<T> : UnionAssets.FLE.EventDispatcher where T : MonoBehaviour
{
	static T _instance;

	public static T instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
				if (!_instance) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
}

public class PackageAppInfo
{
	public string packageName;
}

public class AndroidAppInfoLoader : SA_Singleton<AndroidAppInfoLoader>
{
	public const string PACKAGE_INFO_LOADED = "package_info_loaded";
	PackageAppInfo info;

	public PackageAppInfo PacakgeInfo
	{
		get { return info ?? (info = new PackageAppInfo { packageName = Engine.ApplicationIdentifier }); }
	}
}

public class AndroidMessage
{
	public static AndroidMessage Create(string title, string message)
	{
		Engine.Record("Dialog: " + title + ": " + message);
		return new AndroidMessage();
	}
}
