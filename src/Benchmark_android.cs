/*
 * Android startup scene that first makes sure the main OBB expansion file is present, fetching it
 * and reloading scene 0 if it is missing. It then loads the menu scene in the background with
 * activation held back, and runs a CPU benchmark on a worker thread followed by a GPU frame-rate
 * benchmark. The GPU benchmark is skipped when the saved device model matches this device. A
 * loading bar follows the lower of scene progress and benchmark progress, then shows a tap prompt
 * and activates the scene. Scores are stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

public class Benchmark_android : MonoBehaviour
{
    const int maxGPUScore = 666;

    public int PerTestTime;
    public int DelayTest;


    public UITexture Indicator;

    public ParticleSystem GPUBench;
    AsyncOperation _sceneProgress;

    public GameObject TapToContinueObj;


    int cpuPoint;
    bool cpuFinished;
    public float _benchmarkProgress;

    void Start()
    {
        Application.targetFrameRate = 60;

        string expPath = GooglePlayDownloader.GetExpansionFilePath();

        if (expPath == null)
        {
        }
        else
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            if (mainPath == null)
            {
                GooglePlayDownloader.FetchOBB();
                Utils.Printf("Path after OBB download: {0}", GooglePlayDownloader.GetMainOBBPath(expPath));
                // After fetching, the scene is reloaded from index 0 so that Start runs again and
                // can find the OBB.
                Application.LoadLevel(0);
            }
            else
            {
                Utils.Printf("OBB found: {0}", mainPath);
                StartScene();
            }
        }
    }

    void StartScene()
    {
        Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;
        _sceneProgress = Application.LoadLevelAsync((int)Scene.Menu);
        _sceneProgress.allowSceneActivation = false;

        StartCoroutine(UpdateIndicator());

        StartBenchmark();
    }

    IEnumerator WaitMin()
    {
        yield return new WaitForSeconds(3.0f);
        _sceneProgress.allowSceneActivation = true;
    }

    void StartBenchmark()
    {
        // A stored model equal to this device means a benchmark already ran on it, so progress
        // jumps straight to 0.9.
        if (PlayerPrefs.GetString("deviceName", string.Empty) == SystemInfo.deviceModel)
        {
            _benchmarkProgress = 0.9f;
        }
        else
        {
            // The CPU test runs off the main thread; it signals completion only through
            // cpuFinished, which Update polls.
            Thread t = new Thread(StressCPU) { Priority = System.Threading.ThreadPriority.Highest };
            t.Start();
        }
    }


    void Update()
    {
        if (cpuFinished)
        {
            // Update is disabled first so that StressGPU starts just once.
            enabled = false;
            StartCoroutine(StressGPU());
        }

    }

    void StressCPU()
    {
        Thread.Sleep(DelayTest);

        ArrayReverseTest ac = new ArrayReverseTest(200);
        // The score is the sum of the iterations each test completes within PerTestTime
        // milliseconds.
        cpuPoint += ac.Run(PerTestTime);

        _benchmarkProgress = 0.05f;

        ForceFieldTest ff = new ForceFieldTest(0.5);
        cpuPoint += ff.Run(PerTestTime);

        _benchmarkProgress = 0.1f;


        Debug.Log("CPU Benchmark result: " + cpuPoint);


        cpuFinished = true;

        _benchmarkProgress = 0.15f;
    }

    IEnumerator StressGPU()
    {

        int GPUTotalPoint = 0;
        byte frameDropCount = 0;
        // The test ends after more than 30 consecutive frames slower than 0.032 s, or at the
        // 666-point cap.
        while (frameDropCount <= 30)
        {
            if (Time.deltaTime <= 0.032f)
            {
                frameDropCount = 0;
                GPUTotalPoint += 5;
                if (maxGPUScore <= GPUTotalPoint)
                    break;
                GPUBench.Emit(5);
                // With the 666 cap, the last update happens at 665 points, giving about 0.59, so
                // the bar stays below 0.75.
                _benchmarkProgress = Mathf.Clamp(Mathf.InverseLerp(0, 1500, GPUTotalPoint) + 0.15f, 0.15f, 0.75f);
            }
            else
            {
                frameDropCount++;
            }

            yield return null;
        }
        // The particle emitter is switched off so it does not keep loading the GPU after scoring.
        GPUBench.gameObject.SetActive(false);

        _benchmarkProgress = 0.9f;

        Debug.Log("GPU Benchmark result: " + GPUTotalPoint);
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
        while (_sceneProgress.progress < 0.9f || _benchmarkProgress < 0.9f)
        {
            // This divides by 0.9 again after InverseLerp; for example, a minimum progress of 0.45
            // gives a width of about 0.56.
            Indicator.rightAnchor.relative = Mathf.InverseLerp(0, 0.9f, Mathf.Min(_sceneProgress.progress, _benchmarkProgress)) / 0.9f;
            
            yield return null;
        }

        Indicator.rightAnchor.relative = 1;

        TapToContinueObj.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        // The bar slides down one unit per frame until it reaches -1, and the scene then activates
        // without waiting for a tap.
        while (Indicator.topAnchor.absolute > -1)
        {
            Indicator.topAnchor.absolute--;
            yield return null;
        }

        _sceneProgress.allowSceneActivation = true;
    }
}
