/*
 * Drives a difficulty picker built on an NGUI centering scroll view. Prepare centers the child
 * that matches the last or default difficulty. Each centering event, unless dragging is frozen,
 * parses the centered child's name into DifficultyLevel.CurrentDifficulty and refreshes the
 * indicators and the MusicAnalyzer cubes.
 */
using System;
using System.Collections;
using UnityEngine;

class DiffSet : MonoBehaviour
{
    public UICenterOnChild Script;
    public static DiffSet Current;
    public UIDragScrollView DScrollView;
    public BoxCollider DragCollider;
    public UIScrollView.Movement Movement;
    void Awake()
    {
        Current = this;

        if (DScrollView == null)
            DScrollView = GetComponent<UIDragScrollView>();
    }

    void OnDestroy()
    {
        Current = null;

    }
    public void EnableDifficultyChange(bool enable)
    {
        if (enable)
            DScrollView.scrollView.movement = Movement;
        else
        {
            // Custom movement with a zero vector stops dragging, and HandleOnFinished skips
            // difficulty changes while movement is Custom.
            DScrollView.scrollView.movement = UIScrollView.Movement.Custom;
            DScrollView.scrollView.customMovement = Vector3.zero;
        }
    }
    void Start()
    {
        Script.onCenter += HandleOnFinished;

    }


    public void Prepare()
    {
        Work.Do(PrepareInner());
    }

    private IEnumerator PrepareInner()
    {
        DifficultyBogyeszManager.Current.MakeBlank();
        string diffName;
        if (!Settings.Tutorial.TutorialQuest) {
            diffName = "Easy";
            DragCollider.enabled = false;
        } else {
            // For example, a LastDifficulty of value 2 gives "2", which matches the first child
            // whose name contains "2".
            diffName = (((int) Settings.LastDifficulty)).ToString();
            DragCollider.enabled = true;
        }

        // Waits one frame before centering.
        yield return null;

        for (var i = 0; i < transform.childCount; i++)
        {
            var tr = transform.GetChild(i);
            if (tr.name.Contains(diffName))
            {
                Script.CenterOn(tr);
                DifficultyBogyeszManager.Current.Set((int)Settings.LastDifficulty);

                break;
            }
        }
    }

    void HandleOnFinished(GameObject objectToCenterOn)
    {
        if (DScrollView.scrollView.movement != UIScrollView.Movement.Custom)
        {
            // The first character of the child's name must be a digit giving the Difficulty value.
            DifficultyLevel.CurrentDifficulty = (Difficulty)int.Parse(objectToCenterOn.name[0].ToString());
            DifficultyBogyeszManager.Current.Set();
            if (MusicAnalyzer.Current != null) MusicAnalyzer.Current.UpdateCubes();
        }
    }
}
