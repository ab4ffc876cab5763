/*
 * Extension method that wraps an enumerator in a ScriptWork bound to the calling behaviour and its
 * GameObject, passing every flag through unchanged.
 */
using System.Collections;
using UnityEngine;

static class WorkBehaviour
{
    public static ScriptWork DoWork(this Behaviour script, IEnumerator enumerator, bool runIfScriptDisabled = true, bool runIfInactive = true, bool schedule = true, bool execFirst = true)
   {
       return new ScriptWork(enumerator, schedule, execFirst, script, script.gameObject, runIfScriptDisabled, runIfInactive);
   }
}
