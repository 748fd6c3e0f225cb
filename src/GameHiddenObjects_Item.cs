/*
 * Extends TouchObject with the walker clip and sound played when this item is taken.
 */
using UnityEngine;

public class GameHiddenObjects_Item : TouchObject
{
	public AnimationClip takeAnimationClip;
	public AudioClip     takeAudioClip;
}
