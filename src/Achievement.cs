/*
 * Wraps a social-platform achievement description together with an optional progress object for
 * the local player. Descriptive properties read straight from the description. Progress properties
 * fall back to not completed, zero percent and DateTime.MinValue while no progress object is set.
 * ReportProgress runs ReportProgressE as a Work coroutine that reports to Social and waits for its
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

class Achievement
{
	public Achievement(IAchievementDescription description)
	{
		AchievementDescription = description;
	}

	public IAchievement AchievementObject { get; set; }
	public IAchievementDescription AchievementDescription { get; private set; }

	public string AchievedDescription { get { return AchievementDescription.achievedDescription; } }
	public string UnachievedDescription { get { return AchievementDescription.unachievedDescription; } }
	public string Id { get { return AchievementDescription.id; } }
	public Texture2D Image { get { return AchievementDescription.image; } }
	public int Points { get { return AchievementDescription.points; } }
	public string Title { get { return AchievementDescription.title; } }

	public bool Completed { get { return AchievementObject != null && AchievementObject.completed; } }
	/// <summary>
	/// Hidden if either the progress object or the description says so.
	/// </summary>
	public bool Hidden { get { return (AchievementObject != null && AchievementObject.hidden) || AchievementDescription.hidden; } }
	public DateTime LastReportedDate { get { return AchievementObject != null ? AchievementObject.lastReportedDate : DateTime.MinValue; } }
	public double PercentCompleted { get { return AchievementObject != null ? AchievementObject.percentCompleted : 0d; } }

	[System.Obsolete("Outdated", true)]
	public Work ReportProgress(double value)
	{
		return Work.Do(ReportProgressE(value), true);
	}
	
	[System.Obsolete("Outdated", true)]
	private IEnumerator ReportProgressE(double value)
	{
		var signaller = new WorkSignaller<bool>();
		UnityEngine.Social.ReportProgress(Id, value, success => signaller.Signal(success));

		// Waits until the ReportProgress callback signals, which leaves its success flag in the
		// signaller's Result.
		yield return signaller.Work.Important(null);

		if (!signaller.Work.Result)
		{
			yield return Work.Halt(string.Format("Error reporting progress '{0}' on '{1}'#{2}", value, Title, Id));
		}
		else if (AchievementObject == null)
		{
			// Reached only on success while no progress object is attached;
			// Cache3.RefreshAchievements is yielded before the coroutine ends.
			yield return Cache3.RefreshAchievements();
		}
	}
}
