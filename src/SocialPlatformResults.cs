/*
 * Outcomes of social platform requests. Each outcome has a success flag and an optional error, and
 * the subclasses add the loaded user or friends array. Values are set only in the constructors.
 */
using UnityEngine.SocialPlatforms;

class RequestResult
{
	public RequestResult(bool success, string error = null)
	{
		Success = success;
		Error = error;
	}

	public bool Success { get; private set; }
	public string Error { get; private set; }
}

class UserLoadingResult : RequestResult
{
	public UserLoadingResult(bool success, string error, IUserProfile user) : base(success, error)
	{
		User = user;
	}

	/// <summary>
	/// Copies success and error from an existing result and attaches the user.
	/// </summary>
	public UserLoadingResult(RequestResult result, IUserProfile user) : base(result.Success, result.Error)
	{
		User = user;
	}

	public IUserProfile User { get; private set; }
}

class FriendsLoadingResult : RequestResult
{
	public IUserProfile[] Friends { get; private set; }

	public FriendsLoadingResult(bool success, string error, IUserProfile[] friends) : base(success, error)
	{
		Friends = friends;
	}
}
