/*
 * Asks for confirmation before deleting a played game. The first click opens a Yes/No dialogue,
 * and confirming runs a coroutine that removes the game on the web service, refreshes the current
 * toplist and the played-tracks cache, then closes the parent popup. SetData must be called before
 * confirmation, since the game id is read from data.
 */
using UnityEngine;
using System.Collections;

class DeleteGameButton : PopupButton
{
    Highscore2 data;

    Work<string> PopupWork;

    public void SetData(Highscore2 InData)
    {
        data = InData;
    }

    protected override void ClickHandler(object sender, System.EventArgs e)
    {
        // PopupWork is never cleared here, so only the first click opens the dialogue.
        if (PopupWork == null)
        {
            PlayAudio.Current.Play(Sound.ClickSound);
            PopupWork = PopupBinder.CreateDialogue("DeleteGame", "DeleteGameMessage", "Yes", "No",
                delegate(object sender2, System.EventArgs e2)
                {
                    Work.Do(DeleteGame(data.GameId), true);
                }).Job; 
        }
    }

    IEnumerator DeleteGame(string gameID)
    {
        // Waits for the removal to finish, so the refresh steps run only after it completes.
        yield return WebService.RemovePlayed(gameID);
        ToplistContainer.Current.GetToplist(ToplistContainer.Current.CurrentToplistTrack, true);
        Cache3.Update(() => Cache3.GetPlayedTracks(ToplistScreen.Current.Profile));
        ParentPopup.Close(LocalizationScript.key);
    }
}
