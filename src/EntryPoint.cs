/*
 * Boots the app and keeps this object alive across scene loads. It hooks an Everyplay readiness
 * log, applies shader, keyboard, quality and frame-rate settings, spawns GAPrefab, starts the web
 * service loop and then initializes the local user.
 */
using System;
using MeldeNor.Analytics;
using MeldeNor.Networking;
using UnityEngine;

public class EntryPoint : MonoBehaviour
{
	public const string APPID = "YOUR_FACEBOOK_APP_ID";

    public int TargetFramerate;
    public GameObject GAPrefab;
	public static string fbToken;

    void Awake()
    {
        Everyplay.ReadyForRecording += HandleReadyForRecording;

		Utils.IsMainThread = true;

		DontDestroyOnLoad(gameObject);

        Shader.globalMaximumLOD = 10000;
        TouchScreenKeyboard.hideInput = true;

		Console.WriteLine();

        SetCurrentPerformanceIndex();

        // GAPrefab is instantiated while the main camera is turned 180 degrees about Y, and the
        // camera is reset right after.
        Camera.main.transform.eulerAngles = new Vector3(0, 180, 0);
        Instantiate(GAPrefab);
        Camera.main.transform.eulerAngles = Vector3.zero;

        Application.targetFrameRate = TargetFramerate;

        ////Start web services.
        Work.Do(WebServiceRequest2.StartLoop());
		MusiLocalUser.Initialize();
    }

    private void HandleReadyForRecording(bool enabled)
    {
        Debug.Log("Recording enabled: " + enabled);
        Debug.Log("Device supported: " + Everyplay.IsSupported());
        Debug.Log("Recording supported: " + Everyplay.IsRecordingSupported());
    }

    void SetCurrentPerformanceIndex()
    {
        // With result fixed at High, the chain picks performanceIndex 2, which is passed to
        // SetQualityLevel.
        const int result = (int)BenchmarkResult.High;
        int performanceIndex = 0;
        if (result >= (int)BenchmarkResult.VeryHigh)
            performanceIndex = 3;
        else if (result >= (int)BenchmarkResult.High)
            performanceIndex = 2;
        else if (result >= (int)BenchmarkResult.Medium)
            performanceIndex = 1;
        else
            performanceIndex = 0;

        QualitySettings.SetQualityLevel(performanceIndex);
    }

    int GetGeekBenchScore(){
        return 0;
    }
}
