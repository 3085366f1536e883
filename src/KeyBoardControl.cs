/*
 * Drives one scrolling key. When it passes the left end while play is on, it takes effect: a hole
 * stops touch and opens a black hole, and other negative kinds make the monster attack. Disappear
 * removes the key from the shared list and destroys it along with any keys in its boom or hole
 * range. The gone flag makes this run once, since a tap, the left edge and a neighbour's blast can
 * all reach the same key.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyBoardControl : MonoBehaviour
{
	public KeyBoardManager.Type type = KeyBoardManager.Type.Normal;

	BoomRangeControl boomRange;
	HoleRangeControl holeRange;
	bool gone = false;

	void Awake()
	{
		boomRange = GetComponentInChildren<BoomRangeControl>();
		holeRange = GetComponentInChildren<HoleRangeControl>();
	}

	void Update()
	{
		if (GameManager.touchEnable && transform.position.x <= KeyBoardManager.leftPos.x)
		{
			GoOff();
		}
	}

	void GoOff()
	{
		if (type.ToString().Contains("Hole"))
		{
			GameManager.touchEnable = false;
			Instantiate(Resources.Load<GameObject>("Effects/_eff/BlackHole"));
		}
		else if (type != KeyBoardManager.Type.Normal)
		{
			GameManager.instance.monster.Attack(type.ToString().Contains("Boss"));
		}
		Disappear();
	}

	public void KnockBack(float distance)
	{
		transform.position += new Vector3(distance, 0, 0);
	}

	public void Disappear()
	{
		if (gone)
		{
			return;
		}
		gone = true;
		KeyBoardManager.keyBoards.Remove(gameObject);

		// A boom or hole key takes the keys in its range with it.
		List<GameObject> near = boomRange ? boomRange.KeyBoard : holeRange ? holeRange.KeyBoard : null;
		if (near != null)
		{
			// The range list is copied first, because it may change as keys are destroyed.
			foreach (GameObject key in near.ToArray())
			{
				if (key)
				{
					KeyBoardManager.keyBoards.Remove(key);
					Destroy(key);
				}
			}
		}
		Destroy(gameObject);
	}
}
