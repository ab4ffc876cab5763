/*
 * Implements the platform on Unity's Social API, reading authentication state straight from
 * Social.localUser. Authentication and friend loading are shared among concurrent callers through
 * one-shot event handlers, so only the first caller starts the underlying request and its
 * completion answers everyone waiting. Posting reports Not supported.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

class GameCenterPlatf : SocialPlatform
{
	/// <summary>
	/// Reads the Social API directly rather than keeping a separate flag.
	/// </summary>
	public override bool Authenticated
	{
		get
		{
			return Social.localUser.authenticated;
		}
	}
	
	/// <summary>
	/// A cached user is returned at once. Otherwise the callback waits on OnGotUser, and the
	/// authentication callback raises both the auth result and the user result, using the text
	/// Error on failure.
	/// </summary>
	public override void Authenticate(System.Action<bool, IUserProfile, string> callback)
	{
		if (IsLocalUserAvailable)
		{
			if (callback != null)
				callback(UserResult.Success, UserResult.User, UserResult.Error);
			return;
		}
		
		SocialPlatform.UserEventHandler handler = default(SocialPlatform.UserEventHandler);
		
		handler = result =>
		{
			if (callback != null)
				callback(result.Success, result.User, result.Error);
			OnGotUser -= handler;
		};
		
		OnGotUser += handler;
		
		// Later callers only subscribe; the first call's completion answers all of them.
		if (IsAuthenticating)
			return;
		
		IsAuthenticating = true;
		IsDownloadingLocalUser = true;
		Social.localUser.Authenticate(success =>
		{
			RequestResult authResult = new RequestResult(success, success ? string.Empty : "Error");
			RaiseOnAuthenticated(authResult);
			RaiseOnGotUser(new UserLoadingResult(authResult, Social.localUser));
		});
	}
	
	public override void GetFriends(System.Action<bool, IUserProfile[]> callback)
	{
		if (Authenticated)
		{
			if (FriendsListAvailable)
			{
				callback(FriendsResult.Success, FriendsResult.Friends);
				return;
			}
			
			SocialPlatform.FriendsEventHandler handler = default(SocialPlatform.FriendsEventHandler);
			
			handler = result =>
			{
				callback(result.Success, result.Friends);
				OnGotFriends -= handler;
			};
			
			OnGotFriends += handler;

			// The flag is cleared only after RaiseOnGotFriends, so callers arriving during the
			// download subscribe instead of starting a second LoadFriends.
			if (!IsDownloadingFriendList)
			{
				IsDownloadingFriendList = true;
				Social.localUser.LoadFriends(success =>
				{
					FriendsLoadingResult result = new FriendsLoadingResult(success, success ? string.Empty : "Error",
					                                                       success ? Social.localUser.friends : null);
					RaiseOnGotFriends(result);
					IsDownloadingFriendList = false;
				});
			}
		}
		else 
		{
			// When logged out, waits for the login outcome and then retries. Authenticate(null)
			// starts login without adding a callback of its own.
			SocialPlatform.AuthEventHandler authCallback = default(SocialPlatform.AuthEventHandler);
            
			authCallback = result =>
			{
				if (!result.Success)
					callback(false, null);
				else
					this.GetFriends(callback);
                
				OnAuthenticateFinished -= authCallback;
			};
            
			OnAuthenticateFinished += authCallback;

			if (!IsAuthenticating)
				Authenticate(null);
		}
	}
	
	public override void Post(PostObject postObj, System.Action<bool, string> callback)
	{
		callback(false, "Not supported");
	}
}
