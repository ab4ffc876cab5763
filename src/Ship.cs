/*
 * Moves the player's ship along the song's track and sideways across three lanes, and tilts the
 * ship and its model to follow the track. Track position, speed and index all come from the audio
 * play time, looked up in `MusicData.Current.Palya`, so the ship follows the music rather than its
 * own velocity. `Awake` publishes the instance in `Current` and spawns the ship model and addon.
 * `Start` snaps the rotation to the start of the track. `Update` calls `moveShip` to change
 * `ShipOffset` from input, then places the body on the track and eases its rotation. Lane flash
 * colours are refreshed only on frames allowed by `FrameScheduler`.
 */
#region using

using System;
using UnityEngine;

#endregion

public class Ship : MonoBehaviour
{
    //user control speed, movement
    private const float LaneWidth = 16.666666f;
    public static Ship Current;

    public GameObject Addon;
    public Transform shipModelTransform;
    private Transform _transform;
    private float yVelocityangel;
    [HideInInspector] public Color FlashSurfaceColor;
    [HideInInspector] public Color FlashOutsideColor;

    [SerializeField] private Material FlashMaterial;

    [SerializeField] private float _shipOffset;
    [SerializeField] private float _shipOffset2;

    public float _shipOffSetDelta;

    /// <summary>
    /// Sideways offset of the model from the track centre. Setting it records old minus requested
    /// value in `_shipOffSetDelta` before clamping to the serialized margins, and `moveShip` uses
    /// that delta for the model's roll on the next frame.
    /// </summary>
    public float ShipOffset
    {
        get
        {
            return _shipOffset;
            
        }
        set
        {
            _shipOffSetDelta = _shipOffset - value;
            _shipOffset = Mathf.Clamp(value, LeftMargin, RightMargin);

        }
    }

    public float lastposition = 25;

    /// <summary>
    /// Setting this clamps `ShipOffset` but stores the unclamped value in `_shipOffset2`, so the
    /// two can differ near the margins.
    /// </summary>
    public float ShipOffsetAllito
    {
        get { return _shipOffset2; }
        set
        {
            ShipOffset = value;
            _shipOffset2 = value;
        }
    }

    public Vector3 Position
    {
        get
        {
            return _transform.localPosition;
        }
        set
        {
            _transform.localPosition = value;
        }
    }

    public Vector3 AccuratePosition
    {
        get
        {
            return MusicData.Current.Palya.Time2Position(AudioSourcePlus.Current.playTime, _shipOffset, 0);
        }
    }


    public Vector3 LocalEulerAngles
    {
        get { return _transform.localEulerAngles; }
        set { _transform.localEulerAngles = value; }
    }

