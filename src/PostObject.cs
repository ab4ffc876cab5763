/// <summary>
/// Payloads for posting to a social platform. The base holds a Message; the feed post adds link,
/// picture, action and reference strings plus an optional properties dictionary. The iTunes-link
/// variant fills only the link, link name and link description, and the score post carries game and
/// song details. All setters are protected, so values come from the constructors unless a subclass
/// sets them.
/// </summary>
abstract class PostObject
{
	/// <summary>
	/// Sets the message.
	/// </summary>
	public PostObject(string message)
	{
		Message = message;
	}

	/// <summary>
	/// The message of the post.
	/// </summary>
	public string Message { get; protected set; }
}

class FBPostObjectFeed : PostObject
{

	/// <summary>
	/// Backing fields start empty, and the constructor then overwrites each one from its
	/// parameters, which also default to empty.
	/// </summary>
	private string _toId = string.Empty;
	private string _link = string.Empty;
	private string _linkName = string.Empty;
	private string _linkCaption = string.Empty;
	private string _linkDescription = string.Empty;
	private string _picture = string.Empty;
	private string _mediaSource = string.Empty;
	private string _actionName = string.Empty;
	private string _actionLink = string.Empty;
	private string _reference = string.Empty;
	/// <summary>
	/// Stays null unless a dictionary is passed; each key maps to an array of values.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, string[]> _properties = null;
	/// <summary>
	/// FacebookPostFeed with default values.
	/// </summary>
	public FBPostObjectFeed(string toId = "",
								 string link = "",
								 string linkName = "",
								 string linkCaption = "",
								 string linkDescription = "",
								 string picture = "",
								 string mediaSource = "",
								 string actionName = "",
								 string actionLink = "",
								 string reference = "",
								 System.Collections.Generic.Dictionary<string, string[]> properties = null)
		: base(null)
	{
		// The base receives null, so a feed post's Message is null unless a subclass sets it.
		ToId = toId;
		Link = link;
		LinkName = linkName;
		LinkCaption = linkCaption;
		LinkDescription = linkDescription;
		Picture = picture;
		MediaSource = mediaSource;
		ActionName = actionName;
		ActionLink = actionLink;
		Reference = reference;
		// Keeps the caller's dictionary reference, so later changes the caller makes to it show
		// through this property.
		Properties = properties;
	}

	/// <summary>
	/// Each property below is readable anywhere but settable only inside this class hierarchy.
	/// </summary>
	public string ToId
	{
		get { return _toId; }
		protected set { _toId = value; }
	}
	public string Link
	{
		get { return _link; }
		protected set { _link = value; }
	}
	public string LinkName
	{
		get { return _linkName; }
		protected set { _linkName = value; }
	}
	public string LinkCaption
	{
		get { return _linkCaption; }
		protected set { _linkCaption = value; }
	}
	public string LinkDescription
	{
		get { return _linkDescription; }
		protected set { _linkDescription = value; }
	}
	public string Picture
	{
		get { return _picture; }
		protected set { _picture = value; }
	}
	public string MediaSource
	{
		get { return _mediaSource; }
		protected set { _mediaSource = value; }
	}
	public string ActionName
	{
		get { return _actionName; }
		protected set { _actionName = value; }
	}
	public string ActionLink
	{
		get { return _actionLink; }
		protected set { _actionLink = value; }
	}
	public string Reference
	{
		get { return _reference; }
		protected set { _reference = value; }
	}
	public System.Collections.Generic.Dictionary<string, string[]> Properties
	{
		get { return _properties; }
		protected set { _properties = value; }
	}
}

/// <summary>
/// Every other feed field stays empty, and Properties stays null because the base call leaves it at
/// its default.
/// </summary>
class FBPostObjectWithiTunesLink : FBPostObjectFeed
{
	/// <summary>
	/// Make an msg that promotes a specific link, and simply redirects to the iTunes game store.
	/// </summary>
	public FBPostObjectWithiTunesLink(string link, string linkName, string linkDescription)
		: base(string.Empty, link, linkName, string.Empty, linkDescription, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty) { }
}

/// <summary>
/// Its base Message is the empty string, unlike the feed post, whose Message is null.
/// </summary>
class FBCustomGraphStoryPostObject : PostObject
{
	public int Score { get; protected set; }
	public int Position { get; protected set; }
	public string Name { get; protected set; }
	public string Artist { get; protected set; }
	public string Title { get; protected set; }
	public int Level { get; protected set; }

	/// <summary>
	/// Make msg that contains scores.
	/// </summary>
	public FBCustomGraphStoryPostObject(int score, int position, int level, string name, string artist, string title) : base(string.Empty)
	{
		Score = score;
		Position = position;
		Level = level;
		Name = name;
		Artist = artist;
		Title = title;
	}
}
