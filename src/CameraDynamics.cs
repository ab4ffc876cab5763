/*
 * Adjusts a separate HUD camera to the main camera's motion relative to the ship. Each frame the z
 * gap's change since last frame widens or narrows the HUD field of view, which then eases back
 * toward 60. The y gap pulls the HUD camera's height away from its stored start height.
 */
using UnityEngine;

public class CameraDynamics : MonoBehaviour 
{
    public GameObject Hud;
    public Camera HudCamera;
 
    private float _lastX;
    private float _lastY;
    private float _lastMagnitude;
    private bool _hasLastMagnitude;
  
    public float boost;
    public float boost2;
    public float lerpValue;
    public float restoreTime;
 
    private Vector3 cameraLocationBackup;

    private void Start()
    {
        cameraLocationBackup = HudCamera.transform.position;
    }

    private void Update()
    {
        var track = MusicData.Current.Palya[Ship.Current.Index];
        var camera = Camera.main;
        var distance = camera.transform.position - Ship.Current.transform.position;
        var magnitude = distance.z;
        var height = distance.y;
        // Seeds the previous z gap on the first frame, so the first fovChange is zero.
        if (!_hasLastMagnitude)
        {
            _lastMagnitude = magnitude;
            _hasLastMagnitude = true;
        }
        // The previous gap -10 and current gap -12 with boost 2 give +4 degrees.
        var fovChange = (_lastMagnitude - magnitude) * boost;

        // Only y moves; x and z are always reset to the position stored in Start.
        HudCamera.transform.position = new Vector3(
            cameraLocationBackup.x,
            Mathf.Lerp(HudCamera.transform.position.y - height * boost2, cameraLocationBackup.y, lerpValue),
            cameraLocationBackup.z);

        HudCamera.fieldOfView = Mathf.Lerp(HudCamera.fieldOfView + fovChange, 60, 0.5f * Time.deltaTime);

        _lastMagnitude = magnitude;
    }
}
