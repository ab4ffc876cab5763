/*
 * Static helpers that change a level while it runs: they switch the control mode, freeze or resume
 * playback at a given song time, and edit the current level's cube array in place. The insert and
 * remove helpers treat MusicData.Current.Palya.Cubes as sorted by Time and keep it sorted by
 * shifting elements and resizing the array.
 */
using System;
using System.Collections;

using UnityEngine;

using APE;

class InGameTools : MonoBehaviour {
    public enum LaneType { Left, Middle, Right };
    
    /// <summary>
    /// DisableControl stores the negation of its argument here; FreezeInner stores its freeze flag.
    /// </summary>
    public static bool IsFrozen = false;

    public static void SetTiltControl() {
        Settings.controlMode = ControlMode.Tilt;
        Settings.Magneto = false;;
    }

    public static void SetTapControl(bool magneto) {
        Settings.controlMode = ControlMode.Tap;
        Settings.Magneto = magneto;
    }

    public static void DisableControl(bool disable) {
        IsFrozen = !disable;
    }

    public static void SpawnCubeAt(float sec, bool isColored, LaneType lane) {
        // A time equal to the song's duration is still accepted.
        if (sec > MusicData.Current.Track.duration) {
            throw new Exception("The \"sec\" parameter can not be higher than the duration of the song.");
        }

        int j = 0;
        DobozData cube = null;

        if (isColored) {
            cube = new DobozData(KockaType.Jo, sec, (int)lane, 0f);
        } else {
            cube = new DobozData(KockaType.Gonosz, sec, (int)lane, 0f);
        }

        // j ends at the first cube with a later Time, so a new cube goes after existing cubes with
        // the same time: times [1,2,2,5] plus 2 gives [1,2,2,2new,5].
        for (; j < MusicData.Current.Palya.Cubes.Length && MusicData.Current.Palya.Cubes[j].Time <= cube.Time; j++) ;

        // Grows by one, then shifts the tail right from the end down to j to open the slot.
        Array.Resize(ref MusicData.Current.Palya.Cubes, MusicData.Current.Palya.Cubes.Length + 1);

        for (int i = MusicData.Current.Palya.Cubes.Length - 1; i > j; i--) {
            MusicData.Current.Palya.Cubes[i] = MusicData.Current.Palya.Cubes[i - 1];
        }

        MusicData.Current.Palya.Cubes[j] = cube;
    }

    public static void RemoveCubesTill(float time) {
        if (time > MusicData.Current.Track.duration) {
            throw new Exception("The time can not be higher than the duration of the song.");
        }

        int j = 0;

        // j counts the leading cubes with Time <= time, and those are dropped: times [1,2,3] with
        // time 2 give j 2 and leave [3].
        for (; j < MusicData.Current.Palya.Cubes.Length && MusicData.Current.Palya.Cubes[j].Time <= time; j++) ;

        for (int i = j; i < MusicData.Current.Palya.Cubes.Length; i++) {
            MusicData.Current.Palya.Cubes[i - j] = MusicData.Current.Palya.Cubes[i];
        }

        Array.Resize(ref MusicData.Current.Palya.Cubes, MusicData.Current.Palya.Cubes.Length - j);
    }

    public static Work FreezeGame(bool freeze, float time = 0.0f) {
        return Work.Do(FreezeInner(freeze, time), true);
    }

    private static IEnumerator FreezeInner(bool freeze, float time) {
        // As an iterator body, this check throws only when the coroutine is first stepped, not
        // when FreezeGame is called.
        if (time > MusicData.Current.Track.duration) {
            throw new Exception("You cannot freeze the game AFTER the song.");
        }

        // A freeze first waits for playback to start, so the pause lands on audio that is playing.
        if (freeze) {
            if (!AudioSourcePlus.Current.isPlaying) {
                while (!AudioSourcePlus.Current.isPlaying) {
                    yield return null;
                }
            }
        }

        // With the default time of 0 this wait passes at once.
        while (AudioSourcePlus.Current.playTime < time) {
            yield return null;
        }

        if (freeze) {
            AudioSourcePlus.Current.Pause();
            IsFrozen = freeze;
        } else {
            AudioSourcePlus.Current.Play();
            IsFrozen = freeze;
        }
    }

    public static void ChangeCubesTo(float from, float to, KockaType type) {
        // Both bounds are exclusive: cubes exactly at from or to are untouched, and cubes of
        // another type are set to None, so the array length never changes.
        if (from < 0 || to > MusicData.Current.Duration) {
            throw new Exception(string.Format("The time is out of range: 0-{0}", MusicData.Current.Duration));
        }

        for (int i = 0; i < MusicData.Current.Palya.Cubes.Length; i++) {
            if ((MusicData.Current.Palya.Cubes[i].Time > from) && (MusicData.Current.Palya.Cubes[i].Time < to)) {
                if (MusicData.Current.Palya.Cubes[i].Type != type) {
                    MusicData.Current.Palya.Cubes[i].Type = KockaType.None;
                }
            }
        }
    }
    

    public static void RemoveCubes(float from, float to = float.NaN) {
        // When to is NaN the comparison is false, so the check passes and to becomes the song's
        // end below.
        if (from < 0 || to > MusicData.Current.Duration) {
            throw new Exception(string.Format("The time is out of range: 0-{0}", MusicData.Current.Duration));
        }

        if (float.IsNaN(to)) {
            to = MusicData.Current.Duration;
        }

        int cubeAmount = 0;
        int cubeAmount2 = 0;

        // Removes cubes with Time in (from, to]: times [1,2,3,4] with from 1 and to 3 give indices
        // 1 and 3, index 3 is copied to 1, and the resize leaves [1,4].
        for (; cubeAmount < MusicData.Current.Palya.Cubes.Length && MusicData.Current.Palya.Cubes[cubeAmount].Time <= from; cubeAmount++) ;
        for (; cubeAmount2 < MusicData.Current.Palya.Cubes.Length && MusicData.Current.Palya.Cubes[cubeAmount2].Time <= to; cubeAmount2++) ;

        for (int i = 0; i < MusicData.Current.Palya.Cubes.Length - cubeAmount2; i++) {
            if (cubeAmount2 + i < MusicData.Current.Palya.Cubes.Length) {
                MusicData.Current.Palya.Cubes[cubeAmount + i] = MusicData.Current.Palya.Cubes[cubeAmount2 + i];
            }
        }

        Array.Resize(ref MusicData.Current.Palya.Cubes, MusicData.Current.Palya.Cubes.Length - (cubeAmount2 - cubeAmount));
    }
}
