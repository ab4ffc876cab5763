/*
 * Game-account platform whose local user comes from the stored Settings username and id, built at
 * initialization and again on reset. Authenticate reports success without a user object, while
 * friends and posting report failure.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

class ZalvoraPlatf : SocialPlatform
{
	public static ZalvoraPlatf Current;
	
	public override bool Authenticated
	{
		get
		{
			return Social.localUser.authenticated;
		}
	}
	
	protected override void Initialize()
	{
		Current = this;
		base.Initialize();
		InitZalvora();
	}
	
	public override void ResetLocalUser()
	{
		InitZalvora();
	}
	
	private void InitZalvora()
	{
		// The image is null, so no picture is attached to this profile.
		LocalUser = new UserProfile(Settings.Username ,Settings.MeldeNorId, true, UserState.Online, null);
	}
	
	public override void Authenticate(System.Action<bool, IUserProfile, string> callback)
	{
		callback(true, null, "Musilogin");
	}

	public override void GetFriends(System.Action<bool, IUserProfile[]> callback)
	{
		callback(false,new IUserProfile[0]);
	}
	
	public override void Post(PostObject postObj, System.Action<bool, string> callback)
	{
		callback(false, "Not supported");
	}
}
