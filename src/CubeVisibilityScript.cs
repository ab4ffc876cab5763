using UnityEngine;

/// <summary>
/// Dedicated script to hide the dobozdara
/// </summary>
public class CubeVisibilityScript : MonoBehaviour
{
    [SerializeField]
    private CubeScript SignalTarget;

    private void OnBecameInvisible()
    {
        // Uses the same rule as CubeScript, but skips cubes already being virtualized.
        if (!SignalTarget.Virtualizing && gameObject.activeInHierarchy && SignalTarget.DobozTime < AudioSourcePlus.Current.playTime)
        {
            SignalTarget.Hide();
        }
    }
}