    /// <summary>
    /// Track distance at the current play time; any exception in the lookup yields 0.
    /// </summary>
    public float Distance
    {
        get
        {
            try
            {
                return MusicData.Current.Palya.Time2Distance(AudioSourcePlus.Current.playTime);
            }
            catch
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Zero while the rounded index is below 2; otherwise the speed of the track point at the
    /// current index, which is evaluated again for the lookup.
    /// </summary>
    public float Speed
    {
        get
        {
            var index = Index;
            if (index < 2) return 0;
            return MusicData.Current.Palya[Index].Speed;
        }
    }

    /// <summary>
    /// Speed divided by 6, with no low-index check; any exception yields 0.
    /// </summary>
    public float NormalizedSpeed
    {
        get
        {
            try
            {
                return MusicData.Current.Palya[Index].Speed/6;
            }
            catch
            {
                return 0;
            }
        }
    }
    /// <summary>
    /// Set by a field initializer when the component is constructed, before `Awake`, so
    /// `MusicData.Current` must already be set by then.
    /// </summary>
    private PalyaData palya = MusicData.Current.Palya;

    /// <summary>
    /// Fractional track index at the play time, rounded to the nearest point; any exception gives
    /// 0.
    /// </summary>
    public int Index
    {
        get
        {
            try
            {
                return Mathf.RoundToInt(MusicData.Current.Palya.Time2Index(AudioSourcePlus.Current.playTime));
            }
            catch
            {
                return 0;
            }
        }
    }

    public float IndexF
    {
        get
        {
            return MusicData.Current.Palya.Time2Index(AudioSourcePlus.Current.playTime);
        }
    }

    /// <summary>
    /// Each read advances the smoothing velocity in `yVelocityangel`. The world z angle, pushed by
    /// how far x is from `lastposition`, is eased toward 0 over about 0.38 s.
    /// </summary>
    public float MoveRotation
    {
        get
        {
            return Mathf.SmoothDampAngle(_transform.eulerAngles.z + (-(_transform.position.x-lastposition)), 0, ref yVelocityangel, 0.38f);

        }
    }

    public FlashScript[] LaneFlash;

    [SerializeField]
    private float LeftMargin;
    [SerializeField]
    private float RightMargin;

    public bool LeftSidePressed;
    public bool RightSidePressed;

    public float DistanceFromTrack
    {
        get { return shipModelTransform.localPosition.y; }
        set
        {
            Vector3 localPosition = shipModelTransform.localPosition;
            localPosition.y = value;
            shipModelTransform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// `lane` must be a valid index into `LaneFlash`.
    /// </summary>
    public void Flash(int lane)
    {
        LaneFlash[lane].Flash();
    }

    [SerializeField]
    public GameObject[] Engines; //engines Tilt in order Front, Up, Left, Right
    public float MaxAngleDifferenceLerpSpeed;
    public Vector3 MaxAngleDifferences; //angle differences using to tilt engines in x,y,z
    private Quaternion palyaRotation; //Rotation after Ïndex2Rotation
    private float lerpSpeed; //lerpSpeed using to rotate between gameobject local rotation and palyaRotation
    //sendRotation in x-y-z euler angles, calculated with lerpSpeed
    private float rotatex, rotatey, rotatez;
    //deltaRotation between current rotate andpalyaRotation
    private float deltaRotationX, deltaRotationY, deltaRotationZ;

    /// <summary>
    /// Maps the offset to a fractional lane number: offset -16.67 gives 0, 0 gives (0 - 8.33 + 25)
    /// / 16.67 = 1, and +16.67 gives 2.
    /// </summary>
    public float LanePrecise
    {
        get
        {
            return (ShipOffset - (LaneWidth / 2) + 25) / LaneWidth;
        }
    }

    private void Awake()
    {
        Current = this;
		_transform = transform;
        PrepareShip();
        PrepareAddon();
    }

    /// <summary>
    /// Uses the active ship prefab if one is set, otherwise the default, and parents it under this
    /// transform at the starting offset and 2.6 units up.
    /// </summary>
    private void PrepareShip()
    {
        if (AssetManager.ActiveShip != null)
        {
            shipModelTransform = Instantiate(AssetManager.ActiveShip.GamePrefab).transform;
        }
        else
        {
            shipModelTransform = Instantiate(AssetManager.Current._DefaultShip).transform;
        }
        shipModelTransform.parent = transform;
        shipModelTransform.localPosition = new Vector3(ShipOffset, 2.6f, 0);
    }

    /// <summary>
    /// With no active addon the HUD addon indicator is hidden; ammo is set up only when the addon
    /// was spawned and a local user exists.
    /// </summary>
    private void PrepareAddon()
    {
        if (AssetManager.ActiveAddon != null)
        {
            Addon = Instantiate(AssetManager.ActiveAddon.GamePrefab) as GameObject;
            if (Addon != null && MusiLocalUser.LocalUser != null)
            {
                InitAmmoIndicator();
            }
        }
        else
        {
            AddonIndicator.Current.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Needs `Addon`, `MusiLocalUser.LocalUser` and `AssetManager.ActiveAddon` to be non-null;
    /// charges are copied from the user and per-use cost from the addon asset.
    /// </summary>
    public void InitAmmoIndicator()
    {
        var addon = Addon.GetComponentInChildren<ShipAddon>();
        if (addon != null)
        {
            addon.BatteryCharges = MusiLocalUser.LocalUser.AmmoCount;
            addon.ChargeConsumedPerUse = AssetManager.ActiveAddon.ChargesConsumedPerUse;
            AddonIndicator.Current.AmmoIndicator.UpdateRepresentation(addon.BatteryCharges);
        }
    }

    private void Start()
    {
        _transform.localRotation = MusicData.Current.Palya.Index2RotationSnap(0);
        _currentTilt = _transform.localEulerAngles.x;
    }

    private float _currentTilt;
    private float _currentTiltVelocity;
    private void Update()
    {
        if (Control.Current.ShouldUpdate || InGameTools.IsFrozen)
        {
            moveShip();
            shipModelTransform.SetLocalPosition(
                    ShipOffset,
                    float.NaN,
                    float.NaN
            );

            // The fractional index is capped at Count-2 before the unchecked lookup, so after that
            // point in the song the ship stays at that track position.
            _transform.localPosition = palya.Index2PositionNoCheck(Math.Min(IndexF, palya.Count-2));

            palyaRotation = palya.Index2RotationSnap(IndexF);

            // `LerpAngle` clamps its factor to 0..1, so a long frame snaps straight to the track
            // rotation.
            lerpSpeed = (MaxAngleDifferenceLerpSpeed*Time.deltaTime);

            rotatex = Mathf.LerpAngle(_transform.eulerAngles.x, palyaRotation.eulerAngles.x, lerpSpeed);
            rotatey = Mathf.LerpAngle(_transform.eulerAngles.y, palyaRotation.eulerAngles.y, lerpSpeed);
            rotatez = Mathf.LerpAngle(_transform.eulerAngles.z, palyaRotation.eulerAngles.z, lerpSpeed);

            deltaRotationX = Mathf.DeltaAngle(rotatex, palyaRotation.eulerAngles.x);
            deltaRotationY = Mathf.DeltaAngle(rotatey, palyaRotation.eulerAngles.y);
            deltaRotationZ = Mathf.DeltaAngle(rotatez, palyaRotation.eulerAngles.z);

            // Caps how far each axis may lag behind the track. Example: target x 30, current 0,
            // factor 0.1 gives 3, leaving 27; with a limit of 10 the result becomes 30 - 10 = 20.
            if (Mathf.Abs(deltaRotationX) > MaxAngleDifferences.x)
            {
                rotatex = palyaRotation.eulerAngles.x -
                          Mathf.Clamp(deltaRotationX, -MaxAngleDifferences.x, MaxAngleDifferences.x);
            }
            if (Mathf.Abs(deltaRotationY) > MaxAngleDifferences.y)
            {
                rotatey = palyaRotation.eulerAngles.y -
                          Mathf.Clamp(deltaRotationY, -MaxAngleDifferences.y, MaxAngleDifferences.y);
            }
            if (Mathf.Abs(deltaRotationZ) > MaxAngleDifferences.z)
            {
                rotatez = palyaRotation.eulerAngles.z -
                          Mathf.Clamp(deltaRotationZ, -MaxAngleDifferences.z, MaxAngleDifferences.z);
            }

            _transform.eulerAngles = new Vector3(rotatex, rotatey, rotatez);

            if (FrameScheduler.Instance.ShouldRun())
            {
                foreach (FlashScript t in LaneFlash)
                {
                    t.UpdateColors();
                }
            }
        }
    }

    /// <summary>
    /// The stored colour keeps its alpha, but the copy written to each lane material's `_Color1`
    /// has alpha 0.
    /// </summary>
    public void SetOutsideColor(Color32 outside)
    {
        FlashOutsideColor = outside;
        outside.a = 0;
        foreach (FlashScript t in LaneFlash)
            t.Material.SetColor("_Color1", outside);
    }

    /// <summary>
    /// Alpha is cleared before storing, unlike `SetOutsideColor`.
    /// </summary>
    public void SetSurfaceColor(Color32 surfaceColor)
    {
        surfaceColor.a = 0;
        FlashSurfaceColor = surfaceColor;
    }


    public bool InputCaptured;
    public int targetLane = 1;
    public float SpeedBonus = 1f;
    

    /// <summary>
    /// Skips the frame when the last UI hit was the pause button. A set `InputCaptured` flag
    /// swallows exactly one frame and is then cleared.
    /// </summary>
    private void moveShip()
    {
        if (UICamera.lastHit.transform == PauseButton.Current.transform)
            return;
        if (InputCaptured)
        {
            InputCaptured = false;
            return;
        }

        float moveTo;

        if (!Settings.Magneto)
        {
            if (Settings.controlMode == ControlMode.Tilt)
            {
                // Tilt adds gravity.x × 300 × deltaTime × (Sensitivity+1) to the offset. For
                // example, 0.5 × 300 × 0.02 × 2 = 6 units this frame.
                moveTo = Input.gyro.gravity.x * 300 * Time.deltaTime * (Settings.Sensitivity + 1);
                moveTo += ShipOffset;
            }
            else
            {
                // Tap mode: each press moves one lane and is consumed, with left winning if both
                // are set. The lane is clamped to 0..2, and the offset eases toward the lane
                // centre (-16.67, 0 or 16.67) by deltaTime × 15 × SpeedBonus. At 0.02 s that is
                // 30% of the gap per frame.
                if (LeftSidePressed)
                {
                    targetLane--;
                    LeftSidePressed = false;
                }
                else if (RightSidePressed)
                {
                    targetLane++;
                    RightSidePressed = false;
                }
                targetLane = Mathf.Clamp(targetLane, 0, 2);
                moveTo = Mathf.Lerp(ShipOffset, targetLane * LaneWidth + (LaneWidth / 2) - 25, Time.deltaTime * 15 * SpeedBonus);
            }
        }
        else 
        {
            if (Settings.controlMode == ControlMode.Tilt)
            {
                moveTo = Input.gyro.gravity.x * 300 * Time.deltaTime * (Settings.Sensitivity + 1);
                moveTo += ShipOffset;
            }
            else
            {
                // Hold mode: the flags are not cleared here. Left alone gives lane 0, right alone
                // gives lane 2, and none or both give the middle lane.
                if (LeftSidePressed && !RightSidePressed)
                {
                    targetLane = 0;
                }
                else if (RightSidePressed && !LeftSidePressed)
                {
                    targetLane = 2;
                }
                else
                {
                    targetLane = 1;
                }
                moveTo = Mathf.Lerp(ShipOffset, targetLane * LaneWidth + (LaneWidth / 2) - 25, Time.deltaTime * 15 * SpeedBonus);
            }
        }
        // The model rolls by 2.5 × last frame's offset change and eases back toward 0. Moving
        // right makes the delta negative, so z decreases.
        shipModelTransform.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(shipModelTransform.localEulerAngles.z + (_shipOffSetDelta * 2.5f), 0, Time.deltaTime * 4));
        // Limits the offset to the outer lane centres before the setter applies the serialized
        // margins.
        ShipOffset = Mathf.Clamp(moveTo, -16.666668f, 16.666664f);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
    }
}
