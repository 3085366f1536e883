/*
 * Sweeps the bar left and right between KeyBoardManager's edge positions while touch is enabled,
 * and keeps the shared KeyBoardManager.keyBoards list in step with the tagged keys the bar
 * overlaps. In auto mode, a newly overlapped key can fire GameManager.instance.OnAttack, subject
 * to a chance roll and a cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class BarControl : MonoBehaviour
{
	int direction = 1;
	float autoInterval = 0.3f;
	int autoPercent = 85;
	bool autoTouch = true;
	string tag = "KeyBoard";
	string nagative_tag = "NagativeKeyBoard";

	void Start()
	{
		// Each artifact adds 2 to the hit chance and takes 0.02 s off the cooldown. With 3
		// artifacts that gives 91 and 0.24 s, and chapters above 10 then lower the chance to 81.
		autoPercent += UserData.ArtifactCount * 2;
		autoInterval -= 0.02f * UserData.ArtifactCount;
		if (GameManager.SelectChapter > 10)
			autoPercent -= 10;
	}

	void Update()
	{
		if (GameManager.touchEnable)
		{
			this.transform.Translate(Time.deltaTime * GameManager.speed * direction * GameManager.slow, 0, 0);

			// Direction flips only after an edge is passed, so the bar can overshoot by up to one
			// frame's step before it turns back.
			if (this.transform.localPosition.x > KeyBoardManager.rightPos.x)
				direction = -1;
			else if (this.transform.position.x < KeyBoardManager.leftPos.x)
				direction = 1;
		}

	}

	public class KeyBoardTypeComparer : IComparer<GameObject>
	{
		public int Compare(GameObject x, GameObject y)
		{
			int cmp_type = (int)x.GetComponent<KeyBoardControl>().type;

			return cmp_type.CompareTo((int)y.GetComponent<KeyBoardControl>().type);
		}
	}

	public void Reset()
	{
		this.transform.position = KeyBoardManager.leftPos;
	}

	void AutoInterval()
	{
		autoTouch = true;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.CompareTag(tag) || col.gameObject.CompareTag(nagative_tag))
		{
			if (!KeyBoardManager.keyBoards.Contains(col.gameObject))
			{
				KeyBoardManager.keyBoards.Add(col.gameObject);

				if (UserData.Auto && autoTouch && GameManager.touchEnable)
				{
					AutoTouch();
				}
			}
		}
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (col.gameObject.CompareTag(tag) || col.gameObject.CompareTag(nagative_tag))
		{
			// Stay repeats Enter's check, so a key missed on entry is still listed. The Contains
			// check keeps each key in the list once and limits the auto roll to one per entry.
			if (!KeyBoardManager.keyBoards.Contains(col.gameObject))
			{
				KeyBoardManager.keyBoards.Add(col.gameObject);

				if (UserData.Auto && autoTouch && GameManager.touchEnable)
				{
					AutoTouch();
				}
			}
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if (col.gameObject.CompareTag(tag) || col.gameObject.CompareTag(nagative_tag))
		{
			KeyBoardManager.keyBoards.Remove(col.gameObject);
		}
	}

	void AutoTouch()
	{
		// Random.Range over ints excludes 100, so the attack fires with a chance of autoPercent
		// percent. The cooldown starts even when the roll misses.
		int percent = Random.Range(0, 100);
		autoTouch = false;

		Invoke("AutoInterval", autoInterval);

		if (percent < autoPercent)
			GameManager.instance.OnAttack();
	}
}
