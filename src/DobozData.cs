/*
 * Holds one cube entry of a level: type and lane can be reassigned after construction, while time
 * and strength are fixed once the constructor sets them.
 */
using UnityEngine;

public class DobozData : System.IComparable<DobozData>
{
    private readonly Vector3 _position;
    private readonly Quaternion _rotation;
    private KockaType _type;
    private readonly float _time;
    private int _lane;
    private readonly float _strength;

    public DobozData(KockaType type, float time, int lane, float strength)
        //IMPORTANT: Ha változik hozzá kell adni az assetmanagerben a Serialize-t is!
    {
        _type = type;
        _time = time;
        _lane = lane;
        _strength = strength;
    }

    public KockaType Type
    {
        get { return _type; }
        set { _type = value; }
    }

    public float Time
    {
        get { return _time; }
    }

    public int Lane
    {
        get { return _lane; }
        set { _lane = value; }
    }

    public float Strength
    {
        get { return _strength; }
    }

    public override string ToString()
    {
        return string.Format("[DobozData: Type={0}, Time={1}, Lane={2}]", Type, Time, Lane);
    }

    /// <summary>
    /// Orders by strength alone, so entries with equal strength compare as equal whatever their
    /// time, lane or type; passing null throws.
    /// </summary>
    public int CompareTo(DobozData other)
    {
        return _strength.CompareTo(other._strength);
    }
}
