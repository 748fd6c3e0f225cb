// Stand-in for the Unity engine: legacy Animation. Clips are art and move nothing here; the
// states keep their time, speed and length, and a non-looping clip stops at its end.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		/// <summary>Seconds; set by whoever makes the placeholder clip.</summary>
		public float length { get; set; }
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal AnimationClip clipValue;
		internal string stateName;
		internal bool playing;

		public float time;
		public float speed = 1;
		public WrapMode wrapMode;

		public AnimationClip clip { get { return clipValue; } }
		public string name { get { return stateName; } }
		public float length { get { return clipValue.length; } }

		public bool enabled
		{
			get { return playing; }
			set { playing = value; }
		}

		internal void Advance(float deltaTime)
		{
			if (!playing)
				return;
			time += deltaTime * speed;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clipValue.wrapMode;
			float len = length;
			// PingPong wraps around here exactly as Loop does, so time never runs backwards; Unity
			// plays a PingPong clip forward and then in reverse.
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
			{
				if (len > 0)
				{
					while (time > len)
						time -= len;
					while (time < 0)
						time += len;
				}
			}
			else if (mode == WrapMode.ClampForever)
			{
				time = Mathf.Clamp(time, 0, len);
			}
			else if ((speed > 0 && time >= len) || (speed < 0 && time <= 0))
			{
				playing = false;
				time = 0;
			}
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				return states.TryGetValue(name, out state) ? state : null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states.Values)
				{
					if (state.playing)
						return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.playing;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = new AnimationState();
			state.clipValue = clip;
			state.stateName = newName;
			state.wrapMode = wrapMode;
			states[newName] = state;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state == null ? null : state.clipValue;
		}

		/// <summary>Plays the default clip from the time its state holds; other states stop.</summary>
		public bool Play()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null)
				return false;
			foreach (AnimationState other in states.Values)
			{
				if (other != state)
				{
					other.playing = false;
					other.time = 0;
				}
			}
			state.playing = true;
			return true;
		}

		/// <summary>Stops and rewinds every state.</summary>
		public void Stop()
		{
			foreach (AnimationState state in states.Values)
			{
				state.playing = false;
				state.time = 0;
			}
		}

		internal override void EngineUpdate(float deltaTime)
		{
			foreach (AnimationState state in new List<AnimationState>(states.Values))
				state.Advance(deltaTime);
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			Animation source = (Animation)original;
			enabled = source.enabled;
			clip = source.clip;
			wrapMode = source.wrapMode;
			foreach (AnimationState state in source.states.Values)
			{
				AddClip(state.clipValue, state.stateName);
				this[state.stateName].wrapMode = state.wrapMode;
			}
		}
	}
}
