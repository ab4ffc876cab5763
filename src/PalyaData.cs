/*
 * Holds a generated level as parallel per-sample arrays and converts between time, sample index,
 * distance along the track, position and rotation. Time maps to index at 100 samples per second,
 * and index maps to distance, position or rotation by interpolating between neighbouring samples.
 * Distance maps back to index by searching Distances, which must be ascending. The level is
 * exposed as a read-only list of its TrackPosition samples.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PalyaData : MyReadOnlyCollection<TrackPosition>
{
    public TrackPosition[] Positions;
    public DobozData[] Cubes;
    public int[] Gates;
    public Tunnel[] Tunnels;
    public float[] Distances;
    public float[] Heights;
    public float LastDistance;
    public float[] Speeds;
    public TrackCollision[] Collisions;

    public RunwayData StartRunway;

    public RunwayData EndRunway;

    public Bounds2 TrackBounds;

    public Octleaf<int> Octree;

    #region List

    /// <summary>
    /// Backs the read-only list view, so Count equals Positions.Length.
    /// </summary>
    protected override IList<TrackPosition> Items
    {
        get { return Positions; }
    }
    #endregion

    /// <summary>
    /// Example: time 0.123 gives index 12.3, and the result lies 30% of the way from Distances[12]
    /// to Distances[13]; Time2Index caps the index at Count - 1, which the whole-number branch
    /// reads directly.
    /// </summary>
    public float Time2Distance(float time)
    {
        if (time < 0)
        {
            time = 0;
        }
        var index = Time2Index(time);
        var iIndex = (int) Mathf.Floor(index);
        if (index == iIndex)
        {
            return Distances[iIndex];
        }
        var d = index - iIndex;
        return Mathf.Lerp(Distances[iIndex], Distances[iIndex + 1], d);
    }

    public float Index2Distance(float index)
    {
        // Negative indices give a distance of zero; there is no upper clamp, so the index must not
        // exceed the last entry of Distances.
        if (index < 0)
        {
            return 0;
        }
        var iIndex = (int) Mathf.Floor(index);
        if (index == iIndex)
        {
            return Distances[iIndex];
        }
        return Mathf.Lerp(Distances[iIndex], Distances[Mathf.CeilToInt(index)], index - iIndex);
    }

    public Vector3 Distance2Position(float distance, float rightOffset = 0, float upOffset = 0)
    {
        return Index2Position(Distance2Index(distance), rightOffset, upOffset);
    }

    public Vector3 Time2Position(float time, float rightOffset = 0, float upOffset = 0)
    {
        return Index2Position(Time2Index(time), rightOffset, upOffset);
    }

    public Vector3 Index2Position(float index, float rightOffset = 0, float upOffset = 0, Vector3 offset = new Vector3())
    {
        if (index < 0)
        {
            index = 0;
        }
        // Indices at or past the last sample snap to it exactly, so the lerp below always has a
        // following sample.
        if (index >= Positions.Length - 1)
        {
            index = Count - 1;
        }
        var iIndex = (int) Mathf.Floor(index);
        if (index == iIndex)
        {
            return Positions[iIndex].ToPosition(upOffset, rightOffset) - offset;
        }
        var d = index - iIndex;
        return TrackPosition.Lerp(Positions[iIndex], Positions[iIndex + 1], d, upOffset, rightOffset) - offset;
    }

    public Vector3 Index2PositionSnap(float index, float rightOffset, float upOffset)
    {
        if (index < 0)
        {
            index = 0;
        }
        if (index >= Positions.Length)
        {
            index = Count - 1;
        }
        return Positions[(int) index].ToPosition(upOffset, rightOffset);
    }

    public Vector3 Index2PositionFast(float index)
    {
        // Clamping to Length - 2 keeps iIndex + 1 in range and needs at least two samples; the far
        // end returns the second-last sample rather than the last.
        index = Mathf.Clamp(index, 0, Positions.Length - 2);
        var iIndex = (int) index;
        return TrackPosition.LerpFast(Positions[iIndex], Positions[iIndex + 1], index - iIndex);
    }

    public Vector3 Index2PositionFastRight(float index, float rightOffset)
    {
        if (index < 0)
        {
            return Positions[0].Position;
        }
        if (Positions.Length - 1 <= index)
        {
            return Positions[Count - 1].Position;
        }
        var iIndex = (int)index;
        return TrackPosition.LerpFastRight(Positions[iIndex], Positions[iIndex + 1], index - iIndex, rightOffset);
    }

    public Vector3 Index2PositionNoCheck(float index)
    {
        // Nothing is clamped: the caller must keep 0 <= index < Length - 1.
        var iIndex = (int) index;
        return TrackPosition.LerpFast(Positions[iIndex], Positions[iIndex + 1], index - iIndex);
    }

    public Vector3 Index2PositionSnap(float index)
    {
        if (index < 0)
        {
            index = 0;
        }
        if (index > Positions.Length - 1)
        {
            index = Positions.Length - 1;
        }
        // Rounds to the nearest sample, for example 3.6 to sample 4.
        return Positions[Mathf.RoundToInt(index)].Position;
    }

    /**
	 * Negatív esetén az index a nextet mutatja, ami egy távolsággal() előbbre van (a)
	 * A távolság alapján lerbe van számolva az érték mindkét esetben (b)
	 */
    public float Distance2Index(float distance)
    {
        if (distance <= 0)
        {
            return 0;
        }
        // Needs Distances sorted ascending. A miss returns the complement of the first larger
        // entry: for Distances {0, 2, 5, 9} and distance 6 it is ~3, so iIndex is 2, next is 3 and
        // the result is 2 + (6 - 5) / (9 - 5) = 2.25. A distance past the last entry gives next
        // equal to Length and throws.
        var index = Array.BinarySearch(Distances, distance);
        if (0 <= index) return index;
        var iIndex = ~index - 1; // (a, ehhez nem kell a a ..+0.1*(...)
        var next = ~index;
        var d = MathUtils.InverseLerp(Distances[iIndex], Distances[next], distance); // (b)
        return iIndex + d;
    }

    public float Distance2Index(float distance, float startIndex)
    {
        if (distance <= 0)
        {
            return 0;
        }
        // The linear search starts at the sample after startIndex, and its result is read with the
        // same complement convention as BinarySearch.
        var index = Utils.LinearSearch(Distances, distance, Mathf.CeilToInt(startIndex));
        if (0 <= index) return index;
        var iIndex = ~index - 1;
        var next = ~index;
        var start = Distances[iIndex];
        var end = Distances[next];
        // A distance behind the sample before the search start returns the start index unchanged.
        if (distance < start)
        {
            return startIndex;
        }
        // Two equal neighbouring distances give 0 here instead of interpolating across a
        // zero-length step.
        var d = start == end ? 0 : MathUtils.InverseLerp(start, end, distance); // (b)
        return iIndex + d;
    }

    public float Distance2IndexFast(float distance, float startIndex)
    {
        var index = Utils.LinearSearchFast(Distances, distance, (int) startIndex);
        var iIndex = index - 1;
        MathUtils.MaxFast(ref iIndex, 0);
        var next = index;
        var d = MathUtils.InverseLerp(Distances[iIndex], Distances[next], distance); // (b)
        return iIndex + Mathf.Max(d, 0);
    }

    public float Distance2IndexSnap(float distance)
    {
        if (distance <= 0)
        {
            return 0;
        }
        var index = Array.BinarySearch(Distances, distance); // (a, ehhez nem kell a a ..+0.1*(...)
        // Without an exact match the next larger sample is returned, so with Distances {0, 2, 5,
        // 9} a distance of 6 gives 3.
        return index < 0 ? ~index : index;
    }

    public float Distance2IndexSnap(float distance, float startIndex)
    {
        if (distance <= 0)
        {
            return 0;
        }
        var index = Utils.LinearSearch(Distances, distance, Mathf.CeilToInt(startIndex));
        return index < 0 ? ~index : index;
    }

    public float Time2Index(float time)
    {
        // 100 samples per second, capped at the last sample: 2.5 seconds gives index 250. Negative
        // times are not clamped here.
        return Math.Min(time*100, Count - 1);
    }

    public Quaternion Index2RotationSnap(float index)
    {
        if (index < 0)
        {
            return Quaternion.identity;
        }
        return Positions[Mathf.RoundToInt(index)].Rotation;
    }

    public Quaternion Index2Rotation(float index)
    {
        // No range check: the index must lie between 0 and the last sample, and whole numbers skip
        // the interpolation.
        var iIndex = (int) Mathf.Floor(index);
        if (index == iIndex)
        {
            return Positions[iIndex].Rotation;
        }
        return TrackPosition.RotationLerp(Positions[iIndex], Positions[iIndex + 1], index - iIndex);
    }

    public TrackPosition Distance2DataSnap(float distance, int startIndex)
    {
        return Index2DataSnap(Distance2IndexSnap(distance, startIndex));
    }

    public TrackPosition Distance2DataSnap(float distance)
    {
        return Index2DataSnap(Distance2IndexSnap(distance));
    }

    public TrackPosition Index2DataSnap(float index)
    {
        return Positions[(int) index];
    }

    public struct Tunnel
    {
        public float Start;
        public float End;
    }

    public static class PalyaDataSerializer
    {
        public static void VectorsToBytes(Vector3[] vectors, byte[] bytes, ref int bOffset)
        {
            // Each component is rounded and clamped to 0..255, three bytes per vector, advancing
            // bOffset by 3 * vectors.Length; for example 12.6 becomes 13, 300 becomes 255 and -2
            // becomes 0.
            for (var i = 0; i < vectors.Length; i++)
            {
                bytes[bOffset++] = (byte)Mathf.Clamp(Mathf.Round(vectors[i].x), 0, 255);
                bytes[bOffset++] = (byte)Mathf.Clamp(Mathf.Round(vectors[i].y), 0, 255);
                bytes[bOffset++] = (byte)Mathf.Clamp(Mathf.Round(vectors[i].z), 0, 255);
            }
        }

        public static Vector3[] BytesToVectors(byte[] bytes, int count, ref int bOffset)
        {
            var vectors = new Vector3[count];
            // Reads count * 3 bytes from bOffset and advances it, giving whole-number components
            // from 0 to 255.
            for (int i = 0; i < count; i++)
            {
                vectors[i].x = bytes[bOffset++];
                vectors[i].y = bytes[bOffset++];
                vectors[i].z = bytes[bOffset++];
            }
            return vectors;
        }
    }
}
