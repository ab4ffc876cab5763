using System;
using System.Collections;
using MeldeNor.Advertisement;
using UnityEngine;

/// <summary>
/// Base of the ad network adapters. AdManager readies an ad with Prepare and then calls ShowAd; the
/// adapter reports what follows through the static Callback, which belongs to the ad being shown.
/// </summary>
internal abstract class AdProvider : MonoBehaviour
{
	/// <summary>
	/// Hands an ad's results to its AdManager.AdCallback. The first Closed, Failed, Canceled or
	/// CancelFailed ends the ad: sound comes back and later results are dropped.
	/// </summary>
	public class AdRequest
	{
		const AdResult Ending = AdResult.Closed | AdResult.Failed | AdResult.Canceled | AdResult.CancelFailed;

		readonly AdManager.AdCallback _callback;
		readonly Action _ended;
		bool _isOver;

		public AdRequest(AdManager.AdCallback callback, Action ended)
		{
			_callback = callback;
			_ended = ended;
		}

		public void Process(AdResult result)
		{
			if (_isOver) {
				return;
			}
			if ((result & Ending) != 0) {
				_isOver = true;
				AdExtensions.EnableSound();
				_ended();
			}
			if (_callback != null) {
				_callback(result);
			}
		}
	}

	/// <summary>
	/// Static because SDK callbacks can be static too (AdProviderAerServ).
	/// </summary>
	public static AdRequest Callback;

	/// <summary>
	/// Completed by the adapter (MarkComplete) once the ad is ready, halted when it cannot be had.
	/// </summary>
	protected Work PrepareWork;

	public virtual void Initialize()
	{
		Utils.Printf("ADS - {0} initialized", GetType().Name);
	}

	/// <summary>
	/// Called by the adapters once an ad is over.
	/// </summary>
	public virtual void CleanUp()
	{
		PrepareWork = null;
	}

	public abstract void CloseAd(string tag);

	public abstract void ShowAd(AdType type, string tag);

	protected abstract void FetchInner(AdType type);

	protected abstract IEnumerator PrepareAdInner(AdType type);

	public void Fetch(AdType type)
	{
		FetchInner(type);
	}

	public Work Prepare(AdType type)
	{
		// Scheduled only after the field is set, because the first step may already use it.
		PrepareWork = new Work(PrepareE(type), false);
		Work.Factory.Schedule(PrepareWork);
		return PrepareWork;
	}

	/// <summary>
	/// Runs the adapter's steps inside PrepareWork, so its Work.Halt halts PrepareWork and its
	/// OnCancel hears AdManager give up; then waits for the SDK handler to finish the work.
	/// </summary>
	IEnumerator PrepareE(AdType type)
	{
		var inner = PrepareAdInner(type);
		while (inner.MoveNext()) {
			yield return inner.Current;
		}
		while (true) {
			yield return null;
		}
	}

	protected void AdOpened()
	{
		AdExtensions.DisableSound();
		Callback.Process(AdResult.Opened);
	}

	protected void AdClosed()
	{
		Callback.Process(AdResult.Closed);
	}
}
