/*
 * Tutorial pager that keeps exactly one page object active and moves one page per left or right
 * tap.
 */
using UnityEngine;

public class OptionTutoPopup : MonoBehaviour {

    public GameObject[] pages;
    public UILabel t_next;

    int page = 0;

    void Start()
    {
        pages[0].SetActive(true);
        for (int ind = 1; ind < pages.Length; ind++)
        {
            pages[ind].SetActive(false);
        }
    }

    public void OnBack()
    {
        Destroy(this.gameObject);
    }
    public void OnLeft()
    {
        page--;
        if (page < 0)
            page = 0;
        PageOn();
    }
    public void OnRight()
    {
        page++;
        // Index is clamped to 0..3, so paging reaches only the first four pages; e.g. right on
        // page 3 stays on 3.
        if (page > 3)
            page = 3;
        PageOn();
    }

    public void PageOn()
    {
        pages[page].SetActive(true);
        for (int ind = 0; ind < pages.Length; ind++)
        {
            if (ind != page)
            {
                pages[ind].SetActive(false);
            }
        }

    }
}
