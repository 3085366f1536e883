/*
 * Runs a five-touch breath tutorial. Each touch shows the next localized hint and brings the touch
 * prompt back after a delay. The fifth touch starts a countdown that hands control to the raid's
 * FireBreathEvent and then destroys this object.
 */
using UnityEngine;

public class BreathTutoControl : MonoBehaviour
{
	public BoxCollider touchcollider;
	public GameObject sp_touch;
	Vector3 touch_pos;
	public UILabel t_text;
	public UILabel t_count;
	public int tutoCount = 0;
	public bool touchOn = false;
	int timer = 3;

	void Start()
	{
		t_count.gameObject.SetActive(false);
		touchcollider.enabled = true;

		Invoke("TutoStart", 1f);

		t_text.text = Localization.Get("breathtuto0");
	}

	void TutoStart()
	{
		touchOn = true;
		sp_touch.SetActive(true);
	}

	public void OnTouch()
	{
		if (touchOn)
		{
			// touchOn stays false until TutoStart runs again, so taps during the 0.5 s gap are
			// ignored.
			touchOn = false;
			sp_touch.SetActive(false);
			tutoCount++;

			if (tutoCount == 5)
			{
				t_count.gameObject.SetActive(true);
				t_text.transform.parent.gameObject.SetActive(false);

				InvokeRepeating("Timer", 0.5f, 1f);
				touchOn = false;
				touchcollider.enabled = false;
			}
			else
			{
				Invoke("TutoStart", 0.5f);
				t_text.text = Localization.Get("breathtuto" + tutoCount);
			}
		}
	}

	void Timer()
	{
		t_count.text = timer.ToString();
		timer--;

		// The countdown shows 3, 2, 1 and 0, one second apart. After 0 is shown, timer reaches -1
		// and the breath event takes over.
		if (timer == -1)
		{
			CancelInvoke("Timer");
			GameManager.instance.raidData.GetComponent<FireBreathEvent>().StartCoroutine("BreathEndTimer");
			Destroy(this.gameObject);
		}
	}
}
