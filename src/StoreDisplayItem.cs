using UnityEngine;

/// <summary>
/// Representation of a store item in the view
/// </summary>
class StoreDisplayItem : MonoBehaviour
{

    /// <summary>
    /// The Item this entry stands for in the store view.
    /// </summary>
    public Item DisplayedItem;
    /// <summary>
    /// The displayed item game object
    /// </summary>
    public GameObject DisplayedItemGameObject;
    /// <summary>
    /// The parent container
    /// </summary>
    public GameObject ParentContainer;
}
