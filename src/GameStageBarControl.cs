/*
 * Builds a bar of stage markers for the selected chapter and moves a pulsing highlight sprite
 * along it. Init sizes the bar from the chapter's stage list, and Create and PlaceMarkers spawn
 * markers spaced evenly across the panel into stageOn. Move tweens sp_On onto the current stage's
 * marker or onto the boss sprite. At stage 1, Reset clears the bar and rebuilds it. Raid battles,
 * test mode and chapters above 20 hide the bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GameStageBarControl : MonoBehaviour
{
    public GameObject p_sp_stage;

    public UISprite sp_firstOn, sp_On, sp_bossOn;

    public UIWidget panel;

    List<UISprite> stageOn = new List<UISprite>();

    public void Init()
    {
        if (RaidData.RaidBattle || GameManager.instance.GetComponent<TestMode>().enabled)
        {
            gameObject.SetActive(false);
            return;
        }

        stageOn.Clear();
        sp_bossOn.enabled = false;
        sp_On.enabled = false;
        sp_On.transform.localPosition = sp_firstOn.transform.localPosition;
        sp_firstOn.enabled = true;

        int stageCount = 0;
        int chapter = GameManager.SelectChapter;

        if (GameManager.SelectChapter > 20)
        {
            gameObject.SetActive(false);
            return;
        }

        // Counts entries from index 1 up to and including the first containing "b"; for a row of
        // five entries with "b" last, stageCount is 4.
        for (int i = 1; i < GameManager.StageType[chapter - 1].Length; i++)
        {
            stageCount++;

            if (GameManager.StageType[chapter - 1][i].Contains("b"))
            {
                break;
            }
        }

        // One slot per marker, with stageCount - 2 markers; a 600-wide panel with stageCount 5
        // gives three slots of width 200.
        float width = panel.localSize.x / (stageCount - 2);

        Create(width, stageCount);
    }

    void Create(float width, int count)
    {
        stageOn.Clear();

        for (int i = 0; i < count - 2; i++)
        {
            UISprite stage = NGUITools.AddChild(panel.gameObject, p_sp_stage).GetComponent<UISprite>();
            stageOn.Add(stage);
        }

        StartCoroutine(PlaceMarkers(width));
    }

    IEnumerator PlaceMarkers(float width)
    {
        for (int i = 0; i < stageOn.Count; i++)
        {
            // Places each marker at its slot's centre, so width 200 gives x = 100, 300 and 500.
            stageOn[i].transform.localPosition = new Vector3(width * i + width * 0.5f, 0, 0);
        }
        yield return null;
    }

    public void Move()
    {
        if (GameManager.SelectChapter > 20)
            return;

        MonsterData.StageType stageType = MonsterData.stageType;
        int stage = GameManager.instance.Stage;

        if (stage == 1)
        {
            Reset();
            return;
        }

        // The "scale" id lets OnScaleTweenStop and OnTweenComplete stop this looping pulse by id.
        DOTween.To(() => { return Vector3.one; }, value => { sp_On.transform.localScale = value; }, Vector3.one * 1.7f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId("scale").Play();

        if (stageType == MonsterData.StageType.Normal || stageType == MonsterData.StageType.Random)
        {
            try
            {
                // Stage n maps to marker n - 2, so stage 2 uses the first marker; an index past
                // the list throws and the catch sends the highlight to the boss sprite instead.
                sp_On.transform.parent = stageOn[stage - 2].transform;
                sp_On.enabled = true;
                DOTween.To(() => { return sp_On.transform.position; }, value => { sp_On.transform.position = value; }, stageOn[stage - 2].transform.position, 2.0f).SetEase(Ease.Linear).OnComplete(OnScaleTweenStop).Play();
                sp_firstOn.enabled = false;
            }
            catch { BossOn(); }
        }
        else if (stageType == MonsterData.StageType.Boss)
        {
            BossOn();
        }
    }

    void BossOn()
    {
        DOTween.To(() => { return Vector3.one; }, value => { sp_On.transform.localScale = value; }, Vector3.one * 1.7f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId("scale").Play();

        DOTween.To(() => { return sp_On.transform.position; }, value => { sp_On.transform.position = value; }, sp_bossOn.transform.position, 2.0f).SetEase(Ease.Linear).OnComplete(OnTweenComplete).Play();
        sp_firstOn.enabled = false;
    }

    void OnScaleTweenStop()
    {
        DOTween.Kill("scale", false);
        // Killing without completing leaves the scale mid-pulse, so it is set back explicitly.
        sp_On.transform.localScale = Vector3.one;
    }

    void OnTweenComplete()
    {
        DOTween.Kill("scale", false);
        sp_On.enabled = false;
        sp_bossOn.enabled = true;
    }

    void Reset()
    {
        // sp_On may still be a child of a marker, so it is moved back under this object before the
        // markers are destroyed with their children.
        sp_On.transform.parent = this.gameObject.transform;
        sp_On.transform.localPosition = sp_firstOn.transform.localPosition;

        for (int i = stageOn.Count - 1; i >= 0; i--)
        {
            Destroy(stageOn[i].gameObject);
        }
        Init();
    }
}
