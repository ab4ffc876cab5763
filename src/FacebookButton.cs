using UnityEngine;

/// <summary>
/// End-screen share button: posts the run's result (score, position, level, track) as a story
/// through the active social platform. EndGameScreenManager fills HighscoreData and enables it.
/// </summary>
internal class FacebookButton : MonoBehaviour
{
	public Highscore2 HighscoreData;

	bool _posting;

	void OnClick()
	{
		if (HighscoreData == null || _posting) {
			return;
		}
		PlayAudio.Current.Play(Sound.ClickSound);
		_posting = true;
		var post = new FBCustomGraphStoryPostObject(HighscoreData.Score, HighscoreData.Position, MusiLocalUser.LocalUser.Level,
			HighscoreData.Player.userName, HighscoreData.Track.Artist, HighscoreData.Track.Title);
		SocialConnect.Current.Post(post, (success, error) => {
			_posting = false;
			Utils.Printf("Result post: {0} {1}", success, error);
			// A result is shared once; after that the button fades out.
			if (success && this != null) {
				GetComponent<BoxCollider>().enabled = false;
				GetComponent<TweenAlpha>().Play(false);
			}
		});
	}
}
