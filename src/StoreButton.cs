using UnityEngine;

/// <summary>
/// Acts as wrapper for active touchable store columns
/// </summary>
public class StoreButton : MonoBehaviour
{
}
