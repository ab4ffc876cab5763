// Stand-in for the Unity engine's legacy Animation, AnimationState and WrapMode: play state, clip time and the clip events the host adds; nothing is animated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationState
	{
		internal Animation Owner;
		bool _enabled;
		float _time, _since, _speed = 1, _eventFrom;
		internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();

		public string name;
		public float length;
		public int layer;
		public WrapMode wrapMode;

		internal AnimationState Copy(Animation owner)
		{
			var s = (AnimationState)MemberwiseClone();
			s.Owner = owner;
			return s;
		}

		// A clip that plays once stops, rewound, when its time runs past either end.
		void Settle()
		{
			WrapMode mode = wrapMode == WrapMode.Default && Owner != null ? Owner.wrapMode : wrapMode;
			if (_enabled && (mode == WrapMode.Once || mode == WrapMode.Default)) {
				float t = time;
				if (t >= length && _speed > 0 || t < 0 && _speed < 0) {
					if (_speed > 0) {
						Fire(length, true);
					}
					_enabled = false;
					_time = 0;
				}
			}
		}

		public bool enabled
		{
			get {
				Settle();
				return _enabled;
			}
			set {
				_time = time;
				_since = Time.time;
				if (value && !_enabled) {
					_eventFrom = _time;
				}
				_enabled = value;
			}
		}

		// The clip's events from the last one fired up to upTo (with upTo itself at the end) go to the state's object.
		internal void Fire(float upTo, bool end)
		{
			float from = _eventFrom;
			_eventFrom = upTo;
			foreach (var e in events.ToArray()) {
				if (Owner != null && e.Key >= from && (e.Key < upTo || end && e.Key <= upTo)) {
					Owner.gameObject.SendMessage(e.Value, null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public float time
		{
			get { return _enabled ? _time + _speed * (Time.time - _since) : _time; }
			set {
				_time = value;
				_since = Time.time;
			}
		}

		public float speed
		{
			get { return _speed; }
			set {
				time = time;
				_speed = value;
			}
		}

		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();

		public WrapMode wrapMode;

		// A cloned component first takes its own copies of the states.
		List<AnimationState> States
		{
			get {
				if (_states.Count > 0 && !ReferenceEquals(_states[0].Owner, this)) {
					_states = _states.ConvertAll(s => s.Copy(this));
				}
				return _states;
			}
		}

		// Host hook in place of clip assets: adds a clip of this length; the first one added is the default clip.
		public AnimationState AddState(string name, float length)
		{
			var s = new AnimationState { name = name, length = length, Owner = this };
			States.Add(s);
			return s;
		}

		// Host hook in place of a clip's events: time seconds into the state, its object is sent the message function.
		public void AddEvent(string state, float time, string function) { this[state].events.Add(new KeyValuePair<float, string>(time, function)); }

		// The events of the playing states fire as their time passes.
		void Update()
		{
			foreach (var s in States.ToArray()) {
				if (s.events.Count > 0 && s.enabled && s.speed > 0) {
					s.Fire(s.time, false);
				}
			}
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			var s = this[name];
			return s != null && s.enabled;
		}

		public bool Play()
		{
			return States.Count > 0 && Play(States[0].name);
		}

		public bool Play(string name)
		{
			var state = this[name];
			if (state == null) {
				return false;
			}
			foreach (var s in States) {
				if (s != state && s.layer == state.layer) {
					s.enabled = false;
					s.time = 0;
				}
			}
			state.enabled = true;
			return true;
		}

		public void Stop()
		{
			foreach (var s in States) {
				s.enabled = false;
				s.time = 0;
			}
		}

		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}
	}
}
