/*
 * Scene-wide entry point for social features, forwarding every call to whichever platform is
 * assigned to ActivePlatform. With none assigned, the read properties return false or null, and
 * Authenticate, GetFriends and Post report failure through their callbacks. Logout then does
 * nothing. Current points at the most recently awakened instance and is cleared on destroy only
 * while it still refers to this one.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

class SocialConnect : MonoBehaviour
{
    public static SocialConnect Current;
    
    public SocialPlatform Facebook;
    public SocialPlatform GameCenter;
    public SocialPlatform Zalvora;
    public SocialPlatform GooglePlay;
    /// <summary>
    /// Must be assigned from outside; no method here reads the four platform fields above.
    /// </summary>
    public SocialPlatform ActivePlatform;
    
	void Awake()
	{
		Current = this;
	}
	
	void OnDestroy()
	{
		// Keeps a newer instance registered when an older one is destroyed.
		if (Current == this)
			Current = null;
	}
	
	public bool Authenticated { get { return HasActivePlatformSelected ? ActivePlatform.Authenticated : false; } }
	
	public bool LocalUserAvailable { get { return HasActivePlatformSelected ? ActivePlatform.IsLocalUserAvailable : false; } }
	public IUserProfile LocalUser { get { return HasActivePlatformSelected ? ActivePlatform.LocalUser : null; } }
	
	public bool FriendListAvailable { get { return HasActivePlatformSelected ? ActivePlatform.FriendsListAvailable : false; } }
	public IUserProfile[] FriendList { get { return HasActivePlatformSelected ? ActivePlatform.FriendsList : null; } }
	
	private bool HasActivePlatformSelected { get { return ActivePlatform != null; } }
	
	public void Authenticate(System.Action<bool, IUserProfile, string> callback)
	{
		if (ActivePlatform != null)
		{
			ActivePlatform.Authenticate(callback);
            return;
		}
        else
        {
            callback(false, null, "No active platform found");
        }
	}
    
    public void GetFriends(System.Action<bool, IUserProfile[]> callback)
    {
		if (ActivePlatform != null)
		{
			ActivePlatform.GetFriends(callback);
            return;
        }
        else
        {
            callback(false, null);
        }
    }
    
    public void Post(PostObject postObj, System.Action<bool, string> callback)
    {
    	if (ActivePlatform != null)
		{
			ActivePlatform.Post(postObj, callback);
            return;
        }
        else
        {
            callback(false, "No active platform found");
        }
    }
    
    public void Logout()
    {
        if (ActivePlatform != null)
            ActivePlatform.Logout();
    }
}
