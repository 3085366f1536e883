/*
 * Shows the intro scene and then moves to Main. Awake loads the language and hides ALL and the
 * publisher text, and Start fills the warning label and resets the time scale. Either logo tween
 * callback loads Main one frame later.
 */
using UnityEngine;
using System.Collections;

public class IntroManager : MonoBehaviour 
{
	public static bool first = false;

	public GameObject intro;
	public GameObject warning;
	public UILabel t_warninginfo;
	public UITexture sp_publish;
	public GameObject t_publish;

	public GameObject ALL;

	void Awake()
	{	
		UserData.LanguageLoad();

		ALL.SetActive(false);

		t_publish.SetActive(false);
		sp_publish.gameObject.SetActive(true);
	}

	void Start()
	{
		Common.GetPackageName();
		t_warninginfo.text = Localization.Get("warningnotsave");
		intro.SetActive(true);

		first = true;

		Time.timeScale = 1f;

		UserData.SetTime();
	}

	public void OnPublicLogoTweenAlphaCompleted()
	{
		StartCoroutine(OnWarningPlay());
	}

	public void OnInAppinLogoTweenAlphaCompleted()
	{
		StartCoroutine(OnWarningPlay());
	}

	IEnumerator OnWarningPlay()
	{
		yield return null;

		Application.LoadLevel("Main");
	}
}
