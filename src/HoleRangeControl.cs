/*
 * Tracks which objects with a tag containing KeyBoard currently overlap this 2D trigger, ignoring
 * the trigger's own parent, and exposes them through a getter-only list property.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoleRangeControl : MonoBehaviour {

    private List<GameObject> keyBoard = new List<GameObject>();

    public List<GameObject> KeyBoard
    {
        get { return keyBoard; }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag.Contains("KeyBoard"))
        {
            // The Contains check keeps each object listed once, even when several of its colliders
            // enter.
            if (!keyBoard.Contains(col.gameObject) && col.gameObject != this.transform.parent.gameObject)
            {
                keyBoard.Add(col.gameObject);
            }
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag.Contains("KeyBoard"))
        {
            if (keyBoard.Contains(col.gameObject) && col.gameObject != this.transform.parent.gameObject)
            {
                keyBoard.Remove(col.gameObject);
            }
        }
    }

    
}
