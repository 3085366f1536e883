/*
 * Collects each object whose tag contains "KeyBoard" while it overlaps this trigger, skipping the
 * trigger's own parent, and exposes them through KeyBoard.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoomRangeControl : MonoBehaviour
{
	List<GameObject> keyBoard = new List<GameObject>();

	public List<GameObject> KeyBoard
	{
		get { return keyBoard; }
	}

    void OnTriggerEnter2D(Collider2D col)
    {
        // The substring test also matches "NagativeKeyBoard" keys. Stay adds keys missed on entry,
        // and the Contains check keeps them from being listed twice.
        if (col.gameObject.tag.Contains("KeyBoard"))
        {
			if (!keyBoard.Contains(col.gameObject)
				&& col.gameObject != this.transform.parent.gameObject)
                keyBoard.Add(col.gameObject);
        }
    }

	void OnTriggerStay2D(Collider2D col)
	{
		if (col.gameObject.tag.Contains("KeyBoard"))
		{
			if (!keyBoard.Contains(col.gameObject)
				&& col.gameObject != this.transform.parent.gameObject)
				keyBoard.Add(col.gameObject);
		}
	}

    void OnTriggerExit2D(Collider2D col)
	{
		if (col.gameObject.tag.Contains("KeyBoard"))
		{
			if (keyBoard.Contains(col.gameObject)
				&& col.gameObject != this.transform.parent.gameObject)
				keyBoard.Remove(col.gameObject);
		}
    }
}
