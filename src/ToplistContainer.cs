/*
 * Shows the highscore toplist for one track as a scrolling list of rows. GetToplist runs a
 * coroutine that asks Cache3 for the easy, normal and hard lists at once, either globally or for
 * the friends list. It keeps them in toplistData and SetDiff hands the chosen one to CurrentList.
 * Row changes are animated: CleanUp slides the old visible rows out in RowInTweenDirection, and
 * TweenRowsIn slides the new rows in from the other side. CollidersLocked stays true until the
 * last incoming row, or the no-result panel, finishes. The static Current points at the live
 * instance between Awake and OnDestroy.
 */
using System;
using System.Collections;

using UnityEngine;

using MusiX.ExternalxLib.Util;
using MeldeNor.kernel;
using Object=UnityEngine.Object;

class ToplistContainer : Util.Container
{
	/// <summary>
	/// Chooses the source GetToplistHelper queries; Friends first gathers a friends list and passes
	/// it to each request.
	/// </summary>
	public enum ToplistType
	{
		Global,
		Friends
	}

	/// <summary>
	/// Row background colours picked by list-index parity in SetRow.
	/// </summary>
	public Color32 Odd;
	public Color32 Even;
	
	public TweenPosition Top;
	public TweenPosition Bottom;
	
	/// <summary>
	/// Used as a sign multiplied by a row sprite's width. With Left (-1), outgoing rows move to x =
	/// -width and incoming rows start at x = +width.
	/// </summary>
	private enum TweenDirection
	{
		Left = -1,
		Right = 1
	}
	
	private ToplistType _sortingtype;
	public ToplistType SortingType{
		get{
			return _sortingtype;
		}
		// Only a real change does anything. It resets the direction to Left and reloads the
		// current track at the difficulty now shown, so current must already be set.
		set{
			if(_sortingtype!=value){
				_sortingtype = value;
				RowInTweenDirection = TweenDirection.Left;
				this.GetToplist(current, (Difficulty)currentDifficulty);
			}
		}
	}
	
	private TweenDirection RowInTweenDirection = TweenDirection.Left;
	
	private HighscoreTrack current;
	public HighscoreTrack CurrentToplistTrack{
		get{
			return current;
		}
	}
	
	public TweenColor[] DiffIndicators;
	private NoResultTween Noresult;
	public NoResultTween NoResultPrefab;

	public UILabel SongIDLabel;
	public UILabel DurationLabel;
	
	/// <summary>
	/// One array per difficulty, indexed by (int)Difficulty; Awake and ResetFields create the three
	/// slots.
	/// </summary>
	private Highscore2[][] toplistData;
	public Highscore2[][] CurrentToplistData{
		get{ 
			return toplistData;
		}
	}
	
	/// <summary>
	/// Index into both DiffIndicators and toplistData, so it must stay below the length of each.
	/// </summary>
	public int currentDifficulty;
	
	public ToplistFilter Friends;
	public ToplistFilter Global;
	public ToplistScreen Toplistscreen;

	public static ToplistContainer Current;
	
	public void Awake()
	{
		Current = this;
		toplistData = new Highscore2[3][];
	}
	
	public void OnDestroy()
	{
		Current = null;
	}

	/// <summary>
	/// After the base placement, list index 0 gets Even and index 1 gets Odd. The local player's
	/// row also gets a fixed highlight background.
	/// </summary>
	protected override void SetRow(int Rowindex, int ListIndex, Vector3 Position)
	{
		base.SetRow(Rowindex,ListIndex,Position);
		Rows[Rowindex].thisSprite.color = (ListIndex % 2==0 ? Even : Odd);

		if( ((HighscoreToplistRowScript)Rows[Rowindex]).PlayerId == MusiLocalUser.LocalUser.id){
			((HighscoreToplistRowScript)Rows[Rowindex]).Background.color = new Color32(221, 181, 28, 255);
		}
	}

	/// <summary>
	/// Left empty, so this container builds no placeholder.
	/// </summary>
	protected override void _PreparePlaceHolder()
	{

	}
	
