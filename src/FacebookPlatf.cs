/*
 * Connects the game to Facebook through the Facebook SDK. It initialises the SDK, logs in, loads
 * the player's profile and friends along with their pictures, and publishes a custom Open Graph
 * story. Authenticate first pings the Facebook site for up to ten seconds. AuthenticateE then
 * moves through three states: SDK not initialised, not logged in, and logged in without a loaded
 * user. At each step it parks the caller's callback on a self-removing handler for
 * OnInitCompleted, OnAuthenticateFinished or OnGotUser before it starts the next asynchronous
 * step. One Graph request returns the profile and the friends together, and two coroutines split
 * its JSON into LocalUser and the friends list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

using Facebook.MiniJSON;
using Facebook;

class FacebookPlatf : SocialPlatform
{
	/// <summary>
	/// Set in Initialize so other code can reach the live instance; a later instance overwrites it.
	/// </summary>
	public static FacebookPlatf Current;
	
	#region Constants
	
	/// <summary>
	/// Requested picture size in pixels. myQuery embeds both values, and each placeholder Texture2D
	/// starts at 200 by 200 until a download fills it.
	/// </summary>
	private const int pictureHeight = 200;
	private const int pictureWidth = 200;
	private const string PostStoreLink = "https://play.google.com/store/apps/details?id=com.example.zalvora";
	private const string PostImageURL = "http://cdn.example/images/fb_app_icon_1024x1024.png";
	/// <summary>
	/// Endpoint for creating the track object in PostInner. That request goes through WWW directly
	/// instead of FB.API.
	/// </summary>
	private const string PostGraphRequest = "https://graph.facebook.com/v2.3/me/objects/zalvoragame:track";
    
	#endregion
	
    #region Private Variables
    
    /// <summary>
    /// Holds the one-shot handlers registered by AuthenticateE. It is raised near the end of
    /// InitCompleted, both after a normal init and when LoginFailed forces completion.
    /// </summary>
    private event System.Action OnInitCompleted;
    
    /// <summary>
    /// Guards InitFB against a second FB.Init while one is pending; InitCompleted clears it.
    /// </summary>
    private bool IsInitializing;
	private bool _InitFailed;
	/// <summary>
	/// Set by LoginFailed so the next AuthenticateE reports failure instead of waiting on init
	/// again. The setter also logs every change through Utils.Printf.
	/// </summary>
	private bool InitFailed 
	{
		get { return _InitFailed; }
		set { Utils.Printf(value); _InitFailed = value; }
	}
	
	private Coroutine PostCoroutine;
	
	/// <summary>
	/// A single Graph query for the user's name, id and picture plus each friend's id, name and
	/// picture. With the constants it reads
	/// /me?fields=name,id,picture.height(200).width(200),friends.fields(id,name,picture.height(200).width(200)).
	/// </summary>
	private string myQuery = "/me?fields=name,id,picture.height(" + pictureHeight
		                   + ").width(" + pictureWidth
		                   + "),friends.fields(id,name,picture.height(" + pictureHeight
		                   + ").width(" + pictureWidth + "))";
    
    #endregion
	
	/// <summary>
	/// Publishes the instance before base.Initialize runs, then starts the SDK init.
	/// </summary>
	protected override void Initialize()
	{
		Current = this;
		base.Initialize();
		InitFB();
	}
	
	/// <summary>
	/// Marks init as failed, resets FB.isInitCalled and destroys the SDK plugin GameObject. It then
	/// runs InitCompleted so handlers waiting on OnInitCompleted are released; they re-enter
	/// Authenticate, find InitFailed set and report failure.
	/// </summary>
	public void LoginFailed()
	{
		InitFailed = true;
		FB.isInitCalled = false;
		UnityEngine.GameObject.Destroy(GameObject.Find("UnityFacebookSDKPlugin"));
		InitCompleted();
	}
	
	#region Override Methods
	
	/// <summary>
	/// SDK init callback, also reached through LoginFailed. IsInitializing is cleared before
	/// OnInitCompleted fires, so a handler that re-enters Authenticate can call InitFB again if
	/// init is still missing.
	/// </summary>
	private void InitCompleted()
	{
		if (FB.IsLoggedIn)
			RaiseOnAuthenticated(new RequestResult(true));
		
		IsInitializing = false;
		
		if (OnInitCompleted != null)
			OnInitCompleted();
		
		if (FB.IsInitialized)
			FB.ActivateApp();
	}
	
	/// <summary>
	/// Repeated calls while initialising are ignored, because completion always arrives through
	/// InitCompleted.
	/// </summary>
	private void InitFB()
	{
		if (IsInitializing)
			return;
			
		IsInitializing = true;
		FB.Init(InitCompleted);
	}
	
	//Login to FB
	private void FBLogin()
	{
		// AuthenticateE and Post check this flag so a second caller waits for this login instead
		// of starting another one.
		IsAuthenticating = true;
		// Requests the profile, publishing and friends permissions in one comma-separated string.
		FB.Login("user_about_me, publish_actions, user_friends", FBLoginCallback);
	}

	//Login Callback
	private void FBLoginCallback(FBResult result)
	{
		// Success comes from FB.IsLoggedIn rather than from the result object; any error text is
		// passed along.
		RaiseOnAuthenticated(new RequestResult(FB.IsLoggedIn, result.Error));
	}
    
    /// <summary>
    /// Returns at once. The callback fires later, after the connectivity check and the remaining
    /// steps.
    /// </summary>
    public override void Authenticate(System.Action<bool, IUserProfile, string> callback)
    {
        Work.Do(PingFacebook(callback), true);
    }
    
    /// <summary>
    /// Polls the request once per frame for up to 10 seconds of Time.time. If the request finished,
    /// even with an HTTP error, authentication proceeds. Otherwise it is disposed and the callback
    /// gets false with no user and no error text.
    /// </summary>
    private IEnumerator PingFacebook(System.Action<bool, IUserProfile, string> callback)
    {
        //Start pinging
        WWW ping = new WWW("https://www.facebook.com");
        
        //Time out ping (optinal)
        float timeOut = 10;
        float startTime = Time.time;
        
        while (!ping.isDone && Time.time <= startTime + timeOut)
        {
            yield return null;
        }

        if (ping.isDone)
            AuthenticateE(callback);
        else
        {
            ping.Dispose();
            InitFailed = false;
            if (callback != null)
                callback(false, null, null);
        }
    }
    
    /// <summary>
    /// Moves one state forward per call. From a cold start the sequence is init, then a fresh
    /// Authenticate with a second ping, then login, then the user fetch.
    /// </summary>
    private void AuthenticateE(System.Action<bool, IUserProfile, string> callback)
    {
        if (!FB.IsInitialized)
        {
			// A failure recorded by LoginFailed is reported once and then cleared, so the next
			// call tries init again.
			if (InitFailed)
			{
				if (callback != null)
					callback(false, null, null);
				InitFailed = false;
				return;
			}
			
            // Assigned null first so the lambda can refer to itself and unsubscribe after one use.
            System.Action initHandler = null;
            initHandler = () =>
            {
                this.Authenticate(callback);
                OnInitCompleted -= initHandler;
            };
            OnInitCompleted += initHandler;
            
            if (!IsInitializing)
                InitFB();
                
            return;
        }
        
        if (!Authenticated)
        {
            // On success the user callback is subscribed before GetUser runs, so an OnGotUser
            // raised right away still reaches it.
            SocialPlatform.AuthEventHandler onAuthFinished = default(SocialPlatform.AuthEventHandler);
            onAuthFinished = (authResult) =>
            {
                if (authResult.Success)
                {
                    SubscribeGetUserCallback(callback);
                    GetUser();
                }
                else
                {
                    if (callback != null)
                        callback(false, null, authResult.Error);
                }
                OnAuthenticateFinished -= onAuthFinished;
            };
            OnAuthenticateFinished += onAuthFinished;
            
            // Concurrent callers all subscribe, but only the first one starts FB.Login.
            if (!IsAuthenticating)
                FBLogin();
        }
        else if (IsLocalUserAvailable)
        {
            // The user is already loaded, so the reply comes from the cached UserResult without a
            // network call.
            if (callback != null)
                callback(UserResult.Success, UserResult.User, UserResult.Error);
        }
        else
        {
            // Logged in but no user yet: join the download in progress or start one.
            SubscribeGetUserCallback(callback);
            
            if (!IsDownloadingLocalUser)
                GetUser();              
        }
    }
    
    /// <summary>
    /// Wraps callback in an OnGotUser handler that runs once and then unsubscribes. A null callback
    /// still subscribes and is removed on the first event.
    /// </summary>
    private void SubscribeGetUserCallback(System.Action<bool, IUserProfile, string> callback)
    {
        SocialPlatform.UserEventHandler handleGotUser = null;
        
        handleGotUser = userResult =>
        {
            if (callback != null)
                callback(userResult.Success, userResult.User, userResult.Error);
            OnGotUser -= handleGotUser;
        };
        
        OnGotUser += handleGotUser;
    }
    
	#region Getting User Methods
	
    /// <summary>
    /// Marks both user and friends as downloading, because one FB.API request returns both. If the
    /// user is already cached, it re-raises UserResult instead.
    /// </summary>
    private void GetUser()
    {
        if (!IsLocalUserAvailable)
        {
            IsDownloadingLocalUser = true;
            IsDownloadingFriendList = true;
            FB.API(myQuery, HttpMethod.GET, FBAPIGetUserCallback);    
        }
        else
        {
            RaiseOnGotUser(UserResult);
        }
    }

    //FBAPI Callback to get user's profile
	private void FBAPIGetUserCallback(FBResult result)
	{
		// On error both events are raised with the failure, so every user and friends waiter is
		// released.
		if (result.Error == null)
        {
            // Both coroutines read the same parsed dictionary and run independently, so OnGotUser
            // and OnGotFriends can fire in either order.
            Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string,object>; 
            
            //Process profile
            StartCoroutine(ProcessFBProfile(dict));
            
            //Process Friends List
            StartCoroutine(ProcessFBFriends(dict));
        }
        else
        {
            RaiseOnGotUser(new UserLoadingResult(false, result.Error, null));
            RaiseOnGotFriends(new FriendsLoadingResult(false, result.Error, null));
		}
	}
	
	//Process FB User data
    private IEnumerator ProcessFBProfile(Dictionary<string, object> result)
	{
		// A missing name or id key throws and ends this coroutine before OnGotUser is raised.
		string userName = (string)result["name"];
		string userID = (string)result["id"];
		
		//Create the local user
		LocalUser = new UserProfile(userName, userID, true, UserState.Online, new Texture2D(pictureWidth, pictureHeight));
		
		// The picture is downloaded into the placeholder texture before OnGotUser fires, so
		// listeners see the loaded image when the download succeeded.
		string pictureURL = GetPictureUrl(result);

        //Wait for image request to finish
        yield return StartCoroutine(GetProfilePic(LocalUser, pictureURL));
		
		RaiseOnGotUser(new UserLoadingResult(true, null, LocalUser));
	}
	
	//Process FB friend data
	private IEnumerator ProcessFBFriends(Dictionary<string, object> result)
	{
		List<object> friendData = new List<object>();
		Dictionary<string, object> friendDict = new Dictionary<string, object>();
		
		//Get friend list
		object friendsDataContainer;
		// Three outcomes: no friends field reports failure, an empty data array succeeds with an
		// empty array, and otherwise each friend is built and their pictures are loaded.
		if (result.TryGetValue("friends", out friendsDataContainer))
		{
			//Resolve JSON for friend list	
			friendData = (List<object>)((Dictionary<string, object>)friendsDataContainer)["data"];
			
			//Load Friends
			if (friendData.Count > 0)
			{
				//Create array to uhold all friends
				IUserProfile[] friends = new IUserProfile[friendData.Count];

                //Store all URLs for the coroutine
                string[] friendsURLs = new string[friendData.Count];

				//For each pull out the relevant data, create the user profile and store it
				for (int i = 0; i < friendData.Count; i++)
				{
					// Each entry needs id, name and picture.data.url. friendsURLs[i] pairs with
					// friends[i] by index.
					friendDict = (Dictionary<string, object>)friendData[i];
					
					string id = (string)friendDict["id"];
					string name = (string)friendDict["name"];
					friendsURLs[i] = GetPictureUrl(friendDict);
					
					UserProfile friendProfile = new UserProfile(name, id, true, UserState.Online, new Texture2D(pictureWidth, pictureHeight));
					friends[i] = friendProfile;
				}
				
				// Every download starts before any is awaited, so they run in parallel. For three
				// friends, three coroutines start this frame, the wait loop yields on each in
				// turn, and OnGotFriends fires once the slowest finishes.
				Coroutine[] imageDownloadCoroutines = new Coroutine[friends.Length];
				//Get all profile images
                for (int i = 0; i < friends.Length; i++)
				{
					imageDownloadCoroutines[i] = StartCoroutine(GetProfilePic(friends[i], friendsURLs[i]));
				}
				
				//Wait for the image loading to finish
				for (int i = 0; i < imageDownloadCoroutines.Length; i++)
				{
					yield return imageDownloadCoroutines[i];
				}
				
				RaiseOnGotFriends(new FriendsLoadingResult(true, null, friends));
			}
			else
			{
				RaiseOnGotFriends(new FriendsLoadingResult(true, null, new IUserProfile[0]));
			}
		}
		else
		{
			RaiseOnGotFriends(new FriendsLoadingResult(false, "Result did not contain a friends field", null));
		}
	}
	
	/// <summary>
	/// Reads the nested picture.data.url shape that the query's picture field returns. If the
	/// picture or data level is missing, the lookup throws.
	/// </summary>
	private string GetPictureUrl(Dictionary<string, object> dict)
	{
		Dictionary<string, object> pic = dict["picture"] as Dictionary<string, object>;
        Dictionary<string, object> data = pic["data"] as Dictionary<string, object>;
        string url = (string) data["url"];
        
        return url;
    }
	
	//Download FB profile pic
	private IEnumerator GetProfilePic(IUserProfile profile, string myPictureUrl)
	{
		if (profile == null)
			throw new ArgumentNullException("Profile cannot be null");

		WWW url = new WWW(myPictureUrl);
		
		yield return url;
		
		if (string.IsNullOrEmpty(url.error))
		{
			if (profile.image == null)
					{
						profile = new UserProfile(profile.userName, profile.id,profile.isFriend,
						                          profile.state,new Texture2D(url.texture.width,url.texture.height));
					}
			url.LoadImageIntoTexture(profile.image);	
		}
	}

	#endregion
	
	/// <summary>
	/// Cases in order: a cached list is returned at once, a download in progress is joined, a
	/// logged-out state authenticates and retries, and otherwise the caller subscribes and GetUser
	/// runs.
	/// </summary>
	public override void GetFriends(System.Action<bool, IUserProfile[]> callback)
    {
        if (FriendsListAvailable)
        {
            if (callback != null)
                callback(true, FriendsResult.Friends);
            return;
        }
        else if (IsDownloadingFriendList)
        {
            SubscribeGetFriendCallback(callback);
            return;
        }
        else if (!Authenticated)
        {
            // Authentication loads user and friends together, so on success GetFriends finds the
            // list or joins its download.
            this.Authenticate((arg1, arg2, arg3) =>
            {
                if (arg1)
                    this.GetFriends(callback);
                else if (callback != null)
                    callback(false, null);
            });  
			return;
        }

        SubscribeGetFriendCallback(callback);
		
		GetUser();

    }
    
    /// <summary>
    /// The same one-shot pattern as SubscribeGetUserCallback, applied to OnGotFriends.
    /// </summary>
    private void SubscribeGetFriendCallback(System.Action<bool, IUserProfile[]> callback)
    {
        SocialPlatform.FriendsEventHandler handler = default(SocialPlatform.FriendsEventHandler);
        handler = (result) =>
        {
            if (callback != null)
                callback(result.Success, result.Friends);
            OnGotFriends -= handler;
        };
        
        OnGotFriends += handler;
    }
    
	/// <summary>
	/// When logged out, the event handler re-posts after a successful login. The Authenticate
	/// callback covers failures that may never reach that event, such as a failed ping.
	/// </summary>
	public override void Post(PostObject postObj, System.Action<bool, string> callback)
	{
        if (!Authenticated)
        {
            SocialPlatform.AuthEventHandler handler = default(SocialPlatform.AuthEventHandler);
            // Shared by both lambdas, so whichever reports first wins and the caller hears only
            // one failure.
            bool handled = false;
            
            handler = result =>
            {
                handled = true;
                if (result.Success)
                    this.Post(postObj, callback);
                else
                    callback(false, "Not authenticated");
                OnAuthenticateFinished -= handler;
            };
            
            // Subscribed before Authenticate, whose login can finish inside the call.
            OnAuthenticateFinished += handler;
            
            if (!IsAuthenticating)
                Authenticate((ok, user, error) =>
                {
                    // Success is left to the event handler, which re-posts.
                    if (ok || handled)
                        return;
                    handled = true;
                    OnAuthenticateFinished -= handler;
                    if (callback != null)
                        callback(false, "Not authenticated");
                });
            
            return;
        }
        
        if (postObj is FBCustomGraphStoryPostObject)
        {
            //Multi-stage post process
            if (PostCoroutine == null)
                StartCoroutine(PostInner((FBCustomGraphStoryPostObject)postObj, callback));
            else
                callback(false, "Post already running");
        }
        else
        {
            //Not implemented
        }
	}
    
    /// <summary>
    /// Two-step post. It creates a private track object with no feed story over a direct WWW POST
    /// and reads its id from the JSON reply. It then posts the play action that references that id
    /// through FB.API, and postHandler reports the final result. Each earlier failure reports to
    /// callback and stops.
    /// </summary>
    private IEnumerator PostInner(FBCustomGraphStoryPostObject postObj, System.Action<bool, string> callback)
    {
        FacebookDelegate postHandler = result =>
        {
            if (callback != null)
                callback(string.IsNullOrEmpty(result.Error), result.Error);
            
            Utils.Printf("Text: {0}",result.Text);
            Utils.Printf("Error: {0}",result.Error);
        };
        
        WWWForm objectCreateForm = new WWWForm();
        // The direct request bypasses FB.API, so the access token is sent as a form field.
        objectCreateForm.AddField("access_token", string.Format("{0}", FB.AccessToken));
        objectCreateForm.AddField("privacy", "{'value':'SELF'}");
        objectCreateForm.AddField("no_feed_story", "true");  
       
        // An empty artist or title becomes Unknown. Embedded double quotes are backslash-escaped
        // in the hand-built JSON, so a title The "Best" is sent as The \"Best\".
        string artistString = string.IsNullOrEmpty(postObj.Artist) ? "Unknown" : postObj.Artist;
        string titleString = string.IsNullOrEmpty(postObj.Title) ? "Unknown" : postObj.Title;
        
        string objectJSON = "{\"og:type\":\"track\",\"image\":\"" + PostImageURL
                          + "\",\"url\":\"" + PostStoreLink
                          + "\",\"title\":\"Zalvora\",\"data\":{\"trackartist\":\"" + artistString.Replace("\"","\\\"")
                          + "\",\"tracktitle\":\"" + titleString.Replace("\"","\\\"") + "\"}}";
        objectCreateForm.AddField("object", objectJSON);

        WWW request = new WWW(PostGraphRequest, objectCreateForm);
        
        yield return request;
        
        Utils.Printf("request.Text: <{0}>",request.text);
        Utils.Printf("request.Error: <{0}>",request.error);

        if (!string.IsNullOrEmpty(request.error))
        {
            callback(false, request.error);
            yield return Work.Halt("FacebookPostInner failed with:" + request.error);
            yield break;
        }
        
        Dictionary<string, object> response = Json.Deserialize(request.text) as Dictionary<string,object>; 
        
        string objectID = null;
        
        // The reply must contain an id; anything else counts as failure.
        if (response.ContainsKey("id"))
        {
            objectID = response["id"].ToString();
        }
        else
        {
            callback(false, "Failed to create object");
            yield break;
        }

        if (postObj != null)
        {
            Dictionary<string, string> openGraphParameters = new Dictionary<string, string>();
            // Every value is sent as a string. track links the play action to the object just
            // created, and privacy here is EVERYONE, unlike the object's SELF.
            openGraphParameters["score"] = postObj.Score.ToString();
            openGraphParameters["name"] = postObj.Name ?? "Unnamed";
            openGraphParameters["position"] = postObj.Position.ToString();
            openGraphParameters["level"] = postObj.Level.ToString();
            openGraphParameters["track"] = objectID;
            openGraphParameters["fb:explicitly_shared"] = "true";
            openGraphParameters["privacy"] = @"{""value"": ""EVERYONE""}";
            
            FB.API("/me/zalvoragame:play", HttpMethod.POST, postHandler, openGraphParameters);
        }
        else
        {
            callback(false,"Invalid argument");
        }
        
		yield break;
    }
    
    /// <summary>
    /// If a login is pending, cleanup and FB.Logout wait for its outcome instead of running before
    /// it. Otherwise they run at once.
    /// </summary>
    public override void Logout()
    {
        if (IsAuthenticating)
        {
            SocialPlatform.AuthEventHandler myDelegate = default(SocialPlatform.AuthEventHandler);
            myDelegate = result =>
            {
                CleanUp();
                FB.Logout();
                OnAuthenticateFinished -= myDelegate;
            };
            OnAuthenticateFinished += myDelegate;
        }
        else
        {  
            CleanUp();
            FB.Logout();
        }
    }
	
	#endregion
}
