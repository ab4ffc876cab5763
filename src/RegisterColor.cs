/*
 * On Start, builds a three-color MaterialColor from Color1, Color2 and Color3 and registers it
 * with GameColorManager under ColorName.
 */
using UnityEngine;

public class RegisterColor : MonoBehaviour
{
    public Color32 Color1;
    public Color32 Color2;
    public Color32 Color3;
    public string ColorName;

    void Start()
    {
        GameColorManager.Current.AddColor(ColorName, new MaterialColor(new Color32[] { Color1, Color2, Color3 }));
    }
}
