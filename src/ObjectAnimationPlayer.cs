using UnityEngine;

/// <summary>
/// Plays the object's clips by index (0 the normal loop, 1 the special one, as its scenes set them).
/// The speed set is the normal loop's.
/// </summary>
public class ObjectAnimationPlayer : ObjBase
{
	public AnimationClip[] clips;

	private int playingIndex = -1;

	public void Play(int index)
	{
		playingIndex = index;
		playAnimation(clips[index]);
	}

	public int GetPlayingIndex()
	{
		return playingIndex;
	}

	public bool IsPlaying()
	{
		return playingIndex >= 0 && getAnimation().IsPlaying(clips[playingIndex].name);
	}

	public void Stop()
	{
		getAnimation().Stop();
	}

	public void SetAnimationSpeed(float speed)
	{
		getAnimation()[clips[0].name].speed = speed;
	}

	private Animation getAnimation()
	{
		Animation anim = GetComponent<Animation>();
		if (anim == null)
			anim = gameObject.AddComponent<Animation>();
		return anim;
	}
}
