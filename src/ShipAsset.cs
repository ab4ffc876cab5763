/*
 * Ship item that sets the Ship store category before running the base Initialize, and can start or
 * stop a spinning display model.
 */
using System.Collections;
using UnityEngine;

public class ShipAsset : IngameAsset
{
    [SerializeField]
    RotateObject RotationObject;

    public override IEnumerator Initialize()
    {
        StoreCategory = StoreCategory.Ship;
        Work baseInitialize = Work.Do( base.Initialize() );
        yield return baseInitialize;
    }

    public void SetRotate( bool rotate )
    {
        if ( RotationObject != null )
        {
            RotationObject.enabled = rotate;
            // Stopping also starts RotateBack without waiting for it; nothing happens if no
            // RotationObject is assigned.
            if ( !rotate )
                Work.Do( RotationObject.RotateBack() );
        }

    }
}
