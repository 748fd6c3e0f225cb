// Stand-in for the Unity engine: audio clips that hold samples, sources that play nothing but are
// "playing" until the clip's length has passed, and a microphone that records what the host feeds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] data = new float[0];
		int channelCount = 1;
		int sampleRate = 44100;

		public int samples { get { return data.Length / channelCount; } }
		public int channels { get { return channelCount; } }
		public int frequency { get { return sampleRate; } }
		public float length { get { return (float)samples / sampleRate; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.channelCount = Math.Max(1, channels);
			clip.sampleRate = Math.Max(1, frequency);
			clip.data = new float[lengthSamples * clip.channelCount];
			return clip;
		}

		/// <summary>Copies interleaved samples into the clip from offsetSamples on (within its length).</summary>
		public bool SetData(float[] values, int offsetSamples)
		{
			int start = offsetSamples * channelCount;
			for (int i = 0; i < values.Length && start + i < data.Length; i++)
				data[start + i] = values[i];
			return true;
		}

		/// <summary>Copies samples out from offsetSamples on, wrapping around the end of the clip.</summary>
		public bool GetData(float[] values, int offsetSamples)
		{
			if (data.Length == 0)
				return false;
			int start = offsetSamples * channelCount;
			for (int i = 0; i < values.Length; i++)
				values[i] = data[(start + i) % data.Length];
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool mute;
		bool playing;
		float playTime;

		public bool isPlaying { get { return playing; } }

		public float time
		{
			get { return playTime; }
			set { playTime = value; }
		}

		public void Play()
		{
			playTime = 0;
			playing = clip != null;
		}

		public void Stop()
		{
			playing = false;
			playTime = 0;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (!playing)
				return;
			playTime += deltaTime;
			if (playTime >= clip.length)
			{
				if (loop && clip.length > 0)
					playTime %= clip.length;
				else
					Stop();
			}
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			AudioSource source = (AudioSource)original;
			enabled = source.enabled;
			clip = source.clip;
			volume = source.volume;
			loop = source.loop;
			mute = source.mute;
		}
	}

	/// <summary>The device stand-in: while recording it writes the host's queued samples (silence when none) into a looping clip; while nothing records, the samples a frame's time covers are gone.</summary>
	public static class Microphone
	{
		static AudioClip recording;
		static int position;
		static float carry;
		const int DEVICE_FREQUENCY = 44100;
		internal static readonly Queue<float> input = new Queue<float>();

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = AudioClip.Create("Microphone", Math.Max(1, lengthSec) * frequency, 1, frequency, false);
			position = 0;
			carry = 0;
			return recording;
		}

		public static void End(string deviceName)
		{
			recording = null;
		}

		public static bool IsRecording(string deviceName)
		{
			return recording != null;
		}

		public static int GetPosition(string deviceName)
		{
			return recording == null ? 0 : position;
		}

		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			minFreq = 0;
			maxFreq = 0;
		}

		internal static void Reset()
		{
			recording = null;
			input.Clear();
		}

		internal static void Capture(float deltaTime)
		{
			carry += deltaTime * (recording == null ? DEVICE_FREQUENCY : recording.frequency);
			int count = (int)carry;
			carry -= count;
			float[] one = new float[1];
			for (int i = 0; i < count; i++)
			{
				one[0] = input.Count > 0 ? input.Dequeue() : 0f;
				if (recording == null)
					continue;
				recording.SetData(one, position);
				position = (position + 1) % recording.samples;
			}
		}
	}
}
