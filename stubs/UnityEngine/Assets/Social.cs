// Stand-in for the Unity engine's Social API and SocialPlatforms: a local sign-in named by GAME_USER, no friends, achievements kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			Active.LoadAchievementDescriptions(callback);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserState
	{
		Online,
		OnlineAndAway,
		OnlineAndBusy,
		Offline,
		Playing
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; }
		string title { get; }
		Texture2D image { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
		bool hidden { get; }
		int points { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
	}

	// The local platform: callbacks answer at once.
	public class Local : ISocialPlatform
	{
		class Progress : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100; } }
			public bool hidden { get; set; }
			public DateTime lastReportedDate { get; set; }
		}

		readonly LocalUser _user = new LocalUser();
		readonly Dictionary<string, Progress> _progress = new Dictionary<string, Progress>();

		// Host hook: the achievements the platform describes.
		public readonly List<IAchievementDescription> AchievementDescriptions = new List<IAchievementDescription>();

		public ILocalUser localUser { get { return _user; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			lock (_progress) {
				Progress p;
				if (!_progress.TryGetValue(achievementID, out p)) {
					_progress[achievementID] = p = new Progress { id = achievementID };
				}
				p.percentCompleted = Math.Max(p.percentCompleted, progress);
				p.lastReportedDate = DateTime.Now;
			}
			if (callback != null) {
				callback(_user.authenticated);
			}
		}

		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			callback(AchievementDescriptions.ToArray());
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			lock (_progress) {
				callback(new List<IAchievement>(_progress.Values).ToArray());
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class UserProfile : IUserProfile
	{
		public UserProfile(string name, string id, bool friend) : this(name, id, friend, UserState.Offline, null)
		{
		}

		public UserProfile(string name, string id, bool friend, UserState state, Texture2D image)
		{
			userName = name;
			this.id = id;
			isFriend = friend;
			this.state = state;
			this.image = image;
		}

		public string userName { get; protected set; }
		public string id { get; protected set; }
		public bool isFriend { get; protected set; }
		public UserState state { get; protected set; }
		public Texture2D image { get; protected set; }

		public override string ToString()
		{
			return id + " - " + userName + " - " + isFriend + " - " + state;
		}
	}

	public class LocalUser : UserProfile, ILocalUser
	{
		public LocalUser() : base(Hosting.Engine.UserName, Hosting.Engine.UserName, false)
		{
		}

		public bool authenticated { get; private set; }
		public IUserProfile[] friends { get; } = new IUserProfile[0];

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			state = UserState.Online;
			if (callback != null) {
				callback(true);
			}
		}

		public void LoadFriends(Action<bool> callback)
		{
			if (callback != null) {
				callback(authenticated);
			}
		}
	}

	public class AchievementDescription : IAchievementDescription
	{
		public AchievementDescription(string id, string title, Texture2D image, string achievedDescription, string unachievedDescription, bool hidden, int points)
		{
			this.id = id;
			this.title = title;
			this.image = image;
			this.achievedDescription = achievedDescription;
			this.unachievedDescription = unachievedDescription;
			this.hidden = hidden;
			this.points = points;
		}

		public string id { get; private set; }
		public string title { get; private set; }
		public Texture2D image { get; private set; }
		public string achievedDescription { get; private set; }
		public string unachievedDescription { get; private set; }
		public bool hidden { get; private set; }
		public int points { get; private set; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform : Local
	{
		/// <summary>
		/// Does nothing here, while Unity uses the value to decide whether Game Center shows a
		/// banner when an achievement completes.
		/// </summary>
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}
