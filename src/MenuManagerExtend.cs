/*
 * Game data types and helpers for players, scores, tracks, quests, store items and counters.
 * CacheResult takes lists of works split into hits and misses, and can push a faulted or halted
 * outcome onto every miss. DoubleDictionary indexes one value under two keys. Highscore2,
 * HighscoreTrack and KnownTrack are read from Hashtable records through SafeConvert, with defaults
 * for missing fields. MusiLocalUser is a single shared instance whose currency setters raise
 * static events and whose quest is refreshed through Cache3 when the network reports Online.
 * TrackPoint keeps named counters whose event handlers can cancel an increment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The constructor copies each list into an array with ToArray, so later changes to the caller's
/// lists do not reach this object.
/// </summary>
class CacheResult<T>
{
  // Fields
  public Work<T>[] Works;
  public Work<T>[] Hits;
  /// <summary>
  /// Only the works in Misses are touched by SetException, SetHalt and InheritResult; the works in
  /// Hits keep their own state.
  /// </summary>
  public MissItem[] Misses;
  
  // Methods
  public CacheResult(List<Work<T>> works, List<Work<T>> hits, List<MissItem> misses)
  {
    this.Works = works.ToArray();
    this.Hits = hits.ToArray();
    this.Misses = misses.ToArray();
  }
  public void SetException(Exception ex)
  {
    foreach (MissItem miss in this.Misses)
    {
      miss.Work.MarkFaulted(ex);
    }
  }
  public void SetHalt(string message)
  {
    foreach (MissItem miss in this.Misses)
    {
      miss.Work.MarkHalted(message);
    }
  }
  /// <summary>
  /// Copies another work's outcome onto every miss: Faulted passes its exception and Halted passes
  /// its message. Any other status leaves the misses unchanged.
  /// </summary>
  public void InheritResult(Work work)
  {
    switch (work.Status)
    {
      case WorkStatus.Faulted:
        this.SetException(work.Exception);
        break;
      case WorkStatus.Halted:
        this.SetHalt(work.HaltMessage);
        break;
    }
  }
  public List<T> GetResults()
  {
    // Reads Result from every entry of Works in array order, not from Hits or Misses, so the list
    // has exactly as many entries as Works.
    return new List<T>(LinqHack.LinqUtils.Select<Work<T>, T>(this.Works, (Work<T> work) => work.Result));
  }
  
  // Nested Types
  public class MissItem
  {
    // Fields
    public int Index;
    /// <summary>
    /// The constructor stores Index and MissIndex as given, without range checks.
    /// </summary>
    public int MissIndex;
    public Work<T> Work;
    
    // Methods
    public MissItem(Work<T> work, int index, int missIndex)
    {
      this.Work = work;
      Index = index;
      MissIndex = missIndex;
    }
  }
}

/// <summary>
/// Stores each value in two dictionaries, one per key. Removing by either key looks up the value
/// and then removes both entries using the value's own FirstKey and SecondKey. The keys passed to
/// Add must therefore match those properties, or an entry is left behind in one of the
/// dictionaries.
/// </summary>
class DoubleDictionary<TKey1, TKey2, TValue> where TValue : IDoubleKeyed<TKey1, TKey2>
{
  // Fields
  private Dictionary<TKey1, TValue> _dictFirst = new Dictionary<TKey1, TValue>();
  private Dictionary<TKey2, TValue> _dictSecond = new Dictionary<TKey2, TValue>();
  
  // Methods
  public DoubleDictionary(int capacity) : this(capacity, EqualityComparer<TKey1>.Default)
  {
  }
  public DoubleDictionary(int capacity, IEqualityComparer<TKey1> firstComparer) : this(capacity, firstComparer, EqualityComparer<TKey2>.Default)
  {
  }
  public DoubleDictionary(int capacity, IEqualityComparer<TKey1> firstComparer, IEqualityComparer<TKey2> secondComparer)
  {
    // These assignments replace the dictionaries made by the field initializers, so the requested
    // capacity and comparers are the ones actually used.
    this._dictFirst = new Dictionary<TKey1, TValue>(capacity, firstComparer);
    this._dictSecond = new Dictionary<TKey2, TValue>(capacity, secondComparer);
  }
  public void Add(TKey1 first, TKey2 second, TValue value)
  {
    // The indexer overwrites instead of throwing. A duplicate key replaces the old value only in
    // that dictionary, and the old value's entry under its other key stays.
    this._dictFirst[first] = value;
    this._dictSecond[second] = value;
  }
  public void Clear()
  {
    this._dictFirst.Clear();
    this._dictSecond.Clear();
  }
  public bool RemoveFirst(TKey1 key)
  {
    TValue local;
    // The && short-circuits, so RemoveValue runs only when the key was found. A missing key
    // returns false and changes nothing.
    return this.TryGetFirst(key, out local) && this.RemoveValue(local);
  }
  public bool RemoveSecond(TKey2 key)
  {
    TValue local;
    return this.TryGetSecond(key, out local) && this.RemoveValue(local);
  }
  private bool RemoveValue(TValue value)
  {
    // If either key of the stored value is null, nothing is removed and false is returned. This
    // also avoids Dictionary.Remove throwing on a null key.
    if (value.FirstKey == null || value.SecondKey == null)
    {
      return false;
    }
    this._dictFirst.Remove(value.FirstKey);
    this._dictSecond.Remove(value.SecondKey);
    return true;
  }
  public TValue GetFirst(TKey1 key)
  {
    // The indexer throws KeyNotFoundException for an absent key. Use TryGetFirst or TryFirst when
    // absence is expected.
    return this._dictFirst[key];
  }
  public TValue GetSecond(TKey2 key)
  {
    return this._dictSecond[key];
  }
  public bool TryGetFirst(TKey1 key, out TValue value)
  {
    return this._dictFirst.TryGetValue(key, out value);
  }
  public bool TryGetSecond(TKey2 key, out TValue value)
  {
    return this._dictSecond.TryGetValue(key, out value);
  }
  public DoubleDictionary<TKey1, TKey2, TValue>.Optional TryFirst(TKey1 key)
  {
    DoubleDictionary<TKey1, TKey2, TValue>.Optional local_0 = new DoubleDictionary<TKey1, TKey2, TValue>.Optional();
    // The value is written straight into the Optional's field. On a miss, Found is false and Value
    // holds default(TValue).
    local_0.Found = this.TryGetFirst(key, out local_0.Value);
    return local_0;
  }
  public DoubleDictionary<TKey1, TKey2, TValue>.Optional TrySecond(TKey2 key)
  {
    DoubleDictionary<TKey1, TKey2, TValue>.Optional local_0 = new DoubleDictionary<TKey1, TKey2, TValue>.Optional();
    local_0.Found = this.TryGetSecond(key, out local_0.Value);
    return local_0;
  }
  
  // Nested Types
  public class Optional
  {
    // Fields
    public bool Found;
    public TValue Value;
    
    // Methods
    public Optional()
    {
    }
    public override string ToString()
    {
      return string.Format("[Has value: {0}, Value: {1}]", this.Found, this.Value);
    }
  }
}

/// <summary>
/// A score entry read from a Hashtable record. Equals and GetHashCode compare GameId only, so two
/// entries with the same game_id count as equal in sets and dictionaries whatever their other
/// fields hold.
/// </summary>
class Highscore2
{
  // Fields
  private const string CachePrefix = "score_";
  public string PlayerId;
  public string UserName;
  public string GameId;
  public int Score;
  public Difficulty Difficulty;
  public KnownTrack Track;
  public int Position;
  public IUserProfile Player;
  public HighscoreDetails Details;
  public DateTime Date;
  public int Rating;
  public int MaxScore;
  public string HasReplay;
  
  // Properties
  public bool DetailsLoaded
  {
    // True as soon as Details is non-null, and GetDetails assigns an empty object before it starts
    // loading, so this does not show whether the fetch has finished.
    get { return this.Details != null; }
  }
  
  // Methods
  public Highscore2(Hashtable ht)
  {
    // The track is built from the same record, so artist, title and track_id come from this
    // Hashtable too.
    this.Track = new KnownTrack(ht);
    this.Score = SafeConvert.ToInt32(ht["score"], 0);
    this.Date = Utils.UnixTimeStampToDateTime(SafeConvert.ToInt32(ht["date"], 0));
    this.Difficulty = SafeConvert.ToEnum<Difficulty>(ht["difficulty"]);
    this.MaxScore = SafeConvert.ToInt32(ht["max_score"], 0);
    this.Position = SafeConvert.ToInt32(ht["place"], 0);
    this.UserName = SafeConvert.ToString(ht["uname"]);
    this.HasReplay = SafeConvert.ToString(ht["has_replay"]);
    // The medal is derived from max_score and score. Position is first read from "place" and may
    // be overridden by the two-argument constructor.
    this.Rating = ProgressionData.GetMedalForScore(SafeConvert.ToInt32(ht["max_score"], 0), this.Score);
    this.PlayerId = SafeConvert.ToString(ht["player_id"]);
    this.GameId = SafeConvert.ToString(ht["game_id"]);
  }
  public Highscore2(Hashtable ht, int position) : this(ht)
  {
    this.Position = position;
  }
  /// <summary>
  /// The caller's difficulty and track replace the ones just parsed from the record; Player is set
  /// only here.
  /// </summary>
  public Highscore2(Hashtable ht, Difficulty difficulty, IUserProfile player, KnownTrack track) : this(ht)
  {
    this.Difficulty = difficulty;
    this.Player = player;
    this.Track = track;
  }
  public Highscore2()
  {
  }
  public override bool Equals(object obj)
  {
    Highscore2 local_0 = obj as Highscore2;
    if (local_0 != null)
    {
      return local_0.GameId == this.GameId;
    }
    return false;
  }
  public override int GetHashCode()
  {
    return this.GameId.GetHashCode();
  }
  public static Highscore2 Create(Hashtable ht, Difficulty difficulty, IUserProfile player, KnownTrack track)
  {
    // Returns null when any of place, date, game_id, score or has_replay is missing, so callers
    // must check for null. Other fields such as max_score fall back to SafeConvert defaults.
    if (ht["place"] == null || ht["date"] == null || ht["game_id"] == null || ht["score"] == null || ht["has_replay"] == null)
    {
      return null;
    }
    return new Highscore2(ht, difficulty, player, track);
  }
  public static string GetKey(KnownTrack track, Difficulty difficulty, IUserProfile user)
  {
    // For example, DatabaseId "42", difficulty value 2 and user id "u1" give "score_42_2_u1".
    return string.Format("{0}{1}_{2}_{3}", Highscore2.CachePrefix, track.DatabaseId, (int)difficulty, user.id);
  }
  public static string GetKey(IUserProfile user, HighscoreTrack track, Difficulty difficulty, int start, int end, string[] gcids = null)
  {
    // With a null user, DatabaseId "42", difficulty value 1, start 0 and end 10, this gives
    // "highscores_global_42_1_0_10".
    string local_0 = string.Format("highscores_{0}_{1}_{2}_{3}_{4}", user != null ? user.id : "global", track.DatabaseId, (int)difficulty, start, end);
    if (gcids != null)
    {
      for (int i = 0; i < gcids.Length; i++)
      {
        // Null or empty entries are skipped. Continuing the example, gcids {"a", "", "b"} give
        // "highscores_global_42_1_0_10_a_b".
        if (!string.IsNullOrEmpty(gcids[i]))
        {
          local_0 += string.Format("_{0}", gcids[i]);
        }
      }
    }
    return local_0;
  }
  public Work<HighscoreDetails> GetDetails()
  {
    if (this.Details == null)
    {
      this.Details = new HighscoreDetails();
    }
    // Cache3 receives the same Details instance that this object holds, together with the GameId.
    return Cache3.GetDetails(this.Details, this.GameId);
  }
  public override string ToString()
  {
    return string.Format("(id: {0}) #{1}: gcid: {2}, score: {3}  maxScore: {4} ({5} - {6}) ({7}) @ {8} userName: {9}", this.GameId, this.Position, this.PlayerId, this.Score, this.MaxScore, this.Track.Artist, this.Track.Title, this.Difficulty, this.Date, this.UserName);
  }
}

class HighscoreDetails
{
  public byte[] Projection;
  public string Country;

  public HighscoreDetails()
  {
  }
}

class HighscoreTrack : KnownTrack
{
  // Fields
  public IUserProfile Player;
  /// <summary>
  /// Holds the difficulty parsed from the record's "difficulty" field.
  /// </summary>
  public Difficulty BestDifficulty;
  public DateTime PlayedTime;
  public int ScoreHst;
  private int _maxScore;
  public int Rank;
  public int Duration;
  public string GameID;
  public int HasReplay;
  public string Replay;
  public static readonly HSDateComparer DateComparer = new HSDateComparer();
  
  // Methods
  public HighscoreTrack(Hashtable ht, IUserProfile profile) : base(ht)
  {
    this.BestDifficulty = SafeConvert.ToEnum<Difficulty>(ht["difficulty"]);
    this.Player = profile;
    if (ht.ContainsKey("date"))
    {
      // When "date" is absent, PlayedTime keeps default(DateTime).
      this.PlayedTime = Utils.UnixTimeStampToDateTime(SafeConvert.ToDouble(ht["date"]));
    }
    this.ScoreHst = SafeConvert.ToInt32(ht["score"], 0);
    this._maxScore = SafeConvert.ToInt32(ht["max_score"], 0);
    this.Duration = SafeConvert.ToInt32(ht["duration"], 0);
    this.GameID = SafeConvert.ToString(ht["game_id"]);
    this.HasReplay = SafeConvert.ToInt32(ht["has_replay"], 0);
    // The replay string is read only when has_replay parses to exactly 1; otherwise Replay stays
    // null.
    if (this.HasReplay == 1)
    {
      this.Replay = SafeConvert.ToString(ht["replay"]);
    }
    // This is float division. Score 750 with max_score 1000 passes 0.75. If max_score is missing,
    // it defaults to 0, and the ratio becomes Infinity, or NaN when the score is also 0, because
    // float division does not throw.
    this.Rank = ProgressionData.GetMedalForScorePercentage((float)this.ScoreHst / (float)this._maxScore);
  }
  public HighscoreTrack(string artist, string title, string databaseId) : base(artist, title, databaseId)
  {
    // An empty or null artist is replaced with the localized "*Unknown*" text. Title and
    // DatabaseId are assigned the same values the base constructor already set.
    this.Artist = string.IsNullOrEmpty(artist) ? Localization.Get("*Unknown*") : artist;
    this.Title = title;
    this.DatabaseId = databaseId;
  }
  public override string ToString()
  {
    return string.Format("id: {0}, {1} - {2} ({3}) (gcid: {4})", this.DatabaseId, this.Artist, this.Title, this.BestDifficulty, this.Player.id);
  }
}

class KnownTrack
{
  // Fields
  public string Artist;
  public string Title;
  /// <summary>
  /// The Norm score fields below use -1 to mean the record did not provide a value.
  /// </summary>
  public string DatabaseId = string.Empty;
  public int EasyNormScore = -1;
  public int NormalNormScore = -1;
  public int HardNormScore = -1;
  public bool Found;
  
  // Properties
  public bool IsVerified
  {
    // Compares only against the empty string, so a null DatabaseId also counts as verified.
    get { return string.Empty != this.DatabaseId; }
  }
  
  // Methods
  public KnownTrack(string artist, string title, string databaseId)
  {
    this.Artist = artist;
    this.Title = title;
    this.DatabaseId = databaseId;
  }
  public KnownTrack(Hashtable ht) : this(SafeConvert.ToString(ht["artist"]), SafeConvert.ToString(ht["title"]), SafeConvert.ToString(ht["track_id"]))
  {
    // The per-difficulty scores come from the firstGameNormal, firstGameHard and firstGameEasy
    // fields, with -1 when a field is absent.
    this.NormalNormScore = SafeConvert.ToInt32(ht["firstGameNormal"], -1);
    this.HardNormScore = SafeConvert.ToInt32(ht["firstGameHard"], -1);
    this.EasyNormScore = SafeConvert.ToInt32(ht["firstGameEasy"], -1);
  }
  public override string ToString()
  {
    return string.Format("id: {0}, {1} - {2}", this.DatabaseId, this.Artist, this.Title);
  }
}

/// <summary>
/// The local player. The only instance is created by Initialize and stored in LocalUser. isFriend,
/// state and image dereference _user, which only Set assigns, so Set must run before those
/// properties are read.
/// </summary>
class MusiLocalUser : IUserProfile
{
  // Fields
  public static MusiLocalUser LocalUser;
  private string _userId;
  private string _serverId;
  private bool _liked;
  private IUserProfile _user;
  private string _userName;
  private int coinCount;
  private int crystalCount;
  private int ammoCount;
  private int boosterCount;
  public int XP;
  private Quest _userQuest;
  public string SessionId;
  public List<EventDelegate> OnQuestProgressChange;
  public static UnityEngine.SocialPlatforms.Impl.UserProfile HotlistUser = new UnityEngine.SocialPlatforms.Impl.UserProfile("HOTLISTUSER", "HOTLISTID", false);

  // Events
  public static event PlayerIntPropertyChangedHandler OnCoinCountChanged = (int newCoinCount) => { };
  /// <summary>
  /// Each event starts with a no-op handler, so it is never null unless code inside this class
  /// clears it. That is why the Ammo and Booster setters raise their events without a null check.
  /// </summary>
  public static event PlayerIntPropertyChangedHandler OnCrystalCountChanged = (int newCrystalCount) => { };
  public static event PlayerIntPropertyChangedHandler OnAmmoCountChanged = (int newAmmoCount) => { };
  public static event PlayerIntPropertyChangedHandler OnBoosterCountChanged = (int newBoosterCount) => { };

  // Methods
  protected MusiLocalUser()
  {
    // ForceUpdateQuest is subscribed for the Online network status, so the quest is refreshed
    // through Cache3 when the network reports Online.
    MeldeNor.Networking.NetworkController.SubsribeMethod(MeldeNor.Networking.NetworkStatus.Online, new Action(this.ForceUpdateQuest), true);
  }
  public static void Initialize()
  {
    if (LocalUser != null)
    {
      // A second Initialize call throws instead of replacing the existing LocalUser.
      throw new InvalidOperationException("Trying to re-initialize MusiLocalUser");
    }
    LocalUser = new MusiLocalUser();
  }

  // Properties
  public string userName
  {
    get { return this._userName; }
    set { this._userName = value; }
  }
  public string id
  {
    get { return this._userId; }
    set { this._userId = value; }
  }
  public string ServerId
  {
    get { return this._serverId; }
    set { this._serverId = value; }
  }
  public bool Liked
  {
    get { return this._liked; }
    set { this._liked = value; }
  }
  public bool isFriend
  {
    get { return this._user.isFriend; }
  }
  public UserState state
  {
    get { return this._user.state; }
  }
  public Texture2D image
  {
    get
    {
      // Falls back to NoUserImage when the profile has no image or the texture has no native
      // pointer.
      if (this._user.image == null || this._user.image.GetNativeTexturePtr() == IntPtr.Zero)
      {
        return MenuManagerExtend.Current.NoUserImage;
      }
      return this._user.image;
    }
  }
  public int CoinCount
  {
    get { return this.coinCount; }
    set
    {
      // The event fires on every assignment, even when the value does not change.
      this.coinCount = value;
      if (OnCoinCountChanged != null)
      {
        OnCoinCountChanged(value);
      }
    }
  }
  public int CrystalCount
  {
    get { return this.crystalCount; }
    set
    {
      this.crystalCount = value;
      if (OnCrystalCountChanged != null)
      {
        OnCrystalCountChanged(value);
      }
    }
  }
  public int AmmoCount
  {
    get { return this.ammoCount; }
    set
    {
      this.ammoCount = value;
      OnAmmoCountChanged(value);
    }
  }
  public int BoosterCount
  {
    get { return this.boosterCount; }
    set
    {
      this.boosterCount = value;
      OnBoosterCountChanged(value);
    }
  }
  public int Level
  {
    // Level is recomputed from XP on every read. IsMaxLevel below treats level 100 or above as
    // maximum.
    get { return ProgressionData.GetLevelForXP(this.XP); }
  }
  public bool IsMaxLevel
  {
    get { return this.Level >= 100; }
  }
  public Quest UserQuest
  {
    get { return this._userQuest; }
    private set
    {
      this._userQuest = value;
      // Every write runs the OnQuestProgressChange delegates. The only writer is
      // HandleQuestRetrieval.
      EventDelegate.Execute(this.OnQuestProgressChange);
    }
  }
  public int Nonce { get; set; }

  // Methods
  public void ForceUpdateQuest()
  {
    // Passes Cache3.Update a function that fetches the active quest, and handles the finished work
    // in HandleQuestRetrieval.
    Cache3.Update<Quest>(() => Cache3.GetActiveQuest()).ContinueWith(new Action<Work<Quest>>(this.HandleQuestRetrieval));
  }
  private void HandleQuestRetrieval(Work<Quest> item)
  {
    Utils.Printf("Quest work status: {0}", item.Status.ToString());
    // A faulted work yields Quest.Empty. Any other status, halted included, assigns item.Result.
    this.UserQuest = item.IsFaulted ? Quest.Empty : item.Result;
  }
  public void Set(IUserProfile user)
  {
    this._user = user;
    // The profile's id goes to ServerId, not to id; _userId is left as it was.
    this._serverId = user.id;
    this._userName = user.userName;
    if (this.SessionId == null)
    {
      this.SessionId = string.Empty;
    }
    // Raises Nonce to at least 1: 0 becomes 1, while 5 stays 5.
    if (this.Nonce <= 1)
    {
      this.Nonce = 1;
    }
  }

  // Nested Types
  public delegate void PlayerIntPropertyChangedHandler(int newPlayerPropertyCount);
}

class Quest
{
  // Fields
  public ObjectiveType Objective;
  public int Current;
  public int Target;
  public bool IsCompleted;
  public Reward[] Rewards;
  /// <summary>
  /// A shared sentinel with Current and Target set to -1, assigned when the quest fetch faults.
  /// </summary>
  public static readonly Quest Empty = new Quest(ObjectiveType.Empty, -1, -1);

  // Properties
  public bool GotRewards
  {
    // Mirrors IsCompleted, which only SetRewards sets.
    get { return this.IsCompleted; }
  }

  // Methods
  public Quest(ObjectiveType type, int current, int target)
  {
    this.Objective = type;
    this.Target = target;
    this.Current = current;
  }
  public void SetRewards(Reward[] rewards)
  {
    // An empty rewards array leaves the quest unchanged. Only a non-empty array marks it completed
    // and stores the rewards.
    if (LinqHack.LinqUtils.Any<Reward>(rewards))
    {
      this.IsCompleted = true;
      this.Rewards = rewards;
    }
  }
  public override string ToString()
  {
    return string.Format("Objective={0} Current={1} Target={2} IsCompleted={3} GotRewards={4}]", this.Objective.ToString(), this.Current, this.Target, this.IsCompleted, this.GotRewards);
  }

  // Nested Types
  public enum ObjectiveType
  {
    Empty = -1337,
    PlayAGame1 = -1,
    PlayAGame2 = -2,
    PlayAGame3 = -3,
    PlayAGame4 = -4,
    PlayAGame5 = -5,
    Tutorial = 0,
    EasyMode = 1,
    NormalMode = 2,
    HardMode = 3,
    BronzeRank = 4,
    SilverRank = 5,
    GoldRank = 6,
    PlatinumRank = 7,
    EmeraldRank = 8,
    DiamondRank = 9,
    ObsidianRank = 10,
    RubyRank = 11,
    MasterRank = 12,
    FiveHundredCubes = 13,
    EightHundredCubes = 14,
    TwelveHundredCubes = 15,
  }
}

/// <summary>
/// Equality and hash code use Id only. The object overload passes through `as`, so any
/// non-StoreItem compares as null and returns false.
/// </summary>
class StoreItem : IEquatable<StoreItem>
{
  // Fields
  public int Id;
  public string Link;
  public int Price;
  public string Name;
  public int Category;
  public int AssetVersion;
  public int BaseCount;
  public bool Purchased;
  public int? RemainingCharges;
  public uint Crc32;
  
  // Methods
  public StoreItem(int storeId)
  {
    this.Id = storeId;
  }
  public StoreItem()
  {
  }
  public override bool Equals(object obj)
  {
    return this.Equals(obj as StoreItem);
  }
  public bool Equals(StoreItem other)
  {
    if (other == null)
    {
      return false;
    }
    return this.Id == other.Id;
  }
  public override int GetHashCode()
  {
    return this.Id.GetHashCode();
  }
}

/// <summary>
/// A read-only wrapper around another profile. The constructor rejects null, so each property can
/// dereference _profile without a check.
/// </summary>
class MusiUser : IUserProfile
{
  // Fields
  private IUserProfile _profile;
  
  // Methods
  public MusiUser(IUserProfile profile)
  {
    if (profile == null)
    {
      throw new Exception("Mi a kurva anyádér vagy te null te kis geci?!");
    }
    this._profile = profile;
  }

  // Properties
  public string userName
  {
    get { return this._profile.userName; }
  }
  public string id
  {
    get { return this._profile.id; }
  }
  public bool isFriend
  {
    get { return this._profile.isFriend; }
  }
  public UserState state
  {
    get { return this._profile.state; }
  }
  public Texture2D image
  {
    get
    {
      // Uses the same fallback to NoUserImage as MusiLocalUser when the image or its native
      // texture pointer is missing.
      if (this._profile.image == null || this._profile.image.GetNativeTexturePtr() == IntPtr.Zero)
      {
        return MenuManagerExtend.Current.NoUserImage;
      }
      return this._profile.image;
    }
  }
}

/// <summary>
/// Named counters held in one static registry. Any call that takes a name creates the point on
/// first use, so Get on an unknown name returns 0 and registers it.
/// </summary>
class TrackPoint
{
  // Fields
  public int Count;
  /// <summary>
  /// Disabled only affects Signal; Set, Add and Reset still change Count.
  /// </summary>
  public bool Disabled;
  private static Dictionary<string, TrackPoint> RegisteredPoints = new Dictionary<string, TrackPoint>();

  // Events
  public event EventHandler<TrackPointEventArgs> Signaled;

  // Methods
  protected TrackPoint()
  {
  }
  public static void Signal(string name, params object[] args)
  {
    GetPoint(name).Signal(args);
  }
  public static void Subscribe(string name, EventHandler<TrackPointEventArgs> handler)
  {
    GetPoint(name).Signaled += handler;
  }
  public static void Unsubscribe(string name, EventHandler<TrackPointEventArgs> handler)
  {
    GetPoint(name).Signaled -= handler;
  }
  public static void UnsubscribeAll(string name)
  {
    GetPoint(name).ResetSignaled();
  }
  public static void Disable(string name, bool disabled = true)
  {
    GetPoint(name).Disabled = disabled;
  }
  public static int Get(string name)
  {
    return GetPoint(name).Count;
  }
  public static void Set(string name, int count)
  {
    GetPoint(name).Count = count;
  }
  /// <summary>
  /// Returns the count before adding. With Count 3, Add(name, 2) returns 3 and leaves Count at 5.
  /// </summary>
  public static int Add(string name, int count = 1)
  {
    TrackPoint point = GetPoint(name);
    int previous = point.Count;
    point.Count = previous + count;
    return previous;
  }
  public static void Reset(string name)
  {
    // Only zeroes the count; handlers and the Disabled flag stay as they are.
    Set(name, 0);
  }
  public static TrackPoint GetPoint(string name)
  {
    TrackPoint point;
    if (!RegisteredPoints.TryGetValue(name, out point))
    {
      RegisteredPoints[name] = point = new TrackPoint();
    }
    return point;
  }
  /// <summary>
  /// A disabled point returns without raising the event or counting.
  /// </summary>
  public void Signal(object[] args)
  {
    if (this.Disabled)
    {
      return;
    }
    // Handlers see the count this signal would produce. With Count 4, they receive NewCount 5.
    TrackPointEventArgs eventArgs = new TrackPointEventArgs(args, this.Count + 1);
    Utils.Raise<TrackPointEventArgs>(this.Signaled, this, eventArgs);
    // Count is incremented only if no handler set Cancel. With several handlers, one handler
    // setting Cancel is enough, unless a later handler clears it again.
    if (!eventArgs.Cancel)
    {
      this.Count++;
    }
  }
  public void ResetSignaled()
  {
    // Drops every subscribed handler at once; the count is untouched.
    this.Signaled = null;
  }

  // Nested Types
  public class Points
  {
    // Fields
    public const string PointCubeCollected = "PointCube";

    // Methods
    public Points()
    {
    }
  }
}

class TrackPointEventArgs : EventArgs
{
  // Fields
  public readonly object[] Parameters;
  /// <summary>
  /// Handlers set Cancel to stop the increment; Signal reads it after all handlers have run.
  /// </summary>
  public bool Cancel;
  /// <summary>
  /// Count + 1 at the moment of signalling, whether or not the increment is later cancelled.
  /// </summary>
  public readonly int NewCount;
  
  // Methods
  public TrackPointEventArgs(object[] parameters, int newCount)
  {
    this.Parameters = parameters;
    this.NewCount = newCount;
  }
}
