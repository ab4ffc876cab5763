/*
 * Runs a startup scene that plays an intro video while the menu scene loads in the background with
 * activation held back. A loading indicator follows the lower of scene-load progress and benchmark
 * progress. Once both reach 0.9, it shows a tap prompt, slides the indicator, waits for the video
 * to end and then activates the scene. StressGPU, started from Update once cpuFinished is set,
 * scores frames that stay under 32 ms and saves the scores with the device model in PlayerPrefs.
 * HandleTap can activate the scene early.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

public class Benchmark : MonoBehaviour {
    const int maxGPUScore = 400;

    public int PerTestTime;
    public int DelayTest;

    public UITexture IntroVideo;
    public UITexture Indicator;

    public ParticleSystem GPUBench;
    public SPluginsMovieTexture IntroVideoPlayer;
    AsyncOperation _sceneProgress;

    public GameObject TapToContinueObj;


    int cpuPoint;
    bool cpuFinished;
    public float _benchmarkProgress;
    bool _VideoPlaying = true;

    public GameObject BenchmarkObject;
    public int PauseTime;

    void Start()
    {
        Application.targetFrameRate = 60;
        
        _sceneProgress = Application.LoadLevelAsync((int)Scene.Menu);
        // While activation is disallowed, Unity holds AsyncOperation.progress at 0.9, which is why
        // every threshold below uses 0.9.
        _sceneProgress.allowSceneActivation = false;


        IntroVideoPlayer.LoadAsync(HandleVideoLoaded);



        Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;

        
    }

    void HandleVideoLoaded(SPlugins.MovieTexture.AbstractMovieTextureComponent.ResultType resultType_, string resultDescription_)
    {
        StartCoroutine(UpdateIndicator());
        // The coroutine has already yielded once at this point, so it sees progress 0.9 when it
        // resumes and skips the video pause branch.
        _benchmarkProgress = 0.9f;
    }

    void Update()
    {
        if (cpuFinished)
        {
            // Disabling the component stops Update, so StressGPU is started only once.
            enabled = false;
            StartCoroutine(StressGPU());
        }

    }

    void StressCPU()
    {
        Thread.Sleep(DelayTest);

        ArrayReverseTest ac = new ArrayReverseTest(200);
        cpuPoint += ac.Run(PerTestTime);

        _benchmarkProgress = 0.05f;

        ForceFieldTest ff = new ForceFieldTest(0.5);
        cpuPoint += ff.Run(PerTestTime);

        _benchmarkProgress = 0.1f;
        cpuFinished = true;

        _benchmarkProgress = 0.15f;
    }

    IEnumerator StressGPU()
    {
        BenchmarkObject.SetActive(true);
        
        // The GPU test starts only after the video reaches PauseTime.
        while (IntroVideoPlayer.GetCurrentPosition() < PauseTime)
        {
            yield return null;
        }
        
        int GPUTotalPoint = 0;

        byte frameDropCount = 0;
        // frameDropCount resets on every fast frame, so it counts consecutive slow frames; 31 in a
        // row end the test, and the loop exits before the byte can overflow.
        while (frameDropCount <= 30)
        {
            if (Time.deltaTime <= 0.032f)
            {
                frameDropCount = 0;
                GPUTotalPoint += 5;

                if (maxGPUScore <= GPUTotalPoint)
                    break;

                GPUBench.Emit(5);
                // For example, the 400-point cap gives 400/1500 + 0.15, which is about 0.42, so
                // the 0.75 clamp is not reached here.
                _benchmarkProgress = Mathf.Clamp(Mathf.InverseLerp(0, 1500, GPUTotalPoint) + 0.15f, 0.15f, 0.75f);
            }
            else
            {
                frameDropCount++;
            }

            yield return null;
        }

        BenchmarkObject.SetActive(false);
        IntroVideoPlayer.Resume();
        _benchmarkProgress = 0.9f;

        // The saved deviceName is what Benchmark_android compares against to skip the benchmark on
        // later runs.
        PlayerPrefs.SetInt("gpuScore", GPUTotalPoint);
        PlayerPrefs.SetInt("cpuScore", cpuPoint);
        PlayerPrefs.SetString("deviceName", SystemInfo.deviceModel);
    }

    public void HandleTap()
    {
        _sceneProgress.allowSceneActivation = true;
    }

    IEnumerator UpdateIndicator()
    {
        yield return null;
        IntroVideoPlayer.Play(VideoFinished);

        if (_benchmarkProgress < 0.9f)
        {
            while (IntroVideoPlayer.GetCurrentPosition() < PauseTime)
            {
                // For example, a minimum progress of 0.45 gives InverseLerp 0.5 and a bar width of
                // about 0.56.
                Indicator.rightAnchor.relative = Mathf.InverseLerp(0, 0.9f, Mathf.Min(_sceneProgress.progress, _benchmarkProgress)) / 0.9f;
                yield return null;
            }
            IntroVideoPlayer.Pause();
        }
        
        while (_sceneProgress.progress < 0.9f || _benchmarkProgress < 0.9f)
        {
            Indicator.rightAnchor.relative = Mathf.InverseLerp(0, 0.9f, Mathf.Min(_sceneProgress.progress, _benchmarkProgress)) / 0.9f;

            yield return null;
        }

        Indicator.rightAnchor.relative = 1;

        TapToContinueObj.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        // The indicator moves down one unit per frame; from 20, for example, it takes 21 frames to
        // reach -1.
        while (Indicator.topAnchor.absolute > -1)
        {
            Indicator.topAnchor.absolute--;
            yield return null;
        }

        // The scene is activated only after VideoFinished clears this flag, unless HandleTap has
        // already allowed activation.
        while (_VideoPlaying)
        {
            yield return null;
        }

        _sceneProgress.allowSceneActivation = true;
    }

    void VideoFinished(SPlugins.MovieTexture.AbstractMovieTextureComponent.CompletedType type)
    {
        _VideoPlaying = false;
    }
}
