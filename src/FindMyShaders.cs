/*
 * Component whose Start runs as a coroutine that ends on its first step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FindMyShaders : MonoBehaviour
{
	IEnumerator Start()
	{
		yield break;
	}
}
