using UnityEngine;
using System.Collections;

public class FireBreathEvent : MonoBehaviour
{
	const float FirstDelay = 8f, Interval = 15f;

	GameObject warning;

	void Start()
	{
		if (RaidData.RaidBattle)
		{
			Invoke("Warn", FirstDelay);
		}
	}

	void Warn()
	{
		// Waits while the fight is held (skill, popups, a fallen fighter).
		if (!GameManager.touchEnable)
		{
			Invoke("Warn", 1f);
			return;
		}
		// BreathTutoControl counts down, then starts BreathEndTimer.
		warning = Common.PopupCreate("BreathTuto");
	}

	IEnumerator BreathEndTimer()
	{
		while (!GameManager.touchEnable)
		{
			yield return null;
		}
		GameManager.instance.monster.Breath();
	}

	public void ComeBack()
	{
		CancelInvoke("Warn");
		Invoke("Warn", Interval);
	}

	public void AllStop()
	{
		CancelInvoke("Warn");
		StopAllCoroutines();
		if (warning)
		{
			Destroy(warning);
		}
	}
}
