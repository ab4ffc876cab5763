/*
 * Tracks the app's connection state and notifies subscribers when it changes. Init authenticates
 * the local user through Cache3. On failure, TestNetwork starts a single probe that waits for
 * device reachability and pings a public host and then the game server until both answer. It then
 * retries authentication or sets Online. Subscribers are Actions in one list; the Status setter
 * calls them only on a real change, and a repeated Blocked result calls them directly. The
 * subscription helpers dereference Current, so Awake must run before anything subscribes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MeldeNor.Framework;

namespace MeldeNor.Networking
{
    public class NetworkController : MonoBehaviour
    {
        public static NetworkController Current;

        /// <summary>
        /// Seconds of unscaled time each PingHost attempt waits before it counts as failed.
        /// </summary>
        public int PingTimeout = 5;

        public bool Blocked = false;
        public bool IsLoggedIn = false;
        [SerializeField]
        private NetworkStatus _status;
        public bool SocialAuthFailed = false;

        public bool VersionIncompatible = false;

        Work _testNetWork;
        /// <summary>
        /// Set after the first successful authentication or when a probe starts its retry. It stops
        /// later failed attempts from starting a probe and decides how WebRequestFailed finishes.
        /// </summary>
        bool _authTried = false;

        List<Action> _onNetworkStatusChange = new List<Action>();

        public NetworkStatus Status
        {
            get { return _status; }
            private set
            {
                if( _status != value )
                {
                    _status = value;
                    // Runs from last to first so a one-shot wrapper can remove itself mid-loop
                    // without shifting an unvisited entry.
                    for( int callbackIndex = _onNetworkStatusChange.Count - 1; callbackIndex >= 0; callbackIndex-- )
                    {
                        _onNetworkStatusChange[callbackIndex]();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the callback and runs it once right away so the subscriber sees the current state;
        /// Current must already exist.
        /// </summary>
        public static void SubsribeMethod( Action callback )
        {
            Utils.Printf( "{0}.{1}() subscribed for network status change", callback.Target.GetType(), callback.Method.Name );
            Current._onNetworkStatusChange.Add( callback );
            callback();
        }

        // in order to prevent having to use method.remove
        public static void RemoveMethod( Action callback )
        {
            // Tolerates a destroyed controller, so callers can unsubscribe during teardown.
            if( Current != null )
                Current._onNetworkStatusChange.Remove( callback );
        }

        /// <summary>
        /// Wraps the callback so it runs only while Status is at least minimumNetworkLevel in enum
        /// order, and a one-shot wrapper removes itself after its first run. The wrapper is tried
        /// at once, so an already met level fires immediately. It is returned so the caller can
        /// pass it to RemoveMethod.
        /// </summary>
        public static Action SubsribeMethod( NetworkStatus minimumNetworkLevel, Action callback, bool oneShot = true )
        {
            Utils.Printf( "{0}.{1}() subscribed for network status change with minimum network level {2}", callback.Target.GetType(), callback.Method.Name, minimumNetworkLevel.ToString() );
            Action encapsulate = null;
            // The wrapper checks and edits the controller that was Current when it subscribed.
            NetworkController instance = Current;
            encapsulate = () =>
            {
                Utils.Printf( "{0}.{1}() invoked", callback.Target.GetType(), callback.Method.Name );
                if( instance.Status >= minimumNetworkLevel )
                {
                    callback();
                    if( oneShot == true )
                    {
                        instance._onNetworkStatusChange.Remove( encapsulate );
                    }
                }
            };
            Current._onNetworkStatusChange.Add( encapsulate );
            encapsulate();
            return encapsulate;
        }

        void Awake()
        {
            Current = this;
            // Set on the field, not the property, so no subscriber is notified of the initial
            // state.
            _status = NetworkStatus.NotYetKnown;
        }

        void OnDestroy()
        {
            if( Current == this )
                Current = null;
        }

        /// <summary>
        /// With the Offline platform no request is made and the status goes straight to Offline;
        /// otherwise the regular or platform-change flow runs as a coroutine.
        /// </summary>
        public void Init( bool isItPlatfChange )
        {
            if( Settings.SocialPlatform == SocialPlatformType.Offline )
            {
                Status = NetworkStatus.Offline;
                return;
            }

			if( isItPlatfChange == true )
			{
				Work.Do( InitPlatfChangeE(), true );
			}
			else
			{
				Work.Do( InitE(), true );
			}
		}

        IEnumerator InitE()
        {
            // Cleared before the request so only a block flagged while it runs stops this flow.
            Blocked = false;

            Work<MusiLocalUser> authWork = Cache3.Update<MusiLocalUser>( () => Cache3.GetLocalUser() );

            yield return authWork;

            // If the status is already Blocked, the setter would see no change and stay silent, so
            // subscribers are called directly to report the repeated block.
            if( Blocked )
            {
                if( Status == NetworkStatus.Blocked )
                {
                    for( int callbackIndex = 0; callbackIndex < _onNetworkStatusChange.Count; callbackIndex++ )
                    {
                        _onNetworkStatusChange[callbackIndex]();
                    }
                }
                else
                {
                    Status = NetworkStatus.Blocked;
                }

                Debug.Log( Status );
                yield break;
            }

            // A failed authentication starts the probe only if no earlier attempt has succeeded.
            if( authWork.Status != WorkStatus.RanToCompletion )
            {
                if( _authTried == false )
                {
                    TestNetwork();
                }
            }
            else
            {
                // Facebook users get the platform user name copied when AllowUsername is nonzero.
                if( Settings.SocialPlatform == SocialPlatformType.Facebook && Settings.AllowUsername != 0 )
                {
                    Settings.Username = SocialConnect.Current.ActivePlatform.LocalUser.userName;
                }
                _authTried = true;
                Status = NetworkStatus.Online;
            }
        }

		IEnumerator InitPlatfChangeE()
		{
			Blocked = false; 

			Work<bool> authWork = Cache3.ChangePlatform();

			yield return authWork;

			// A failed platform change restores the previous platform and leaves the status
			// untouched.
			if( !authWork.Result )
			{
			Settings.SocialPlatform = Settings.OldSocialPlatform;
				yield break;
			}

			if( Blocked )
			{
				if( Status == NetworkStatus.Blocked )
				{
					for( int callbackIndex = 0; callbackIndex < _onNetworkStatusChange.Count; callbackIndex++ )
					{
						_onNetworkStatusChange[callbackIndex]();
					}
				}
				else
				{
					Status = NetworkStatus.Blocked;
				}

                Debug.Log( Status );
				yield break;
			}

			if( authWork.Status != WorkStatus.RanToCompletion )
			{
				if( _authTried == false )
				{
					TestNetwork();
				}
			}
			else
			{
				if( Settings.SocialPlatform == SocialPlatformType.Facebook && Settings.AllowUsername != 0 )
				{
					Settings.Username = SocialConnect.Current.ActivePlatform.LocalUser.userName;
				}
				_authTried = true;
				Status = NetworkStatus.Online;
			}
		}
		/// <summary>
		/// Keeps at most one probe running; the handle is set here and cleared at the end of
		/// WebRequestFailed.
		/// </summary>
		public void TestNetwork()
        {
            if( _testNetWork == null )
            {
                _testNetWork = Work.Do( WebRequestFailed(), true );
            }
        }

        IEnumerator WebRequestFailed()
        {
            // SocialAuthFailed is cleared while the probe runs and restored once the public host
            // answers.
            bool socialAuthStatus = SocialAuthFailed;
            SocialAuthFailed = false;
            // While the device is unreachable, authenticated users see NoInternet and others see
            // Offline.
            if(SocialConnect.Current.Authenticated )
            {
                Status = NetworkStatus.NoInternet;
            }
            else
            {
                Status = NetworkStatus.Offline;
            }
            while( Application.internetReachability == NetworkReachability.NotReachable )
            {
                yield return null;
            }
            Work pingWork;
            // Retries until a ping succeeds; each failed attempt lasts the full PingTimeout, which
            // is the only spacing between tries.
            do
            {
                pingWork = Work.Do( PingHost( "http://www.google.com" ), true );
                yield return pingWork;
            }
            while( pingWork.IsFaulted );

            SocialAuthFailed = socialAuthStatus;
            // The internet is reachable now, so an authenticated user still waiting on the game
            // server sees ServerOffline.
            if(SocialConnect.Current.Authenticated )
            {
                Status = NetworkStatus.ServerOffline;
            }
            do
            {
                pingWork = Work.Do( PingHost( WebServiceRequest2.url + "/ping" ), true );
                yield return pingWork;
            }
            while( pingWork.IsFaulted );

            // The first probe retries authentication through InitE; later probes only restore
            // Online for authenticated users.
            if( _authTried == false )
            {
                _authTried = true;
                Work.Do( InitE(), true );
            }
            else
            {
                if(SocialConnect.Current.Authenticated )
                {
                    Status = NetworkStatus.Online;
                }
            }
            _testNetWork = null;
        }

        IEnumerator PingHost( string url )
        {
            // Polls every frame on unscaled time, so timeScale does not stretch the deadline. A
            // request that ends with an error keeps polling until the deadline, then halts the
            // work with the error text; with PingTimeout 5, a failure takes about 5 seconds.
            WWW www = new WWW( url );
            float stopTime = Time.unscaledTime + PingTimeout;
            while( stopTime >= Time.unscaledTime )
            {
                if( www.isDone &&
                    string.IsNullOrEmpty( www.error ) )
                {
                    yield break;
                }
                yield return null;
            }

            yield return Work.Halt( string.Format( "Failed to ping {0} at time {1} error: {2}", url, Time.unscaledTime, www.error ) );
        }

        /// <summary>
        /// Removes all subscribers, one-shot wrappers included.
        /// </summary>
        public void ClearEvents()
        {
            _onNetworkStatusChange.Clear();
        }
    }
}
