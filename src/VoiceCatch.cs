using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Listens to the microphone: a level above threshold starts a recording, silenceTime of quiet ends
/// it, and the recording (named "voice") is played back through this object's AudioSource, after
/// which listening goes on. It does not listen while its own AudioSource plays. StartSpeach plays
/// any clip the same way (a null clip is no speech); the callbacks report the recording and each
/// clip's start and end.
/// </summary>
public class VoiceCatch : ObjBase
{
	public System.Action OnStartRecording;
	public System.Action<AudioClip> OnStartSpeachAction;
	public System.Action<AudioClip> OnEndSpeachAction;

	public float threshold = 0.1f;
	public float silenceTime = 0.5f;
	public float maxRecordTime = 10f;

	const int BUFFER_SECONDS = 10;

	private AudioClip micClip;
	private int readPosition;
	private bool catching;
	private bool recording;
	private List<float> recorded = new List<float>();
	private float lastLoudTime;
	private AudioClip speach;
	private bool catchAfterSpeach;

	public static int getDeviceFrequency()
	{
		int minFreq, maxFreq;
		Microphone.GetDeviceCaps(null, out minFreq, out maxFreq);
		return maxFreq > 0 ? maxFreq : 44100;
	}

	public void StartCatching()
	{
		if (catching)
			return;
		micClip = Microphone.Start(null, true, BUFFER_SECONDS, getDeviceFrequency());
		readPosition = 0;
		catching = true;
		recording = false;
	}

	public void EndCatching()
	{
		if (catching)
			Microphone.End(null);
		catching = false;
		recording = false;
		catchAfterSpeach = false;
	}

	/// <summary>
	/// True while listening, the playback of a recording included.
	/// </summary>
	public bool IsCatching()
	{
		return catching || catchAfterSpeach;
	}

	/// <summary>
	/// True from the start of a recording until its playback ends.
	/// </summary>
	public bool IsRecording()
	{
		return recording || catchAfterSpeach;
	}

	public void StartSpeach(AudioClip clip)
	{
		if (clip == null)
			return;
		AudioSource source = getSource();
		source.clip = clip;
		source.Play();
		speach = clip;
		if (OnStartSpeachAction != null)
			OnStartSpeachAction(clip);
	}

	void Update()
	{
		if (catching)
			listen();
		if (speach != null && !getSource().isPlaying)
		{
			AudioClip clip = speach;
			speach = null;
			if (catchAfterSpeach)
			{
				catchAfterSpeach = false;
				StartCatching();
			}
			if (OnEndSpeachAction != null)
				OnEndSpeachAction(clip);
		}
	}

	private void listen()
	{
		int position = Microphone.GetPosition(null);
		int count = (position - readPosition + micClip.samples) % micClip.samples;
		if (count == 0)
			return;
		float[] samples = new float[count];
		micClip.GetData(samples, readPosition);
		readPosition = position;
		if (getSource().isPlaying)
			return;
		float level = 0;
		foreach (float s in samples)
			level = Mathf.Max(level, Mathf.Abs(s));
		if (level > threshold)
		{
			lastLoudTime = Time.time;
			if (!recording)
			{
				recording = true;
				recorded.Clear();
				if (OnStartRecording != null)
					OnStartRecording();
			}
		}
		if (!recording)
			return;
		recorded.AddRange(samples);
		if (Time.time - lastLoudTime >= silenceTime || recorded.Count >= maxRecordTime * micClip.frequency)
		{
			AudioClip voice = AudioClip.Create("voice", recorded.Count, 1, micClip.frequency, false);
			voice.SetData(recorded.ToArray(), 0);
			EndCatching();
			catchAfterSpeach = true;
			StartSpeach(voice);
		}
	}

	private AudioSource getSource()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
		return source;
	}
}
