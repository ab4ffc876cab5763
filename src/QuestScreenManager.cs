/*
 * Shows the daily quest window. Open activates the object and fades it in. If the network is not
 * Online or the quest is still null, a Work job shows the loading spinner until both are ready.
 * SetLoadingState then fills the labels and plays the details tween. Close fades the window out
 * and, when the fade ends, deactivates the object and clears the input blocker, the rota flag and
 * IsOpened.
 */
using System.Collections;
using MeldeNor.Networking;
using UnityEngine;

public class QuestScreenManager : MonoBehaviour
{
    public const string ObjectiveLocalizationPrefix = "Objective";

    [SerializeField]
    private UILabel ObjectiveLabel;

    [SerializeField]
    private UILabel TitleLabel;

    [SerializeField]
    private TweenAlpha AlphaTween;

    [SerializeField]
    private TweenAlpha QuestDetailsTween;

    [SerializeField]
    private GameObject QuestCube;

    [SerializeField]
    private BoxCollider InputBlocker;

    [SerializeField]
    private LoadingRotation Loading;

    [SerializeField]
    private UISprite BG; // Hold the background of the window

    public static QuestScreenManager Current;

    public bool IsOpened { get; private set; }

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;   
    }

    public void Open()
    {
        gameObject.SetActive(true);
        IsOpened = true;
        Show();
    }

    private void Show()
    {
        InputBlocker.enabled = true;
        AlphaTween.Play(true);
        // The rota flag that blocks pausing is set only once the fade-in finishes.
        EventDelegate.Add(AlphaTween.onFinished, delegate
        {
            MainMenu.Current.rota.AMenuIsOpened = true;
        });
        // No Network or quest is still unloaded
        if (NetworkController.Current.Status != NetworkStatus.Online ||
           MusiLocalUser.LocalUser.UserQuest == null)
        {
            Work.Do(WaitQuestForLoad());
        }
        else
        {
            SetLoadingState(isLoading: false);
        }
    }

    /// <summary>
    /// Waits until the quest is taken from the server and displayes it.
    /// </summary>
    private IEnumerator WaitQuestForLoad()
    {
        SetLoadingState(isLoading: true);
        
        // Network first, then quest: the quest is awaited only after the status reaches Online.
        while (NetworkController.Current.Status != NetworkStatus.Online)
        {
            yield return null;
        }
        
        while (MusiLocalUser.LocalUser.UserQuest == null)
        {
            yield return null;
        }

        SetLoadingState(isLoading: false);
    }

    private void SetLoadingState(bool isLoading)
    {
        if (isLoading)
        {
            // The details are reset to their start so they fade in again once loading ends.
            Utils.ActuallyResetToBeginning(QuestDetailsTween, true);
            Loading.ShowAndPlay();
        }
        else
        {
            if (Quest.Empty == MusiLocalUser.LocalUser.UserQuest)
            {
                TitleLabel.text = Localization.Get("NoQuestToday");
                ObjectiveLabel.text = Localization.Get("CheckTomorrow");
                // With no quest, the objective label moves to the centre; with a quest, it sits
                // 160 units lower.
                ObjectiveLabel.transform.localPosition = Vector3.zero;
            }
            else
            {
                ObjectiveLabel.transform.localPosition = new Vector3(0f, -160f, 0f);
                // Builds the key from the prefix and the objective's name; e.g. an objective value
                // Foo gives "*ObjectiveFoo*".
                string objective =
                    string.Format("*{0}*",
                        string.Join(string.Empty,
                            new string[] {ObjectiveLocalizationPrefix, MusiLocalUser.LocalUser.UserQuest.Objective.ToString()}));
                
                var formatedObjectiveLabel = Localization.Get(objective);

                TitleLabel.text = Localization.Get("TodaysQuest");
                // The localized text is a format string whose {0} gets the remaining count; e.g.
                // Target 10 and Current 4 show 6.
                ObjectiveLabel.text = string.Format(formatedObjectiveLabel,
                    (MusiLocalUser.LocalUser.UserQuest.Target - MusiLocalUser.LocalUser.UserQuest.Current));
            }

            if (Quest.Empty != MusiLocalUser.LocalUser.UserQuest)
            {
                QuestCube.SetActive(true);
            }

            QuestDetailsTween.Play(true);
            Loading.Pause();
            Loading.Hide();
        }
    }

    public void Close()
    {
        InputBlocker.enabled = true;
        // A one-shot handler, so each Close runs HandleQuestViewClosed once when the fade-out
        // ends; input stays blocked until then.
        EventDelegate.Add(AlphaTween.onFinished, HandleQuestViewClosed, true);
        QuestCube.SetActive(false);
        AlphaTween.Play(false);
    }

    private void HandleQuestViewClosed()
    {
        gameObject.SetActive(false);
        InputBlocker.enabled = false;
        // Undoes the flag set when the fade-in finished.
        MainMenu.Current.rota.AMenuIsOpened = false;
        IsOpened = false;
    }
}
