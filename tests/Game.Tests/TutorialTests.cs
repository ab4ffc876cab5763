using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : HostTest
{
	// A returning player (platform chosen) logs in at start.
	void ReturningPlayer()
	{
		P31Prefs.setInt("_socialPlatform", (int)SocialPlatformType.Zalvora);
		PlayerPrefs.Save();
	}

	[Fact]
	public void PushTokenReachesTheServerAfterLogin()
	{
		ReturningPlayer();
		Boot();
		Assert.True(RunUntil(() => Server.Players.Any(p => p.PushToken != null)), "no push token on the server");
		Assert.StartsWith("push-", Server.Players.Single().PushToken);
	}
}
