/*
 * Sends game actions to the server and applies the replies to local state. Each public method
 * wraps a private iterator in Work.Do. The iterator builds a Hashtable whose "action" number
 * selects the server operation, then hands it to WebServiceRequest2.Get, which queues it for the
 * next batch. It yields that Work and afterwards copies reply fields into MusiLocalUser, Settings
 * or a result object. Nothing here sends directly, so replies arrive only while
 * WebServiceRequest2.StartLoop runs. The other classes hold parsed replies: end-of-game results,
 * five-player top lists per difficulty and purchase validation outcomes.
 */
using System;
using UnityEngine;

internal static class WebService {
    public delegate void ValidationHandler(CrystalPurchaseResult result, UM_PurchaseResult receipt);
    /// <summary>
    /// Starts with an empty handler so both invocations in ValidateCrystalPurchaseInner need no
    /// null check even without subscribers; it is raised on failure as well as on success.
    /// </summary>
    public static event ValidationHandler OnIAPValidationFinished = (result, receipt) => { };
    public static Work<EndGameUploadResult> UploadResults(PlayedGameData data) {
        return Work.Do<EndGameUploadResult>(UploadResultsInner(data));
    }
    private static System.Collections.IEnumerator UploadResultsInner(PlayedGameData data) {
        // Game statistics are read from IngameInfo.Current, QuestManager and the active ship
        // rather than from data, so this must run while that in-game state still describes the
        // finished game.
        System.Collections.Hashtable ht = new System.Collections.Hashtable {
                {"action", 10002}, 
                {"score", data.Score},
                {"projection", Convert.ToBase64String(data.Projection)},
                {"difficulty", (int) data.Difficulty},
                {"max_score", data.MaxScore},
                {"username", MusiLocalUser.LocalUser.userName},
                {"badCubeCount", IngameInfo.Current.BlockCubeCount},
                {"goodCubeCount", IngameInfo.Current.PointCubeCount},
                {"goodCubePickedCount", IngameInfo.Current.NumberOfPointCubeCollected},
                {"rank", IngameInfo.Current.Rating.First},
                {"increment", QuestManager.Current.GetQuestProgression()},
                {"ammo_used", IngameInfo.Current.AmmoConsumed},
                {"ship", AssetManager.ActiveShip.ServerId},
                {"beaten", IngameInfo.Current.Data.GetBeatenFriends()},
            };
        // A track the server already knows is sent by its database id; otherwise a nested
        // track_data table describes it by fingerprint, its hash, artist, title and duration.
        if (data.Track.Found) {
            ht ["track_id"] = data.Track.DatabaseId;
        } else {
            string fingerprintMD5 = null;
            // fp_hash is the MD5 of the raw fingerprint bytes, not of the Base64 text: the
            // fingerprint is decoded, hashed, and the 16-byte digest re-encoded as Base64;
            // FromBase64String throws on a malformed fingerprint, which ends the iterator before
            // anything is queued.
            using (System.Security.Cryptography.MD5 MD5 = System.Security.Cryptography.MD5.Create()) {
                byte[] decodedFingerPrint = Convert.FromBase64String(MusicData.Current.Track.Fingerprint);
                fingerprintMD5 = Convert.ToBase64String(MD5.ComputeHash(decodedFingerPrint));
            }

            MusicData musicData = MusicData.Current;
            System.Collections.Hashtable trackDataHt = new System.Collections.Hashtable {
                {"fp_hash", fingerprintMD5},
                {"fingerprint", musicData.Track.Fingerprint},
                {"artist", musicData.Artist},
                {"title", musicData.Title},
                {"duration", Convert.ToInt32(musicData.Duration)}
            };

            ht ["track_data"] = trackDataHt;
        }
        Work<System.Collections.Hashtable> workHt = WebServiceRequest2.Get(ht);
        yield return workHt.Important();

        System.Collections.Hashtable result = workHt.Result;

        // Ammo and booster are spent only after the upload request has been waited on; the booster
        // count stops at zero, while the consumed ammo is subtracted as is.
        MusiLocalUser.LocalUser.AmmoCount -= IngameInfo.Current.AmmoConsumed;
        if (MusiLocalUser.LocalUser.BoosterCount > 0)
        {
            MusiLocalUser.LocalUser.BoosterCount--;
        }
        Debug.Log("EVERYPLAYDEBUG webservice2 gameId: " + SafeConvert.ToString(result["game_id"]));

        // Constructor order is pos, xp, coin, track_id, then score, old_pos, old_score, game_id,
        // which differs from the field order; the counts are all ints, so swapped arguments would
        // still compile.
        yield return new EndGameUploadResult(Reward.Parse(result),
            SafeConvert.ToInt32(result["pos"], 0),
            SafeConvert.ToInt32(result["xp"], 0),
            SafeConvert.ToInt32(result["coin"], 0),
            SafeConvert.ToString(result["track_id"]),
            SafeConvert.ToInt32(result["score"], 0),
            SafeConvert.ToInt32(result["old_pos"], 0),
            SafeConvert.ToInt32(result["old_score"], 0),
            SafeConvert.ToString(result["game_id"])
            );
    }

