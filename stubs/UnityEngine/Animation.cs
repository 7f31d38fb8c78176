// Stand-in for the Unity engine (Animation, Animator, AnimationCurve): data holders written from the project's callers.
// Nothing is posed; a playing state's time moves with Time.time, so a clip that does not loop ends as in Unity.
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
		ClampForever = 8,
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		Animation m_owner;
		float m_time;
		float m_speed = 1.0f;
		float m_lastSync;
		bool m_enabled;

		public AnimationClip clip;
		public WrapMode wrapMode;
		public float weight = 1.0f;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_owner = owner;
			this.clip = clip;
			this.name = name;
			m_lastSync = Time.time;
		}

		internal Animation owner { get { return m_owner; } }

		internal AnimationState CopyFor(Animation owner)
		{
			AnimationState copy = (AnimationState)MemberwiseClone();
			copy.m_owner = owner;
			return copy;
		}

		public string name { get; set; }
		public float length { get { return clip != null ? clip.length : 0.0f; } }

		public float time
		{
			get { Sync(); return m_time; }
			set { Sync(); m_time = value; }
		}

		public float normalizedTime
		{
			get { return length > 0.0f ? time / length : 0.0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_speed; }
			set { Sync(); m_speed = value; }
		}

		public bool enabled
		{
			get { Sync(); return m_enabled; }
			set { Sync(); m_enabled = value; }
		}

		WrapMode EffectiveWrapMode()
		{
			if (wrapMode != WrapMode.Default)
			{
				return wrapMode;
			}
			if (m_owner.wrapMode != WrapMode.Default)
			{
				return m_owner.wrapMode;
			}
			return clip != null ? clip.wrapMode : WrapMode.Default;
		}

		// Moves a playing state on by the game time since the last look; a Once clip that runs off
		// either end stops and rewinds.
		internal void Sync()
		{
			float now = Time.time;
			if (now < m_lastSync)
			{
				m_lastSync = now;
			}
			if (m_enabled && m_owner.enabled)
			{
				m_time += (now - m_lastSync) * m_speed;
				WrapMode mode = EffectiveWrapMode();
				bool ends = mode == WrapMode.Default || mode == WrapMode.Once;
				if (ends && (m_time > length || m_time < 0.0f))
				{
					m_enabled = false;
					m_time = 0.0f;
				}
			}
			m_lastSync = now;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_states = new List<AnimationState>();

		public AnimationClip clip;
		public WrapMode wrapMode;

		// An instantiated copy shares the original's state list at first; it gets states of its own.
		List<AnimationState> States()
		{
			if (m_states.Count > 0 && m_states[0].owner != this)
			{
				m_states = m_states.ConvertAll(state => state.CopyFor(this));
			}
			return m_states;
		}

		/// <summary>
		/// A name with no state gets a new state on a blank clip of that name, where Unity returns
		/// null, so IsPlaying and Play on an unknown name add such a state too.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in States())
				{
					if (state.name == name)
					{
						return state;
					}
				}
				AnimationClip blank = new AnimationClip();
				blank.name = name;
				return AddState(blank, name);
			}
		}

		AnimationState AddState(AnimationClip newClip, string name)
		{
			AnimationState state = new AnimationState(this, newClip, name);
			States().Add(state);
			return state;
		}

		public void AddClip(AnimationClip newClip, string newName)
		{
			AnimationState old = null;
			foreach (AnimationState state in States())
			{
				if (state.name == newName)
				{
					old = state;
				}
			}
			if (old != null)
			{
				old.clip = newClip;
			}
			else
			{
				AddState(newClip, newName);
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in States())
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			return this[name].enabled;
		}

		// Plays the default clip, or the first state when no default clip is set.
		public bool Play()
		{
			if (clip != null)
			{
				return Play(clip.name);
			}
			if (States().Count == 0)
			{
				return false;
			}
			return Play(States()[0].name);
		}

		/// <summary>
		/// Always returns true, even for a name that had no clip, where Unity returns false when
		/// the animation can't be played.
		/// </summary>
		public bool Play(string name)
		{
			AnimationState played = this[name];
			foreach (AnimationState state in States())
			{
				if (state != played)
				{
					state.enabled = false;
				}
			}
			played.enabled = true;
			return true;
		}

		/// <summary>
		/// Switches at once, as Play does, where Unity fades this state in and the others out over
		/// a default of 0.3 seconds.
		/// </summary>
		public void CrossFade(string name)
		{
			Play(name);
		}

		public void Stop()
		{
			foreach (AnimationState state in States())
			{
				state.enabled = false;
				state.time = 0.0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in States())
			{
				state.time = 0.0f;
			}
		}

		/// <summary>
		/// Does nothing here, where Unity applies the current states' poses to the object at once.
		/// </summary>
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States()).GetEnumerator();
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> m_parameters = new Dictionary<string, object>();

		public float speed = 1.0f;

		T Get<T>(string name)
		{
			object value;
			return m_parameters.TryGetValue(name, out value) && value is T ? (T)value : default(T);
		}

		public void SetFloat(string name, float value) { m_parameters[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
		/// <summary>
		/// The trigger stays true until ResetTrigger; in Unity a transition that uses a trigger
		/// also clears it.
		/// </summary>
		public void SetTrigger(string name) { m_parameters[name] = true; }
		public void ResetTrigger(string name) { m_parameters[name] = false; }
		/// <summary>
		/// Does nothing here, where Unity switches the state machine to the named state.
		/// </summary>
		public void Play(string stateName) { }
	}

	[System.Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0.0f;
			outTangent = 0.0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// Real: keys sorted by time, cubic Hermite between keys with their tangents, clamped outside.
	[System.Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set
			{
				m_keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return m_keys.Count; } }

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_keys.Count; ++i)
			{
				if (m_keys[i].time == key.time)
				{
					return -1;
				}
				if (m_keys[i].time > key.time)
				{
					m_keys.Insert(i, key);
					return i;
				}
			}
			m_keys.Add(key);
			return m_keys.Count - 1;
		}

		// As in Unity, the new key gets a smooth tangent: flat at the ends, else the slope
		// between its neighbours.
		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index > 0 && index < m_keys.Count - 1)
			{
				Keyframe prev = m_keys[index - 1];
				Keyframe next = m_keys[index + 1];
				Keyframe key = m_keys[index];
				key.inTangent = key.outTangent = (next.value - prev.value) / (next.time - prev.time);
				m_keys[index] = key;
			}
			return index;
		}

		public float Evaluate(float time)
		{
			int count = m_keys.Count;
			if (count == 0)
			{
				return 0.0f;
			}
			if (count == 1 || time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			if (time >= m_keys[count - 1].time)
			{
				return m_keys[count - 1].value;
			}
			int i = 1;
			while (m_keys[i].time < time)
			{
				++i;
			}
			Keyframe k0 = m_keys[i - 1];
			Keyframe k1 = m_keys[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float dt = k1.time - k0.time;
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2.0f * t3 - 3.0f * t2 + 1.0f;
			float h10 = t3 - 2.0f * t2 + t;
			float h01 = -2.0f * t3 + 3.0f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
