/*
 * An ammo pack item whose Count comes from ItemParam; after base initialization it files itself
 * under the consumables store category, and it can start or stop a spinning display model.
 */
using System.Collections;
using UnityEngine;

public class AmmoAsset : Item
{

	public static int MaxAmmoCount = 10000;
    [SerializeField]
    RotateObject RotationObject;
	public int Count
	{
		// The cast truncates the float parameter, e.g. 250.9 becomes 250.
		get { return (int)ItemParam; }
	}

    public override IEnumerator Initialize()
    {
        Work w = Work.Do( base.Initialize() );
        yield return w;
        StoreCategory = StoreCategory.Consumables;
    }

    public void SetRotate( bool rotate )
    {
        Debug.Log("Ammo asset SetRotate()");
        if ( RotationObject != null )
        {
            RotationObject.enabled = rotate;
            // Stopping also starts RotateBack without waiting for it; with no RotationObject
            // assigned the whole call does nothing beyond the log.
            if ( !rotate )
                Work.Do( RotationObject.RotateBack() );
        }
    }
}
