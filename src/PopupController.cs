/*
 * Tracks open NGUI popups in shared static counters and stacks each new panel above earlier ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupController : MonoBehaviour {

    public static List<UIPanel> popups = new List<UIPanel>();
    public static int popupDepth = 0;
    public static int totalDepth = 0;
    public bool black = true;

	void Awake () {
        popups.Add(gameObject.GetComponent<UIPanel>());
        popupDepth++;
        totalDepth++;
        BackGroundManager.black = black;

        if (GetComponent<UIPanel>())
        {
            // Depth is twice the running total, e.g. the third popup gets 6; totalDepth never
            // drops, so later popups sort higher.
            GetComponent<UIPanel>().depth = totalDepth * 2;
        }

    }

    void OnDestroy()
    {
        popups.Remove(gameObject.GetComponent<UIPanel>());
        
        if (popupDepth > 0) 
            popupDepth--;
        
    }
}
