/*
 * Plays audio clips one after another from a queue, each with an optional delay before it and an
 * action run once it ends. Callers add items through playAudio, or through the static PlayAudio,
 * which attaches one AudioPlayer to ObjBase.ROOT on first use. Update takes items in order while
 * the watched audio source is idle. Clips go through a VoiceCatch on the same object when there is
 * one, otherwise through ObjBase.playAudio.
 */
using UnityEngine;
using System.Collections;

public class AudioPlayer : ObjBase
{
    private class ListItem
    {
        public AudioClip clip = null;
        public System.Action action = null;
        public float delay = 0;
    }
    ArrayList audioList;
    AudioSource audioSource;
    ListItem currItem = null;
    /// <summary>
    /// Time before which Update starts nothing; -1 means no wait.
    /// </summary>
    float delayTo = -1;

    VoiceCatch voiceCatcher = null;
    static AudioPlayer audioPlayer = null;
    public static void PlayAudio(AudioClip clip, System.Action action, float delayBefore)
    {
        if (audioPlayer == null)
        {
            audioPlayer = ObjBase.ROOT.AddComponent<AudioPlayer>();
        }
        audioPlayer.playAudio(clip, action, delayBefore);
    }
    // Use this for initialization
    void Start()
    {
        voiceCatcher = gameObject.GetComponent<VoiceCatch>();
        if (voiceCatcher != null)
        {
            // Update watches this source to tell when the current clip has ended.
            audioSource = voiceCatcher.GetComponent<AudioSource>();
        }
        else
        {
            audioSource = gameObject.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
        }

        if (audioList == null)
        {
            audioList = new ArrayList();
        }
    }
    /// <summary>
    /// Drops queued items only; an item already started is held in currItem, so its action still
    /// runs.
    /// </summary>
    public void clearAudioList()
    {
        if (audioList != null)
            audioList.Clear();
        audioList = new ArrayList();
    }

    /// <summary>
    /// Only queues the item; nothing plays until Update finds the source idle.
    /// </summary>
    public void playAudio(AudioClip clip, System.Action action, float delayBefore)
    {
        if (audioList == null)
            audioList = new ArrayList();
        audioList.Add(new ListItem()
        {
            clip = clip,
            action = action,
            delay = delayBefore
        });
    }

    void playAudioVoice(AudioClip clip)
    {
        if (voiceCatcher != null)
        {
            voiceCatcher.StartSpeach(clip);
        }
        else
        {
            this.playAudio(clip);
        }
    }
    /// <summary>
    /// Once the source is idle, the finished item's action runs first. The next queued clip is
    /// started only after that, and after its delay.
    /// </summary>
    void Update()
    {
        if (audioSource.isPlaying == false && Time.time >= delayTo)
        {
            if (currItem != null)
            {
                if (currItem.action != null)
                    currItem.action();
                currItem = null;
            }
            if (audioList.Count > 0 && ((ListItem)audioList[0]).delay > 0)
            {
                // The delay is zeroed after the wait is armed, so when the wait runs out the same
                // item is played. For example, a 0.5 delay starts the clip 0.5 seconds after the
                // source went idle.
                delayTo = Time.time + ((ListItem)audioList[0]).delay;
                ((ListItem)audioList[0]).delay = 0;
            }
            else if (audioList.Count > 0)
            {
                currItem = (ListItem)audioList[0];
                playAudioVoice(currItem.clip);
                audioList.RemoveAt(0);
            }
        }
    }
}
