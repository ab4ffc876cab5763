/*
 * Instantiates the active ship's store prefab as a child with zeroed local position and rotation
 * and unit scale. It then switches that ship's receiver scripts on and off through
 * HandleOnCenterChange as this object is enabled and disabled.
 */
using UnityEngine;

/// <summary>
/// This class instantiates and initializes the Active ship of the player so it can be seen in the StoreScreen.
/// </summary>
public class ChildActiveShip : MonoBehaviour
{
    public bool Rotate = false;
    public Transform ActiveShipTransform;

    void OnDisable()
    {
        ActiveShipTransform.GetComponent<ShipAsset>().HandleOnCenterChange( false );
    }

    /// <summary>
    /// Awake runs before the first OnEnable, so ActiveShipTransform is already set here.
    /// </summary>
    void OnEnable()
    {
        ActiveShipTransform.GetComponent<ShipAsset>().HandleOnCenterChange( true );
    }

    void Awake()
    {
        Transform nested = ( GameObject.Instantiate( AssetManager.ActiveShip.StorePrefab ) as GameObject ).transform;
        nested.parent = transform;
        nested.localPosition = Vector3.zero;
        nested.localEulerAngles = Vector3.zero;
        nested.localScale = Vector3.one;
        ActiveShipTransform = nested;

        if(!Rotate)
        {
            System.Collections.Generic.List<Behaviour> comp = new System.Collections.Generic.List<Behaviour>();
        
            // When Rotate is off, every script whose exact type is RotateObject is dropped from
            // this instance's receiver list, so centering never enables rotation; subclasses of
            // RotateObject are kept.
            foreach(Behaviour script in nested.GetComponent<ShipAsset>().RecieverScripts )
            {
                if(script.GetType() != typeof(RotateObject))
                {
                    comp.Add( script );
                }
            }
            nested.GetComponent<ShipAsset>().RecieverScripts = comp.ToArray();
        }
    }
}
