using UnityEngine;

public class AudioClipSet
{
    public AudioClip[] audioClips;
    
    public ObjBase objBase;
    private Randomizer randomizer = null;
    public void Play()
    {
        if (randomizer == null)
            randomizer = new Randomizer(0, audioClips.Length);
        // The random pick is skipped while the object's AudioSource is playing, so clips never
        // overlap. The Randomizer over all clip indices is fixed on first play.
        if(objBase.GetComponent<AudioSource>() == null || !objBase.GetComponent<AudioSource>().isPlaying)
        objBase.playAudio(audioClips[randomizer.GetRandom()]);
    }
    public void Stop()
    {
        if (objBase.GetComponent<AudioSource>() != null)
            objBase.GetComponent<AudioSource>().Stop();
    }
}
