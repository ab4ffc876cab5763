/*
 * Keeps game settings, per-player stats and tutorial flags in static fields, and each setter
 * writes the change straight to P31Prefs or PlayerPrefs. Reads therefore come from memory while
 * writes persist at once. Awake restores the fields from storage; until it runs, the statics hold
 * their initialisers or type defaults. Per-player stats use storage keys ending in
 * StoredGameCenterID, and changing that id reloads them through Load. RecentMusic keeps a capped,
 * newest-first list of track asset URLs in a text file, and TutorialSettings mirrors
 * tutorial-completion flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LinqHack;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Object = UnityEngine.Object;
using MeldeNor.Networking;

class Settings : MonoBehaviour
{
	/// <summary>
	/// Caches tutorial flags read from P31Prefs at construction, and each setter updates the cache
	/// and its stored key together.
	/// </summary>
	public class TutorialSettings
	{
		private bool mediaPickerMusic;
		
		private bool musicTitleFix;
		
		private bool highscore;
		
		private bool firstStartup;
		
		public TutorialSettings ()
		{
			// On a first run the key is absent and reads true; Awake then stores false, so every
			// later construction marks TutorialQuest completed.
			this.firstStartup = P31Prefs.getBool ("FirstStartup", true);
			
			if (!this.firstStartup)
			{
				this.TutorialQuest = true;
			}
			
			// HighscoreTutorial defaults to not done, while the other two default to done when
			// never stored.
			this.highscore          = P31Prefs.getBool ("HighscoreTutorial", false);
			this.musicTitleFix      = P31Prefs.getBool ("MusicTitleFix", true);
			this.mediaPickerMusic   = P31Prefs.getBool ("MediaPickerMusic", true);
			
			this.PrintStatuses ();
		}
		
		/// <summary>
		/// Has no cached field, so every get reads P31Prefs.
		/// </summary>
		public bool TutorialQuest
		{
			get
			{
				return P31Prefs.getBool ("TutorialQuest", false);
			}
			
			set
			{
				P31Prefs.setBool ("TutorialQuest", value);
				
				Utils.Printf ("TutorialQuest changed to: {0}", value);
			}
		}
		
		public bool MediaPickerMusic
		{
			get
			{
				return this.mediaPickerMusic; 
			}
			
			set
			{
				this.mediaPickerMusic = value;
				
				P31Prefs.setBool ("MediaPickerMusic", this.mediaPickerMusic);
				
				Utils.Printf ("MediaPickerMusic tutorial changed to: {0}", value);
			}
		}
		
		public bool MusicTitleFix
		{
			get
			{
				return this.musicTitleFix; 
			}
			
			set
			{
				this.musicTitleFix = value;
				
				P31Prefs.setBool ("MusicTitleFix", this.musicTitleFix);
				
				Utils.Printf ("MTF tutorial changed to: {0}", value);
			}
		}
		
		public bool Highscore
		{
			get
			{
				return this.highscore; 
			}
			
			set
			{
				this.highscore = value;
				
				P31Prefs.setBool ("HighscoreTutorial", this.highscore);
				
				Utils.Printf ("Highscore tutorial changed to: {0}", value);
			}
		}
		
		public bool FirstStartup
		{
			get
			{
				return this.firstStartup;
			}
			
			set
			{
				this.firstStartup = value;
				
				P31Prefs.setBool ("FirstStartup", this.firstStartup);
			}
		}
		
		public void PrintStatuses ()
		{
			Utils.Printf (" Tutorial status:\n\nHighscore tutorial is completed: {0}\nMusicTitleFix tutorial is completed: {1}\nMediaPicker tutorial is completed: {2}\nTutorialQuest is completed: {3}", highscore, musicTitleFix, mediaPickerMusic, TutorialQuest);
		}
	}
	
	/// <summary>
	/// Stores recent asset URLs, newest first, in a static list backed by recenturls.txt under the
	/// persistent data path, one URL per line.
	/// </summary>
	public class RecentMusic
	{
		private static List<string> _storedValues = new List<string>();
		private static readonly string PATH       = Path.Combine (Application.persistentDataPath, "recenturls.txt");
		
		// Array of stored IDs
		// IF they exist in the storage file, return them
		// IF list doesn't exist, return null
		public static List<string> IDList
		{
			get
			{
				// An empty cached list counts as not loaded, and the file is read again.
				if (_storedValues != null && _storedValues.Count > 0)
				{
					Utils.Printf ("[RecentMusic] - Stored values is not null, count: {0}", _storedValues.Count);
					
					return _storedValues;
				}
				else if (File.Exists (PATH))
				{
					string[] list = File.ReadAllLines (PATH);
					// Appends to the cache, which is empty on this path; an empty file yields an
					// empty list, not null.
					_storedValues.AddRange (list);
					
					Utils.Printf ("[RecentMusic] - Stored values count from file: {0}", _storedValues.Count);
					
					return _storedValues;
				}
				else
				{
					Utils.Printf ("[RecentMusic] - Recents file does not exist in provided path: {0}", PATH);
				}

				// Null only when the cache is empty and no file exists, so callers must check.
				return null;
			}
		}
		
		// Validates the stored tracks, removes stored values, if they do not exist in given list
		public static MediaTrack[] Validate (IList<MediaTrack> tracks)
		{
			List<string> list = IDList;

			// With no stored list the result is an empty array, not null.
			if (list == null) return new MediaTrack[0];

			List<MediaTrack> temp = new List<MediaTrack> (list.Count);

			// Walks backwards so RemoveAt(i) does not shift indexes still to be visited, and
			// Insert(0) keeps the stored order in the result. Example: stored [a, b, c] with b
			// absent from tracks gives result [a, c] and list [a, c].
			for (int i = list.Count - 1; i >= 0; i--)
			{
				// Linear search for each ID, so the cost is stored count times track count; the
				// first track with a matching assetURL wins.
				MediaTrack track = tracks.FirstOrDefault (t => t.assetURL == list[i]);
				
				if (track != null)
				{
					temp.Insert (0, track);
					
					Utils.Printf ("[RecentMusic] - Track added with assetURL: {0}", track.assetURL);
				}
				else
				{
					Utils.Printf ("[RecentMusic] - ID {0} was removed during validation", list[i]);
					list.RemoveAt (i);
				}
			}
			
			// The pruned list becomes the cache, but the file is not rewritten here; only
			// AddRecentMusic writes it.
			_storedValues = list;
			
			MediaTrack[] t_val = temp.ToArray();
			
			Utils.Printf ("[RecentMusic] - Validated array length: {0}", t_val.Length);
			
			return t_val;
		}
		
		// ADD RECENT MUSIC ASSETURLs
		// Does a simple shift, retains only 25 entries.
		public static void AddRecentMusic (string assetURL)
		{
			// IDList returns null when no file exists, so a fresh list is started.
			_storedValues = IDList ?? new List<string>();
			
			// Removing first moves a repeated URL to the front instead of listing it twice.
			_storedValues.Remove (assetURL);
			_storedValues.Insert (0, assetURL);
			
			Utils.Printf ("[RecentMusic] - INSERTING ASSETURL TO RECENTS DATABASE: {0}", assetURL);
			
			// Drops the oldest entry once the count passes 25; since one entry is added per call,
			// a list at 25 stays at 25.
			if (25 < _storedValues.Count) _storedValues.RemoveAt (_storedValues.Count - 1);
			
			string[] values = _storedValues.ToArray();

			// Rewrites the whole file on every call, newest first.
			File.WriteAllLines (PATH, values);
		}
	}

	/// <summary>
	/// IsPerformanceOk uses this in place of a stored index outside 0 to 9.
	/// </summary>
	public const int defaultPerformanceIndex = 3;
	/// <summary>
	/// These keys have no player id suffix, so the values are shared by every player id.
	/// </summary>
	const string MusicEnabledString = "Bin18";
	const string SoundEnabledString = "Bin19";
	const string ActiveShipIdString = "Bin20";
	const string ActiveAddonIdString = "Bin21";
	public const string FailedStorePurchaseReceiptsCountString = "Bin22";
	public const string FailedStorePurchaseReceiptsString = "Bin23";
	public const int DefaultShipId = 0;
	
	/// <summary>
	/// Created in Awake; null until then.
	/// </summary>
	public static TutorialSettings Tutorial;
	public static bool LocalUserAuthFailedGAEventFired = false;
	
	private static float sens;
#pragma warning disable 414
	private static bool _isEditor = false;
#pragma warning restore 414
	/// <summary>
	/// -1 matches the default Load uses when nothing is stored for the player.
	/// </summary>
	private static int _allowUsername = -1;
	/// <summary>
	/// Awake loads -1 when absent, which IsPerformanceOk treats as out of range.
	/// </summary>
	private static int _performanceIndex;
	private static int _gpuScore;
	private static int _cpuScore;
	private static string _deviceName;
	private static string _username;
	
	#region ControlMode
	private static ControlMode ctr;
	#endregion
	#region Magneto
	private static bool magneto;
	#endregion
	private static float sVolume;
	private static float mVolume;
	private static SystemLanguage language;
	private static bool musiloginPopupShown;
	private static bool _likeShown = false;
	#region SocialPlatform
	/// <summary>
	/// Holds the value replaced by the last effective SocialPlatform change.
	/// </summary>
	public static SocialPlatformType OldSocialPlatform = SocialPlatformType.NotYet;
	private static SocialPlatformType _socialPlatform = SocialPlatformType.NotYet;
	#endregion
	
	#region LocalUserIdentification
	private bool changePlatform;
	
	private static string _storedGameCenterID;
	#endregion
	
	#region Stats
	private static int _playCount;
	private static int _startCount;
	private static float _inGameTime;
	private static float _totalTime;
	private static int _pointCubes;
	private static int _easyCompleted;
	private static int _mediumCompleted;
	private static int _hardCompleted;
	private static int _totalPoint;
	private static int _noBlockCube;
	private static int _allPointCube;
	private static int _menuSpin;
	private static int _doubleFail;
	private static int _highestFriendNumber;
	private static Difficulty _lastDifficulty;
	#endregion
	
	#region Soundboard
	private static bool _musicEnabled;
	private static bool _soundEnabled;
	#endregion
	
	#region Equipment
	private static string activeShipStringId;
	private static string activeAddonStringId;
	private static int[] lastLoadItems;
	private static int[] newItemArray = new int[0];
	#endregion
	
	#region Time Play
	private static float _lastSavedTime = 0;
	#endregion
	
	#region Game ID storage TEST
	private static string _pgId;
	#endregion
	private static DateTime lastSpecialPopupDate;
	
	public static float Sensitivity {
		get {
			return sens; 
		}
		set {
			sens = value;
			P31Prefs.setFloat ("Sensitivity", sens);
		}
	}
	
	public static bool isEditor {
		get {
			return _isEditor; 
		}
		private set {
			_isEditor = value;
		}
	}

	/// <summary>
	/// Stored under a key suffixed with StoredGameCenterID, so each player id keeps its own value.
	/// </summary>
	public static int AllowUsername
	{
		get
		{
			return _allowUsername;
		}
		set
		{
			_allowUsername = value;
			P31Prefs.setInt ("AllowUsername" + StoredGameCenterID, _allowUsername);
		}
	}
	public static bool LikeScreenShown {
		get {
			return _likeShown; 
		}
		set {
			_likeShown = value;
		}
	}
	#region ControlMode
	
	/// <summary>
	/// These four device values go to PlayerPrefs rather than P31Prefs, and Awake reads them back
	/// from there.
	/// </summary>
	public static int PerformanceIndex
	{
		get
		{
			return _performanceIndex;
		}
		set
		{
			_performanceIndex = value;
			PlayerPrefs.SetInt( "performanceIndex", _performanceIndex);
		}
	}
	
	public static int GPUScore
	{
		get
		{
			return _gpuScore;
		}
		set
		{
			_gpuScore = value;
			PlayerPrefs.SetInt( "gpuScore", _gpuScore );
		}
	}
	
	public static int CPUScore
	{
		get
		{
			return _cpuScore;
		}
		set
		{
			_cpuScore = value;
			PlayerPrefs.SetInt( "cpuScore", _cpuScore );
		}
	}
	
	public static string DeviceName
	{
		get
		{
			return _deviceName;
		}
		set
		{
			_deviceName = value;
			PlayerPrefs.SetString( "deviceName", _deviceName );
		}
	}
	
	public static string Username
	{
		get
		{
			return _username;
		}
		set
		{
			_username = value;
			// Pushes the name to MusiLocalUser as well before storing it per player id.
			MusiLocalUser.LocalUser.userName = _username;
			P31Prefs.setString( "Username" + StoredGameCenterID, _username );
		}
	}
	
	// Control mode for movement
	public static ControlMode controlMode
	{
		get
		{
			return ctr;
		}
		set
		{
			Debug.Log("Control mode set to: " + value);
			
			ctr = value;
			
			// ctr is assigned before this event because ControlModeForMetrics reads it.
			GA.API.Design.NewEvent ("ControlMode", ControlModeForMetrics ());

			P31Prefs.setInt ("ControlMode", (int)ctr);

			// The gyroscope runs only in Tilt mode; Awake applies the same rule to the stored
			// mode.
			if (value == ControlMode.Tilt)
			{
				Input.gyro.enabled = true;
			}
			else
			{
				Input.gyro.enabled = false;
			}
		}
	}

	public static bool Magneto
	{
		get
		{
			return magneto;
		}
		set
		{
			magneto = value;
			
			// magneto is assigned first for the same reason; the event name is shared with
			// controlMode.
			GA.API.Design.NewEvent ("ControlMode", ControlModeForMetrics ());
			
			P31Prefs.setInt ("Magneto", value?1:0);
		}
	}

	/// <summary>
	/// Maps the pair to a metric code: Swipe with magneto is 1, Swipe without is 0, and any other
	/// mode is 2 whatever magneto is.
	/// </summary>
	private static int ControlModeForMetrics ()
	{
		if (ctr == ControlMode.Swipe && magneto)
		{
			return 1;
		}
		else if (ctr == ControlMode.Swipe && !magneto)
		{
			return 0;
		}
		return 2;
	}
	#endregion
	public static float SoundEffectsVolume {
		get {
			return sVolume;
		}
		set {
			// An equal value returns early and skips the storage write.
			if (sVolume == value) { return; }

			sVolume = value;
			
			P31Prefs.setFloat ("SoundEffectsVolume", SoundEffectsVolume);
		}
	}

	public static float MusicVolume {
		get { 
			return mVolume; 
		}
		set { 
			if (mVolume == value) { return; }

			mVolume = value;

			P31Prefs.setFloat ("MusicVolume", MusicVolume);

			// Applies the volume live to the main menu's background music when that menu and its
			// audio source exist.
			if (MainMenu.Current != null && MainMenu.Current.BGM != null)
			{
				MainMenu.Current.BGM.volume = value;
			}
		}
	}

	public static SystemLanguage Language {
		get { 
			return language; 
		}
		set { 
			language = value;
			
			// Stores the enum number, which LanguageSetup reads back.
			P31Prefs.setInt ("Language", (int)language);
		}
	}

	public static bool MusiloginPopupShown
	{
		get
		{
			return musiloginPopupShown;
		}
		set
		{
			musiloginPopupShown = value;
			PlayerPrefs.SetInt ("Musiloginpopupshown", Convert.ToInt32 (musiloginPopupShown));
		}
	}

	#region LocalUser + GameCenter
	public static SocialPlatformType SocialPlatform
	{
		get
		{
			return _socialPlatform;
		}
		set
		{
			// Only a real change runs the switch, the network init and the write; setting the same
			// value does nothing.
			if (_socialPlatform != value)
			{
				Debug.Log ("Social platform was changed in client");
				
				// The old value is kept before overwriting so the changed flag below can test it.
				OldSocialPlatform = _socialPlatform;
				_socialPlatform = value;

				switch (_socialPlatform)
				{
				case SocialPlatformType.Facebook: 
					Utils.Printf ("Facebook platform is null : {0}", SocialConnect.Current.Facebook == null);
					SocialConnect.Current.ActivePlatform = SocialConnect.Current.Facebook;
					break;
					
				case SocialPlatformType.Zalvora: 
					Utils.Printf ("Zalvora platform is null : {0}", SocialConnect.Current.Zalvora == null);
					SocialConnect.Current.ActivePlatform = SocialConnect.Current.Zalvora;
					break;
					
				case SocialPlatformType.GooglePlay:
					SocialConnect.Current.ActivePlatform = SocialConnect.Current.GooglePlay; 
					break;
					
				// Local, NotYet and any other value leave no active platform.
				default: 
					SocialConnect.Current.ActivePlatform = null; 
					break;
				}
				
				// True only when leaving a real platform; leaving Local or NotYet counts as a
				// first choice. Example: NotYet to Zalvora gives false, Facebook to Zalvora gives
				// true.
				bool changed = OldSocialPlatform != SocialPlatformType.Local && OldSocialPlatform != SocialPlatformType.NotYet;

				// Drops the highscore screen's cached self entry when that screen exists.
				if (HighscoresScreen.Current != null) HighscoresScreen.Current.SelfButton.selfElement = null;
				
				NetworkController.Current.Init (changed);
				
				P31Prefs.setInt ("_socialPlatform", (int)_socialPlatform);
			}
		}
	}
	
		
	public static string StoredGameCenterID
	{
		get {return _storedGameCenterID;}
		set {
			// Only a different id stores it and reloads the stats, while the banner call runs on
			// every set.
			if (_storedGameCenterID != value) {
				_storedGameCenterID = value;
				// The field is assigned first because Load builds its keys from it.
				Load();
				P31Prefs.setString("key1", _storedGameCenterID);
			}
			GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		}
	}
	
	#endregion 
	#region Stats
	/// <summary>
	/// Each stat is keyed by a fixed prefix plus StoredGameCenterID and is written only when that
	/// id is non-null; the matching read is in Load.
	/// </summary>
	public static int PlayCount
	{
		get{return _playCount;}
		set{
			_playCount = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin01"+StoredGameCenterID,_playCount);
			}
		}
	}
	
	public static int StartCount
	{
		get{return _startCount;}
		private set{
			_startCount = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin02"+StoredGameCenterID,_startCount);
			}
			}
	}
	
	public static float InGameTime
	{
		get{return _inGameTime;}
		set{
			_inGameTime = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setFloat("Bin03"+StoredGameCenterID,_inGameTime);
			}
		}
	}
	public static float TotalTime
	{
		get{return _totalTime;}
		set{
			_totalTime = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setFloat("Bin04"+StoredGameCenterID,_totalTime);
			}
		}
	}
	
	public static int PointCubes
	{
		get{return _pointCubes;}
		set{
			_pointCubes = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin05"+StoredGameCenterID,_pointCubes);
			}
		}
	}
	public static int EasyCompleted
	{
		get{return _easyCompleted;}
		set{
			_easyCompleted = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin06"+StoredGameCenterID,_easyCompleted);
			}
		}
	}
	public static int MediumCompleted
	{
		get{return _mediumCompleted;}
		set{
			_mediumCompleted = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin07"+StoredGameCenterID,_mediumCompleted);
			}
		}
	}
	public static int HardCompleted
	{
		get{return _hardCompleted;}
		set{
			_hardCompleted = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin08"+StoredGameCenterID,_hardCompleted);
			}
		}
	}
	public static int TotalPoint
	{
		get{return _totalPoint;}
		set{
			_totalPoint = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin09"+StoredGameCenterID,_totalPoint);
			}
		}
	}
	public static int NoBlockCube
	{
		get{return _noBlockCube;}
		private set{
			_noBlockCube = value;
			if(StoredGameCenterID != null)
			{
					P31Prefs.setInt("Bin10"+StoredGameCenterID,_noBlockCube);
			}
		}
	}
	public static int AllPointCube
	{
		get{return _allPointCube;}
		private set{
			_allPointCube = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin11"+StoredGameCenterID,_allPointCube);
			}
		}
	}
	public static int MenuSpin
	{
		get{return _menuSpin;}
		private set{
			_menuSpin = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin12"+StoredGameCenterID,_menuSpin);
			}
		}
	}
	public static int DoubleFail
	{
		get{return _doubleFail;}
		private set{
			_doubleFail = value;
			if(StoredGameCenterID != null)
			{
				P31Prefs.setInt("Bin13"+StoredGameCenterID,_doubleFail);
			}
		}
	}
	public static int HighestFriendNumber
	{
		get{return _highestFriendNumber;}
		set{
			// Only raises the value, and a smaller or equal one is neither kept nor stored.
			// Example: held 5, setting 3 keeps 5, setting 8 stores 8.
			if(value > _highestFriendNumber)
			{
				_highestFriendNumber = value;
				if(StoredGameCenterID != null)
				{
					P31Prefs.setInt("Bin14"+StoredGameCenterID,_highestFriendNumber);
				}
			}
		}
	}
	public static Difficulty LastDifficulty
	{
		get{return _lastDifficulty;}
		set{
			_lastDifficulty = value;
				// Unlike the other stats this writes even with a null id, which concatenates as an
				// empty suffix.
				P31Prefs.setInt("Bin15"+StoredGameCenterID,(int)value);
		}
	}
	
	
	#endregion
	#region Soundboard
	public static bool MusicEnabled
	{
		get {
			return _musicEnabled;
		}
		set {
			_musicEnabled = value;
			P31Prefs.setInt (MusicEnabledString, Convert.ToInt32 (value));
			
			if (MainMenu.Current != null && MainMenu.Current.BGM != null)
			{
				// Mutes the main menu music live; the flag is stored as 0 or 1.
				MainMenu.Current.BGM.mute = !value;
			}
		}
	}
	
	public static bool SoundEnabled
	{
		get {
			return _soundEnabled;
		}
		set {
			_soundEnabled = value;
			P31Prefs.setInt (SoundEnabledString, Convert.ToInt32 (value));
		}
	}
	
	#endregion
	#region Equipment
	
	public static string ActiveShipStringId
	{
		get{return activeShipStringId;}
		set
		{
			activeShipStringId = value;
			P31Prefs.setString (ActiveShipIdString, value);
		}
	}
	
	public static string ActiveAddonStringId
	{
		get{return activeAddonStringId;}
		set
		{
			activeAddonStringId = value;
			P31Prefs.setString (ActiveAddonIdString, value);
		}
	}
	
	public static int[] LastLoadItems
	{
		get{return lastLoadItems;}
		set{
			lastLoadItems = value;
			PlayerPrefsX.SetIntArray("lastLoadItems", value);
		}
	}
	
	public static int[] NewItemArray
	{
		get{return newItemArray;}
		set{
			// An empty array is stored as {-1}, so this setter never stores an empty array.
			if(value.Length > 0)
			{
				newItemArray = value;
			}
			else
			{
				newItemArray = new int[]{-1};
			}
			PlayerPrefsX.SetIntArray("newItemArray", newItemArray);
		}
	}
	#endregion

	#region GamePatchInfo
	
	public static string MeldeNorId
	{
		get { return _pgId; }
		set 
		{
			_pgId = value;
			
			// Range with int bounds excludes its maximum, so the prefix is 1000 to 9998, always
			// four characters, which is what Awake checks by position.
			string secondKey = UnityEngine.Random.Range (1000, 9999).ToString (); 	
			string new_key   = string.Empty;

			// The ciphertext and the key returned through new_key go to two separate entries, and
			// Awake needs both to decrypt.
			P31Prefs.setString ("Bin25", Cryptography.EncryptString (secondKey + "<id>" + value + "</id>", "ENCRYPTION_KEY_PLACEHOLDER_AES32", out new_key));
			P31Prefs.setString ("Bin87", new_key);
			
			// Resets the Zalvora local user after the id changes.
			SocialConnect.Current.Zalvora.ResetLocalUser ();
		}
	}
	
	public static DateTime LastSpecialPopupDate
	{
		get { return lastSpecialPopupDate; }
		set 
		{
			DateTime time = value;
			
			// Persisted as an int Unix timestamp; Awake reads it back with the reverse conversion.
			P31Prefs.setInt ("Bin16", (int)Utils.DateTimeToUnixTimestamp (time));
			
			lastSpecialPopupDate = time;
		}
	}
	
#endregion
	/// <summary>
	/// Reads every per-player stat plus AllowUsername and Username under keys suffixed with the
	/// current id. It assigns fields directly, so nothing is written back. Missing keys give 0, -1
	/// for AllowUsername and an empty name.
	/// </summary>
	static void Load()
	{
		_playCount = P31Prefs.getInt("Bin01"+StoredGameCenterID, 0);
			_startCount = P31Prefs.getInt("Bin02"+StoredGameCenterID,0);
			_inGameTime = P31Prefs.getFloat("Bin03"+StoredGameCenterID,0);
			_totalTime = P31Prefs.getFloat("Bin04"+StoredGameCenterID,0);
			_pointCubes = P31Prefs.getInt("Bin05"+StoredGameCenterID,0);
			_easyCompleted = P31Prefs.getInt("Bin06"+StoredGameCenterID,0);
			_mediumCompleted = P31Prefs.getInt("Bin07"+StoredGameCenterID,0);
			_hardCompleted = P31Prefs.getInt("Bin08"+StoredGameCenterID,0);
			_totalPoint = P31Prefs.getInt("Bin09"+StoredGameCenterID,0);
			_noBlockCube = P31Prefs.getInt("Bin10"+StoredGameCenterID,0);
			_allPointCube = P31Prefs.getInt("Bin11"+StoredGameCenterID,0);
			_menuSpin = P31Prefs.getInt("Bin12"+StoredGameCenterID,0);
			_doubleFail = P31Prefs.getInt("Bin13"+StoredGameCenterID,0);
			_highestFriendNumber = P31Prefs.getInt("Bin14"+StoredGameCenterID,0);
			_lastDifficulty = (Difficulty)P31Prefs.getInt("Bin15"+StoredGameCenterID,0);

		_allowUsername = P31Prefs.getInt ("AllowUsername" + StoredGameCenterID, -1);
		_username = P31Prefs.getString ("Username" + StoredGameCenterID, string.Empty);
	}
	
	
	private void LanguageSetup ()
	{
		// -1337 marks that nothing is stored.
		int lVal = P31Prefs.getInt ("Language", -1337);

		if (lVal == -1337) // If value did not exist in storage - DEFAULT VALUE
		{
			language = Application.systemLanguage;
		}
		else // Stored value is the SystemLanguage enum number
		{
			language = (SystemLanguage)lVal;
		}
		
		// If current language is not included in known langs, fall back to english
		if (Localization.knownLanguages.Contains (language.ToString (), (arg1, arg2) => arg1.ToLower () == arg2.ToLower ()))
		{
		}
		else
		{
			Utils.Printf ("Known languages does not contain: {0}", language.ToString ());
			
			string knownLangs = string.Empty;
			
			foreach (string s in Localization.knownLanguages)
			{
				knownLangs += s + ";";
			}
			Utils.Printf ("Known languages: {0}", knownLangs);
			
			language = SystemLanguage.English;
		}
		
		// Localization gets the enum name; the check above compares names case-insensitively.
		Localization.language = language.ToString ();
		
		// Goes through the setter, which stores the language, so a fallback to English is
		// persisted.
		Settings.Language = language;
		
		Utils.Printf ("LanguageSetup set the language to: {0}", Settings.Language.ToString ());
	}

	void Awake ()
	{
		try
		{
			string secondKey = P31Prefs.getString ("Bin87", string.Empty);
			
			// Any failure here, including a decrypt error or an out-of-range Substring, falls to
			// the catch and clears the id.
			// The space padding up to a whole AES block is dropped first.
			string keyCheck = Cryptography.DecryptString (P31Prefs.getString ("Bin25", string.Empty), "ENCRYPTION_KEY_PLACEHOLDER_AES32", secondKey).TrimEnd ();
			
			// Expected plaintext is 4 prefix chars, then <id>, the id and </id>.
			if (keyCheck.Substring (4, 4).Equals ("<id>") && keyCheck.EndsWith ("</id>"))
			{
				// Removes the 4-char prefix and <id> (8 chars), then </id>, leaving the id.
				keyCheck = keyCheck.Remove (0, 8);
				keyCheck = keyCheck.Remove (keyCheck.Length - 5, 5);
				keyCheck = keyCheck.Trim ();
			}
			else
			{
				throw new InvalidDataException ();
			}
			
			_pgId = keyCheck;
		} 
		catch (Exception)
		{
			// Any failure leaves an empty id rather than null.
			_pgId = string.Empty;
		}
		
		sens = P31Prefs.getFloat ("Sensitivity", 1f);
		ctr = (ControlMode)P31Prefs.getInt ("ControlMode", 0);
		
		if (ctr == ControlMode.Tilt)
		{
			Input.gyro.enabled = true;
		}
		else
		{
			Input.gyro.enabled = false;
		}
		
		sVolume = P31Prefs.getFloat ("SoundEffectsVolume", 0.5f);

		mVolume = P31Prefs.getFloat ("MusicVolume", 1f);

		// Magneto defaults to on when never stored.
		magneto = 1 == P31Prefs.getInt ("Magneto", 1);

		// Goes through the setter, so a stored id triggers Load here. Nothing else stores an id, so the one local player is
		// the empty id; with null the per-player stats (and the achievement counts) would never be saved.
		StoredGameCenterID = P31Prefs.getString ("key1", string.Empty);
		
		_deviceName = PlayerPrefs.GetString ("deviceName", string.Empty);
		_cpuScore = PlayerPrefs.GetInt ("cpuScore", 0);
		_gpuScore = PlayerPrefs.GetInt ("gpuScore", 0);
		_performanceIndex = PlayerPrefs.GetInt ("performanceIndex", -1);
		
		musiloginPopupShown = Convert.ToBoolean (PlayerPrefs.GetInt ("Musiloginpopupshown", 0));
		
		// Goes through the setter, so unless the stored value equals the current NotYet, the
		// active platform is switched and the network initialised.
		SocialPlatform = (SocialPlatformType)P31Prefs.getInt ("_socialPlatform", -1);
		// Local is remapped to Zalvora, which re-runs the setter.
		SocialPlatform = (SocialPlatformType)((SocialPlatform == SocialPlatformType.Local) ? (int)SocialPlatformType.Zalvora : (int)SocialPlatform);
		
		_isEditor = Application.isEditor;
		
		// Constructed before FirstStartup is cleared, so the constructor still sees this run's
		// stored value.
		Tutorial = new TutorialSettings ();
		Tutorial.FirstStartup = false;
		
		_soundEnabled = Convert.ToBoolean (P31Prefs.getInt (SoundEnabledString, 1));
		_musicEnabled = Convert.ToBoolean (P31Prefs.getInt (MusicEnabledString, 1));
		
		activeShipStringId = P31Prefs.getString (ActiveShipIdString, string.Empty);
		activeAddonStringId = P31Prefs.getString (ActiveAddonIdString, string.Empty);
		
		lastLoadItems = PlayerPrefsX.GetIntArray ("lastLoadItems", 0, 0);
		// -1 and 1 give the same single -1 entry the NewItemArray setter writes for an empty
		// array.
		newItemArray = PlayerPrefsX.GetIntArray ("newItemArray", -1, 1);

		// Goes through the setter, so the date is written back; a missing key falls back to a
		// fixed default timestamp.
		LastSpecialPopupDate = Utils.UnixTimeStampToDateTime (P31Prefs.getInt("Bin16", 631152000));

		// Stats must be loaded before StartCount++ below, or the increment would start from 0 and
		// overwrite the stored count.
		if (_storedGameCenterID != null)
		{
			Load ();
		}
		
		ZalvoraAchievement.SetAchivements ();
		
		// Each event overwrites PointCubes with the reported count rather than adding to it.
		IngameInfo.PointCubeCollected += (delegateInt) => {
			PointCubes = delegateInt;
		};
		
		// Counted once per Awake and saved through the private setter under the player key.
		StartCount++;

		LanguageSetup ();
	}
	
	void OnApplicationPause(bool isPause)
	{
		// Work runs only on a pause while the stored paused flag is "t"; any other call resets the
		// flag to "f".
		if(isPause && P31Prefs.getString ("paused", "f") == "t")
		{
			// Adds the time since the last mark, then moves the mark so the next pause counts only
			// new time. Example: mark 100, Time.time 160 adds 60 and sets the mark to 160.
			TotalTime+=Time.time - _lastSavedTime;
			_lastSavedTime = Time.time;
			
			if (IngameInfo.Current != null )
			{
				// Saves the in-game state string under a per-player key.
				P31Prefs.setString ("Bin17" + StoredGameCenterID, IngameInfo.Current.ToString ());
			}
			// Relies on the status enum order: any status before LocalUserLoginStarted fetches the
			// local user.
			if(NetworkController.Current.Status < NetworkConnectionStatus.LocalUserLoginStarted)
			{
				Cache3.GetLocalUser();
			}
		}
		else
		{
			P31Prefs.setString("paused","f");
		}
	}
	
	/// <summary>
	/// Both minimums must be met, and scores default to 0 when never measured, so only minimums of
	/// 0 or less pass then.
	/// </summary>
	public static bool IsPerformanceOk (int minCPU, int minGPU)
	{
		return minCPU <= _cpuScore && minGPU <= _gpuScore;
	}
	
	public static bool IsPerformanceOk (int minPerformanceIndex)
	{
		// Indexes outside 0 to 9, such as the -1 loaded when none is stored, fall back to
		// defaultPerformanceIndex. Example: stored -1 with minimum 4 gives 4 <= 3, false; stored 6
		// with minimum 4 gives true.
		if (_performanceIndex < 0 || 9 < _performanceIndex)
		{
			return minPerformanceIndex <= defaultPerformanceIndex;
		}
		
		return minPerformanceIndex <= _performanceIndex;
	}
}
