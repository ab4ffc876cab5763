/*
 * Snapshot of a finished game, taken at construction from the current track, score, difficulty,
 * projection data and duration, and stored as Last. CanUpload requires the network to be online
 * and the track verified.
 */
using MeldeNor.Networking;
using System;
using UnityEngine;

class PlayedGameData
{
    public MediaTrack Track;
    public int Score;
    public DateTime Date;
    public Difficulty Difficulty;
    public byte[] Projection;
    public int Duration;
    public int Rating;
    public int MaxScore;

    public bool CanUpload
    {
        get
        {
            return NetworkController.Current.Status == NetworkStatus.Online && Track.IsVerified;
        }
    }

    public static PlayedGameData Last;

    public PlayedGameData()
    {
        Track = MusicData.Current.Track;
        Score = (int)ScoreManager.Current.RealScore;
        Date = DateTime.UtcNow;
        Difficulty = DifficultyLevel.CurrentDifficulty;
        Projection = Projection2.Current.PrepareDataToUpload();
        Duration = Mathf.RoundToInt(MusicData.Current.Duration);
        PlayedGameData.Last = this;
        // Every record starts with a rating of 1.
        Rating = 1;
        MaxScore = IngameInfo.Current.MaxPoint;
    }
}
