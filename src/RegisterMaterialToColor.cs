/*
 * On Start, binds MaterialPropertyName on Material to the MaterialColor registered under
 * ColorName, so that color must already be registered.
 */
using UnityEngine;

public class RegisterMaterialToColor : MonoBehaviour {
    public string ColorName;
    public Material Material;
    public string MaterialPropertyName;

    void Start()
    {
        (GameColorManager.Current.NamedColors[ColorName] as MaterialColor).AddMPC(new MatPropContainer(Material, MaterialPropertyName));
    }
}
