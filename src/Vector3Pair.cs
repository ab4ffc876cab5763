/*
 * Two Vector3 values held together in a mutable struct, copied on each assignment.
 */
using UnityEngine;

public struct Vector3Pair
{
	public Vector3 First;
	public Vector3 Second;

	public Vector3Pair(Vector3 first, Vector3 second)
	{
		First = first;
		Second = second;
	}
}
