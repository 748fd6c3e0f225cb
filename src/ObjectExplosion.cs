using UnityEngine;

/// <summary>
/// An explosion effect played where the object stands: its clip from the start and its sound.
/// </summary>
public class ObjectExplosion : ObjBase
{
	public AnimationClip clip;
	public AudioClip sound;

	public void Explode()
	{
		playAnimation(clip);
		playAudio(sound);
	}
}
