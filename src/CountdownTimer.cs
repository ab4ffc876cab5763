/*
 * Counts down a whole number of seconds on a label, once per second, through a Work coroutine. At
 * the end it shows zeros and runs the OnTimeExpired delegates. RestartTimerFrom changes the
 * remaining time of the running loop without starting a new one.
 */
using UnityEngine;
using System.Collections.Generic;

class CountDownTimer : MonoBehaviour
{
    public UILabel TimerLabel;
    public List<EventDelegate> OnTimeExpired = new List<EventDelegate>();

    int timeLeft;
    Work Clicking;

    public void StartTimer(int time) {
        timeLeft = time;
		Clicking = Work.Do(timeEnum(), true);
    }

	System.Collections.IEnumerator timeEnum() {

		while (timeLeft > 0) {
			// The value is shown before it is decremented, so StartTimer(3) displays 3, 2 and 1
			// before the zero text.
			TimerLabel.text = ConvertTimeIntToString(timeLeft);
			timeLeft--;

			yield return Work.Delay(1);
		}
        TimerLabel.text = "00:00:00";
        EventDelegate.Execute(OnTimeExpired);
	}

    void OnDestroy()
    {
        OnTimeExpired.Clear();
    }

    public void RestartTimerFrom(int time) {
        timeLeft = time;
    }

    string ConvertTimeIntToString(int time)
    {
        System.TimeSpan t = System.TimeSpan.FromSeconds(time);

        // Days are included, so 90061 seconds formats as 01:01:01:01.
        string answer = string.Format(
            "{0:D2}:{1:D2}:{2:D2}:{3:D2}",
            t.Days,
            t.Hours,
            t.Minutes,
            t.Seconds);
        return answer;
    }
}
