/*
 * Receives media player errors forwarded from Java through a Unity proxy, logs both error codes
 * and raises a player error popup.
 */
using UnityEngine;

class AndroidPlayerErrorCallback : AndroidJavaProxy
{
    public AndroidPlayerErrorCallback() : base("com.meldenor.zalvora.ErrorCallback") {


    }

    public void OnMediaPlayerError(int what, int extra)
    {

        Utils.Printf("Android player error! State: {0}, {1}", what, extra);
        PlayerErrorPopupManager.setError("Error", "*PlayerError*");
    }
}