	protected override void Fill ()
	{
		// Hides any no-result panel and locks input before the old rows are animated away.
		PlayNoResult(false);
		CollidersLocked = true;
		
		CleanUp();
		
		if(Rows != null){
			
			for(int i=0; i<Rows.Length;i++)
			{
				if(Rows[i] != null)
				{
					Object.Destroy(Rows[i].gameObject);
				}
			}
		}
		
		// With nothing to show, scrolling is frozen by a zero custom movement, and TweenRowsIn
		// then brings in the no-result panel.
		if (_currentList == null || _currentList.Count == 0) {
			
			ScrollView.movement = UIScrollView.Movement.Custom;
			ScrollView.customMovement = Vector2.zero;
			
			Rows = null;
			TweenRowsIn();
			
			return;
		}
		
		ScrollView.movement = GridStyle == ItemStyle.FixedPosition ? UIScrollView.Movement.Horizontal : UIScrollView.Movement.Vertical;

		// Builds at most RowsLength rows. For example, 7 entries with a RowsLength of 12 give 7
		// rows, while 30 entries give 12.
		if (_currentList.Count < RowsLength) {
			
			Rows = new RowScript[_currentList.Count];	
			
		} else {
			
			Rows=new RowScript[RowsLength];
		}
		
		for (int i = 0; i<Rows.Length; i++) {
			
			RowScript rs = Prefab;
			
			Transform p = Grid.transform;
			
			// Each new row is created under the grid and named by its index; SetRow(i, i, ...)
			// makes row i show list entry i.
			rs = Utils.InstantiateScript<RowScript>(Prefab, default(Vector3), default(Quaternion), null, p, default(Vector3));
			rs.gameObject.SetActive(true);
			
			Rows[i]=rs;
			rs.name = i.ToString();
			
			SetRow(i, i, GetPositionForIndex(i));	
			
			rs.transform.parent = Grid.transform;
			rs.transform.localScale= Vector3.one;
		}
		
		TweenRowsIn();
	}
	
	/// <summary>
	/// With toCenter, spawns a new panel under the grid's grandparent and plays clip 0 (Left) or 3
	/// (Right) with Action. Otherwise it plays clip 1 or 2 on the existing panel, then runs Action
	/// and destroys the parent of the finishing tweener's object.
	/// </summary>
	private void PlayNoResult(bool toCenter, EventDelegate.Callback Action=null)
	{
		if(toCenter){
			
			Noresult = Utils.InstantiateScript<NoResultTween>(NoResultPrefab, Vector3.zero, Quaternion.identity, "NoResult", Grid.transform.parent.transform.parent, new Vector3(1,1,1));
			int dir = RowInTweenDirection == TweenDirection.Left ? 0 : 3;
			
			Noresult.Play(dir, Action);
			
		} else {
			
			if(Noresult==null){
				return;
			}
			
			if(RowInTweenDirection == TweenDirection.Left){
				
				Noresult.Play(1, () =>{										   
				                  if (Action!=null) {
				                      Action();
				                  }										   
				                  Destroy(UITweener.current.gameObject.transform.parent.gameObject);
				});	
				
			} else { 
				
				Noresult.Play(2, () =>{
				                  if (Action!=null) {
				                      Action();
				                  }										   
				                  Destroy(UITweener.current.gameObject.transform.parent.gameObject);
				});	
			}
		}
	}

	/// <summary>
	/// Only the first MaxVisibleRows rows are animated out. Each moves to x = direction times its
	/// width, with a delay of 0.05 s per index (row 3 waits 0.15 s). Any rows beyond that are
	/// destroyed at once. Rows ends up null so later code never touches the rows that are still
	/// leaving.
	/// </summary>
	private void CleanUp()
	{
		if(Rows==null || Rows.Length==0){
			return;
		}
		
		int count = Math.Min(Rows.Length,MaxVisibleRows);
		
		for(int i=0; i<count;i++)
		{	
			if(Rows[i]==null){
				continue;
			}
			
			TweenPosition tp = ((HighscoreToplistRowScript)Rows[i]).Tween;
			tp.from = tp.transform.localPosition;			
			
			tp.to =  Rows[i].gameObject.transform.localPosition;
			tp.to.x = (int)RowInTweenDirection * Rows[i].thisSprite.width;
			
			tp.delay = i * 0.05f;
			tp.ResetToBeginning();
			tp.Play(true);

			// Added as a one-shot, so each leaving row destroys the object carrying its own tween
			// when it arrives.
			EventDelegate.Add(tp.onFinished,()=>Object.Destroy(UITweener.current.gameObject),true);

			Rows[i] = null;
		}
		for(int j=count; j<Rows.Length; j++)
		{
			if(Rows[j]!=null){
				Object.Destroy(Rows[j].gameObject);
			}
		}
		Rows = null;
	}
	
