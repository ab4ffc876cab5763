/*
 * Button that, on press, switches the game to tilt control or to tap control (with or without
 * magneto), then tells its ControlSelectPanel a choice was made.
 */
using UnityEngine;

public class ControlSelectButton : MonoBehaviour
{
    public ControlSelectPanel Reciever;

    public bool Tilt = false;
    public bool Magneto = false;

    public void OnPress( bool pressed )
    {
        // Release calls (pressed false) are ignored. Tilt wins when both flags are set; Magneto is
        // only read for tap control.
        if ( pressed )
        {
            if ( Tilt )
            {
                InGameTools.SetTiltControl();
            }
            else
            {
                InGameTools.SetTapControl( Magneto );
            }
            Reciever.ControlSelected();
        }
    }
}
