/*
 * Lays five menu buttons out on an ellipse driven by a single angle t; a touch drag turns t and
 * releasing snaps it to a multiple of RotationDegree. _ellipse recomputes positions and scales,
 * then layerManager finds the frontmost button (ind), orders widget depths by z and tints the
 * front button. layerManager then calls colliderManager to enable only the front button's collider
 * and pulse. LerpMenuButtons animates t toward a target slot along a curve and runs callbacks at
 * the end, and RotateToButton uses it to bring a given button to the front.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
class EllipseRotation : MonoBehaviour
{

    /// <summary>
    /// 2π/5 radians, about 1.2566, the angle between neighbouring buttons when there are five.
    /// </summary>
    private const float RotationDegree = 2 * Mathf.PI / 5;

    public Transform[] Buttons;
    public UITexture[] Backgrounds;
    public UIBasicSprite[] Icons;
    public UIBasicSprite[] Lights;
    public UISprite[] Circles;
    public UISprite[] PulseLights;
    public UILabel[] Labels;
    public UIWidget[] Reflections;
    public UIWidget[] Badges;
    public BoxCollider[] Colliders;

    /// <summary>
    /// Current rotation angle in radians; it is moved by drags, by snapping and by lerpMenuButtons.
    /// </summary>
    private float t = -Mathf.PI;
    private float a;
    private float b;
    private float centx;
    private float centy;
    /// <summary>
    /// Pending target of lerpMenuButtons; zero means no target is pending.
    /// </summary>
    private float Amount;

    [SerializeField]
    private float x1 = -175, x2 = 175, y1 = -167.4f, y2 = -250;
    private bool allowRotate = false;

    // Use this for initialization
    void Start()
    {
        // With the defaults, centx is 0.25, centy is -208.45, a is 175 and b is 41.3, so button z
        // ranges from -249.75 at the front to -167.15 at the back.
        centx = (x1 + x2 + 0.5f) * 0.5f;
        centy = (y1 + y2 + 0.5f) * 0.5f;
        a = Mathf.Abs(0.5f * (x2 - x1));
        b = Mathf.Abs(0.5f * (y2 - y1));
        _ellipse();
        disableAllColliders();

        Camera.main.transform.eulerAngles = Vector3.zero;
        Time.timeScale = 1;
        CollidersLocked = true;
    }


    void OnEnable()
    {
        _ellipse();
    }
    /// <summary>
    /// Places button i at angle t + π/(2·n) + i·RotationDegree; x follows the cosine and z the
    /// sine, so the most negative z is the front.
    /// </summary>
    public void _ellipse()
    {
        float t1 = t + Mathf.PI / (2 * Buttons.Length);
        for (int i = 0; i < Buttons.Length; i++)
        {
            if (i != 0)
            {
                t1 += RotationDegree;
            }
            var z = centy - b * Mathf.Sin(t1);
            // y maps z from the range y1..y2 onto YPosition.x..YPosition.y; InverseLerp clamps, so
            // a z nearer the front than y2 stays at YPosition.y.
            Buttons[i].localPosition = new Vector3(centx + a * Mathf.Cos(t1),
                                                Mathf.Lerp(YPosition.x, YPosition.y, Mathf.InverseLerp(y1, y2, z)),
                                                z);

            // Scale is |z|/249.75, so it is 1 at the front slot and about 0.67 at the back.
            var k = Mathf.Abs(centy - b * Mathf.Sin(t1)) / 249.75f;
            Buttons[i].localScale = new Vector3(k, k, 1);
        }
        layerManager();
    }

    bool _needLerp = false, _aMenuIsOpened = false;
    float lerpTo;

    // Update is called once per frame
    void Update()
    {

        if (!menuRotationCollider.isLocked && !MenuManager.Current.InputIsBlocked)
        {
            if (Input.touches.Length != 0)
            {
                var x = Input.touches[0];

                if (x.phase == TouchPhase.Began)
                {
                    // Touches that start in the top 20% or bottom 15% of the screen do not rotate
                    // for the whole gesture.
                    if (x.position.y > 8f * Screen.height / 10 || x.position.y < Screen.height * 0.15f)
                    {
                        allowRotate = false;
                        return;
                    }

                    allowRotate = true;
                    needLerp = false;
                }
                else if (x.phase == TouchPhase.Moved || x.phase == TouchPhase.Stationary)
                {
                    if (allowRotate)
                    {
                        needLerp = false;
                        // Drag is scaled by screen width: on a 1024 px wide screen the divisor is
                        // 0.25, so a 10 px move to the right changes t by -0.1.
                        t += -0.0025f * x.deltaPosition.x / (Screen.width / 4096f);
                        _ellipse();
                    }
                }
                else if (x.phase == TouchPhase.Ended && allowRotate)
                {
                    needLerp = true;
                    // Fling offset from the last frame's motion, capped at ±4 radians.
                    var ry = x.deltaPosition.x * (-0.024f) / (Screen.width / 4096f);
                    if (Mathf.Abs(ry) > 4)
                    {
                        if (ry > 1f)
                            ry = 4;
                        else
                            ry = -4;
                    }
                    // Snaps to the nearest multiple of RotationDegree; for example, t + ry = 1.9
                    // gives 1.512 slots with fraction 0.512, so lerpTo becomes 2 × 1.2566 ≈ 2.513.
                    var min = (t + ry);
                    var tv1 = min / RotationDegree;
                    var tv2 = tv1 - Mathf.Floor(tv1);
                    if (tv2 < 0.5)
                    {
                        lerpTo = RotationDegree * Mathf.Floor(tv1);
                    }
                    else
                    {
                        lerpTo = RotationDegree * Mathf.Ceil(tv1);
                    }
                }
            }
        }

        if (needLerp && !menuRotationCollider.isLocked)
        {
            // Moves 30% of the remaining distance each frame, so the snap speed depends on frame
            // rate.
            t = Mathf.Lerp(t, lerpTo, 0.3f);
            _ellipse();
            layerManager();
            if (t.Approximately(lerpTo))
            {
                needLerp = false;
            }
        }
    }

    [SerializeField]
    AnimationCurve ButtonMoveCurve;
    /// <summary>
    /// Stops every pulse tween and fades the front button's pulse alpha at 0.5 per second, which
    /// takes two seconds. With instantly set, the fade starts at 0.98 and so ends within a frame or
    /// so.
    /// </summary>
    public IEnumerator TurnOffPulseLights(bool instantly = false)
    {
        for (var i = 0; i < PulseLights.Length; i++)
        {
            PulseLights[i].GetComponent<TweenColor>().enabled = false;
        }

        float lerp = 0;
        if (instantly)
            lerp = 0.98f;
        while (lerp < 1f)
        {
            lerp += Time.deltaTime * 0.5f;
            PulseLights[ind].alpha = 1 - lerp;
            yield return null;
        }
    }

    /// <summary>
    /// Shows the front button's pulse at its end colour, leaves only its tween running, and clears
    /// menuRotationCollider.isLocked so dragging can rotate again.
    /// </summary>
    public void TurnOnPulseLight()
    {
        var componentColor = PulseLights[ind].GetComponent<TweenColor>();
        componentColor.tweenFactor = 1;
        for (var i = 0; i < PulseLights.Length; i++)
        {
            PulseLights[i].GetComponent<TweenColor>().enabled = false;
        }
        PulseLights[ind].enabled = true;
        componentColor.Sample(componentColor.tweenFactor, false);
        componentColor.enabled = true;

        CollidersLocked = true;
        menuRotationCollider.isLocked = false;
    }

    List<EventDelegate> callbacks = new List<EventDelegate>(3);
    /// <summary>
    /// Callbacks are added as one-shot and run after the next lerpMenuButtons finishes.
    /// </summary>
    public void AddLerpMenuCallback(EventDelegate.Callback call)
    {
        EventDelegate.Add(callbacks, call, true);
    }
    public void LerpMenuButtons(float amount, float duration, EventDelegate.Callback callback, bool blockInput = false, bool unblockInput = true)
    {
        // Any running rotation is cancelled first; Amount keeps its unreached target, so the new
        // amount is added to it.
        if (LerpMenuButtonWork!=null)
        {
            LerpMenuButtonWork.Cancel();
            LerpMenuButtonWork = null;
        }

        LerpMenuButtonWork = Work.Do(lerpMenuButtons(amount, duration, callback, blockInput, unblockInput));
    }
    Work LerpMenuButtonWork;
    public bool ButtonsLerping = false;

    public int TweenIndex;
    /// <summary>
    /// Moves t from its current value to Amount along ButtonMoveCurve over duration seconds. The
    /// loop ends only when t reaches Amount, so the curve has to reach 1.
    /// </summary>
    IEnumerator lerpMenuButtons(float amount, float duration, EventDelegate.Callback callback, bool blockInput, bool unblockInput)
    {
        ButtonsLerping = true;
        // A zero duration would divide by zero in the step, so 0.5 s is used instead.
        if (Math.Abs(duration) <= Mathf.Epsilon)
            duration = 0.5f;

        AMenuIsOpened = blockInput;

        // With no pending target, Amount starts from t + amount; otherwise amount is added to the
        // pending target.
        Amount += Math.Abs(Amount) <= Mathf.Epsilon ? (t + amount) : amount;
        float lerp = 0;
        // Rounding keeps the target on a button slot.
        Amount = MathUtils.RoundToNearestMultiple(Amount, RotationDegree);
        lerpTo = Amount;
        float from = t;
        float to = Amount;
        while (!t.Approximately(Amount))
        {
            lerp += (Time.deltaTime / duration);
            t = Mathf.Lerp(from, to, ButtonMoveCurve.Evaluate(lerp));
            _ellipse();
            yield return null;
        }
        // Setting lerpTo to t stops Update's snap from pulling t elsewhere afterwards, and
        // resetting Amount makes the next call start from t.
        lerpTo = t;
        Amount = 0;
        _ellipse();

        // Input is given back only when requested and Settings.Tutorial.TutorialQuest is true.
        if (unblockInput && Settings.Tutorial.TutorialQuest)
        {
            menuRotationCollider.isLocked = false;
            MenuManager.Current.BlockInput(false);
            AMenuIsOpened = false;
        }

        if (callback != null)
            callback();

        EventDelegate.Execute(callbacks);
        ButtonsLerping = false;
    }

    public void PressButton(MainMenuButtonType button)
    {
        RotateToButton(button, null, true);
    }

    public bool needLerp
    {
        get { return _needLerp; }
        set { _needLerp = value; }
    }
    public int ind;

    /// <summary>
    /// Presses directly when the button is already in front. Otherwise it turns the shortest way
    /// and, after the 0.2 s lerp, optionally sends OnClick to the new front button.
    /// </summary>
    public void RotateToButton(MainMenuButtonType button, EventDelegate.Callback callback = null, bool press = false, bool unblockInput = true)
    {
        _ellipse();
        int but = (int)button;
        menuRotationCollider.isLocked = true;
        if (ind == but && press)
        {
            Buttons[ind].SendMessage("OnClick");    // ind -> 0..4
            if (callback != null)
                callback();

            return;
        }

        // Wraps the slot distance into -2..2 for five buttons: from ind 0 to button 4, dist -4
        // becomes -4 + 5 = 1, one slot the other way.
        int dist = ind - but;
        if (Mathf.Abs(dist) > 2)
        {
            dist -= (int)Mathf.Sign(dist) * Buttons.Length;
        }
        LerpMenuButtons(dist * RotationDegree, 0.2f,
            () =>
            {
                if (Settings.Tutorial.TutorialQuest)
                {
                    menuRotationCollider.isLocked = false;
                }
                if (press)
                {
                    Buttons[ind].SendMessage("OnClick");
                }
                if (callback != null) callback();
            }, unblockInput: unblockInput);
    }
    public Color LightBlue;
    public Color Grey;

    [SerializeField]
    Color IconGrey, IconYellow, CircleGrey, CircleWhite;
    public bool AMenuIsOpened
    {
        get { return _aMenuIsOpened; }
        // Opening a menu disables every collider in Colliders and sets CollidersLocked; closing
        // re-enables them.
        set
        {
            _aMenuIsOpened = value;
            CollidersLocked = value;

            for (var i = 0; i < Colliders.Length; i++)
            {
                Colliders[i].enabled = !value;
            }
        }
    }
    private int[,] sorrend;

    public bool CollidersLocked = false;
    private bool breakLerp;
    public void layerManager()
    {
        // ind becomes the button with the lowest world z, which is the front one.
        for (int i = 0; i < Buttons.Length; i++)
            if (Buttons[i].position.z < Buttons[ind].position.z)
                ind = i;

        // Index order sorted by descending local z, so x2[0] is the farthest button; the array
        // assumes five buttons.
        int[] x2 = { 0, 1, 2, 3, 4 };
        int h;
        for (int a1 = 0; a1 < Buttons.Length; a1++)
        {
            for (int b = a1 + 1; b < Buttons.Length; b++)
            {
                if (Buttons[x2[a1]].transform.localPosition.z < Buttons[x2[b]].transform.localPosition.z)
                {
                    h = x2[a1];
                    x2[a1] = x2[b];
                    x2[b] = h;
                }
            }
        }

        for (int i = 0; i < Buttons.Length; i++)
        {
            // Each button owns eight consecutive depth slots, so the front button's widgets draw
            // above all others.
            var depth = i * 8; //0,8,16,24?
            Backgrounds[x2[i]].depth = depth;
            Icons[x2[i]].depth = depth + 1;
            PulseLights[x2[i]].depth = depth + 2;
            Reflections[x2[i]].depth = depth + 3;
            Circles[x2[i]].depth = depth + 4;
            Lights[x2[i]].depth = depth + 5;
            Labels[x2[i]].depth = depth + 6;
            if (Badges[x2[i]] != null)
                Badges[x2[i]].depth = depth + 7;
        }

        float minz = -249.75f, maxz = -208.45f;

        Color32 colorToWhite = new Color32(255, 255, 255, 0);

        for (int i = 0; i < Icons.Length; i++)
        {
            // Alphas are saved because assigning a colour also overwrites alpha, and they are
            // restored afterwards.
            float a = Backgrounds[i].alpha;
            float b = Icons[i].alpha;
            float d = Circles[i].alpha;

            // Only buttons near the front slot are tinted, with lerp = |z + 208.45| / 41.3, which
            // is 1 at z -249.75 and about 0.92 at the -246.45 cut-off.
            if (Buttons[i].localPosition.z < -246.45f)
            {
                //from grey to blue
                float lerp = Mathf.Abs(Buttons[i].localPosition.z - maxz) / (maxz - minz);
                Backgrounds[i].color = Color.Lerp(Grey, LightBlue, lerp);
                PulseLights[i].color = Color.Lerp(colorToWhite, PulseLights[i].GetComponent<TweenColor>().from, lerp);
                Circles[i].color = Color.Lerp(CircleGrey, CircleWhite, lerp);
                Icons[i].color = Color.Lerp(IconGrey, IconYellow, lerp);
            }
            else
            {
                Circles[i].color = CircleGrey;
                PulseLights[i].color = colorToWhite;
                Backgrounds[i].color = Grey;
                Icons[i].color = IconGrey;
            }
            Backgrounds[i].alpha = a;
            Icons[i].alpha = b;
            Circles[i].alpha = d;
        }
        colliderManager();
    }

    /// <summary>
    /// Disables every button collider and pulse tween. Then, unless a menu is open, and only while
    /// the front button sits near the front slot, it restarts that button's pulse from the start
    /// and enables its collider.
    /// </summary>
    public void colliderManager()
    {
        for (var i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].GetComponent<BoxCollider>().enabled = false;
            PulseLights[i].GetComponent<TweenColor>().enabled = false;
        }

        if (!AMenuIsOpened)
        {
            if (Buttons[ind].localPosition.z < -246.4f)
            {
                var componentColor = PulseLights[ind].GetComponent<TweenColor>();
                componentColor.tweenFactor = 0;
                componentColor.Sample(componentColor.tweenFactor, false);
                componentColor.Play(true);
                componentColor.enabled = true;

                Buttons[ind].GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    public void disableAllColliders()
    {
        foreach (Transform tr in Buttons)
        {
            tr.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// On pause or resume after the first second, snaps t to the nearest slot unless a snap is
    /// already running.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (Time.realtimeSinceStartup < 1) return;
        if (needLerp) return;
        lerpTo = MathUtils.RoundToNearestMultiple(t, RotationDegree);
        needLerp = true;
    }

    public UnityEngine.Vector2 YPosition;
}