    public static Work<CrystalPurchaseResult> ValidateCrystalPurchase(UM_PurchaseResult receipt_data) {
        return Work.Do<CrystalPurchaseResult>(ValidateCrystalPurchaseInner(receipt_data), false);
    }

    private static System.Collections.IEnumerator ValidateCrystalPurchaseInner(UM_PurchaseResult receipt_data) {
        // The Google purchase JSON and its signature are forwarded unchanged for the server to
        // check, and the store SKU is mapped to the server's item id through IAPRegister.
        System.Collections.Hashtable ht = new System.Collections.Hashtable {
                {"action", 10021},
                {"item_id", IAPRegister.Current.MapSKU(receipt_data.product.id).ServerId},
                {"receipt", receipt_data.Google_PurchaseInfo.originalJson},
                {"signature",receipt_data.Google_PurchaseInfo.signature}
				};

        Work<System.Collections.Hashtable> work = WebServiceRequest2.Get(ht);
        yield return work;
        // Any status other than RanToCompletion notifies listeners with
        // CrystalPurchaseResult(0,0), which means valid false and zero crystals, before the halt
        // instruction is yielded.
        if (work.Status != WorkStatus.RanToCompletion) {
            OnIAPValidationFinished(new CrystalPurchaseResult(0,0), receipt_data);
            yield return Work.Halt("Crystal purchase validation failed");
        }
        CrystalPurchaseResult result = new CrystalPurchaseResult(SafeConvert.ToInt32(work.Result["valid"], 0),
                                                                 SafeConvert.ToInt32(work.Result["p_curr"], 0));

        // p_curr is taken as the new crystal balance and overwrites CrystalCount rather than being
        // added to it; listeners are notified only after this assignment.
        MusiLocalUser.LocalUser.CrystalCount = result.crystals;

        OnIAPValidationFinished(result, receipt_data);
        yield return result;
    }

    public static Work ModifyActiveSetup(int shipID, int addonID) {
        return Work.Do(ModifyActiveSetupInner(shipID, addonID));
    }

    private static System.Collections.IEnumerator ModifyActiveSetupInner(int shipID, int addonID) {
        System.Collections.Hashtable ht = new System.Collections.Hashtable {
                {"action", 10024},
                {"shipId", AssetManager.Current.GetItemById(shipID).ServerId}
        };
        // An addon id that finds no item still sends the addonId key, as an empty string.
        Item addon = AssetManager.Current.GetItemById(addonID);
        var addonid = addon != null ? addon.ServerId : string.Empty;
        ht["addonId"] = addonid;

        yield return WebServiceRequest2.Get(ht).Important();
    }

    public static Work RemovePlayed(string gameID) {
        return Work.Do(RemovePlayedInner(gameID));
    }

    private static System.Collections.IEnumerator RemovePlayedInner(string gameID) {
        System.Collections.Hashtable ht = new System.Collections.Hashtable {
                {"action", 10007},
                {"game_id", gameID}
        };
        yield return WebServiceRequest2.Get(ht);
    }

    public static Work UploadReplay(string game_id) {
        return Work.Do(UploadReplayInner(game_id));
    }

    private static System.Collections.IEnumerator UploadReplayInner(string game_id) {
        Debug.Log("EVERYPLAYDEBUG Feltöltés a webservicebe! game_id: " + game_id);
        System.Collections.Hashtable ht = new System.Collections.Hashtable {
            {"action", 10031},
            {"game_id", game_id}
        };
        yield return WebServiceRequest2.Get(ht);
    }

    public static Work RemoveReplay(string game_id) {
        return Work.Do(RemoveReplayInner(game_id));
    }