	private void TweenRowsIn()
	{
		// An empty list shows the centred no-result panel, whose finish calls HandleFill to unlock
		// input.
		if(CurrentList == null || CurrentList.Count == 0){
			
			PlayNoResult(true, HandleFill);
			
			Rows = null;			
			return;
		}
		
		int count = Math.Min(Rows.Length, MaxVisibleRows);
		int i = 0;
		
		for (i = 0; i<count; i++) {
			
			TweenPosition tp = ((HighscoreToplistRowScript)Rows[i]).Tween;
			
			tp.from = Rows[i].transform.localPosition;
			// Incoming rows start on the side opposite the outgoing ones. Sample(0) places them
			// there at once, so they don't show at their final spot during their delay.
			tp.from.x = -1 * (int)RowInTweenDirection * Rows[i].thisSprite.width;
			
			tp.to = tp.from;
			tp.to.x = 0;
			
			tp.delay = i * 0.05f;
			tp.Sample(0,false);
			tp.Play(true);
		}
		// After the loop, i is count - 1: the row with the largest delay, whose finish unlocks
		// input through HandleFill.
		i--;				
		EventDelegate.Add(((HighscoreToplistRowScript)Rows[i]).Tween.onFinished,HandleFill);
	}
	
	private void HandleFill()
	{
		CollidersLocked = false;
	}
	
	/// <summary>
	/// Acts when the difficulty changes or allowPass is set. Moving to a lower difficulty slides
	/// rows Right, so going from 2 to 0 gives Right, and anything else gives Left. The old
	/// indicator plays back, the new one plays forward, and the cached list for that difficulty is
	/// assigned. With no change, the call only unlocks input.
	/// </summary>
	public void SetDiff(int diff, bool allowPass=false)
	{
		if(diff != currentDifficulty || allowPass){
			
			if(diff<currentDifficulty){
				RowInTweenDirection = TweenDirection.Right;
			}
			else{
				RowInTweenDirection = TweenDirection.Left;
			}
			
			DiffIndicators[currentDifficulty].Play(false);
			currentDifficulty = diff;
			DiffIndicators[currentDifficulty].Play(true);
			
			CurrentList = toplistData[currentDifficulty];
			return;
		}
		CollidersLocked=false;
	}
	
	/// <summary>
	/// Always passes allowPass, so the list is reassigned even at the same difficulty, as it must
	/// be after new data arrives.
	/// </summary>
	public void SetDiff(Difficulty diff)
	{
		SetDiff((int)diff,true);
	}
	
	public void GetToplist(HighscoreTrack ht, bool update=false)
	{
		// Without an explicit difficulty, the toplist opens at the track's BestDifficulty.
		this.GetToplist(ht,ht.BestDifficulty,update);
	}
	
	public void GetToplist(HighscoreTrack ht, Difficulty diff, bool update=false)
	{
		current = ht;
		Work.Do(GetToplistHelper(diff,update),true);
	}

