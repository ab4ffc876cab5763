/*
 * Holds per-track game data and friends' scores. The constructor subscribes HandleNetworkChange to
 * the Online status, and each call starts GetFriendsScores. That coroutine loads friends, waits
 * until the track is found, then fetches highscores for the friends plus the local user. It keeps
 * the entries at or above the local player's score. On failure it subscribes again and halts.
 * GetBeatenFriends compares the rounded current score against the stored entries, and the
 * finalizer unsubscribes and cancels the fetch.
 */
using System;
using System.Collections;
using UnityEngine.SocialPlatforms;
using LinqHack;
using MeldeNor.Networking;

class GameData
{

    public MediaTrack Track
    {
        get;
        private set;
    }

    Highscore2[] _friendScores;

    Action _networkCallback;

    Work getFriendsScoresWork;

    public int BestScore;

    public GameData(MediaTrack track)
    {
        Track = track;

        // The returned Action is kept so the finalizer can pass it to RemoveMethod.
        _networkCallback = NetworkController.SubsribeMethod(NetworkStatus.Online, HandleNetworkChange, true);
        
    }

    void HandleNetworkChange()
    {
        getFriendsScoresWork = Work.Do(GetFriendsScores(), true);
    }

    IEnumerator GetFriendsScores()
    {
        var friendsWork = Cache3.GetFriends();

        yield return friendsWork;

        if (friendsWork.Status != WorkStatus.RanToCompletion)
        {
            // Subscribing again makes the next switch to Online retry the fetch.
            _networkCallback = NetworkController.SubsribeMethod(NetworkStatus.Online, HandleNetworkChange, true);

            yield return Work.Halt("Failed to get friends");
        }

        // Polls once per frame until the track is found, with no time limit.
        while (!Track.Found)
        {
            yield return null;
        }

        var friendsArray = friendsWork.Result.Combine(new IUserProfile[] { MusiLocalUser.LocalUser }).ToArray();

        Work<Highscore2[]> toplistWork = Cache3.Update<Highscore2[]>(

                delegate { return Cache3.GetHighscoresForFriends(Track, IngameInfo.Current.GameDifficulty, CacheFlushCase.Menu, friendsArray); });

        yield return toplistWork;

        if (toplistWork.Status != WorkStatus.RanToCompletion)
        {
            _networkCallback = NetworkController.SubsribeMethod(NetworkStatus.Online, HandleNetworkChange, true);

            yield return Work.Halt("Failed to get toplist");
        }

        // Return strong callback
        _networkCallback = null;

        Highscore2[] toplistResult = toplistWork.Result;

        Highscore2 selfScore = null;

        for (int i = 0; i < toplistResult.Length;i++)
        {
            Highscore2 currentPlayer = toplistResult[i];

            if (currentPlayer.PlayerId == MusiLocalUser.LocalUser.id) {

                selfScore = currentPlayer;

                break;
            }
        }

        // If the local player is missing from the list, the whole list is kept.
        if (selfScore == null)
        {
            _friendScores = toplistResult;

            yield break;
        }

        var betterScores = new System.Collections.Generic.List<Highscore2>();

        for (int i = 0; i < toplistResult.Length; i++)
        {
            Highscore2 currentPlayer = toplistResult[i];

            // Only entries scoring at or above the local player are kept.
            if (currentPlayer.Score >= selfScore.Score)
            {
                betterScores.Add(currentPlayer);
            }

            _friendScores = betterScores.ToArray();
        }
    }

    public string[] GetBeatenFriends()
    {
        if (_friendScores == null)
        {
            // Before a fetch has finished, this returns an empty array.
            return new string[0];
        }

        System.Collections.Generic.List<string> beatenPlayers = new System.Collections.Generic.List<string>();

        for (int i = 0; i < _friendScores.Length; i++)
        {
            Highscore2 currentPlayer = _friendScores[i];

            // A friend counts only when the rounded score is strictly higher, so ties are not
            // beaten. The local player's own entry is skipped.
            if ((currentPlayer.PlayerId != MusiLocalUser.LocalUser.id) && (MathUtils.RoundToNearestMultiple(ScoreManager.Current.NormScore, 10f) > currentPlayer.Score))
            {
                beatenPlayers.Add(currentPlayer.PlayerId);
            }
        }

        return beatenPlayers.ToArray();
    }

    /// <summary>
    /// This runs only when the garbage collector finalizes the object, so the subscription and the
    /// fetch last until then.
    /// </summary>
    ~GameData()
    {
        if (_networkCallback != null)
        {
            NetworkController.RemoveMethod(_networkCallback);
        }

        if (getFriendsScoresWork != null)
        {
            getFriendsScoresWork.Cancel();
        }
    }
}