    private static System.Collections.IEnumerator RemoveReplayInner(string game_id) {
        System.Collections.Hashtable ht = new System.Collections.Hashtable {
                {"action", 10032},
                {"game_id", game_id}
        };
        yield return WebServiceRequest2.Get(ht);
    }

    public static Work UploadPushToken(string token) {
        return Work.Do(UploadPushTokenE(token));
    }

    private static System.Collections.IEnumerator UploadPushTokenE(string token) {
        System.Collections.Hashtable pushTable = new System.Collections.Hashtable {
            {"action", "10015"}
        };

        // The local user is fetched and waited on before the token is added and the request
        // queued, so the token goes out only after Cache3.GetLocalUser has finished.
        Work<MusiLocalUser> localUser = Cache3.GetLocalUser();
        yield return localUser;

        pushTable.Add("token", token);
        yield return WebServiceRequest2.Get(pushTable);
    }

    public static Work WatchedAnAdd() {
        return Work.Do(WatchedAnAddInner());
    }

    private static System.Collections.IEnumerator WatchedAnAddInner() {
        System.Collections.Hashtable ht = new System.Collections.Hashtable {
                {"action", 10026}
        };
        Work<System.Collections.Hashtable> work = WebServiceRequest2.Get(ht);

        yield return work.Important();
        System.Collections.Hashtable result = work.Result;
        // As with purchases, p_curr replaces the crystal balance instead of adding to it.
        MusiLocalUser.LocalUser.CrystalCount = SafeConvert.ToInt32(result["p_curr"], 0);
    }

    public static Work SendFacebookLike() {
        return Work.Do(SendFacebookLikeE());
    }

    private static System.Collections.IEnumerator SendFacebookLikeE() {
        System.Collections.Hashtable ht = new System.Collections.Hashtable() {
            {"action", 10028}
        };

        Work<System.Collections.Hashtable> work = WebServiceRequest2.Get(ht);
        yield return work.Important();
        System.Collections.Hashtable result = work.Result;
        // Balance and Liked are updated only once the request has been waited on, with p_curr
        // again taken as the full balance.
        MusiLocalUser.LocalUser.CrystalCount = SafeConvert.ToInt32(result["p_curr"], 0);
        MusiLocalUser.LocalUser.Liked = true;
    }

    public static Work GetPerformanceIndex()
    {
        return Work.Do(GetPerformanceIndexE());
    }

    private static System.Collections.IEnumerator GetPerformanceIndexE()
    {
        var ht = new System.Collections.Hashtable()
        {
            {"action", 10033},
            {"device_id", SystemInfo.deviceModel}
        };
        // Device scores and resolution are sent only when no index is saved (negative value); with
        // a saved index the request carries just the action and device model.
        if (Settings.PerformanceIndex < 0)
        {
            Utils.Printf("WEBSERVICEDEBUG: Current saved performance index: {0}", Settings.PerformanceIndex);
            ht["cpu_score"] = Settings.CPUScore;
            ht["gpu_score"] = Settings.GPUScore;

            // Resolution in megapixels to one decimal: 1920×1080 = 2,073,600 pixels gives 2.0736,
            // sent as 2.1; the pixel product is an int multiplication done before dividing by the
            // double literal.
            var resolution = (float)(Screen.currentResolution.height * Screen.currentResolution.width / 1000000.0);
            ht["resolution"] = Math.Round(resolution, 1);
        }
        Work<System.Collections.Hashtable> request = WebServiceRequest2.Get(ht);
        yield return request.Important();

        // A failed request stores -1, which keeps the index negative so the next call sends the
        // device scores again.
        Settings.PerformanceIndex = request.Status == WorkStatus.RanToCompletion ? SafeConvert.ToInt32(request.Result["index"], 0) : -1;
    }

    public static Work SendBenchmark()
    {
        return Work.Do(SendBenchmarkE());
    }

    private static System.Collections.IEnumerator SendBenchmarkE()
    {
        var ht = new System.Collections.Hashtable()
        {
            {"action", 10027}
        };

        // Benchmark scores are nested under phone_info here, whereas GetPerformanceIndexE sends
        // cpu_score and gpu_score at the top level of the message.
        var phoneInfo = new System.Collections.Hashtable()
        {
            {"device_id", SystemInfo.deviceModel},
            {"platf_id", 1},
            {"cpu_score", Settings.CPUScore},
            {"gpu_score", Settings.GPUScore}
        };

        ht["phone_info"] = phoneInfo;

        Work<System.Collections.Hashtable> request = WebServiceRequest2.Get(ht);
        yield return request.Important();
    }
}

