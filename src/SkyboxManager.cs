/*
 * Picks the scene skybox when the object wakes. A material is chosen from the configured resource
 * paths using the song's seed, so a given song always gets the same choice. If the list is empty
 * or the load fails, the default path is loaded instead.
 */
using UnityEngine;

class SkyboxManager : MonoBehaviour
{
    [SerializeField] private string[] SkyboxMaterialPaths = null;
    [SerializeField] private string DefaultSkyboxPath = "Default/Skybox";

    void Awake()
    {
        LoadRandomSkybox();
    }

    private void LoadRandomSkybox()
    {
        Material material = null;
        if (SkyboxMaterialPaths != null && SkyboxMaterialPaths.Length != 0)
        {
            var randomSeed = new System.Random(MusicData.Current.Seed);
            int index = randomSeed.Next(0, SkyboxMaterialPaths.Length);
            material = Resources.Load<Material>(SkyboxMaterialPaths[index]);
        }
        if (material == null)
        {
            material = Resources.Load<Material>(DefaultSkyboxPath);
        }
        RenderSettings.skybox = material;
    }
}
