using UnityEngine;

/// <summary>
/// The one music source: the scene's background loop, its volume and the music mute.
/// </summary>
public class SoundManager : ObjBase
{
	public static SoundManager MANAGER;

	private AudioSource source;

	public static void init()
	{
		if (MANAGER != null)
			return;
		GameObject obj = new GameObject("SoundManager");
		obj.transform.parent = ROOT.transform;
		MANAGER = obj.AddComponent<SoundManager>();
		MANAGER.source = obj.AddComponent<AudioSource>();
		MANAGER.source.loop = true;
	}

	/// <summary>
	/// Starts the loop unless it already plays; a null clip stops the music.
	/// </summary>
	public void startSound(AudioClip clip)
	{
		if (clip == source.clip && source.isPlaying)
			return;
		source.clip = clip;
		if (clip != null)
			source.Play();
		else
			source.Stop();
	}

	public void setVolume(float volume)
	{
		source.volume = volume;
	}

	public void Mute()
	{
		source.mute = true;
	}

	public void Unmute()
	{
		source.mute = false;
	}

	public bool isMuted()
	{
		return source.mute;
	}
}
