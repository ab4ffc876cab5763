/*
 * Switches scenes through a loading scene. LoadScene records the current scene, stores the target
 * statically, raises SceneLoading and loads the loading scene. There, Start tints the images,
 * unloads the atlas the target scene does not use and loads the target. On destroy, a cleanup
 * frees unused assets and forces a garbage collection. Scene values serve directly as build
 * indices.
 */
using System.Collections;
using Extensions.UnityEvent;
using UnityEngine;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Scenevaltast vegzo szkript.
/// </summary>
class movingscript : MonoBehaviour
{
    public static event EventHandler<SceneLoadingEventArgs> SceneLoading;
    
    private static Scene _sceneToLoad = Scene.None;

    public static Scene PreviousLevel { get; private set; }
    public static Scene CurrentLevel { get { return (Scene)Application.loadedLevel; } }

    [SerializeField]
    private UITexture[] Images;

    [SerializeField]
    private Texture2D MenuAtlas;
    [SerializeField]
    private Texture2D InGameAtlas;

    bool _sceneLoaded;
    
    void Start()
    {
        SetColors();
        if (_sceneToLoad == Scene.Game)
        {
            Resources.UnloadAsset(MenuAtlas);
            MenuAtlas = null;
        }
        if (_sceneToLoad == Scene.Menu)
        {
            Resources.UnloadAsset(InGameAtlas);
            InGameAtlas = null;
        }
        Application.LoadLevel((int)_sceneToLoad);
        
    }

    void SetColors()
    {
        var setColor = Color.white;
        // Black only for a Game-to-Game reload, matching the black tint IngameHatter picks when
        // the previous level was Game.
        if (_sceneToLoad == Scene.Game && PreviousLevel == Scene.Game)
        {
            setColor = Color.black;
        }

        for (int i = 0; i < Images.Length; i++)
        {
            Images[i].color = setColor;
        }
    }

    void OnDestroy()
    {
        // A coroutine started on this object would stop when the object is destroyed, so Work.Do
        // runs the cleanup instead.
        Work.Do(Clean(), true);
    }

    IEnumerator Clean()
    {
        UIDrawCall.ReleaseInactive();

        AsyncOperation asOp = Resources.UnloadUnusedAssets();
        // Waits frame by frame for the unload to finish before forcing a collection.
        while (!asOp.isDone)
        {
            yield return null;
        }

        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    public static void LoadScene(Scene scene)
    {
        // Read before loading, since loadedLevel changes once the loading scene is in.
        PreviousLevel = (Scene)Application.loadedLevel;
        _sceneToLoad = scene;

        OnSceneLoading(new SceneLoadingEventArgs(scene));
        
        Application.LoadLevel((int)Scene.Loading);

        Utils.Printf("'{0}' scene loaded", scene);
    }

    private static void OnSceneLoading(SceneLoadingEventArgs e)
    {
        if (SceneLoading != null) SceneLoading(null, e);
    }
}

class SceneLoadingEventArgs : EventArgs
{
    public Scene NextScene { get; private set; }

    public SceneLoadingEventArgs(Scene nextScene)
    {
        NextScene = nextScene;
    }
}
