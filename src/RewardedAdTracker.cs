using System;
using UnityEngine;
using MathHack;

public class RewardedAdTracker : MonoBehaviour {
	#region Public Fields

	/// <summary>
	/// Unix timestamps of watched ads, newest at index 0.
	/// </summary>
	private double[] dates;
	public double[] DatesArray {
		get { return dates; }
	} //DatesArray	

	public static RewardedAdTracker Current;
	#endregion

	#region Private Fields

	private const string AdWatchDatesKey = "ADWATCHDATES";

	#endregion

	#region Monobehaviour

	private void Awake()
	{
		Current = this;
		Initialize();
	} //Awake

	private void OnDestroy()
	{
			Current = null;		
	} //OnDestroy

	#endregion

	#region Private Methods

	private void Initialize()
	{
		//We want to retrieve the dates of the watched ads.
		dates = PlayerPrefsX.GetDoubleArray (AdWatchDatesKey, default(double), 3);
	} //Initialize

	#endregion

	/// <summary>
	/// Stores the date of a watched ad.
	/// </summary>
	/// <param name="unixTimeStamp">Unix time stamp.</param>
	public void AddDate(double unixTimeStamp)
	{
		//Removing the last element and push others to the back
		for (int i = dates.Length - 1; i >= 1; --i) {
			// Shifts toward the end and drops the oldest: {c, b, a} plus d becomes {d, c, b}.
			dates [i] = dates [i - 1];
		} //forloop

		//Putting the new timestamp in the top of it.
		dates [0] = unixTimeStamp;

		//Setting the stuff in the player prefz to keep track.
		PlayerPrefsX.SetDoubleArray (AdWatchDatesKey, dates);}

	/// <summary>
	/// If we can't watch an ad, we should know it.
	/// </summary>
	public bool CanWatchAd()
	{
		//We check the if any of the dates are old enough to justify us watching a new one
		return LinqHack.LinqUtils.Any (dates, DatePredicate);
	} //CanWatchAd

	/// <summary>
	/// Date comparing thing to even check if we can watch an ad or not.
	/// </summary>
	/// <param name="date">Date.</param>
	private bool DatePredicate(double date)
	{ 
		//Getting both dates relative to each other.
		var clickDate = Utils.UnixTimeStampToDateTime (date);
		var currentDate = DateTime.Now;
		var delta = currentDate - clickDate;

		//Getting the total days
		return Math.Abs(date) < double.Epsilon || delta.TotalDays >= 1.0;
	} //DatePredicate
} //RewardedAttTracker
