/*
 * Static helpers shared by the scenes. They create prefabs from Resources and popups under
 * whichever manager's popup root exists, read the Android package name, search child objects
 * recursively and draw distinct random numbers. A coroutine counts a label up in shrinking steps
 * while a looping sound plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnionAssets.FLE;

public class Common : MonoBehaviour
{
	public static string packageName;

	public const string UI_Root = "UI Root";
	public const string UI_RootPopup = "UI Popup";

	public delegate void OnComplete();

	private static EventHandlerFunction OnPackageInfoLoadedHandler;

	/// <summary>
	/// These values are kept in Lock.Encrypt form and computed once when the class is initialized.
	/// </summary>
	public static string True = Lock.Encrypt("true");
	public static string False = Lock.Encrypt("false");
	public static string Zero = Lock.Encrypt("0");

	public static GameObject Create(string name, Vector3 pos)
	{
		GameObject Object = GameObject.Instantiate(Resources.Load<GameObject>(name));

		Object.transform.position = pos;

		return Object;
	}

	/// <summary>
	/// This overload loads from Popup/ and, after parenting, resets the scale and treats pos as a
	/// position local to parent.
	/// </summary>
	public static GameObject Create(string name, GameObject parent, Vector3 pos)
	{
		GameObject Object = GameObject.Instantiate(Resources.Load<GameObject>("Popup/" + name));

		Object.transform.parent = parent.transform;

		Object.transform.localScale = Vector3.one;
		Object.transform.localPosition = pos;

		return Object;
	}

	public static GameObject PopupCreate(string name)
	{
		GameObject ui_parent = null;

		// If both managers exist, GameManager's popup root is used because it is checked last.
		if (MainManager.instance)
		{
			ui_parent = MainManager.instance.ui_popup;
		}

		if(GameManager.instance)
		{
			ui_parent = GameManager.instance.ui_popup;
		}

		GameObject Object = NGUITools.AddChild(ui_parent, Resources.Load<GameObject>("Popup/" + name));

		ui_parent.SetActive(true);

		Object.transform.localPosition = Vector3.zero;

		return Object;
	}

	public static void GetPackageName()
	{
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

		Common.packageName = currentActivity.Call<string>("getPackageName");
	}

	static void OnPackageInfoLoaded()
	{
		// The handler removes its own listener first, so each registration handles the loaded
		// event once.
		SA_Singleton<AndroidAppInfoLoader>.instance.removeEventListener(AndroidAppInfoLoader.PACKAGE_INFO_LOADED, OnPackageInfoLoaded);

		Common.packageName = SA_Singleton<AndroidAppInfoLoader>.instance.PacakgeInfo.packageName;
	}

	/// <summary>
	/// The search is depth-first: a direct child with the name wins, otherwise each child's subtree
	/// is searched in order, and it returns null when nothing matches.
	/// </summary>
	public static GameObject Find(GameObject parent, string controlName)
	{
		Transform Object = parent.transform.FindChild(controlName);

		if (Object)
		{
			return Object.gameObject;
		}

		for (int i = 0; i < parent.transform.childCount; ++i)
		{
			GameObject temp = Find(parent.transform.GetChild(i).gameObject, controlName);

			if (temp != null)
			{
				return temp;
			}
		}

		return null;
	}

	public static List<int> RandomDraw(int minRange, int maxRange, int count)
	{
		List<int> IntList = new List<int>();

		for (int i = 0; i < count; ++i)
		{
			int iRan = Random.Range(minRange, maxRange);

			// A repeated value steps i back for a redraw, so the list holds count distinct values
			// from [minRange, maxRange) and can only finish when count is at most maxRange -
			// minRange.
			if (!IntList.Contains(iRan))
			{
				IntList.Add(iRan);
			}
			else
			{
				i--;
			}
		}

		return IntList;
	}

	public static IEnumerator Increase(int startCount, int plusCount, UILabel text, OnComplete Complete, int type)
	{
		int count = plusCount;
		int showCount = startCount;
		int minus = 0;
		int showPlus = 0;

		if(Application.loadedLevelName == "Main")
		{
			SoundManager.PlaySFXLoop(MainManager.LoopSound, "GoldIncrease", true);
		}
		else if(Application.loadedLevelName == "Game")
		{
			SoundManager.PlaySFXLoop(GameManager.LoopSound, "GoldIncrease", true);
		}

		while(count > 0)
		{
			// Steps shrink with the remainder: 123 counts up by 100, 10, 10, 1, 1 and 1, six
			// updates in all.
			if(count >= 100)
			{
				minus = 100;
			}
			else if(count >= 10)
			{
				minus = 10;
			}
			else if(count > 0)
			{
				minus = 1;
			}

			count -= minus;

			// Types 0 and 1 show startCount plus the amount counted so far, type 1 with a plus
			// sign; type 2 shows only the added amount.
			if(type == 0)
			{
				text.text = (showCount += minus).ToString("N0");
			}
			else if(type == 1)
			{
				text.text = "+" + (showCount += minus).ToString("N0");
			}
			else if(type == 2)
			{
				text.text ="+" + (showPlus += minus).ToString("N0");
			}

			yield return new WaitForSeconds(0.05f);
			yield return null;
		}

		// Complete runs once counting ends, even when plusCount was zero, and the loop sound stops
		// 0.1 seconds later.
		if (Complete != null)
		{
			Complete();
		}

		yield return new WaitForSeconds(0.1f);

		if(Application.loadedLevelName == "Main")
		{
			SoundManager.StopSFXObject(MainManager.LoopSound);
		}
		else if(Application.loadedLevelName == "Game")
		{
			SoundManager.StopSFXObject(GameManager.LoopSound);
		}
	}
}
