/*
 * Deactivates its own GameObject when clicked.
 */
using UnityEngine;

public class TapToClose : MonoBehaviour {
    private void OnClick()
    {
        gameObject.SetActive(false);
    }
}
