/*
 * Caches asynchronous Work results from the social platform and the game's web service under
 * string keys, and starts a load only when no usable work is already stored. Public getters pass a
 * key and an unstarted iterator to Get, which returns the stored work or builds one, usually
 * wrapped in DoAndRetry so a finished inner work replaces the outer one in the cache. _dict
 * indexes each CacheData by key and by work, and _flushables groups works so Flush can drop them
 * when a CacheFlushCase occurs. Update discards a completed entry and marks the new one forced,
 * and UpdateSub then refreshes completed lookups made while a forced work is on the factory stack.
 * Login goes GetLocalUser, SocialAuth, WebserviceLogin, then an unawaited GetFriends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HighscoreEntry = System.Collections.Hashtable;
using HighscoreList = System.Collections.ArrayList;
using TrackHT = System.Collections.Hashtable;
using UserHT = System.Collections.Hashtable;
using DatabaseReply = System.Collections.Hashtable;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using LinqHack;
using MeldeNor.Networking;
using MeldeNor.Advertisement;

    /// <summary>
    /// Request and reply aliases such as HighscoreEntry, UserHT, TrackHT and DatabaseReply all name
    /// Hashtable, and HighscoreList names ArrayList, so the same table type passes between them
    /// without conversion.
    /// </summary>
    internal static class Cache3
    {
        /// <summary>
        /// DoAndRetry's loop tests tryCount &lt; MaxTryCount after a failure; with 0, tryCount
        /// becomes 1 and 1 &lt; 0 is false, so each wrapped iterator runs exactly once.
        /// </summary>
        public const int MaxTryCount = 0;
        /// <summary>
        /// Starts with the "noretry" prefix that DoAndRetry's loop condition checks, so a quest
        /// lookup that halts with it isn't repeated.
        /// </summary>
        public const string NoQuestAvailableHaltMessage = "noretry Not yet";

        /// <summary>
        /// Both versions are sent as ws_version and game_version in the login request and quoted in
        /// the halt message when the service rejects the client.
        /// </summary>
        public const int DbVersion = 2000;
        public const int GameVersion = 1208;

        /// <summary>
        /// Fixed cache keys; user and played entries append the profile id to their prefix, e.g.
        /// "user_" followed by the id.
        /// </summary>
        private const string SocialUserKey = "socialuser";
        private const string LocalUserKey = "local";
        private const string FriendsKey = "friends";
        private const string UserKeyPrefix = "user_";
        private const string PlayedPrefix = "played_";
        private const string MusicInfoDataKey = "musicinfodata";

        /// <summary>
        /// Sent as os_type in the login request.
        /// </summary>
        public const int OStype = 1;

        /// <summary>
        /// Set when a CacheBypass is created and cleared by its Dispose; being a single bool,
        /// disposing any one bypass clears it even if another is still open.
        /// </summary>
        public static bool Bypass;

        /// <summary>
        /// Each CacheData is reachable by its string key, compared ordinally, and by its Work, so
        /// an entry can be found from a running work on the factory stack as well as by name.
        /// </summary>
        static DoubleDictionary<string, Work, CacheData> _dict = new DoubleDictionary<string, Work, CacheData>(500, StringComparer.Ordinal);

        /// <summary>
        /// For each flush case, the works stored with it; Flush removes them from _dict. Entries
        /// stored with CacheFlushCase.None never join a bin.
        /// </summary>
        static Dictionary<CacheFlushCase, HashSet<Work>> _flushables = new Dictionary<CacheFlushCase, HashSet<Work>>();

        /// <summary>
        /// Returns cached LocalUser object or a new one if cache is empty. If LocalUser is new, it will authenticate
        /// to game platform and to the webservice. Works are heavily chained togehter, so simple
        /// use of this is also good for authentication.
        /// </summary>
        public static Work<MusiLocalUser> GetLocalUser()
        {
            // An incompatible version returns a freshly halted work that is never stored, so each
            // call gets a new halted work and no login is tried.
            if (NetworkController.Current.VersionIncompatible)
            {
                Work<MusiLocalUser> w = new Work<MusiLocalUser>();
                w.MarkHalted("Version is incompatible");
                return w;
            }
            else
            {
                // Stored under "local" with no flush case, so it stays until removed or replaced
                // through Update. GetLocalUserInner() only builds the iterator here; its body runs
                // when the work starts, so a cache hit discards it unrun.
                return Get<MusiLocalUser>(LocalUserKey, GetLocalUserInner(), CacheFlushCase.None);
            }
        }

        /// <summary>
        /// Login sequence that fills the "local" entry: platform authentication, then service
        /// login, then background friends load.
        /// </summary>
        private static IEnumerable GetLocalUserInner()
        {
            // Cleared first so anything checking IsLoggedIn sees false until authentication and
            // the service login have finished.
            NetworkController.Current.IsLoggedIn = false;

            // Update discards a completed SocialAuth entry and forces a fresh authentication
            // instead of reusing a cached profile.
            Work<IUserProfile> SocialAuthWork = Update<IUserProfile>(SocialAuth);

            yield return SocialAuthWork.Important();

            MusiLocalUser.LocalUser.Set(SocialAuthWork.Result);
            NetworkController.Current.SocialAuthFailed = false;

            MusiLocalUser musiUser = MusiLocalUser.LocalUser;

            // The performance index request is chained to run after the service login work
            // completes.
            yield return WebserviceLogin(musiUser).ContinueWith(x => { WebService.GetPerformanceIndex(); }).Important();
            // Started without waiting; the friends list fills its cache entry in the background
            // and is dropped on a Menu flush.
            GetFriends();
            NetworkController.Current.IsLoggedIn = true;

            yield return Work.Exit(musiUser);
        }

        /// <summary>
        /// Cached under "socialuser" with no flush case; Update(SocialAuth) in the login paths is
        /// what forces a fresh run.
        /// </summary>
        public static Work<IUserProfile> SocialAuth()
        {
            return Get<IUserProfile>(SocialUserKey, SocialAuthE(), CacheFlushCase.None);
        }
        
        /// <summary>
        /// Authenticates through Unity's Social API instead of SocialConnect; the callback's bool
        /// completes the signaller's work, whose result decides success.
        /// </summary>
        private static IEnumerable GameCenterAuthE()
        {
            var sig = new WorkSignaller<bool>();
            Social.localUser.Authenticate((success)=>sig.Signal(success));
            yield return sig.Work;

            if(!sig.Work.Result)
            {
                NetworkController.Current.SocialAuthFailed = true;

                // The analytics error is sent only while the stored setting is false, not on every
                // failed attempt.
                if (!Settings.LocalUserAuthFailedGAEventFired)
                {
                    Settings.LocalUserAuthFailedGAEventFired = true;
                    GA.API.Error.NewEvent(GA_Error.SeverityType.error, "Gamecenter- local user auth failed");
                }

                yield return Work.Halt("Local user auth failed");
            }
            
            // Registered through SetDep so the profile is cached under "user_" plus its id and
            // linked to the entry being built.
            SetDep(UserKeyPrefix + Social.localUser.id, Work.FromResult((IUserProfile)Social.localUser));
            MusiLocalUser.LocalUser.Set(Social.Active.localUser);
            yield return Work.Exit(Social.Active.localUser);
        }

        private static IEnumerable SocialAuthE()
        {

            // Without a platform there is nothing to authenticate against, so the work halts
            // before any callback is registered.
            if(SocialConnect.Current.ActivePlatform == null)
            {
                yield return Work.Halt("Active platform is null");
            }

            var sig = new WorkSignaller<bool>();

            // Only new_user is passed on; the profile is read from ActivePlatform.LocalUser after
            // the signal.
            SocialConnect.Current.Authenticate((new_user, profile, platformString) => sig.Signal(new_user));
            yield return sig.Work;

            if(!sig.Work.Result)
            {
                GA.API.Error.NewErrorEvent(GA_Error.SeverityType.error, SocialConnect.Current.ActivePlatform.Name + "- local user auth failed");
                NetworkController.Current.SocialAuthFailed = true;
                yield return Work.Halt("Local user auth failed");
            }

            var localUser = SocialConnect.Current.ActivePlatform.LocalUser;
            Utils.Printf("Localuser's id : {0}", localUser.id);

            // Stores the profile under "user_" plus its id and links it to the running cached
            // entry via SetDep.
            SetDep(UserKeyPrefix + localUser.id, Work.FromResult(localUser));
            yield return Work.Exit(localUser);
        }

        public static Work<IUserProfile[]> GetFriends()
        {
            // Defaults to the Menu flush case, so a Menu flush drops the list and the next call
            // loads it again.
            return GetFriends(CacheFlushCase.Menu);
        }

        public static Work<IUserProfile[]> GetFriends(CacheFlushCase flushCase)
        {
            // Every flush case shares the "friends" key; the case given by the call that creates
            // the entry decides which bin it joins.
            return Get<IUserProfile[]>(FriendsKey, SocialGetFriendsE(), flushCase);
        }

        /// <summary>
        /// Loads friends from the active platform, narrows them to players known to the service,
        /// and caches each under its user key.
        /// </summary>
        private static IEnumerable SocialGetFriendsE()
        {
            var sig = new WorkSignaller<bool>();

            // Filled by the callback; stays null if the platform never supplies a list.
            IUserProfile[] result = null;

            SocialConnect.Current.GetFriends((friendsLoaded, friends) =>
                                                             {
                                                                 sig.Signal(friendsLoaded);
                                                                 result = friends;
                                                             });
            yield return sig.Work;

            if(sig.Work.IsFaulted)
            {
                GA.API.Error.NewErrorEvent(GA_Error.SeverityType.error, SocialConnect.Current.ActivePlatform.Name + " - Loading friends failed");
                yield return Work.Halt("Unable to get friends");
            }

            // FilterPlayers returns new profiles carrying the service's player id; any status
            // other than completion halts this work.
            var playerWork = FilterPlayers(result);
            yield return playerWork;

            if (playerWork.Status == WorkStatus.RanToCompletion)
            {
                result = playerWork.Result;
            }
            else
            {
                yield return Work.Halt("Error");
            }

            // Each player is cached by its service id, so later lookups of "user_" plus that id
            // reuse it.
            foreach (var player in result)
            {
                SetDep(UserKeyPrefix + player.id, Work.FromResult(player));
            }

            yield return Work.Exit(result);
        }

        /// <summary>
        /// Builds the same key as GetHighscoresGlobal with the same defaulting, so passing -1, -1
        /// removes the entry fetched with the default range 10 to 10. Returns whether a key was
        /// removed; the work stays in any flush bin it joined.
        /// </summary>
        public static bool ClearToplist(IUserProfile user, HighscoreTrack track, Difficulty diff, int start = -1, int end = -1)
        {
            // -1 means the default of 10, matching GetHighscoresGlobal; any other value is used as
            // given.
            if (start == -1)
            {
                start = 10;
            }

            if (end == -1)
            {
                end = 10;
            }

            var key = Highscore2.GetKey(user, track, diff, start, end);

            return _dict.RemoveFirst(key);
        }

        /// <summary>
        /// Game Center form of the friends load: it first needs the local user, then reads
        /// Social.localUser.friends once LoadFriends reports.
        /// </summary>
        private static IEnumerable GameCenterGetFriendsInner()
        {
            Work<MusiLocalUser> user = GetLocalUser();
            yield return user;
            if (user.IsFaulted)
            {
                GA.API.Error.NewErrorEvent(GA_Error.SeverityType.error, "Gamecenter - Local user load failed");
                // The "noretry" prefix stops DoAndRetry from repeating the load while the local
                // user is missing.
                yield return Work.Halt("noretry Can't get friends when local user is unavailable.");
            }

            var signal = new WorkSignaller<bool>();

            Social.localUser.LoadFriends((success) => signal.Signal(success));

            yield return signal.Work;
            
            if (signal.Work.IsFaulted)
            {
                GA.API.Error.NewErrorEvent(GA_Error.SeverityType.error, "Gamecenter - Loading friends failed");
                yield return Work.Halt("Unable to get friends");
            }

            IUserProfile[] profiles = Social.localUser.friends;

            // In the editor the platform list is used as is; elsewhere a failed filter keeps the
            // unfiltered list rather than halting, unlike SocialGetFriendsE.
            if(!Utils.InEditor)
            {
                var playerWork = FilterPlayers(profiles);
                yield return playerWork;
                if (!playerWork.IsFaulted)
                {
                    profiles = playerWork.Result;
                }
            }
            
            foreach (IUserProfile player in profiles)
            {
                SetDep(UserKeyPrefix + player.id, Work.FromResult(player));
            }

            yield return Work.Exit(profiles);
        }

        public static Work<IUserProfile[]> GameCenterGetFriends()
        {
            // Defaults to the Pause flush case, while GetFriends defaults to Menu; both use the
            // "friends" key, so whichever creates the entry decides its loader and its flush bin.
            return Get<IUserProfile[]>(FriendsKey, GameCenterGetFriendsInner(), CacheFlushCase.Pause);
        }

        public static Work<IUserProfile[]> GameCenterGetFriends(CacheFlushCase flushCase)
        {
            return Get<IUserProfile[]>(FriendsKey, GameCenterGetFriendsInner(), flushCase);
        }

        /// <summary>
        /// Not stored in the cache; each call sends a new request, run under DoAndRetry's
        /// single-attempt rule.
        /// </summary>
        private static Work<IUserProfile[]> FilterPlayers(IUserProfile[] users)
        {
            return Work.Do<IUserProfile[]>(DoAndRetry<IUserProfile[]>(FilterPlayersInner(users)), true);
        }

        private static IEnumerable FilterPlayersInner(IUserProfile[] users)
        {
            // Every platform id is sent as tp_ids; the reply's "ids" list holds the entries for
            // those the service knows as players.
            UserHT send = new UserHT { { "action", 10010 }, { "tp_ids", users.Select(user => user.id).ToArray() } };
            Work<UserHT> request = WebServiceRequest2.Get(send, true);
            yield return request.Important();

            // Maps platform id to profile so each returned tp_id can be matched back to its
            // original profile.
            var userDict = users.ToDictionary(profile => profile.id);

            HighscoreList results = (HighscoreList)request.Result["ids"];

            var playerResult = results.Cast<HighscoreEntry>().ToArray();

            // Sized by the service's answer, so platform friends it didn't return are dropped and
            // the order follows the response.
            IUserProfile[] players = new IUserProfile[playerResult.Length];

            int i = 0;
            foreach (HighscoreEntry item in playerResult)
            {
                players[i] = userDict[(string)item["tp_id"]];
                // Copies name, friend flag, state and image but swaps in the service's player_id
                // as id, which is the id used for "user_" keys and for highscore matching.
                UserProfile temp = new UserProfile(players[i].userName, (string)item["player_id"],
                    players[i].isFriend, players[i].state, players[i].image);
                players[i] = temp;
                i++;
            }
            yield return Work.Exit(players);
        }

        public static Work<HighscoreDetails> GetDetails(HighscoreDetails Details, string GameId)
        {
            return GetDetails(Details, GameId, CacheFlushCase.Menu);
        }

        /// <summary>
        /// Cached by GameId only, so a later call that hits the cache returns the earlier work and
        /// leaves its own Details argument untouched.
        /// </summary>
        public static Work<HighscoreDetails> GetDetails(HighscoreDetails Details, string GameId, CacheFlushCase flushCase)
        {
            return Get<HighscoreDetails>(string.Format("HSDetail-{0}", GameId), GetDetailsInner(Details, GameId), flushCase);
        }

        private static IEnumerator GetDetailsInner(HighscoreDetails Details, string GameId)
        {

            if(Details == null)
            {
                yield return Work.Halt("HighscoreDetails object is null");
            }

            UserHT hash = new UserHT { { "action", 10005 }, { "game_id", GameId } };
            Work<HighscoreEntry> request = WebServiceRequest2.Get(hash, true);
            yield return request.Important();
            Utils.Printf("Details is null:{0}, A is null:{1}, A.result is null: {2}, a.Result[\"projection\"] is null: {3}", Details == null, request == null, request.Result == null, request.Result["projection"] == null); 
            // The projection arrives as a base64 string and is stored decoded on the caller's
            // Details object.
            Details.Projection = SafeConvert.FromBase64String((string)request.Result["projection"]);
        }
        
        /// <param name="version">Must be unique for each different asset bundle AND greater than 3000 OR -1 to get bundle bundle from internal storage.</param>
        public static Work<AssetBundle> GetAsset(int id, string url, int version, uint checksum)
        {
            // Not cached in _dict; reuse goes through Unity's WWW download cache when version is
            // above 3000.
            return Work.Do<AssetBundle>(GetAssetInner(id, url, version, checksum), true);
        }

        private static IEnumerator GetAssetInner(int id, string url, int version, uint checksum)
        {
            WWW download;

            // Example: version 3001 with a url ending "/ships/a.bundle" uses the download cache
            // keyed by url and version; version -1 reads "a.bundle" from the app's assets folder
            // through a jar:file path.
            if (version > 3000)
            {
                download = WWW.LoadFromCacheOrDownload(url, version);
            }
            else
            {
                string[] parts = url.Split('/');
                string filename = parts[parts.Length - 1];

                download = new WWW("jar:file://" + Application.dataPath + "!/assets/" + filename);
            }

            // Polls until the download finishes, yielding null between checks so other work can
            // proceed.
            while (!download.isDone)
            {
                yield return null;
            }

            // A download error and a bundle that fails to load both halt through HaltDev before
            // Exit.
            if (!string.IsNullOrEmpty(download.error))
            {
                yield return Utils.HaltDev("AssetBundle download error: " + download.error);
            }

            AssetBundle ab = download.assetBundle;
            if (null == ab)
            {
                yield return Utils.HaltDev("AssetBundle parse error");
            }
            yield return Work.Exit(ab);
        }

        public static Work<HighscoreTrack[]> GetPlayedTracks(IUserProfile user)
        {
            // Keyed per user as "played_" plus the user id and dropped on a Menu flush.
            return Get<HighscoreTrack[]>(PlayedPrefix + user.id, GetPlayedTracksInner(user), CacheFlushCase.Menu);
        }

        private static IEnumerable GetPlayedTracksInner(IUserProfile user)
        {
            UserHT user_hash = new UserHT { { "action", 10004 }, { "player_id", user.id } };

            Work<HighscoreEntry> response = WebServiceRequest2.Get(user_hash, false);
            yield return response.Important().Dependent();

            // The hook halts the request work if the outer work is canceled after this point.
            Work.Factory.Current.OnCancel((a,b) => response.MarkHalted("Outer work canceld"));

            var played = (HighscoreList)response.Result["game_list"];

            // One HighscoreTrack per game_list entry, each tied to the user whose list was
            // requested.
            var tracks = new HighscoreTrack[played.Count];
            for (int i = 0; i < tracks.Length; ++i)
            {
                tracks[i] = new HighscoreTrack((TrackHT)played[i], user);
            }

            yield return tracks;
        }


        public static Work<HighscoreTrack[]> GetHotList()
        {
            // Shared "HotList" entry with no flush case; it stays cached until removed or updated.
            return Get<HighscoreTrack[]>("HotList", GetHotListInner(), CacheFlushCase.None);
        }

        private static IEnumerator GetHotListInner()
        {
            HighscoreEntry request = new TrackHT {{"action", 10025}};

            Work<DatabaseReply> get = WebServiceRequest2.Get(request, false);
            yield return get.Important().Dependent();

            Work.Factory.Current.OnCancel((a, b) => get.MarkHalted("Outer work canceld"));

            HighscoreList resultArray = get.Result["hot_list"] as HighscoreList;
            HighscoreTrack[] result = new HighscoreTrack[resultArray.Count];
            for(int i = 0; i < resultArray.Count; ++i)
            {
                var table = resultArray[i] as Hashtable;

                // Hot list entries belong to no real player, so each track is attached to
                // MusiLocalUser.HotlistUser.
                result[i] = new HighscoreTrack(table, MusiLocalUser.HotlistUser);
            }

            yield return Work.Exit(result);
        }


        /// <summary>
        /// Not itself cached; the per-user highscores are cached through GetAll, and the returned
        /// work is driven by GetHighscoresForFriendsInner.
        /// </summary>
        public static Work<Highscore2[]> GetHighscoresForFriends(KnownTrack track, Difficulty difficulty, CacheFlushCase flushCase, IUserProfile[] users)
        {
            return Work.Do<Highscore2[]>(GetHighscoresForFriendsInner(track, difficulty, flushCase, users), true);
        }

        private static IEnumerator GetHighscoresForFriendsInner(KnownTrack track, Difficulty difficulty, CacheFlushCase flushCase, IUserProfile[] users)
        {
            // One cache key per user; GetAll returns existing works for users already cached and
            // new empty placeholder works for the rest.
            var works = GetAll<Highscore2>(users.Select(user => Highscore2.GetKey(track, difficulty, user)), flushCase);

            UserHT send;
            DatabaseReply request;
            Work<DatabaseReply> input_request;

            // A request is sent only when some user has no cached score, and it asks for all users
            // at once rather than only the missing ones.
            if(0 < works.Misses.Length)
            {
                send = new UserHT { { "action", 10006 }, { "player_ids", users.Select(p => p.id).ToArray() }, { "difficulty", (int)difficulty }, { "track_id", track.DatabaseId } };
                input_request = WebServiceRequest2.Get(send, true);
                // The continuation hands the request's outcome to works through InheritResult
                // before this iterator reads the reply.
                yield return input_request.ContinueWith(w => works.InheritResult(input_request)).Important();

                request = input_request.Result;
                // A missing or non-list track_list becomes an empty list, so every missing user
                // then gets a null result.
                HighscoreList response = request["track_list"] as HighscoreList ?? new HighscoreList();

                // Each miss item carries its user's index in users and the placeholder work to
                // fill.
                foreach (var item in works.Misses)
                {
                    var user = users[item.Index];
                    var found = false;

                    // Linear search for the entry whose player_id equals the user's id, ended by
                    // the found flag at the first match; with 3 misses and 50 entries it scans up
                    // to 150 entries.
                    for (int i = 0; i < response.Count; i++)
                    {
                        if (found)
                        {
                            break;
                        }

                        HighscoreEntry HtResponse = response[i] as HighscoreEntry;
                        if (null != HtResponse && HtResponse["player_id"].Equals(user.id))
                        {
                            found = true;
                            item.Work.Result = Highscore2.Create(HtResponse, difficulty, user, track);
                        }
                    }

                    if (!found)
                    {
                        // Users without an entry get null, which is removed from the final array
                        // below.
                        item.Work.Result = null;
                    }
                }
            }

            // Waits on every work, including ones reused from earlier calls that may still be
            // running.
            yield return Work.WaitAll(works.Hits).Important();

            var results = works.GetResults();
            // Null results are dropped before sorting by Position, e.g. positions 7, 2, 5 become
            // 2, 5, 7.
            results.RemoveAll(hs => hs == null);
            results.Sort((x, y) => x.Position.CompareTo(y.Position));

            yield return Work.Exit(results.ToArray());
        }

        /// <summary>
        /// -1 for start or end falls back to 10; the key is built from user, track, difficulty and
        /// range, so each distinct range is a separate cache entry.
        /// </summary>
        public static Work<Highscore2[]> GetHighscoresGlobal(HighscoreTrack track, Difficulty difficulty, IUserProfile user, CacheFlushCase flushCase, int start = -1, int end = -1)
        {
            if (start == -1)
            {
                start = 10;
            }

            if (end == -1)
            {
                end = 10;
            }

            string key = Highscore2.GetKey(user, track, difficulty, start, end);

            return Get<Highscore2[]>(key, GetHighscoresGlobalInner(user, track, difficulty, start, end), flushCase);
        }

        private static IEnumerable GetHighscoresGlobalInner(IUserProfile user, HighscoreTrack track, Difficulty difficulty, int start, int end)
        {
            if (null == user || null == track)
            {
                yield return Work.Halt(
                    "user or track is null\n User is null: " + (null == user)
                    + "\n track is null: " + (null == track));
            }

            // from and to carry the range and player_id the asking user; type is always 0 here.
            HighscoreEntry request = new HighscoreEntry { 
                { "action", 10003 }, 
                { "type", 0 }, 
                { "track_id", track.DatabaseId }, 
                { "difficulty", (int)difficulty }, 
                { "from", start }, 
                { "to", end }, 
                { "player_id", user.id } 
            };

            Work<DatabaseReply> response = WebServiceRequest2.Get(request, true);
            yield return response.Important();

            var responseScores = (HighscoreList)response.Result["game_list"];

            // An empty list exits early with an empty array, which is cached like any other
            // result.
            if (responseScores.Count == 0)
            {
                yield return Work.Exit(new Highscore2[0]);
            }

            var highscores = new List<Highscore2>(responseScores.Count);

            foreach (HighscoreEntry ht in responseScores)
            {
                // Created with no player; Player is filled below only for the local user and for
                // friends.
                Highscore2 hs = Highscore2.Create(ht, difficulty, null, track);

                highscores.Add(hs);
            }

            // Create may return null for an entry; those are dropped, and if none remain the
            // result is an empty array.
            highscores.RemoveAll(h => h == null);

            if (highscores.Count == 0)
            {
                yield return Work.Exit(new Highscore2[0]);
            }

            // Player profiles are attached only when the platform offers both a friends list and a
            // local user; otherwise entries keep no Player.
            if (SocialConnect.Current.FriendListAvailable && SocialConnect.Current.LocalUserAvailable)
            {
                // Waits on the cached friends list, loading it through GetFriends with its Menu
                // flush case if it isn't cached.
                Work<IUserProfile[]> friendList = GetFriends();
                yield return friendList.Important();

                MusiLocalUser localUser = MusiLocalUser.LocalUser;

                friendList.Result.ForEach(arg => Utils.Printf("friend name: {0}  id: {1}", arg.userName, arg.id));

                for (int i = 0; i < highscores.Count; i++)
                {
                    Highscore2 item = highscores[i];

                    // Self is checked first, so the local user's own entry gets MusiLocalUser even
                    // if the id also appears among friends.
                    bool isSelf = item.PlayerId.Equals(localUser.id);

                    IUserProfile friend = (friendList.Result.Find(arg => arg.id.Equals(item.PlayerId)));
                    bool isFriend = !(null == friend);

                    if (isSelf)
                    {
                        item.Player = localUser;
                    }
                    else
                    {
                        if (isFriend)
                        {
                            item.Player = friend;
                        }
                    }
                }
            }

            // Sorted by Position ascending, e.g. positions 12, 10, 11 become 10, 11, 12.
            highscores.Sort((x, y) => x.Position.CompareTo(y.Position));

            yield return Work.Exit(highscores.ToArray());
        }

        public static Work<MediaTrack> GetMusicInfo(MediaTrack track)
        {
            ulong id = track.Id;

            // Keyed by the media track id with no flush case, so a track is looked up once until
            // its entry is removed.
            return Get<MediaTrack>("musicinfo_" + id, GetMusicInfoInner(track), CacheFlushCase.None);
        }

        private static IEnumerable GetMusicInfoInner(MediaTrack track)
        {
            string fingerprintMD5 = null;

            using (MD5 MD5 = MD5.Create())
            {
                // The fingerprint is base64-decoded, hashed with MD5 and re-encoded as base64, so
                // a 24-character hash is sent instead of the full fingerprint.
                fingerprintMD5 = Convert.ToBase64String(MD5.ComputeHash(Convert.FromBase64String(track.Fingerprint)));
            }

            // Unlike the other requests here, the action code is sent as a string.
            HighscoreEntry request = new HighscoreEntry { { "action", "10001" }, { "fp_hash", fingerprintMD5 }, { "duration", System.Convert.ToInt32(track.duration) } };
            Work<DatabaseReply> response = WebServiceRequest2.Get(request, false);

	        // Registered before waiting, so canceling the outer work also halts the pending
	        // lookup.
	        Work.Factory.Current.OnCancel((a, b) => response.MarkHalted("Outer work canceld"));
            yield return response.Important();

            // found arrives as an integer; any nonzero value counts as found, and a missing value
            // defaults to 0.
            if (Convert.ToBoolean(SafeConvert.ToInt32(response.Result["found"], 0)))
            {
                track.Found = true;
                track.DatabaseId = SafeConvert.ToString(response.Result["track_id"]);
                track.Artist = SafeConvert.ToString(response.Result["artist"]);
                track.Title = SafeConvert.ToString(response.Result["title"]);
                // Norm scores default to -1 when absent; GetIngameFeedback divides position scores
                // by them.
                track.EasyNormScore = SafeConvert.ToInt32(response.Result["firstGameEasy"], -1);
                track.NormalNormScore = SafeConvert.ToInt32(response.Result["firstGameNormal"], -1);
				track.HardNormScore = SafeConvert.ToInt32 (response.Result ["firstGameHard"],-1);

            }
            else
            {
                // On a miss only Found changes; the track's other fields keep their earlier
                // values.
                track.Found = false;
            }

            yield return Work.Exit(track);
        }

        public static Work<MusicInfoScreenData> GetMusicInfoScreenData(string DatabaseId)
        {
            // Key is "musicinfodata" followed directly by the database id, with no separator.
            return Get<MusicInfoScreenData>(MusicInfoDataKey + DatabaseId, GetMusicInfoScreenDataInner(DatabaseId), CacheFlushCase.None);
        }

        private static IEnumerator GetMusicInfoScreenDataInner(string DatabaseId)
        {
            HighscoreEntry ht = new HighscoreEntry { { "action", 10008 }, { "track_id", DatabaseId } };
            Work<DatabaseReply> get = WebServiceRequest2.Get(ht, true);

            yield return get.Important();

            DatabaseReply result = get.Result;

            // Scores and positions are copied into int arrays, with 0 as SafeConvert's fallback
            // for each value.
            HighscoreList playerScores = result["player_score"] as HighscoreList;
			List<int> PlayerScores = new List<int> ();

			foreach(object score in playerScores)
			{
				PlayerScores.Add (SafeConvert.ToInt32 (score, 0));
			}

            HighscoreList positions = result["positions"] as HighscoreList;
			List<int> Positions = new List<int> ();

			foreach (object pos in positions) {
				Positions.Add ( SafeConvert.ToInt32 (pos, 0));
			}

            // hotlist_position defaults to 0; toplists is passed as a hashtable, or as null when
            // the reply value isn't one.
            yield return Work.Exit(new MusicInfoScreenData(PlayerScores.ToArray(), Positions.ToArray(), SafeConvert.ToInt32(result["hotlist_position"], 0), result["toplists"] as HighscoreEntry));
        }

        public static Work<IngamePositionData[]> GetIngameFeedback(MediaTrack track, int difficulty)
        {
            // Not cached; every call asks the service again.
            return Work.Do<IngamePositionData[]>(GetIngameFeedbackInner(track, difficulty), true);
        }

        private static IEnumerator GetIngameFeedbackInner(MediaTrack track, int difficulty)
        {
            HighscoreEntry ht = new HighscoreEntry { { "action", 10012 }, { "track_id", track.DatabaseId }, { "difficulty", difficulty } };
            Work<DatabaseReply> get = WebServiceRequest2.Get(ht, true);

            yield return get.Important();

            // A missing or empty scores table yields a null result rather than an array.
            var scores = (HighscoreEntry)get.Result["scores"];
            if (null == scores || scores.Count == 0)
            {
                yield return Work.Exit(null);
            }

            SortedList<int, float> sortedDic = new SortedList<int, float>();
            // divider stays 0 for a difficulty other than Easy, Normal or Hard.
            float divider = 0;

            if (difficulty == (int)Difficulty.Easy)
            {
                divider = track.EasyNormScore;
            }
            else if(difficulty == (int)Difficulty.Normal)
            {
                divider = track.NormalNormScore;
            }
            else if(difficulty == (int)Difficulty.Hard)
            {
                divider = track.HardNormScore;
            }

            // Keys are position strings parsed to ints; each score is divided by the track's norm
            // score, e.g. 4500 over a norm of 9000 gives 0.5, and SortedList orders entries by
            // position.
            foreach (string key in scores.Keys)
            {
                float value = SafeConvert.ToInt32(scores[key], 0) / divider;

                sortedDic.Add(Int32.Parse(key), value);
            }

            // One slot per position plus a final slot with value 0 that labels the position below
            // the last one.
            IngamePositionData[] result = new IngamePositionData[sortedDic.Count + 1];
            result[0] = new IngamePositionData("1", sortedDic.Values[0]);

            int i = 1;

            // Example: a single position gives ["1", its value] followed by ["2", 0].
            if (sortedDic.Count == 1)
            {
                result[result.Length - 1] = new IngamePositionData(2.ToString(), 0);
                yield return Work.Exit(result);
            }

            // Consecutive positions from the start get plain labels i + 1. With keys 1, 2, 3 and
            // 7, result has 5 slots; slots 0 to 2 are labeled "1", "2", "3", and the gap before 7
            // ends this loop at i = 3.
            while (sortedDic.Keys[i] - 1 == sortedDic.Keys[i - 1])
            {
                result[i] = new IngamePositionData((i + 1).ToString(), sortedDic.Values[i]);

                // When every position is consecutive, e.g. keys 1, 2, 3, the last slot becomes "4"
                // with value 0 and the work exits here.
                if (i == result.Length - 2)
                {
                    result[result.Length - 1] = new IngamePositionData((i + 2).ToString(), 0);
                    yield return Work.Exit(result);
                }

                i++;
            }

            string topLocalized = Localization.Get("*TOP*") + " ";

            // Slots after the first gap are labeled with the localized top prefix and their own
            // key, e.g. the top text followed by 7.
            while (i < result.Length - 1)
            {
                result[i] = new IngamePositionData(topLocalized + sortedDic.Keys[i].ToString(), sortedDic.Values[i]);
                i++;
            }


            // The final slot reuses the last label with the top prefix swapped for the localized
            // over prefix, so the 7 example ends with the over text and 7, value 0.
            result[result.Length - 1] = new IngamePositionData(result[result.Length - 2].Key.Replace(topLocalized, Localization.Get("*OVER*") + " "), 0);


            yield return Work.Exit(result);
        }


        public static Work<Quest> GetActiveQuest()
        {
            // Single "quest" entry with no flush case, so the quest stays cached until removed or
            // updated.
            return Get<Quest>("quest", GetActiveQuestE(), CacheFlushCase.None);
        }

        private static IEnumerable GetActiveQuestE()
        {
            // Waits for the local user, which runs the login if nothing is cached yet.
            yield return GetLocalUser().Important();

            DatabaseReply send = new DatabaseReply { { "action", 10019 } };
            Work<DatabaseReply> request = WebServiceRequest2.Get(send, false);

            yield return request.Important().Dependent();

            DatabaseReply response = request.Result;

            // objectiveCurrent marks that a quest exists; without it the work halts with the
            // noretry message, so DoAndRetry doesn't try again.
            if (!response.ContainsKey("objectiveCurrent"))
            {
                yield return Utils.HaltDev(NoQuestAvailableHaltMessage);
            }

            // Missing numbers fall back to 0.
            yield return Work.Exit(new Quest(
                SafeConvert.ToEnum<Quest.ObjectiveType>(response["objectiveType"]),
                SafeConvert.ToInt32(response["objectiveCurrent"], 0),
                SafeConvert.ToInt32(response["objectiveTarget"], 0)
            ));
        }

        /// <summary>
        /// Obsolete as an error, so calls from code that isn't itself obsolete don't compile.
        /// </summary>
        [Obsolete("Outdated", true)]
        public static Work<Achievement[]> GetAchievements()
        {
            return Get<Achievement[]>("achievements", GetAchievementsInner(), CacheFlushCase.None);
        }

        [Obsolete("Outdated", true)]
        private static IEnumerable GetAchievementsInner()
        {
            WorkSignaller<IAchievementDescription[]> achiDescSignaller = new WorkSignaller<IAchievementDescription[]>();
            WorkSignaller<IAchievement[]> achiSignaller = new WorkSignaller<IAchievement[]>();

            Social.LoadAchievementDescriptions((descs) => achiDescSignaller.Signal(descs));

            Social.LoadAchievements((achis) => achiSignaller.Signal(achis));

            // Descriptions and progress load side by side; both must finish before merging.
            yield return Work.WaitAll(achiDescSignaller.Work, achiSignaller.Work).Important();

            Dictionary<string, Achievement> dict = new Dictionary<string, Achievement>();

            foreach (IAchievementDescription desc in achiDescSignaller.Work.Result)
            {
                // Each description creates an Achievement by id and progress is attached after;
                // every progress id must have a description, since the dictionary indexer throws
                // on a missing key.
                dict[desc.id] = new Achievement(desc);
            }

            foreach (IAchievement achi in achiSignaller.Work.Result)
            {
                dict[achi.id].AchievementObject = achi;
            }
            Achievement[] achievements = new Achievement[dict.Count];
            dict.Values.CopyTo(achievements, 0);
            yield return Work.Exit(achievements);
        }

        [Obsolete("Outdated", true)]
        public static Work RefreshAchievements()
        {
            return Work.Do(RefreshAchievementsE(), true);
        }

        [Obsolete("Outdated", true)]
        private static IEnumerator RefreshAchievementsE()
        {
            // Takes the cached set first, then loads a fresh one outside the cache and copies each
            // AchievementObject onto the cached instance with the same Id, so holders of the
            // cached objects see new progress.
            Work<Achievement[]> achievements = GetAchievements();
            yield return achievements.Important();

            Dictionary<string, Achievement> dict = new Dictionary<string, Achievement>();

            foreach (Achievement achievement in achievements.Result)
            {
                dict[achievement.Id] = achievement;
            }

            achievements = Work.Do<Achievement[]>(GetAchievementsInner().GetEnumerator(), true);
            yield return achievements;

            foreach (Achievement achievement in achievements.Result)
            {
                dict[achievement.Id].AchievementObject = achievement.AchievementObject;
            }
        }

        /// <summary>
        /// Get media library.
        /// </summary>
        public static Work<MediaTrack[]> GetMediaLibrary()
        {
            // Cached with no flush case, so the device library is read once until the entry is
            // removed or updated.
            return Get<MediaTrack[]>("medialibrary", GetMediaLibraryE(), CacheFlushCase.None);
        }

        private static IEnumerator GetMediaLibraryE()
        {
            AndroidMediaLibrary library = new AndroidMediaLibrary();

            Work<MediaTrack[]> getTracks = Work.Do<MediaTrack[]>(library.GetTracks(), true);
            yield return getTracks;
            MediaTrack[] tracks = getTracks.Result;
            // Both checks only send info analytics events; the track array is returned either way,
            // even when empty.
            if (tracks.Length == 0)
            {
                GA.API.Error.NewEvent(GA_Error.SeverityType.info, "Zero tracks found in Medialibrary");
            }
            else
            {
                bool hasPlayable = false;
                for (int i = 0; i < tracks.Length; i++)
                {
                    // A track counts as playable when it has an assetURL; the scan stops at the
                    // first one.
                    if (null != tracks[i].assetURL)
                    {
                        hasPlayable = true;
                        break;
                    }
                }

                if (!hasPlayable)
                {
                    GA.API.Error.NewEvent(GA_Error.SeverityType.info, "MediaLibrary contains tracks but none of them are downloaded.");
                }
            }

            yield return Work.Exit(tracks);
        }

		public static Work<ItemInfo[]> GetItems()
		{
			// Store items are cached under "storeitems" with no flush case.
			return Get<ItemInfo[]> ("storeitems", GetItemsE (), CacheFlushCase.None);
		}

        private static IEnumerable GetItemsE()
        {
            // Waits for login before requesting the store items.
            yield return GetLocalUser().Important();
            DatabaseReply request = new DatabaseReply { { "action", 10017 } };
            Work<DatabaseReply> response = WebServiceRequest2.Get(request, false);
            yield return response.Important();



            double serverTimeStamp = SafeConvert.ToDouble(response.Result["server_time"]);
            DateTime serverTime = Utils.UnixTimeStampToDateTime(serverTimeStamp);

            // Side effect: the ammo and booster caps are set from this reply, defaulting to 0 when
            // missing.
            AmmoAsset.MaxAmmoCount = SafeConvert.ToInt32(response.Result["max_ammo"], 0);
            BoosterAsset.MaxBoosterCount = SafeConvert.ToInt32(response.Result["max_booster"], 0);

            // Local clock minus server clock, e.g. server 12:00 and local 12:05 gives five
            // minutes, which is added to each sale end time so it reads in local time.
            TimeSpan saleOffset = DateTime.Now - serverTime;

            yield return Work.Exit(((HighscoreList)response.Result["items"]).Cast<HighscoreEntry>().Select(entry => CreateStoreItem(entry, saleOffset)).ToArray());
        }

        public static Work BuyItem(Item item, bool withAd = false)
        {
            // Not cached; the purchase runs once under DoAndRetry with MaxTryCount.
            return Work.Do(DoAndRetry(BuyItemE(item, withAd)), true);
        }

        private static IEnumerable BuyItemE(Item item, bool withAd)
        {
            yield return GetLocalUser().Important();

            DatabaseReply request = new DatabaseReply { { "action", 10016 }, { "itemID", item.ServerId } };

            if (withAd)
            {
                // Set only for ad purchases; otherwise the key is absent from the request.
                request["with_ad"] = 1;
            }
            
            Work<DatabaseReply> response = WebServiceRequest2.Get(request, true);
            yield return response.Important();

            MusiLocalUser user = MusiLocalUser.LocalUser;
            // The reply's balances overwrite the local user's counts, each defaulting to 0 when
            // missing.
            user.CoinCount = SafeConvert.ToInt32(response.Result["coin"], 0);
            user.CrystalCount = SafeConvert.ToInt32(response.Result["p_curr"], 0);
            user.AmmoCount = SafeConvert.ToInt32(response.Result["ammo"], 0);
            user.BoosterCount = SafeConvert.ToInt32(response.Result["booster"], 0);

            // Ships and addons are owned once bought, so the asset is flagged; other item types
            // rely on the counts above.
            if (item is ShipAsset || item is AddonAsset)
            {
                AssetManager.Current.GetItemById(item.Id).PlayerHas = true;
            }
        }

        public static Work WebserviceLogin(MusiLocalUser user)
        {
            // Not cached; GetLocalUserInner calls it while the "local" entry is being built.
            return Work.Do(WebserviceLoginE(user), true);
        }

        /// <summary>
        /// Turns one store entry into an ItemInfo; numeric fields default to 0 and flags arrive as
        /// integers where nonzero means true.
        /// </summary>
        private static ItemInfo CreateStoreItem(HighscoreEntry data, TimeSpan saleTimeOffset)
        {
            string serverId = SafeConvert.ToString(data["_id"]);
            int id = SafeConvert.ToInt32(data["int_id"], 0);
            AssetCategory category = SafeConvert.ToEnum<AssetCategory>(data["category"]);
            string name = SafeConvert.ToString(data["name"]);
            string bundleName = SafeConvert.ToString(data["bundle_name"]);
            int price = SafeConvert.ToInt32(data["price"], 0);
            AssetCurrency currencyType = SafeConvert.ToEnum<AssetCurrency>(data["c_type"]);
            int unlockAtLevel = SafeConvert.ToInt32(data["unlock_lvl"], 0);
            int prev_item = SafeConvert.ToInt32(data["prev_item"], 0);
            int sale_price = SafeConvert.ToInt32(data["sale_price"], 0);
            int unixSaleTime = SafeConvert.ToInt32(data["sale_time"], 0);
            bool isOnSale = Convert.ToBoolean(SafeConvert.ToInt32(data["sale"], 0));
            bool canBuyWithAd = Convert.ToBoolean(SafeConvert.ToInt32(data["can_buy_with_ad"], 0));
            int ammo_bonus = SafeConvert.ToInt32(data["ammo_bonus"], 0);
            bool hidden = Convert.ToBoolean(SafeConvert.ToInt32(data["hidden"], 0));
            float aggression = SafeConvert.ToFloat(data["item_param"]);
            bool playerHas = Convert.ToBoolean(SafeConvert.ToInt32(data["purchased"], 0));

            // A sale_time of 0 leaves saleTime at the zero-tick DateTime; otherwise the Unix time
            // is converted and shifted by the server-to-local offset.
            DateTime saleTime = new DateTime(0);
            if (unixSaleTime != 0)
            {
                saleTime = Utils.UnixTimeStampToDateTime(unixSaleTime).Add(saleTimeOffset);
            }

            return new ItemInfo(id, name, bundleName, price, playerHas, unlockAtLevel, currencyType, category, ammo_bonus, saleTime, hidden, aggression, canBuyWithAd, prev_item, serverId, sale_price, isOnSale);
        }

		public static Work RestorePurchases(string[] receipts)
		{
			// Not cached; each call sends its own restore request.
			return Work.Do (RestorePurchasesE (receipts), true);
		}
		
		private static IEnumerator RestorePurchasesE(string[] receipts) 
		{
			yield return GetLocalUser().Important();

			// All receipts go in one request.
			DatabaseReply request = new DatabaseReply { { "action", "10022" }, { "all_receipt_data", receipts } };

			Work<DatabaseReply> response = WebServiceRequest2.Get(request, true);
			yield return response.Important();


			// Reads the cached local user's work, which this method already waited on, and
			// overwrites its coin count.
			GetLocalUser ().Result.CoinCount = SafeConvert.ToInt32 (response.Result ["coins"],0);
		}

        private static IEnumerator WebserviceLoginE(MusiLocalUser user)
        {
            IUserProfile localUser = MusiLocalUser.LocalUser;

            // When AllowUsername is 1, the platform name replaces the stored username before it is
            // sent.
            if (Settings.AllowUsername == 1)
            {
                Settings.Username = localUser.userName;
            }

            
            if(SocialConnect.Current.ActivePlatform == null)
            {
                yield return Work.Halt("There is no active platform!");
            }

            // tp_id_category is the platform enum value minus 1, e.g. an enum value of 2 is sent
            // as 1.
            HighscoreEntry ht = new HighscoreEntry { 
                { "action", 10000 }, 
                { "tp_id", SocialConnect.Current.ActivePlatform.LocalUser.id }, 
                { "tp_id_category", (int)Settings.SocialPlatform - 1 }, 
                { "name", Settings.Username },
                { "ws_version", DbVersion}, 
                { "game_version", GameVersion},
                { "os_type", Cache3.OStype},
            };

            // GetImmediate is tried twice with the same request; a second failure halts with a
            // null message.
            Work<DatabaseReply> request = WebServiceRequest2.GetImmediate(ht);
            yield return request;

            if(request.Status != WorkStatus.RanToCompletion) {
                ht = new HighscoreEntry { 
                { "action", 10000 }, 
                { "tp_id", SocialConnect.Current.ActivePlatform.LocalUser.id }, 
                { "tp_id_category", (int)Settings.SocialPlatform - 1 }, 
                { "name", Settings.Username },
                { "ws_version", DbVersion}, 
                { "game_version", GameVersion},
                { "os_type", Cache3.OStype},
            };

                request = WebServiceRequest2.GetImmediate(ht);
                yield return request;

                if(request.Status != WorkStatus.RanToCompletion) {
                    yield return Work.Halt(null);
                }
            }


            // Read as an int with 0 as fallback, so a reply without version_ok takes the rejection
            // branch. 2 switches the service address, 3 marks the player blocked, and any other
            // value, such as 1, goes on to read the session.
            int version_ok = SafeConvert.ToInt32(request.Result["version_ok"], 0);

            if(version_ok == 0)
            {
                // With VersionIncompatible set, later GetLocalUser calls return halted works
                // without attempting login.
                NetworkController.Current.VersionIncompatible = true;
                PopupBinder.CreateNotSupportedVersionPopup();
                yield return Utils.HaltDev(String.Format("Client version game v{0}/db v{1} is too old, webservice login failed", GameVersion, DbVersion));
            }
            else if(version_ok == 2)
            {
                // Later requests go to the redirect address, then the local user entry is
                // refreshed through Update; this path ends without reading the session or balance
                // fields.
                WebServiceRequest2._url = request.Result["redirect"].ToString();
				//Update local user instance
				yield return Update<MusiLocalUser>(GetLocalUser);
                yield break;
            }
            else if(version_ok == 3)
            {
                // Sets the blocked flag and ends without a session or balances.
                NetworkController.Current.Blocked = true;
                yield break;
            }


            // Session, balances, XP, id and like flag all come from this reply and overwrite the
            // local user's values.
            MusiLocalUser currentUser = MusiLocalUser.LocalUser;
            
            currentUser.SessionId = SafeConvert.ToString(request.Result["session_id"]);
            currentUser.CoinCount = SafeConvert.ToInt32(request.Result["coin"], 0);
            currentUser.CrystalCount = SafeConvert.ToInt32(request.Result["p_curr"], 0);
            currentUser.AmmoCount = SafeConvert.ToInt32(request.Result["ammo"], 0);
            currentUser.BoosterCount = SafeConvert.ToInt32(request.Result["booster"], 0);
            currentUser.XP = SafeConvert.ToInt32(request.Result["xp"], 0);
            currentUser.id = SafeConvert.ToString(request.Result["id"]);
            currentUser.Liked = SafeConvert.ToBool(request.Result["like"]);

            Settings.Username = SafeConvert.ToString(request.Result["name"]);
            // A null from SafeConvert is stored as an empty string.
            Settings.MeldeNorId = SafeConvert.ToString(request.Result["mus_id"]) ?? string.Empty;
            Settings.ActiveShipStringId = SafeConvert.ToString(request.Result["active_ship"]);

			// A null active_addon means no addon, stored as an empty string.
			if (request.Result ["active_addon"] != null) 
			{
				Settings.ActiveAddonStringId = SafeConvert.ToString (request.Result ["active_addon"]);
			} 
			else 
			{
				Settings.ActiveAddonStringId = "";
			}

			int hasPurchased = SafeConvert.ToInt32(request.Result["purchase"], 0);
			// Only a purchase value of 1 counts as having bought, and the ad configuration is
			// saved to disk right away.
			AdManager.Current.CurrentConfigurations.HasPurchasedIAP = (hasPurchased == 1);
			AdManager.Current.SaveConfigurationToDisk();


            Utils.Printf("Client version ok, webservice login success, got session '{0}'", request.Result["session_id"]);
        }


        /// <summary>
        /// Writes value into 8 bytes, most significant first: each step takes the low byte into the
        /// next slot from the end and shifts right by 8. Example: 0x0102 gives 00 00 00 00 00 00 01
        /// 02.
        /// </summary>
        private static byte[] ToBigEndian(ulong value)
        {
            byte[] result = new byte[8];

            for (int i = 0; i < result.Length; i++)
            {
                result[7 - i] = (byte)(value & 0xffUL);
                value >>= 8;
            }

            return result;
        }

        
        #region Cached object management

        /// <summary>
        /// An enumerable yields a fresh enumerator per attempt, so this overload goes through
        /// DoAndRetry; the factory lambda runs only when Get finds no usable entry.
        /// </summary>
        private static Work<T> Get<T>(string key, IEnumerable en, CacheFlushCase flushCase = CacheFlushCase.None)
        {
            bool dummy;
            return Get<T>(key, () => Work.Do<T>(DoAndRetry<T>(en), false), out dummy, flushCase);
        }

        /// <summary>
        /// An enumerator can't be restarted, so this overload runs it once without DoAndRetry, and
        /// no Replace happens.
        /// </summary>
        private static Work<T> Get<T>(string key, IEnumerator en, CacheFlushCase flushCase = CacheFlushCase.None)
        {
            bool dummy;
            return Get<T>(key, () => Work.Do<T>(en, false), out dummy, flushCase);
        }

        /// <summary>
        /// Runs the iterator as an inner work inside the cached outer work. The loop stops on
        /// success, after MaxTryCount failures, or when the halt message starts with "noretry";
        /// with MaxTryCount 0 only one attempt is made.
        /// </summary>
        static IEnumerator DoAndRetry<T>(IEnumerable en)
        {
            int tryCount = 0;
            Work<T> w;

            do
            {
                w = Work.Do<T>(en.GetEnumerator(), false);
                yield return w.Dependent();

                if (!w.IsFaulted)
                {
                    break;
                }

                tryCount++;
            }
            while ((tryCount < MaxTryCount) && (w.HaltMessage == null || !w.HaltMessage.StartsWith("noretry")));

            // A work that didn't complete is yielded again as Important before any Replace or
            // result read.
            if (w.Status != WorkStatus.RanToCompletion)
            {
                yield return w.Important();
            }

            // Points the cache entry of the current outer work at the inner work, so later Get
            // calls return the inner work and its result.
            Replace(Work.Factory.Current, w);

            T result = w.Result;
            yield return Work.Exit(result);
        }

        /// <summary>
        /// Same loop without a result, for uncached works such as BuyItem; when the current work
        /// has no entry, Replace finds nothing and changes nothing.
        /// </summary>
        private static IEnumerator DoAndRetry(IEnumerable en)
        {
            int tryCount = 0;
            Work w;

            do
            {
                w = Work.Do(en.GetEnumerator(), false);
                yield return w.Dependent();

                if (!w.IsFaulted)
                {
                    break;
                }

                tryCount++;
            }
            while ((tryCount < MaxTryCount) && (w.HaltMessage == null || !w.HaltMessage.StartsWith("noretry")));

            if (w.Status != WorkStatus.RanToCompletion)
            {
                yield return w.Important();
            }

            Replace(Work.Factory.Current, w);
        }

        /// <summary>
        /// Update current user and requires friends to update after this operation too.
        /// </summary>
        /// <returns></returns>
        public static Work<bool> ChangePlatform()
        {
            // Not cached; the social entry is forced to refresh inside.
            return Work.Do<bool>(ChangePlatformE(), true);
        }

        /// <summary>
        /// Like GetLocalUserInner but without the service login: it re-authenticates, starts the
        /// friends load and asks the service about the new platform id.
        /// </summary>
        private static IEnumerator ChangePlatformE()
        {
            NetworkController.Current.IsLoggedIn = false;

            Work<IUserProfile> SocialAuthWork = Update<IUserProfile>(SocialAuth);

            yield return SocialAuthWork.Important();

            MusiLocalUser.LocalUser.Set(SocialAuthWork.Result);
            NetworkController.Current.SocialAuthFailed = false;

            // Only starts the friends load; a completed cached friends entry is reused, not
            // refreshed.
            GetFriends();

            NetworkController.Current.IsLoggedIn = true;

            Utils.Printf("Tp id is null : {0}, {1}, {2}, {3}", 
                SocialConnect.Current == null, 
                SocialConnect.Current.ActivePlatform == null,
                SocialConnect.Current.ActivePlatform.LocalUser == null,
                true
                );
            Utils.Printf("Socialplatform : {0}", (int)Settings.SocialPlatform - 1);
            HighscoreEntry ht = new HighscoreEntry { { "action", 10030 }, { "tp_id", SocialConnect.Current.ActivePlatform.LocalUser.id }, { "tp_id_category", (int)Settings.SocialPlatform - 1 } };

            Work<DatabaseReply> request = WebServiceRequest2.Get(ht, true);
            yield return request;

            // Returns false only when the request completes and reports no unique database entry;
            // a request that fails still gives true.
            if (request.Status == WorkStatus.RanToCompletion && !SafeConvert.ToBool(request.Result["unique_database_entry"]))
            {
                yield return Work.Exit(false);
            }

            yield return Work.Exit(true);
        }

        /// <summary>
        /// Gets cached item if exists or creates a new one using the factory.
        /// </summary>
        /// <param name="key">Key of the cache item.</param>
        /// <param name="factory">Factory that is invoked and set if no value is cached.</param>
        /// <param name="isNew">Is the cache item new or did we get an existing item.</param>
        /// <returns></returns>
        private static Work<T> Get<T>(string key, Func<Work<T>> factory, out bool isNew, CacheFlushCase flushCase = CacheFlushCase.None)
        {
            // Lookup is by key only; the flush case matters only when a new work is stored.
            CacheData cache;

            bool found = _dict.TryGetFirst(key, out cache);

            // A completed or still running work is reused, so a second call made while the first
            // is running shares it. A missing, halted, canceled or faulted entry, or a hollow
            // placeholder of GetAll, gets a fresh work from the factory, stored under the same key.
            if (found && (cache.Work.Status == WorkStatus.RanToCompletion || cache.Work.Status == WorkStatus.Running
                || (cache.Work.Status == WorkStatus.WaitingToRun && cache.Work.Interpreter != null)))
            {
                isNew = false;
                return (Work<T>)cache.Work;
            }

            isNew = true;

            // The factory runs only when no usable entry exists, and the new work is stored under
            // the key with this call's flush case.
            Work<T> w = factory();
            Set(key, w, flushCase);
            
            return w;
        }

        /// <summary>
        /// Looks up each key in order, creating empty placeholder works for keys without a usable
        /// entry; the placeholders are the ones the caller must fill. Every work, new or existing,
        /// also goes into hits in key order.
        /// </summary>
        private static CacheResult<T> GetAll<T>(IEnumerable<string> keys, CacheFlushCase flushCase = CacheFlushCase.None)
        {
            List<Work<T>> hits = new List<Work<T>>();
            List<Work<T>> misses = new List<Work<T>>();
            List<CacheResult<T>.MissItem> missItems = new List<CacheResult<T>.MissItem>();
            
            int index = 0;
            
            foreach (string key in keys) {
                bool isNew = true;
                // UpdateSub lets a forced refresh higher on the factory stack replace completed
                // entries.
                Work<T> work = UpdateSub(() => Get(key, () => new Work<T>(), out isNew, flushCase));

                hits.Add(work);

                if (isNew)
                {
                    // Records the placeholder with its index among the keys, which the caller uses
                    // to pick the matching user, and the running count of new items; e.g. keys a,
                    // b, c with only b new gives index 1 and count 0.
                    missItems.Add(new CacheResult<T>.MissItem(work, index, missItems.Count));
                }
                else
                {
                    misses.Add(work);
                }

                index++;
            }

            return new CacheResult<T>(hits, misses, missItems);
        }

        /// <summary>
        /// Adds the entry under both keys and, unless the case is None, records the work in that
        /// case's flush bin, creating the bin on first use.
        /// </summary>
        private static CacheData Set(string key, Work item, CacheFlushCase flushCase)
        {
            CacheData data = new CacheData(key, item);

            _dict.Add(key, item, data);

            if(CacheFlushCase.None != flushCase)
            {
                HashSet<Work> bin = null;
                if(!_flushables.TryGetValue(flushCase, out bin))
                {
                    _flushables[flushCase] = bin = new HashSet<Work>();
                }

                bin.Add(item);
            }

            return data;
        }

        /// <summary>
        /// A completed work is refreshed through Update only when some work on the factory stack
        /// has a forced entry; otherwise the stored work is returned.
        /// </summary>
        private static Work UpdateSub(Func<Work> factory)
        {
            Work work = factory();

            if (work.Status == WorkStatus.RanToCompletion && GetForced() != null)
            {
                return Update(factory);
            }

            return work;
        }

        /// <summary>
        /// Typed form of UpdateSub; the cast back holds because the factory produces a
        /// Work&lt;T&gt;.
        /// </summary>
        private static Work<T> UpdateSub<T>(Func<Work<T>> factory)
        {
            return (Work<T>)UpdateSub(() => (Work)factory());
        }

        /// <summary>
        /// Stores the entry, then adds it to the Linked list of the first work on the factory stack
        /// that has a cache entry, or logs when none is found.
        /// </summary>
        private static CacheData SetDep(string key, Work work, CacheFlushCase flushCase = CacheFlushCase.None)
        {
            CacheData data = Set(key, work, flushCase);

            DoubleDictionary<string, Work, CacheData>.Optional parent = Work.Factory.Stack.Select(w => _dict.TrySecond(w)).FirstOrDefault(t => t.Found);

            if(parent != null)
            {
                parent.Value.Linked.Add(data);
            }
            else
            {
                Utils.Printf("SetDep didn't find parent, child was: {0}", work);
            }

            return data;
        }

        /// <summary>
        /// Returns the first CacheData on the factory stack whose Force is set, or null.
        /// </summary>
        private static CacheData GetForced()
        {
            return Work.Factory.Stack.Select(w => { CacheData data; _dict.TryGetSecond(w, out data); return data;}).FirstOrDefault(
                data => data != null && data.Force != ForceStatus.None);
        }

        /// <summary>
        /// The dictionary indexes entries by their Work, so changing d.Work means removing the
        /// entry by key and adding it back with the new work as second key.
        /// </summary>
        private static void Replace(Work find, Work replace)
        {
            DoubleDictionary<string, Work, CacheData>.Optional data = _dict.TrySecond(find);

            if (data.Found)
            {
                CacheData d = data.Value;
                d.Work = replace;

                _dict.RemoveFirst(d.Key);
                _dict.Add(d.Key, d.Work, d);
            }
        }

        /// <summary>
        /// If the factory's work is already complete, it is removed from the cache, the factory is
        /// called again to create a fresh entry, and that entry is marked forced. A running or
        /// waiting work is returned as is, so no second load starts.
        /// </summary>
        public static Work Update(Func<Work> factory)
        {
            Work w = factory();

            if(w.IsCompleted)
            {
                _dict.RemoveSecond(w);

                w = factory();
                CacheData c = _dict.GetSecond(w);
                c.Force = ForceStatus.Requested;
            }

            return w;
        }

        /// <summary>
        /// Typed form of Update; the cast back holds because the factory produces a Work&lt;T&gt;.
        /// </summary>
        public static Work<T> Update<T>(Func<Work<T>> factory)
        {
            return (Work<T>)Update(() => (Work)factory());
        }

		/// <summary>
		/// Requested marks an entry created by Update; GetForced looks for it on the factory stack.
		/// </summary>
		private enum ForceStatus {
			None		= 0,
			Requested	= 1,
		}

        /// <summary>
        /// One cache entry: its key, its current work, the force mark, and entries stored through
        /// SetDep while its work was running.
        /// </summary>
        private class CacheData : IDoubleKeyed<string, Work>
        {
            public ForceStatus Force;


            public readonly string Key;
            /// <summary>
            /// Reassigned by Replace, which also re-adds the entry so the dictionary's second key
            /// follows the new work.
            /// </summary>
            public Work Work;
            /// <summary>
            /// Entries stored through SetDep while this entry's work was on the factory stack.
            /// </summary>
            public readonly List<CacheData> Linked = new List<CacheData>();

            public CacheData(string key, Work work)
            {
                Key = key;
                Work = work;
            }

            string IDoubleKeyed<string, Work>.FirstKey   { get { return Key; } }
            Work IDoubleKeyed<string, Work>.SecondKey { get { return Work; } }

            public override string ToString()
            {
                return Utils.Format("[Key: {0}, Work: {1}, Force: {2}, Linked count: {3}]", Key, Work, Force, Linked.Count);
            }
        }
        #endregion

        /// <summary>
        /// Clears cache cached with CacheFlushCase.
        /// </summary>
        public static int Flush(CacheFlushCase flushCase)
        {
            // Holds the number of works the bin held, which is what the method returns.
            int i;
            HashSet<Work> bin;

            // A case never used by Set has no bin, so 0 is returned.
            if(!_flushables.TryGetValue(flushCase, out bin))
            {
                i = 0;
            }
            else
            {
                // Each work is removed from the cache by work, then the bin is emptied so the next
                // Set for this case starts a fresh set.
                foreach (var w in bin)
                {
                    _dict.RemoveSecond(w);
                }

                i = bin.Count;
                bin.Clear();
            }

            Utils.Printf("Cleared {0} cache entries from '{1}' bin", i, flushCase);

            return i;
        }

        /// <summary>
        /// Disables caching until Cache is disposed.
        /// </summary>
        /// <returns></returns>
        public static IDisposable BeginBypass()
        {
            // The returned object sets Bypass when created and clears it in Dispose, so a using
            // block limits the flag to its scope.
            return new CacheBypass();
        }

        private class CacheBypass : IDisposable
        {
            public CacheBypass()
            {
                Bypass = true;
            }

            public void Dispose()
            {
                Bypass = false;
            }
        }

        /// <summary>
        /// Removes by key only; the work stays in any flush bin it joined.
        /// </summary>
        public static bool Remove(string key)
        {
            return _dict.RemoveFirst(key);
        }

        /// <summary>
        /// Removes the entry whose current work is item; an entry swapped by Replace is found only
        /// by its new work.
        /// </summary>
        public static bool Remove(Work item)
        {
            return _dict.RemoveSecond(item);
        }

    }
