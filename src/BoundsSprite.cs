/*
 * Keeps a UISprite matched to the BoxCollider that NGUITools adds to a target transform. Every
 * frame, including in edit mode, it copies the collider's size into the sprite's scale and its
 * center into the sprite's position.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class BoundsSprite : MonoBehaviour
{

    public Transform Target;
    public UISprite Sprite;
    public BoxCollider Collider;
    // Use this for initialization
    void Start()
    {
        OnEnable();
    }


    void OnEnable()
    {
        if (Sprite == null)
            Sprite = GetComponent<UISprite>();
        if (Target == null)
            Target = transform.parent;
        Sprite.pivot = UIWidget.Pivot.Center;
        NGUITools.AddWidgetCollider(Target.gameObject);
        // The collider can only be fetched after AddWidgetCollider has created it, and Update
        // depends on it.
        Collider = Target.GetComponent<BoxCollider>();

    }

    // Update is called once per frame
    void Update()
    {
        Sprite.transform.localScale = new Vector3(Collider.size.x, Collider.size.y, Collider.size.z);
        Sprite.transform.localPosition = new Vector3(Collider.center.x, Collider.center.y, Collider.center.z);
    }
}