/// <summary>
/// Holds the values UploadResultsInner reads out of the end-game reply; Rewards comes from
/// Reward.Parse over the whole reply table.
/// </summary>
internal class EndGameUploadResult {
    public Reward[] Rewards;

    public int Position;
    public int Score;

    public int OldPosition;
    public int OldScore;

    public int Xp;
    public int Coin;

    public string TrackID;

    public string GameID;

    public EndGameUploadResult(Reward[] rewards, int position, int xp, int coin, string trackID, int score, int oldPosition, int oldScore, string gameID) {
        Rewards = rewards;
        Position = position;
        Score = score;
        OldPosition = oldPosition;
        OldScore = oldScore;
        Xp = xp;
        Coin = coin;
        TrackID = trackID;
        GameID = gameID;
    }
}

internal class MusicInfoScreenData {
    public int[] PlayerScore;
    public int[] Positions;
    public int HotListPosition;

    public MusicInfoPlayer[] PlayerListEasy;
    public MusicInfoPlayer[] PlayerListNormal;
    public MusicInfoPlayer[] PlayerListHard;

    /// <summary>
    /// playerLists is looked up by easy_toplist, medium_toplist and hard_toplist; a missing key or
    /// a non-table value gives null, which Parse turns into five empty players.
    /// </summary>
    public MusicInfoScreenData(int[] playerScore, int[] positions, int hotListPosition, System.Collections.Hashtable playerLists) {
        PlayerScore = playerScore;
        Positions = positions;
        HotListPosition = hotListPosition;

        System.Collections.Hashtable easyPlayers = playerLists["easy_toplist"] as System.Collections.Hashtable;
        System.Collections.Hashtable normalPlayers = playerLists["medium_toplist"] as System.Collections.Hashtable;
        System.Collections.Hashtable hardPlayers = playerLists["hard_toplist"] as System.Collections.Hashtable;

        PlayerListEasy = Parse(easyPlayers);
        PlayerListNormal = Parse(normalPlayers);
        PlayerListHard = Parse(hardPlayers);
    }


    /// <summary>
    /// Returns an array of five entries: keys are converted to int positions, sorted ascending by
    /// the SortedDictionary, the first five become players and remaining slots are padded with
    /// empty players. Example: keys 7, 1, 3 give positions 1, 3, 7 followed by two blanks.
    /// </summary>
    private MusicInfoPlayer[] Parse(System.Collections.Hashtable ht) {
        MusicInfoPlayer[] output = new MusicInfoPlayer[5];
        int index = 0;
        if (ht!=null)
        {
            var list = new System.Collections.Generic.SortedDictionary<int, System.Collections.Hashtable>();

            foreach (System.Collections.DictionaryEntry entry in ht) {
                // Two keys that convert to the same int make Add throw ArgumentException.
                list.Add(SafeConvert.ToInt32(entry.Key, 0), (entry.Value as System.Collections.Hashtable));
            }

            foreach (var key in list.Keys) {
                if (index < output.Length) {
                    output[index] = new MusicInfoPlayer(key, list[key]);
                } else
                {
                    break;
                }
                index++;
            }
        }
        

        if (index < output.Length) {
            for (var i = index; i < output.Length; i++) {
                output[i] = new MusicInfoPlayer();
            }
        }
        return output;
    }
}

internal class MusicInfoPlayer {
    public int Position;
    public string Id;
    public string Name;
    public int Score;

    public MusicInfoPlayer(int position, System.Collections.Hashtable ht) {
        Position = position;
        Id = SafeConvert.ToString(ht["player_id"]);
        Name = SafeConvert.ToString(ht["name"]);
        Score = SafeConvert.ToInt32(ht["score"], 0);
    }

    /// <summary>
    /// Padding placeholder for top lists: empty strings rather than null for Id and Name, with
    /// Position and Score left at 0.
    /// </summary>
    public MusicInfoPlayer() {
        Id = string.Empty;
        Name = string.Empty;
        Score = 0;
    }
}

internal class CrystalPurchaseResult {
    public bool valid;
    public int crystals;

    /// <summary>
    /// Only the exact value 1 counts as valid; 0 or any other number gives false.
    /// </summary>
    public CrystalPurchaseResult(int valid, int crystals) {
        this.valid = valid == 1;
        this.crystals = crystals;
    }

}
