using UnityEngine;

/// <summary>
/// Moves Camera along the way
/// </summary>
internal class CameraStand : MonoBehaviour
{
    /// <summary>
    /// This... Is the pointer. To myself.
    /// </summary>
    public static CameraStand Current;
    private Transform _transform;
    private Transform _cameraTransform;
    private Camera _mainCamera;

    /// <summary>
    /// Divides the ship's sideways offset when placing the camera.
    /// </summary>
    public float XOffsetDivisor = 2f;

    /// <summary>
    /// This one controls how drastically the camera moves in accordance with the ship.
    /// </summary>
    public float RotationLerpSpeed = 1f;

    /// <summary>
    /// This one controls how drastically the camera moves according to the music.
    /// </summary>
    public float HeightLerpSpeed = 1f;
    public float HeightLerpTime = 0.01f;
    public float HeightChangeMultiplier = 1f;
    public float MaxHeight = 999f;
    public float MinHeight = -999f;
    public float MaxAngleDifference = 30f;

    /// <summary>
    /// where the camera should be following. this is now the ship.
    /// </summary>
    public Transform followTrans;
    private float rotationVelo;
    public Vector2 MinCameraCoords;
    public Vector2 MaxCameraCoords;
    public float MinCameraFOV;
    public float MaxCameraFOV;
    private float _height;
    private float _heightChangeVelocity;
    private int _lastIndex;
    private static float roti;

    /// <summary>
    /// Gets the currentheight of the camera.
    /// </summary>
    /// <value>The current height.</value>
    public float RelativeHeight
    {
        // 0 at MinHeight and 1 at MaxHeight. With the defaults -999 and 999, a height of 0 gives
        // 0.5.
        get { return Mathf.InverseLerp(MinHeight, MaxHeight, _height); }
    }

    /// <summary>
    /// Awake call Camera Main GameObject!
    /// </summary>
    private void Awake()
    {
        Current = this;
        _transform = transform;
        _mainCamera = Camera.main;
        _cameraTransform = _mainCamera.transform;
        // Starts at the same value SmoothDamp pulls toward, so there is no initial swing.
        _height = MaxCameraCoords.x;
    }

    private void OnDestroy()
    {
        Current = null;
    }

    /// <summary>
    /// Update this instance. equals to update method in unity
    /// </summary>
    private void Update()
    {
        // Still runs while frozen even when the music has stopped.
        if (!Control.Current.ShouldUpdate && !InGameTools.IsFrozen)
        {
            return;
        }

        // Update height
        var prevHeight = _height;
        var track = MusicData.Current.Palya;
        var index = Ship.Current.Index;
        var musicHeight = track.Heights[index];
        _lastIndex = index;
        // Music height pushes the camera each frame, then SmoothDamp pulls it back toward
        // MaxCameraCoords.x, with its speed capped by HeightLerpSpeed.
        _height += musicHeight * HeightChangeMultiplier;
        _height = Mathf.SmoothDamp(_height, MaxCameraCoords.x, ref _heightChangeVelocity, HeightLerpTime, HeightLerpSpeed);

        // Clamp to bounds
        _height = Mathf.Clamp(_height, MinHeight, MaxHeight);
      
        var newForward = Quaternion.Slerp(_transform.localRotation, followTrans.localRotation, RotationLerpSpeed * Time.deltaTime);
        // The camera never trails the ship's rotation by more than MaxAngleDifference degrees.
        newForward = Quaternion.RotateTowards(followTrans.localRotation, newForward, MaxAngleDifference);
      
        // It is also kept within 30 degrees of the track ten points ahead, with the index clamped
        // to the last point near the end.
        newForward = Quaternion.RotateTowards(track[Mathf.Min(Ship.Current.Index + 10, track.Count - 1)].Rotation, newForward, 30f);
        // By default the camera takes half the ship's sideways offset, so it follows lane changes
        // only partly.
        var position = MusicData.Current.Palya.Index2PositionFastRight(Ship.Current.IndexF, Ship.Current.ShipOffset / XOffsetDivisor);

        UpdatePosition(newForward, position);
    }

    public void UpdatePosition(Quaternion rotation, Vector3 position)
    {
        _transform.localRotation = rotation;
        _transform.localPosition = position;
      
        _mainCamera.fieldOfView = MaxCameraFOV;

        // The camera's z distance follows the height: MinCameraCoords.y at the lowest point and
        // MaxCameraCoords.y at the highest.
        _cameraTransform.localPosition = new Vector3(0f, _height,
            Mathf.Lerp(MinCameraCoords.y, MaxCameraCoords.y, RelativeHeight));
    }
}
