/*
 * Drives a combo gauge. The Change coroutine adjusts a normalized amount cAmount01, clamped to
 * 0..1, and eases the displayed fillAmount toward it across the GaugeParts sprites. Five Animation
 * boxes play their "ComboBoxGrow" clip forward or backward depending on which quarter the amount
 * falls in. Difficulty sets the size of the penalty step, and the combo count shrinks the reward
 * step. A static Current, set in Awake and cleared in OnDestroy, exposes the gauge sprite and the
 * combo count to other scripts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GaugeManager : MonoBehaviour {

	/// <summary>
	/// Null before Awake and after destroy; Gauge and ComboCount then throw NullReferenceException.
	/// </summary>
	public static GaugeManager Current;
	
	public UISprite GPS;
	public UISprite _Gauge;
    /// <summary>
    /// Cancel flag shared by overlapping Change coroutines; a new one sets it so that a running one
    /// quits.
    /// </summary>
    private bool breakCycle = false;
    [SerializeField]
    private Animation[] Boxes;
    /// <summary>
    /// The value the gauge is heading to, always clamped to 0..1 by Change.
    /// </summary>
    private float cAmount01 = 0.0f;
    public UISprite[] GaugeParts;
    /// <summary>
    /// The displayed fill, which trails cAmount01 while a Change loop runs.
    /// </summary>
    private float fillAmount;
    /// <summary>
    /// Magnitude of the playback speed of the box animations; the sign picks the direction.
    /// </summary>
    private float speed = 2.0f;

    void Awake() {
		Current = this;
	}

    public static UISprite Gauge {
        get {
            return Current._Gauge;
        }
        set {
            Current._Gauge = value;
        }
    }

    public void SetGaugePartsColors(Color value1, Color value2) {
        for (int i = 0; i < GaugeParts.Length; i++) {
            // Color.Lerp clamps t, so part 3 and any parts after it all get value2.
            GaugeParts[i].color = Color.Lerp(value1, value2, i / 3.0f);
        }
    }

    private void SetGaugePartsFillAmount() {
        for (int i = 0; i < GaugeParts.Length; i++) {
            // Each part covers an equal slice: with 4 parts and fillAmount 0.6, parts 0 and 1 are
            // full, part 2 (0.5–0.75) gets 0.4 and part 3 is empty.
            float min = (float)i / (float)GaugeParts.Length;
            float max = ((float)i + 1.0f) / GaugeParts.Length;
            GaugeParts[i].fillAmount = Mathf.InverseLerp(min, max, fillAmount);
        }
    }

    public float BadCubeSubtractValue {
        get {
            // Negative steps passed to Change; any other difficulty falls back to the Easy value.
            switch (DifficultyLevel.CurrentDifficulty) {
                case Difficulty.Easy:
                    return -0.0625f;

                case Difficulty.Normal:
                    return -0.125f;

                case Difficulty.Hard:
                    return -0.25f;

                default:
                    goto case Difficulty.Easy;
            }
        }
    }

    public float GoodCubeAdditionValue {
        get {
            // For example, cAmount01 0.5 gives ComboCount 3, so the step is 0.0625 / 3 / 2 ≈
            // 0.0104.
            var val = 0.0625f / ComboCount / 2.0f;

            return val;
        }
    }

    public static int ComboCount {
        get {
            // Ranges from 1 to 5: 0 gives 1, 0.25 gives 2, 0.99 gives 4, and only a full 1.0 gives
            // 5.
            return Mathf.FloorToInt(1 + (4 * Current.cAmount01));
        }
    }
    
    void Start() {
        SetGaugePartsFillAmount();
        for (int i = 0; i < Boxes.Length; i++) {
            Animation box = Boxes[i];
            // ClampForever holds each clip at its first or last frame instead of looping.
            box.wrapMode = WrapMode.ClampForever;
            foreach (AnimationState state in box) {
                // Each box plays on its own layer; box 0 starts at its end playing forward, the
                // others start at zero playing backward.
                state.layer = i;
                if (i > 0) {
                    state.speed = -speed;
                    state.time = 0.0f;
                } else {
                    state.time = state.length;
                    state.speed = speed;
                }
            }
            box.Play();
        }
        
        // Overrides those initial speeds with the ones that match the current cAmount01.
        ManageBoxes();
    }

    private void Break() {
        breakCycle = true;
    }

    public System.Collections.IEnumerator Change(float value) {
        // No-op when the gauge is already full and value adds, or already empty and value is zero
        // or negative.
        if ((cAmount01 == 1.0f && value > 0.0f) || (cAmount01 == 0.0f && value <= 0.0f)) {
            yield break;
        }

        // The yield gives a running Change loop one frame to see the flag and quit before it is
        // cleared here.
        Break();
        yield return null;

        breakCycle = false;

        cAmount01 += value;
        if (cAmount01 > 1.0f)
            cAmount01 = 1.0f;
        if (cAmount01 < 0.0f)
            cAmount01 = 0.0f;

        float lerp = 0.0f;
        // lerp grows by deltaTime, so the loop lasts about one second; lerping from the current
        // fill with a growing t eases out and lands on the target once t reaches 1.
        while (lerp < 1) {
            lerp += Time.deltaTime;
            if (breakCycle) {
                breakCycle = false;
                yield break;
            }

            fillAmount = Mathf.Lerp(fillAmount, cAmount01, lerp);
            SetGaugePartsFillAmount();

            ManageBoxes();

            yield return null;
        }
    }

    void OnDestroy() {
		Current = null;
	}

    private void ManageBoxes() {
        // Only the box whose quarter holds cAmount01 plays forward; box 4 plays forward only at
        // exactly 1.0.
        Boxes[0]["ComboBoxGrow"].speed = (cAmount01 >= 0) && (cAmount01 < 0.25f) ? speed : -speed;
        Boxes[1]["ComboBoxGrow"].speed = (cAmount01 >= 0.25f) && (cAmount01 < 0.5f) ? speed : -speed;
        Boxes[2]["ComboBoxGrow"].speed = (cAmount01 >= 0.5f) && (cAmount01 < 0.75f) ? speed : -speed;
        Boxes[3]["ComboBoxGrow"].speed = (cAmount01 >= 0.75f) && (cAmount01 < 1) ? speed : -speed;
        Boxes[4]["ComboBoxGrow"].speed = (cAmount01 >= 1) ? speed : -speed;

        for (int i = 0; i < Boxes.Length; i++) {
            AnimationState state = Boxes[i]["ComboBoxGrow"];
            // Every box needs a ComboBoxAlpha component, or UpdateAlpha throws.
            ComboBoxAlpha alpha = Boxes[i].GetComponent<ComboBoxAlpha>();

            alpha.UpdateAlpha(cAmount01);
            
            // Keeps the clip time within 0..length so that a change of direction starts moving at
            // once.
            if (state.time > state.length) {
                state.time = state.length;
            } else if (state.time < 0) {
                state.time = 0.0f;
            }
        }
    }
}
