/*
 * Drives the tutorial run: at Start it reshapes the level's cubes into good, bad and mixed
 * stretches, waits for the runway start animation, freezes the game while the control overlays
 * play, then unfreezes it. During play the first good and the first bad cube pickup each pause the
 * game once for a description overlay. _shouldResume is false while an overlay sequence runs, so
 * an app resume restarts music only outside those sequences; the end-game screen fades the music
 * out.
 */
using System.Collections;
using UnityEngine;
internal class TutorialLevel : MonoBehaviour
{
    public RunwayAnimation startAnimation;
    public TutorialInputPanel TapOverlay;
    public TutorialInputPanel TapMagnetoOverlay;
    public TutorialInputPanel ControlSelect;
    public TutorialInputPanel GoodCubeDescriptionOverlay;
    public TutorialInputPanel BadCubeDescriptionOverlay;

    public float FirstGreenCubePlace;
    /// <summary>
    /// x is the start and y the end distance of the good-cube stretch; BadCubes and MixedCubes use
    /// the same layout.
    /// </summary>
    public Vector2 GoodCubes;
    public Vector2 BadCubes;
    public Vector2 MixedCubes;

    public float PanelAnimationSpeed;

    public StarEmitter EmitterForStar;

    void Start()
    {
        startAnimation = TerrainManager.Current.StartRunway;

        // The star emitter stays off until AnimateControls has finished.
        EmitterForStar = FindObjectOfType<StarEmitter>();
        if ( EmitterForStar != null )
            EmitterForStar.enabled = false;

        Work.Do( TutorialStart() );
        // The handler fades the music to silence over 3 seconds and then pauses it.
        EndGameScreenManager.Current.EndGameInited += ( sender, e ) =>
        {
            Work.Do( FadeOutMusic( 3f ) );
        };
    }

    void OnDestroy()
    {
        MusicData.Set(null);
    }

    void OnApplicationPause( bool pause )
    {
        // Music is not restarted while the tutorial quest setting is on or an overlay sequence has
        // cleared _shouldResume.
        if ( !pause && !Settings.Tutorial.TutorialQuest && _shouldResume)
        {
            AudioSourcePlus.Current.Play();
        }
    }

    IEnumerator FadeOutMusic( float time )
    {
        if ( AudioSourcePlus.Current != null )
        {
            AudioSourcePlus.Current.FadeMusicTo( 0, time );
        }

        // Waits for the fade to finish before pausing; the source is null-checked again after the
        // wait.
        yield return Work.Delay( time );

        if ( AudioSourcePlus.Current != null )
        {
            AudioSourcePlus.Current.Pause();
        }
    }

    private IEnumerator TutorialStart()
    {
        SetUpCubePickupEvent();
        // Clears the gaps around the three stretches: with GoodCubes (10,30), BadCubes (40,60) and
        // MixedCubes (70,90), cubes are removed between 0–10, 30–40, 60–70 and from 90 with NaN as
        // the far bound.
        InGameTools.RemoveCubes( 0f, GoodCubes.x );
        InGameTools.RemoveCubes( GoodCubes.y, BadCubes.x );
        InGameTools.RemoveCubes( BadCubes.y, MixedCubes.x );
        InGameTools.RemoveCubes( MixedCubes.y, float.NaN );

        // The good and bad stretches are forced to one cube type each; the mixed stretch keeps the
        // level's own cubes.
        InGameTools.ChangeCubesTo( GoodCubes.x, GoodCubes.y, KockaType.Jo );
        InGameTools.ChangeCubesTo( BadCubes.x, BadCubes.y, KockaType.Gonosz);


        // One cube per lane at the same distance, so the first cube lies in whatever lane the ship
        // is in.
        InGameTools.SpawnCubeAt( FirstGreenCubePlace, true, InGameTools.LaneType.Left );
        InGameTools.SpawnCubeAt( FirstGreenCubePlace, true, InGameTools.LaneType.Middle );
        InGameTools.SpawnCubeAt( FirstGreenCubePlace, true, InGameTools.LaneType.Right );

        // Waits one frame before polling the start animation.
        yield return null;

        while ( !startAnimation.Finished )
        {
            yield return null;
        }

        // The freeze holds while all three control overlays play.
        InGameTools.FreezeGame( true, 0f );

        Work controls = Work.Do( AnimateControls() );
        yield return controls;

        InGameTools.FreezeGame( false, 0f );

        IngameInfo.Current.ResetMaxPoint();


    }

    void SetUpCubePickupEvent()
    {
        DobozManager.Current.PreviewCubePickup += HandlePreviewCubePickup;
    }

    void HandlePreviewCubePickup( object sender, CubePickupEventArgs e )
    {
        // Each cube type shows its overlay only on its first pickup; later pickups do nothing
        // here.
        if ( e.Cube.DobozData.Type == KockaType.Jo && !goodCubeShown )
        {
            goodCubeShown = true;
            Work.Do( CubeOverlay( GoodCubeDescriptionOverlay ) );
        }
        else if ( e.Cube.DobozData.Type == KockaType.Gonosz && !badCubeShown )
        {
            badCubeShown = true;
            Work.Do( CubeOverlay( BadCubeDescriptionOverlay ) );
        }
    }

    bool goodCubeShown = false;
    bool badCubeShown = false;

    bool _shouldResume = true;

    IEnumerator CubeOverlay( TutorialInputPanel inputPanel )
    {
        // Cleared for the overlay's duration so an app resume doesn't restart music while the game
        // is frozen.
        _shouldResume = false;
        InGameTools.FreezeGame( true, 0f );
        InGameTools.DisableControl( true );

        Work overlayWork = Work.Do( inputPanel.Animate( PanelAnimationSpeed ) );
        yield return overlayWork;

        InGameTools.FreezeGame( false, 0f );
        _shouldResume = true;
    }

    public IEnumerator AnimateControls()
    {
        _shouldResume = false;

        // Tap control without magneto is shown first, then with magneto, then the ControlSelect
        // panel, whose buttons set the control scheme kept for play.
        InGameTools.SetTapControl( false );
        Work tapWork = Work.Do( TapOverlay.Animate( PanelAnimationSpeed ) );
        yield return tapWork;

        InGameTools.SetTapControl( true );
        Work tapMagnetoWork = Work.Do( TapMagnetoOverlay.Animate( PanelAnimationSpeed ) );
        yield return tapMagnetoWork;

        Work selectWork = Work.Do( ControlSelect.Animate( PanelAnimationSpeed ) );
        yield return selectWork;

        if ( EmitterForStar != null )
            EmitterForStar.enabled = true;

        _shouldResume = true;
    }
}
