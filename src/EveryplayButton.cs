/*
 * OnClick opens the Everyplay view through EveryplayController.Instance.ShowEveryplay.
 */
using UnityEngine;

public class EveryplayButton : MonoBehaviour
{

    public void OnClick()
    {
        EveryplayController.Instance.ShowEveryplay();
    }

}
