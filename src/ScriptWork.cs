using System.Collections;
using UnityEngine;

internal class ScriptWork : Work
{
	public GameObject gameObject;
	public bool RunIfInactive;
	public bool RunIfScriptDisabled;
	public Behaviour Script;

	/// <summary>
	/// Scheduling is deferred until Script and gameObject are set, so the first step can check
	/// CanRun.
	/// </summary>
	public ScriptWork(IEnumerator enumerator, bool schedule, bool execFirst, Behaviour script, GameObject owner, bool runIfScriptDisabled = false, bool runIfInactive = false) : base(enumerator, false, false)
	{
		Script = script;
		gameObject = owner;
		RunIfInactive = runIfInactive;
		RunIfScriptDisabled = runIfScriptDisabled;
		ExecuteFirst = execFirst;

		if (schedule) {
			Factory.Schedule(this);
		}
	}

	public bool CanRun()
	{
		return (gameObject.activeInHierarchy || RunIfInactive)
			&& (RunIfScriptDisabled || Script.enabled);
	}

	// overrides Work.Run(). the work is canceled once its game object is destroyed and
	// skipped while the object is inactive or the script is disabled.
	public override bool Run(bool throwExceptions = true)
	{
		// Unity compares a destroyed GameObject equal to null.
		if (gameObject == null) {
			Cancel();
			return false;
		}

		if (CanRun()) {
			return base.Run(throwExceptions);
		} else {
			// Returning true keeps the work scheduled but paused.
			return true;
		}
	}
}