	/// <summary>
	/// First updates the labels and slides the old rows out. In Friends mode it waits on
	/// Cache3.GetFriends with the loading indicator shown and halts with an error if that fails.
	/// Otherwise it builds the friends list from the cache plus the local user, or from
	/// HighscoresScreen.Current's FriendsList when that screen exists.
	/// </summary>
	private IEnumerator GetToplistHelper(Difficulty diff, bool update=false)
	{
		
  		Utils.Printf("Diff: {0}", diff);
		
		SongIDLabel.text = string.Format("{0} - {1}",current.Artist,current.Title);
		DurationLabel.text = Utils.GetPrintedDuration(current.Duration);
		
		CleanUp();
		
		UnityEngine.SocialPlatforms.IUserProfile[] friends = null;
		UnityEngine.SocialPlatforms.IUserProfile user = current.Player;

		if(SortingType == ToplistType.Friends)
		{
			var friendswork = Cache3.GetFriends();
			if(friendswork.Status == WorkStatus.Running || friendswork.Status == WorkStatus.Created){
				
				Toplistscreen.ToplistLoading.Show();
				Toplistscreen.ToplistLoading.Play(true);
				
				yield return friendswork;
			}

			if(friendswork.Status == WorkStatus.RanToCompletion)
			{
				Toplistscreen.ToplistLoading.Hide();

				if(HighscoresScreen.Current == null)
				{
					friends = LinqHack.LinqUtils.ToArray(LinqHack.LinqUtils.Combine<UnityEngine.SocialPlatforms.IUserProfile>(Cache3.GetFriends().Result, new UnityEngine.SocialPlatforms.IUserProfile[] { Cache3.GetLocalUser().Result }));
				}
				else
				{
					friends = LinqHack.LinqUtils.ToArray(HighscoresScreen.Current.FriendsList);
				}
			}
			else
			{
				Toplistscreen.ToplistLoading.ShowError();
				yield return Work.Halt("Error while loading friends");
			}
		}

		// For a track whose player is HotlistUser, the queries use the local user instead.
		if(current.Player == MusiLocalUser.HotlistUser){
			user = MusiLocalUser.LocalUser;
		}

		Work<Highscore2[]> _easy;
		Work<Highscore2[]> _medium;
		Work<Highscore2[]> _hard;
		

		// All three difficulties are requested together, so SetDiff can switch between them from
		// toplistData without fetching again. With update, each request is wrapped in
		// Cache3.Update.
		switch(SortingType)
		{
		case ToplistType.Global:
			if(!update)
			{
				_easy	= Cache3.GetHighscoresGlobal(current, Difficulty.Easy, user, CacheFlushCase.Menu, 10, 10);
				_medium	= Cache3.GetHighscoresGlobal(current, Difficulty.Normal, user, CacheFlushCase.Menu, 10, 10);
				_hard	= Cache3.GetHighscoresGlobal(current, Difficulty.Hard, user, CacheFlushCase.Menu, 10, 10);
			}
			else
			{
				_easy	= Cache3.Update( () => Cache3.GetHighscoresGlobal(current, Difficulty.Easy, user, CacheFlushCase.Menu, 10, 10) );
				_medium	= Cache3.Update( () =>Cache3.GetHighscoresGlobal(current, Difficulty.Normal, user, CacheFlushCase.Menu, 10, 10) );
				_hard	= Cache3.Update( () =>Cache3.GetHighscoresGlobal(current, Difficulty.Hard, user, CacheFlushCase.Menu, 10, 10) );
			}
			
			break;
			
		case ToplistType.Friends:
			if(!update)
			{
				_easy	= Cache3.GetHighscoresForFriends(current, Difficulty.Easy, CacheFlushCase.Menu, friends);
				_medium	= Cache3.GetHighscoresForFriends(current, Difficulty.Normal, CacheFlushCase.Menu, friends);
				_hard	= Cache3.GetHighscoresForFriends(current, Difficulty.Hard, CacheFlushCase.Menu, friends);
			}
			else
			{
				_easy	= Cache3.Update( () => Cache3.GetHighscoresForFriends(current, Difficulty.Easy, CacheFlushCase.Menu, friends) );
				_medium	= Cache3.Update( () => Cache3.GetHighscoresForFriends(current, Difficulty.Normal, CacheFlushCase.Menu, friends) );
				_hard	= Cache3.Update( () => Cache3.GetHighscoresForFriends(current, Difficulty.Hard, CacheFlushCase.Menu, friends) );
			}
			break;
		default:
			goto case ToplistType.Global;
		}
		
		// The continuation only logs and shows the loading error on a fault. The loading indicator
		// is shown only if the wait has not already finished.
		Work w = Work.WaitAll(_easy,_medium,_hard).ContinueWith((work) =>{
			
			if(work.IsFaulted)
			{
				Utils.Printf("e.Message:{0}",work.HaltMessage);
				Utils.Printf("EXCEPTION IN WORK.WAITALL(_easy,_medium,_hard):  _easy:{0} \t_medium:{1} \t_hard:{2}", !_easy.IsFaulted, !_medium.IsFaulted, !_hard.IsFaulted);

				
				this.Toplistscreen.ToplistLoading.ShowError();
			}
			
		});
		
		if(!w.IsCompleted){
			this.Toplistscreen.ToplistLoading.Show();
			this.Toplistscreen.ToplistLoading.Play(true);
		}
		
		
		yield return w.Important();

		// Global lists are trimmed around the player before being stored; friends lists are stored
		// as returned.
		if(SortingType == ToplistType.Global){
			
			ManageGlobalToplist(ref _easy, ref _medium, ref _hard);
			
		}

		toplistData[(int)Difficulty.Easy] = _easy.Result;
		toplistData[(int)Difficulty.Normal] = _medium.Result;
		toplistData[(int)Difficulty.Hard] = _hard.Result;
		
		// Shows the requested difficulty through the allowPass overload, so it is shown even when
		// it matches the one already displayed.
		this.SetDiff(diff);
		
		this.Toplistscreen.ToplistLoading.Hide();
	}	

