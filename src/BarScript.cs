/*
 * Abstract base for bar panels; OnKill and OnActivate do nothing by default.
 */
using UnityEngine;

public abstract class BarScript : MonoBehaviour
{

    public virtual void OnKill(bool killed)
    {
    }

    public virtual void OnActivate()
    {
    }
}
