/*
 * Shows a tutorial prefab from Resources as a child while the PrefsName preference is false, and
 * destroys itself once it is true, checking in Awake, on each enable and, if ReCheckAfterLogin is
 * set, when the network goes online. While shown it turns off the offline indicator's GoToSettings
 * and turns it back on when destroyed, and it runs the OnEnabled and OnDisabled delegate lists as
 * it is enabled and disabled.
 */
using System.Collections.Generic;
using MeldeNor.Networking;
using UnityEngine;

internal class TutorialObject : MonoBehaviour
{
    public string PrefabPath;
    public string PrefsName;
    public bool ReCheckAfterLogin;
    public OfflineModeSprite LockOfflineIndicator;

    public List<EventDelegate> OnEnabled;
    public List<EventDelegate> OnDisabled;

    System.Action _callback;

    GameObject _loadedObject;

    private void Awake()
    {
        if ( !P31Prefs.getBool( PrefsName, false ) )
        {
            if ( ReCheckAfterLogin )
            {
                // Registers RemoveTutorialObject for the Online status so the preference is read
                // again after going online.
                NetworkController.SubsribeMethod( NetworkStatus.Online, RemoveTutorialObject, true );
            }

            // PrefabPath must name a GameObject under a Resources folder; if Load returns null,
            // Instantiate throws.
            _loadedObject = Instantiate( Resources.Load<GameObject>( PrefabPath ) );
            // Parented keeping its world position, then scale and local position are reset so the
            // prefab sits at this object's origin at unit scale.
            _loadedObject.transform.SetParent( transform, true );
            Utils.SetUniformScale( _loadedObject.transform, 1f );
            Utils.SetLocalPosition( _loadedObject.transform, 0f, 0f, 0f );

            if ( LockOfflineIndicator != null )
            {
                LockOfflineIndicator.GoToSettings = false;
            }
        }
        else
        {
            Destroy( gameObject );
        }
    }

    void OnEnable()
    {
        // Checked again on each enable because the preference can change while disabled; OnEnabled
        // delegates run only when the object is not being destroyed.
        if ( P31Prefs.getBool( PrefsName, false ) )
        {
            Destroy( gameObject );
        }
        else
        {
            EventDelegate.Execute( OnEnabled );
        }
    }

    void OnDisable()
    {
        EventDelegate.Execute( OnDisabled );
    }

    private void RemoveTutorialObject()
    {
        if ( P31Prefs.getBool( PrefsName, false ) )
        {
            _callback = null;
            // Destroys only when the prefab was loaded in Awake.
            if ( _loadedObject != null )
            {
                Destroy( gameObject );
            }
        }
    }

    void OnDestroy()
    {
        if ( _callback != null )
        {
            NetworkController.RemoveMethod( _callback );
        }

        // Restores the GoToSettings value that Awake turned off.
        if ( LockOfflineIndicator != null )
        {
            LockOfflineIndicator.GoToSettings = true;
        }
    }
}