	private void ManageGlobalToplist(ref Work<Highscore2[]> e,ref Work<Highscore2[]> m, ref Work<Highscore2[]> h)
	{
		GetRelevantGlobalList(ref e);
		GetRelevantGlobalList(ref m);
		GetRelevantGlobalList(ref h);
	}

	/// <summary>
	/// Only completed work with a non-null result is changed. For HotlistUser, or when no entry
	/// matches the profile, the list is cut to its first 10 entries, and lists of 10 or fewer stay
	/// as they are. Otherwise the profile is attached to its own entry. If that entry's index is 4
	/// or less, the first 10 entries are kept. Later, up to 5 entries after it are taken, then
	/// entries from it downward until there are 11. Example: 20 entries with the player at 8 give
	/// indices 9 to 13, then 8 down to 3. The result is sorted by Position.
	/// </summary>
	private void GetRelevantGlobalList(ref Work<Highscore2[]> w){
		
		// Orders entries by ascending Position.
		Comparison<Highscore2> c= delegate (Highscore2 x, Highscore2 y)
		{
			return x.Position.CompareTo(y.Position);
		};

		if(w.Status == WorkStatus.RanToCompletion)
		{
			if(w.Result==null)
			{
				return;
			}

			if(ToplistScreen.Current.Profile.id == MusiLocalUser.HotlistUser.id)
			{
				var res = w.Result;
				Array.Resize(ref res,Math.Min(10,res.Length));
				w.Result = res;
				return;

			}	
			
			if(w.Result.Length <= 10)
			{
				return;
			}

			int i;
			bool foundme = false;
			
			for(i=0; i< w.Result.Length;i++)
			{
				if(w.Result[i] != null && w.Result[i].PlayerId == ToplistScreen.Current.Profile.id){
					UnityEngine.SocialPlatforms.IUserProfile p = ToplistScreen.Current.Profile;
					
					w.Result[i].Player = p;
					foundme=true;
					break;
				}
			}

			if(foundme)
			{
				int rowCount=0;

				var myModList = new System.Collections.Generic.List<Highscore2>();

				if(i <= 4)
				{
					for(int f=0; f<Math.Min(w.Result.Length, 10); f++)
					{
						myModList.Add(w.Result[f]);
					}
                    myModList.Sort(c);
                    w.Result = myModList.ToArray();
				}	
				else
				{
					Utils.Printf("Math.Min( {0} + 5, {1} - 1): {2}",i, w.Result.Length, Math.Min(i+6,w.Result.Length-1));
					
					for(int f=i+1; f<Math.Min(i+6,w.Result.Length); f++)
					{
						myModList.Add(w.Result[f]);
						rowCount++;
					}
                    for (; rowCount <= 10; rowCount++)
                    {
						myModList.Add(w.Result[i]);
						i--;
                    }
                    myModList.Sort(c);
                    w.Result = myModList.ToArray();
				}
			}
			else
			{
				var org  = w.Result;
				Array.Resize(ref org,Math.Min(org.Length,10));
				w.Result = org; 
			}
		}
	}
	
	/// <summary>
	/// Requests an interstitial ad, resets the tab to Global, then loads the track at its best
	/// difficulty.
	/// </summary>
	public void Init(HighscoreTrack Track){
        MeldeNor.Advertisement.AdManager.Current.ShowAd(MeldeNor.Advertisement.AdType.Interstitial, 30);
        
        this.ResetSortingType();
        this.GetToplist(Track,false);
	}
	
	/// <summary>
	/// Writes the backing field, not SortingType, so the setter's reload does not also start a
	/// load.
	/// </summary>
	private void ResetSortingType()
	{
		this.Global.Highlight();
		this._sortingtype = ToplistType.Global;
	}
	
	/// <summary>
	/// Unlike CleanUp, destroys rows immediately with no animation. It also drops the no-result
	/// panel, rewinds every difficulty indicator to factor 0, and clears the track and cached data.
	/// </summary>
	public void ResetFields()
	{
		if(Rows != null){
		
		for(int i=0; i<Rows.Length; i++){
			if(Rows[i]!=null && Rows[i].gameObject!=null){
				Destroy(Rows[i].gameObject);
				}
			}
		}
				
	PlayNoResult(false);
		
	for(int i=0;i<DiffIndicators.Length; i++){
	DiffIndicators[i].tweenFactor = 0.0f;
	DiffIndicators[i].Sample(0.0f, false);
	  }
	  
	current = null;
	toplistData = new Highscore2[3][];
	Rows = null;
	}
}
