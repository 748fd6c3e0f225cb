using UnityEngine;


/// <summary>
/// Pairs a clip with its start time.
/// </summary>
internal class AudioData
{
		public AudioClip clip;
		public float startTime;
}

internal class AnimationData
{
		public AnimationClip[] clips;
		public Randomizer rnd;
}
