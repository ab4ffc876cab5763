/*
 * Holds one immutable sample of the track: a point, its orientation as raw quaternion components
 * with the up and right axes precomputed, and the distance, speed and deltas at that point. The
 * constructor copies everything into float fields, and the properties rebuild Unity vectors on
 * demand. The static helpers interpolate between two samples: positions component by component,
 * and rotations by a normalized linear blend.
 */
using UnityEngine;

public class TrackPosition
{
	public readonly float x;
	public readonly float y;
	public readonly float z;

	public readonly float UpX;
	public readonly float UpY;
	public readonly float UpZ;
	
	public readonly float RightX;
	public readonly float RightY;
	public readonly float RightZ;

	readonly float _qX;
	readonly float _qY;
	readonly float _qZ;
	readonly float _qW;

	public readonly float Distance;
	public readonly float Speed;

	public readonly float DeltaX;
	public readonly float DeltaY;
    public readonly float DeltaZ;
	
	/// <summary>
	/// The zrotation argument is stored as DeltaZ. Up and right are the rotation applied to the
	/// world up and right unit vectors.
	/// </summary>
	public TrackPosition(Vector3 position, Quaternion rotation, float distance, float speed, float deltaX, float deltaY, float zrotation)
	{
		x = position.x;
		y = position.y;
		z = position.z;

		var up = (rotation * Vector3.up);
		UpX = up.x;
		UpY = up.y;
		UpZ = up.z;
		
		var right = (rotation * Vector3.right);
		RightX = right.x;
		RightY = right.y;
		RightZ = right.z;

		_qX = rotation.x;
		_qY = rotation.y;
		_qZ = rotation.z;
		_qW = rotation.w;

		Distance = distance;
		Speed = speed;

        DeltaX = deltaX;
		DeltaY = deltaY;
        DeltaZ = zrotation;
	}

	public Vector3 Up
	{
		get { return new Vector3(UpX, UpY, UpZ); }
	}
	
	public Vector3 Right
	{
		get { return new Vector3(RightX, RightY, RightZ); }
	}

    public Vector3 Position
	{
		get { return new Vector3(x, y, z); }
	}

	public Quaternion Rotation
	{
		get { return new Quaternion(_qX, _qY, _qZ, _qW); }
	}

    /// <summary>
    /// Expands the rotation matrix inline, giving Position + Rotation * new Vector3(upOffset,
    /// rightOffset, 0). So upOffset moves along the rotated x axis, the Right vector, and
    /// rightOffset along the rotated y axis, the Up vector. With identity rotation, ToPosition(2,
    /// 3) is the position plus (2, 3, 0).
    /// </summary>
    public Vector3 ToPosition(float upOffset = 0, float rightOffset = 0)
    {
        // The doubled components yield the 2·xy-style products of the quaternion-to-matrix
        // formula; for example, yY is 2·y².
        var qX = _qX * 2;
        var qY = _qY * 2;
        var qZ = _qZ * 2;
        
        var xX = _qX * qX;
        var yY = _qY * qY;
        var zZ = _qZ * qZ;
        var xY = _qX * qY;
        var xZ = _qX * qZ;
        var yZ = _qY * qZ;
        var wX = _qW * qX;
        var wY = _qW * qY;
        var wZ = _qW * qZ;

        return new Vector3
               {
                   x = x + 
                        upOffset * (1 - (yY + zZ)) +
                        rightOffset * (xY - wZ),
                   
                   y = y + 
                       upOffset * (xY + wZ) +
                       rightOffset * (1 - (xX + zZ)),

                   z = z +
                       upOffset * (xZ - wY) +
                       rightOffset * (yZ + wX),
               };
    }

    /// <summary>
    /// Moves along the cached Right axis by the given amount in world units; OffsetUp does the same
    /// along Up.
    /// </summary>
    public Vector3 OffsetRight(float right)
    {
        return new Vector3(x + RightX * right, y + RightY * right, z + RightZ * right);
    }

    public Vector3 OffsetUp(float up)
    {
        return new Vector3(x + UpX * up, y + UpY * up, z + UpZ * up);
    }

	public static Vector3 LerpFast(TrackPosition one, TrackPosition two, float t)
	{
        return new Vector3
        {
            x = MathUtils.Lerp(one.x, two.x, t),
            y = MathUtils.Lerp(one.y, two.y, t),
            z = MathUtils.Lerp(one.z, two.z, t),
        };
	}

	/// <summary>
	/// The blended right axis is used without renormalizing, so between two differing axes its
	/// length falls below 1 and the offset shrinks with it.
	/// </summary>
	public static Vector3 LerpFastRight(TrackPosition one, TrackPosition two, float t, float right)
	{
        return new Vector3
        {
            x = MathUtils.Lerp(one.x, two.x, t) + MathUtils.Lerp(one.RightX, two.RightX, t) * right,
            y = MathUtils.Lerp(one.y, two.y, t) + MathUtils.Lerp(one.RightY, two.RightY, t) * right,
            z = MathUtils.Lerp(one.z, two.z, t) + MathUtils.Lerp(one.RightZ, two.RightZ, t) * right,
        };
	}

	/// <summary>
	/// Uses the same blend as LerpFastRight and adds upOffset along the interpolated up axis. Here,
	/// unlike ToPosition, each offset follows the axis its name gives.
	/// </summary>
	public static Vector3 Lerp(TrackPosition one, TrackPosition two, float t, float upOffset = 0, float rightOffset = 0)
	{
        return new Vector3
        {
            x = MathUtils.Lerp(one.x, two.x, t) + MathUtils.Lerp(one.RightX, two.RightX, t) * rightOffset +
                                                  MathUtils.Lerp(one.UpX, two.UpX, t) * upOffset,
            y = MathUtils.Lerp(one.y, two.y, t) + MathUtils.Lerp(one.RightY, two.RightY, t) * rightOffset +
                                                  MathUtils.Lerp(one.UpY, two.UpY, t) * upOffset,
            z = MathUtils.Lerp(one.z, two.z, t) + MathUtils.Lerp(one.RightZ, two.RightZ, t) * rightOffset +
                                                  MathUtils.Lerp(one.UpZ, two.UpZ, t) * upOffset,
        };
	}

	/// <summary>
	/// Normalized linear interpolation. If the four-component dot product is negative, the second
	/// quaternion is negated so the blend takes the shorter way between the same two orientations.
	/// The result is then scaled back to unit length; t 0 returns one.
	/// </summary>
	public static Quaternion RotationLerp(TrackPosition one, TrackPosition two, float t)
	{
        float invFraction = 1 - t;
        float resultX;
        float resultY;
        float resultZ;
        float resultW;
        if (one._qX * two._qX + one._qY * two._qY + one._qZ * two._qZ + one._qW * two._qW >= 0)
        {
            resultX = invFraction * one._qX + t * two._qX;
            resultY = invFraction * one._qY + t * two._qY;
            resultZ = invFraction * one._qZ + t * two._qZ;
            resultW = invFraction * one._qW + t * two._qW;
        }
        else
        {
            resultX = invFraction * one._qX - t * two._qX;
            resultY = invFraction * one._qY - t * two._qY;
            resultZ = invFraction * one._qZ - t * two._qZ;
            resultW = invFraction * one._qW - t * two._qW;
        }

        var mag = resultX * resultX + resultY * resultY + resultZ * resultZ + resultW * resultW;
        var quatMag = 1.0f / Mathf.Sqrt(mag);

        resultX *= quatMag;
        resultY *= quatMag;
        resultZ *= quatMag;
        resultW *= quatMag;

        return new Quaternion(resultX, resultY, resultZ, resultW);
    }
}
