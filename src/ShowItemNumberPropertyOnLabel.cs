/*
 * Writes one numeric property of a store Item into a UILabel once at Start, as an int or a float,
 * optionally inside a localized format string, and deactivates itself while the item is an addon
 * the player owns.
 */
using UnityEngine;

public class ShowItemNumberPropertyOnLabel : MonoBehaviour
{
    [SerializeField]
    Item StoreItem;

    [SerializeField]
    UILabel Label;

    [SerializeField]
    ValueRepresentation ShowAs;

    [SerializeField]
    ItemProperty InfoToShow;

    [SerializeField]
    string LocalizationKey = string.Empty;

    private void Start()
    {
        float valueToShow = 0;
        switch ( InfoToShow )
        {
            case ItemProperty.ItemParam:
                valueToShow = StoreItem.ItemParam;
                break;
            case ItemProperty.InitialAmmoBonus:
                valueToShow = StoreItem.AmmoBonusOnPurchase;
                break;
        }

        string result = string.Empty;
        switch ( ShowAs )
        {
            case ValueRepresentation.Int:
                // Int truncates, e.g. 2.7 shows as "2"; Float uses float.ToString with the current
                // culture.
                result = ( (int)valueToShow ).ToString();
                break;
            case ValueRepresentation.Float:
                result = valueToShow.ToString();
                break;
        }

        if ( string.IsNullOrEmpty( LocalizationKey ) )
        {
            Label.text = result;
        }
        else
        {
            string localized = Localization.Get( LocalizationKey );
            // A blank translation, or one equal to the key itself, is treated as missing and the
            // bare number is shown.
            if ( string.IsNullOrEmpty( localized ) || localized.Equals( LocalizationKey ) )
            {
                Label.text = result;
            }
            else
            {
                // The translation supplies the layout with {0} for the number, e.g. "+{0} ammo"
                // with 50 gives "+50 ammo".
                Label.text = string.Format( Localization.Get( LocalizationKey ), result );
            }
        }
    }

    void Update()
    {
        // Rechecked every frame, so a purchase after Start still hides it; once inactive, Update
        // no longer runs.
        if ( StoreItem.Category == AssetCategory.Addon && StoreItem.PlayerHas )
            gameObject.SetActive( false );
    }

    [System.Serializable]
    enum ValueRepresentation
    {
        Int,
        Float
    }

    [System.Serializable]
    enum ItemProperty
    {
        ItemParam,
        InitialAmmoBonus,
    }
}
