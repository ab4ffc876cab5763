/*
 * Plays the TweenColor in Bogyeszok whose index equals the difficulty value forward and every
 * other one in reverse; MakeBlank reverses them all. Current points at the last awakened instance.
 */
using Holoville.HOTween;
using UnityEngine;

class DifficultyBogyeszManager : MonoBehaviour
{
    public TweenColor[] Bogyeszok;

    public static DifficultyBogyeszManager Current;
    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }

    public void MakeBlank()
    {
        for (int i = 0; i < Bogyeszok.Length; i++) Bogyeszok[i].Play(false);
    }
    public void Set()
    {
        Set((int)DifficultyLevel.CurrentDifficulty);
    }

    public void Set(int dif)
    {
        for (int i = 0; i < Bogyeszok.Length; i++)
        {
            if (dif == i)
                Bogyeszok[i].Play(true);
            else
                Bogyeszok[i].Play(false);
        }
    }
}
