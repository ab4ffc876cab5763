using UnityEngine;

/// <summary>
/// Base of the components that decide when something opens.
/// </summary>
internal class OpenCondition : MonoBehaviour
{
}
