/*
 * Default limiter that is always available, ignores uses and reports zero progress; subclasses
 * override these.
 */
using UnityEngine;

public class AddonLimiter : MonoBehaviour
{
    public virtual bool IsAvailable()
    {
        return true;
    }

    public virtual void AddonUsed()
    {

    }

    public virtual float Progress()
    {
        return 0;
    }
}
