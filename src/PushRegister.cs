/*
 * Registers the device for push notifications once the network is Online, uploads the returned
 * token, and then removes this component.
 */
using System.Collections;
using MeldeNor.Framework;
using MeldeNor.Networking;
using UnityEngine;

public class PushRegister : MonoBehaviour
{
    public string[] AndroidSenderIDs;

    private void Start()
    {
        // Uses the one-shot overload, so Init runs only the first time the status reaches Online.
        NetworkController.SubsribeMethod( NetworkStatus.Online, Init );
    }

    void OnPushIdLoaded( UM_PushRegistrationResult res )
    {
        // Unsubscribes first so a later push id result is not handled again; on failure the
        // component is removed without uploading.
        SA_Singleton<UM_NotificationController>.instance.OnPushIdLoaded -= OnPushIdLoaded;
        if( res.IsSucceeded )
        {
            Work.Do( UploadToken( res.deviceId ), true );
        }
        else
        {
            Destroy( this );
        }
    }

    void Init()
    {
        SA_Singleton<UM_NotificationController>.instance.OnPushIdLoaded += OnPushIdLoaded;
        SA_Singleton<UM_NotificationController>.instance.RetrieveDevicePushId();
    }

    IEnumerator UploadToken( string token )
    {
        Work upload = WebService.UploadPushToken( token );
        yield return upload;
        Destroy( this );
    }
}
