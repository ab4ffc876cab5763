/*
 * Feeds the jet engine flame each frame, using a quarter of the live spectrum average or, failing
 * that, twice the ship's normalized speed.
 */
using UnityEngine;

public class SpectrumFlame : MonoBehaviour
{
    public JetEngine Target;

    bool liveFlame = true;

    void Start()
    {
        if (SpectrumAnalyzer.Current == null)
        {
            // Once turned off here, live mode stays off even if an analyzer appears later.
            liveFlame = false;
        }
    }
	
    void Update()
    {
        if (liveFlame && SpectrumAnalyzer.Current != null)
            Target.AddNewValue(SpectrumAnalyzer.Current.CurrentAverage / 4f);
        else
            Target.AddNewValue(Ship.Current.NormalizedSpeed * 2f);
    }
}
