using System.Linq;
using MeldeNor.Networking;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class AfterRunTests : HostTest
{
	static readonly Color32 OwnRow = new Color32(221, 181, 28, 255);

	// A returning Facebook player (friends come from the platform) with the menu up and logged in.
	void BootLoggedIn()
	{
		Choose(SocialPlatformType.Facebook, true);
		Boot();
		Assert.True(RunUntil(() => MusiLocalUser.LocalUser.id != null && MusiLocalUser.LocalUser.UserQuest != null), "no login");
		MainMenuUp();
	}

	static void MainMenuUp()
	{
		Assert.True(RunUntil(MainMenuIsUp), "no main menu");
	}

	// A game on the server through its protocol, as another device would upload it: login by tp_id, then 10002.
	void Upload(string tpId, string name, int score)
	{
		string reply = Server.HandleBatch("{\"nonce\":1,\"messages\":[{\"action\":10000,\"ws_version\":2000,\"tp_id\":\"" + tpId + "\",\"name\":\"" + name
			+ "\"},{\"action\":10002,\"score\":" + score + ",\"difficulty\":1,\"max_score\":2000,\"track_data\":{\"fp_hash\":\"h1\",\"artist\":\"Art\",\"title\":\"Song\",\"duration\":120}}]}");
		Assert.Contains("game_id", reply);
	}

	// A ring button pressed: the OnClick that EllipseRotation sends it once it has turned to the front.
	static void Press(string button)
	{
		Engine.FindByPath("UI Root/MainMenu Screen/Ring/" + button).SendMessage("OnClick");
	}

	// Two players' games on one song, the player's own scoring less; the song's toplist opened from the ring's played tracks.
	ToplistContainer TwoPlayersToplist()
	{
		BootLoggedIn();
		Upload("other", "Other", 1500);
		Upload(Server.GetPlayer(MusiLocalUser.LocalUser.id).MusId, "Me", 900);
		Press("Toplist");
		Assert.True(RunUntil(() => HighscoresScreen.Current.PlayedList.CurrentList != null), "no played tracks");
		Tap("UI Root/Highscores Screen/Played/View/Grid/0");
		var top = ToplistContainer.Current;
		Assert.True(RunUntil(() => top.Rows != null && !top.CollidersLocked), "the toplist did not fill");
		return top;
	}

	static string[] Names(ToplistContainer top)
	{
		return top.Rows.Select(r => ((HighscoreToplistRowScript)r).label.text).ToArray();
	}

	// The bundled song picked and started: the run's scene is up.
	void StartRun()
	{
		MainMenuUp();
		Press("SelectSong");
		Assert.True(RunUntil(() => UICamera.CanReceive(Engine.FindByPath("UI Root/Picker Screen/Tabs/Bundled"))), "no picker");
		Tap("UI Root/Picker Screen/Tabs/Bundled");
		Assert.True(RunUntil(() => PickerManager.Current.Rows != null && PickerManager.Current.Rows[0].gameObject.activeInHierarchy), "no bundled song");
		Tap("UI Root/Picker Screen/Scroll View/Grid/0");
		Assert.True(RunUntil(() => (bool)SceneKit.Get(StartGameButton.Current, "_isSongReady") && Projection2.Current.ProjectionData != null), "the song was not analysed");
		Tap("UI Root/MusicProgress Screen/Start");
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Game && DobozManager.Current != null && Time.timeSinceLevelLoad > 1), "no run");
	}

	// The end of the run as DobozManager takes it after the last cube: the result uploaded if it can be, then the end screen.
	static EndGameScreenManager EndRun()
	{
		var data = new PlayedGameData();
		var work = data.CanUpload ? WebService.UploadResults(data).ContinueWith(w => MusiLocalUser.LocalUser.ForceUpdateQuest()) : null;
		EndGameScreenManager.Current.PlayAnimation(work, false);
		Assert.True(RunUntil(() => EndGameScreenManager.Current.EndGameFinished), "the end screen did not finish");
		return EndGameScreenManager.Current;
	}

	[Fact]
	public void TheEndOfARunAppliesTheServersAnswer()
	{
		BootLoggedIn();
		var user = MusiLocalUser.LocalUser;
		var player = Server.GetPlayer(user.id);
		// One more game finishes today's quest (play three games): the server rewards it with crystals.
		player.QuestCurrent = 2;
		int crystals = user.CrystalCount;
		// The played tracks, seen before the run: none yet.
		Press("Toplist");
		Assert.True(RunUntil(() => HighscoresScreen.Current.PlayedList.CurrentList != null), "no played tracks");
		Assert.Equal(0, HighscoresScreen.Current.PlayedList.CurrentList.Count);
		Tap("UI Root/Highscores Screen/Back");
		StartRun();
		// A run at 40% of its most (counted per cube, as the tutorial does; the short song's estimate is below zero):
		// rating 4, 104 points, and with the booster a new player has, 260 xp (no level yet) and 3 coins.
		IngameInfo.Current.ResetMaxPoint();
		ScoreManager.Current.AddPoints(IngameInfo.Current.MaxPoint * 4 / 10);
		var end = EndRun();
		Assert.Equal(1, player.QuestIndex);
		Assert.Equal(crystals + GameServerStandIn.GameServer.QuestReward, user.CrystalCount);
		Assert.Equal(new[] { player.Coin, player.Crystal, player.Xp }, new[] { user.CoinCount, user.CrystalCount, user.XP });
		Assert.Equal("1", end.EndScoreManager.HighScorePositionLabel.text);
		Assert.Equal(new[] { 1, 260, 1003 }, new[] { player.Booster, player.Xp, player.Coin });
		// The count-ups ran to their ends: the rating's rank, the coins without the booster and its extra, the level bar at the new xp.
		Assert.Equal(Localization.Get("*Rank*").ToUpper() + " 4", end.Rank.RankLabel.text);
		Assert.Equal(Localization.Get("*Platinum*"), end.Rank.RankNameLabel.text);
		Assert.Equal(new[] { "1", "+1" }, new[] { end.Coin.GainedCoins.text, end.Coin.BoostedCoins.text });
		Assert.Equal(260f / 1050, end.Level.LevelProgress.value);
		Assert.True(RunUntil(() => user.UserQuest.Objective == Quest.ObjectiveType.NormalMode), "the next quest did not come");

		// The reward screen counts the crystals up; the end screen's toplist button leads to the played tracks.
		Tap("UI Root/Reward Screens/Reward Camera/Reward Screen/Box");
		Assert.Equal("10", RewardScreenManager.Current.GetComponentInChildren<RewardBoxTapScript>().GemLabel.text);
		Tap("UI Root/EndGame Screen/Bottom/Toplist");
		Assert.True(RunUntil(() => MenuManager.Current != null && MenuManager.Current.ActiveScreen == HighscoresScreen.Current && HighscoresScreen.Current.PlayedList.CurrentList != null), "the toplist button did not open the played tracks");
		Assert.Equal("Zalvora - First Flight", ((HighscoresScreen.TrackRow)HighscoresScreen.Current.PlayedList.Rows[0]).label.text);
	}

	[Fact]
	public void WithoutTheServerTheEndScreenShowsTheRunsOwnScore()
	{
		BootLoggedIn();
		var user = MusiLocalUser.LocalUser;
		int coins = user.CoinCount, xp = user.XP;
		StartRun();
		Server.Stop();
		Assert.True(RunUntil(() => NetworkController.Current.Status != NetworkStatus.Online), "the game did not notice the server is gone");
		Assert.True(Everyplay.IsRecording());
		var end = EndRun();
		Assert.True(RunUntil(() => !Everyplay.IsRecording()), "the finished end screen did not stop the recording");
		Assert.Equal(IngameInfo.Current.Point.ToString(), end.EndScoreManager.OfflineScoreLabel.text);
		Assert.Equal(IngameInfo.Current.MaxPoint.ToString(), end.EndScoreManager.OfflineMaxScoreLabel.text);
		// No points: the rank's count-up ends on rating 1, as the HUD's medal.
		Assert.True(RunUntil(() => end.Rank.RankIndicator.fillAmount == 1f / 9), "the rank did not count up");
		Assert.Equal(Localization.Get("*Rank*").ToUpper() + " 1", end.Rank.RankLabel.text);
		Assert.Equal(new[] { coins, xp }, new[] { user.CoinCount, user.XP });
		Assert.False(end.ToplistButton.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void ToplistListsBothPlayersInOrderWithTheOwnRowMarked()
	{
		var top = TwoPlayersToplist();
		Assert.Equal(new[] { "Other", "Me" }, Names(top));
		Assert.Equal(new[] { "1", "2" }, top.Rows.Select(r => ((HighscoreToplistRowScript)r).PlaceLabel.text));
		Assert.Equal((Color)OwnRow, ((HighscoreToplistRowScript)top.Rows[1]).Background.color);
		Assert.NotEqual((Color)OwnRow, ((HighscoreToplistRowScript)top.Rows[0]).Background.color);

		// The friends filter asks only for the player and the platform's friends (none here).
		Tap("UI Root/Toplist Screen/Friends");
		Assert.True(RunUntil(() => top.Rows != null && top.Rows.Length == 1 && !top.CollidersLocked), "the friends filter did not narrow the list");
		Assert.Equal(new[] { "Me" }, Names(top));
	}

	[Fact]
	public void DeletingTheOwnGameRemovesItFromTheToplist()
	{
		var top = TwoPlayersToplist();
		Tap("UI Root/Toplist Screen/Toplist/View/Grid/1");
		// PopupBinder leaves the entry's popup unnamed; the dialogue asks before the delete.
		Tap("UI Root//Window/Delete");
		Tap("UI Root/DialogPopup/Window/Ok");
		Assert.True(RunUntil(() => top.Rows != null && top.Rows.Length == 1 && !top.CollidersLocked && Popup.Current == null), "the game stayed on the toplist");
		Assert.Equal(new[] { "Other" }, Names(top));
		Assert.Empty(Server.GamesOf(MusiLocalUser.LocalUser.id));
	}
}
