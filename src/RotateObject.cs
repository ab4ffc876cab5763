using System.Collections;
using UnityEngine;

public class RotateObject : MonoBehaviour 
{
    private Transform _cachedTransform;

    public Vector3 RotationVector;
    
    public float RotateBackSpeed;

    public AnimationCurve Curve;

    Quaternion defaultQuaternion = Quaternion.identity;

    void Start()
    {
        _cachedTransform = transform;
        // The world rotation at Start is the pose the object returns to.
        defaultQuaternion = _cachedTransform.rotation;
    }

    /// <summary>
    /// If active then rotate continously
    /// </summary>
    void Update()
    {
        _cachedTransform.Rotate(RotationVector * Time.deltaTime);
    }

    /// <summary>
    /// If disabled then smoothly rotate back to starting position.
    /// </summary>
    void OnDisable()
    {
        // The return rotation starts as work so it can keep running after this component is
        // disabled.
        this.DoWork(RotateBack(), true, true, true, false);
    }

    public IEnumerator RotateBack()
    {
        //This is a kind of hack to prevent being killed on OnDisable.
        yield return null;

        var lerpValue = 0f;
        if(_cachedTransform == null)
        {
            yield break;
        }

        var currentQuaternion = _cachedTransform.rotation;
        while (lerpValue <= 1f)
        {
            // lerpValue grows by RotateBackSpeed each second, so the return takes about
            // 1/RotateBackSpeed seconds. For example, 2 takes half a second. A speed of zero or
            // less never finishes.
            lerpValue += RotateBackSpeed * Time.deltaTime;
            _cachedTransform.rotation = Quaternion.Lerp(currentQuaternion, defaultQuaternion, Curve.Evaluate(lerpValue));
            yield return null;
        }
    }
}
