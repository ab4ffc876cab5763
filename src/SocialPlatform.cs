using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Base for each social network. Subclasses set the protected flags and call the Raise methods; the
/// base handlers keep the shared state in step.
/// </summary>
abstract class SocialPlatform : MonoBehaviour
{
	/// <summary>
	/// Raised when a RequestResult is complete
	/// </summary>
	public event AuthEventHandler OnAuthenticateFinished;
	/// <summary>
	/// Raised when a UserLoadingResult is complete
	/// </summary>
	public event UserEventHandler OnGotUser;
	/// <summary>
	/// Raised when a FriendsLoadingResult is complete
	/// </summary>
	public event FriendsEventHandler OnGotFriends;

	public delegate void AuthEventHandler(RequestResult result);
	public delegate void UserEventHandler(UserLoadingResult result);
	public delegate void FriendsEventHandler(FriendsLoadingResult result);

	public string Name { get { return _name; } }
	/// <summary>
	/// Player authenticated or not.
	/// </summary>
	public virtual bool Authenticated { get; protected set; }
	/// <summary>
	/// Player authenticating or not.
	/// </summary>
	public bool IsAuthenticating { get; protected set; }

	/// <summary>
	/// LocalUser downloading or not.
	/// </summary>
	public bool IsDownloadingLocalUser { get; protected set; }
	/// <summary>
	/// LocalUser created or not.
	/// </summary>
	public bool IsLocalUserAvailable { get; protected set; }

	/// <summary>
	/// FriendsList downloading or not.
	/// </summary>
	public bool IsDownloadingFriendList { get; protected set; }
	/// <summary>
	/// FriendsList created or not.
	/// </summary>
	public bool FriendsListAvailable { get; protected set; }

	[SerializeField]
	private string _name;
	/// <summary>
	/// The result object of the authentication request.
	/// </summary>
	protected RequestResult AuthResult;
	/// <summary>
	/// The result object of the user loading request.
	/// </summary>
	protected UserLoadingResult UserResult;
	/// <summary>
	/// Returns the logged in user or null.
	/// </summary>
	public IUserProfile LocalUser;
	/// <summary>
	/// The result object of the friends loading request.
	/// </summary>
	protected FriendsLoadingResult FriendsResult;
	/// <summary>
	/// Returns the users friend list or null.
	/// </summary>
	public IUserProfile[] FriendsList;

	/// <summary>
	/// Invokes OnAuthenticateFinished
	/// </summary>
	protected void RaiseOnAuthenticated(RequestResult result)
	{
		// An event with no subscribers is null, so it is checked before invoking.
		if (OnAuthenticateFinished != null)
			OnAuthenticateFinished(result);
	}

	/// <summary>
	/// Subscribed in Awake ahead of outside listeners, so the flags are already updated when they
	/// run.
	/// </summary>
	protected virtual void HandleOnAuthenticateFinished(RequestResult result)
	{
		IsAuthenticating = false;
		Authenticated = result.Success;
	}
	/// <summary>
	/// Invokes OnGotUser
	/// </summary>
	protected void RaiseOnGotUser(UserLoadingResult result)
	{
		if (OnGotUser != null)
			OnGotUser(result);
	}
	protected virtual void HandleOnGotUser(UserLoadingResult result)
	{
		// The result is kept even on failure. LocalUser keeps its previous value then, but
		// IsLocalUserAvailable turns false.
		UserResult = result;
		if (result.Success)
			LocalUser = result.User;
		IsDownloadingLocalUser = false;
		IsLocalUserAvailable = result.Success;
	}

	/// <summary>
	/// Invokes OnGotFriends
	/// </summary>
	protected void RaiseOnGotFriends(FriendsLoadingResult result)
	{
		if (OnGotFriends != null)
			OnGotFriends(result);
	}

	/// <summary>
	/// On failure FriendsList keeps its previous array, so read FriendsListAvailable before using
	/// it.
	/// </summary>
	protected virtual void HandleOnGotFriends(FriendsLoadingResult result)
	{
		FriendsListAvailable = result.Success;
		IsDownloadingFriendList = false;
		FriendsResult = result;
		if (result.Success)
			FriendsList = result.Friends;
	}
	/// <summary>
	/// Deletes LocalUser and its Authentication
	/// </summary>
	public virtual void ResetLocalUser() { }

	protected void Awake()
	{
		// These base handlers are attached before Initialize runs, so a subclass can raise events
		// during setup and still have its state updated.
		OnAuthenticateFinished += HandleOnAuthenticateFinished;
		OnGotUser += HandleOnGotUser;
		OnGotFriends = HandleOnGotFriends;
		Initialize();
	}

	/// <summary>
	/// Sets up the platform object and makes sure that we have everything ready.
	/// </summary>
	protected virtual void Initialize()
	{
		// Every flag starts false and both LocalUser and FriendsList start null. Overrides should
		// call the base method.
		CleanUp();
	}

	/// <summary>
	/// Authenticates the specified SocialPlatform.
	/// </summary>
	public abstract void Authenticate(System.Action<bool, IUserProfile, string> callback);
	/// <summary>
	/// Gets the friendsList for the specified SocialPlatform.
	/// </summary>
	public abstract void GetFriends(System.Action<bool, IUserProfile[]> callback);
	/// <summary>
	/// Deletes the Authentication for the specified SocialPlatform.
	/// </summary>
	public virtual void Logout() 
	{
		// Logout only resets local state; it sends nothing to the network.
		CleanUp();
	}
	/// <summary>
	/// Posts the specified postObject to the specified SocialPlatform.
	/// </summary>
	public abstract void Post(PostObject postObj, System.Action<bool, string> callback);

	/// <summary>
	/// CleanUps this Instance.
	/// </summary>
	public virtual void CleanUp()
	{
		Authenticated = false;
		IsAuthenticating = false;

		IsLocalUserAvailable = false;
		IsDownloadingLocalUser = false;
		LocalUser = null;

		FriendsListAvailable = false;
		IsDownloadingFriendList = false;
		FriendsList = null;
	}
}
