/*
 * Turns the active quest's objective into a progress number and shows quest rewards.
 * GetQuestProgression reads the cached active quest and the current game's difficulty, rating and
 * point-cube count. When a quest report arrives, the local user is refreshed first. Rewards are
 * then shown at once in the menu, or in the game only after the end-game screen has finished.
 */
using System.Collections;

using UnityEngine;

public class QuestManager : MonoBehaviour
{
	public static QuestManager Current;

	void Awake()
	{
		QuestManager.Current = this;
	}

	public void OnDestroy()
	{
		QuestManager.Current = null;
	}


	void Start()
	{
		// Resets the TrackPoint entry keyed "PointCube" when the scene starts.
		TrackPoint.Reset("PointCube");
	}

	/// <summary>
	/// Returns 0 until the active-quest work has completed. Pass/fail objectives give 1 or 0, and
	/// the cube objectives give the raw point-cube count.
	/// </summary>
	public int GetQuestProgression()
	{
		Work<Quest> activeQuest = Cache3.GetActiveQuest();

		if(activeQuest.Status != WorkStatus.RanToCompletion)
			return 0;

		Quest quest = activeQuest.Result;

		switch(quest.Objective)
		{
			case Quest.ObjectiveType.Empty:
				return 0;
			case Quest.ObjectiveType.Tutorial:
				return 1;
			case Quest.ObjectiveType.PlayAGame1:
			case Quest.ObjectiveType.PlayAGame2:
			case Quest.ObjectiveType.PlayAGame3:
			case Quest.ObjectiveType.PlayAGame4:
			case Quest.ObjectiveType.PlayAGame5:
				return 1;
			case Quest.ObjectiveType.EasyMode:
				// Difficulty objectives count only when the game was played on the matching
				// difficulty.
				return (IngameInfo.Current.GameDifficulty == Difficulty.Easy ? 1 : 0);
			case Quest.ObjectiveType.NormalMode:
				return (IngameInfo.Current.GameDifficulty == Difficulty.Normal ? 1 : 0);
			case Quest.ObjectiveType.HardMode:
				return (IngameInfo.Current.GameDifficulty == Difficulty.Hard ? 1 : 0);
			case Quest.ObjectiveType.BronzeRank:
				return 1;
			case Quest.ObjectiveType.SilverRank:
				// Rank objectives compare Rating.First with the rank's position. With Rating.First
				// = 3, Silver (1<3) and Gold (2<3) give 1, while Platinum (3<3) gives 0.
				return (1 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.GoldRank:
				return (2 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.PlatinumRank:
				return (3 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.EmeraldRank:
				return (4 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.DiamondRank:
				return (5 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.ObsidianRank:
				return (6 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.RubyRank:
				return (7 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.MasterRank:
				return (8 < IngameInfo.Current.Rating.First ? 1 : 0);
			case Quest.ObjectiveType.FiveHundredCubes:
            case Quest.ObjectiveType.EightHundredCubes:
            case Quest.ObjectiveType.TwelveHundredCubes:
				return IngameInfo.Current.PointCubeCount;
			default:
				return 0;
		}

	}

	private void HandleProgressReported(Work<Quest> w)
	{
		Work.Do(HandleProgressReportedInner(w), true);
	}

	private IEnumerator HandleProgressReportedInner(Work<Quest> w)
    {
        // Waits for the local-user work, then asks for it again to read its status and result.
        yield return Cache3.GetLocalUser();

        if (Cache3.GetLocalUser().Status != WorkStatus.RanToCompletion)
        {
            yield break;
        }

        Cache3.GetLocalUser().Result.ForceUpdateQuest();

        // No reward is shown while a menu is open in the main menu scene.
        if (movingscript.CurrentLevel == Scene.Menu && MainMenu.Current.rota.AMenuIsOpened)
            yield break;

		// A failed quest report shows nothing, and so does any scene other than Game or Menu.
		if (w.Status == WorkStatus.RanToCompletion && movingscript.CurrentLevel == Scene.Game)
		{
			Work.Do(InGameQuestReport(w.Result.Rewards), true);
		}

		else if (w.Status == WorkStatus.RanToCompletion && movingscript.CurrentLevel == Scene.Menu)
		{
			Work.Do(MenuQuestReportHandle(w.Result.Rewards), true);
		}
	}

	private IEnumerator MenuQuestReportHandle(Reward[] rewards)
	{
		if (rewards == null)
			yield break;

		RewardScreenBinding.Current.ShowRewardsFor(rewards);
	}

	private IEnumerator InGameQuestReport(Reward[] rewards)
	{
		// Polls once per frame until the end-game screen reports it has finished. It gives up if
		// the scene stops being Game.
		while (null != EndGameScreenManager.Current && !EndGameScreenManager.Current.EndGameFinished)
		{
			if(movingscript.CurrentLevel == Scene.Menu)
				yield break;

			if(movingscript.CurrentLevel != Scene.Game)
				yield break;

			yield return null;
		}

		// Rewards are dropped if the end-game screen has gone away or there is nothing to show.
		if (null == EndGameScreenManager.Current || rewards == null)
			yield break;

		RewardScreenBinding.Current.ShowRewardsFor(rewards);
	}
}
