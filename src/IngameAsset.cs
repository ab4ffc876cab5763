/*
 * Loads GamePrefab.prefab from the item's asset bundle under its Url path, polling once per frame
 * until the request finishes, then stores the loaded object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MeldeNor.Framework;
using MeldeNor.Networking;

public class IngameAsset : Item
{
    public GameObject GamePrefab;

    public override IEnumerator Initialize()
    {
        AssetBundleRequest gamePrefabProgress = AssetLink.LoadAssetAsync( Url + "GamePrefab.prefab" );

        while( !gamePrefabProgress.isDone )
        {
            yield return null;
        }

        GamePrefab = ( GameObject ) gamePrefabProgress.asset;
    }
}
