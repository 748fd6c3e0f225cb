/*
 * Plays a frame animation on the SpriteTextureMap2D by setting its picture to cadersName plus a
 * frame number plus ".png", stepping between firstCader and lastCader. dir holds the step: +1
 * forward, -1 back, 0 stopped. Update_This calls switchCader once the current frame's delay has
 * passed, and switchCader moves the frame, turns at the ends for a bounce or loop, and applies the
 * picture. Playback starts from startOnAwake, a tap, or a start message passed to activateOnTap,
 * and messages can reset or stop it. With switchOnTap the timer is bypassed and each tap moves one
 * frame.
 */
using UnityEngine;

[RequireComponent (typeof(SpriteTextureMap2D)) ]

public class AnimatedSprite : TouchObject {
	public string cadersName="none";
	public int firstCader=1;
	public int lastCader=2;
	public float caderDelay=0.1f;
	public float lastCaderDelay=0.1f;
	public bool frontAndBack=true;
    /// <summary>
    /// Frame that waits lastCaderDelay instead of caderDelay; below 0 it defaults to lastCader in
    /// Start.
    /// </summary>
    public int topCader = -1;
    int currCader = -1;
    SpriteTextureMap2D spr = null;
	float lastCaderTime=0.0f;
	int dir = 0;
	
	public string onLoopMessage=null;
	public string startMessage=null;
    public string[] messagesToStart=null;
	public string messageToReset=null;
	public string messageToStop=null;
    public string[] messagesToStop = null;
	
    public bool startOnAwake = false;
	public bool loop = false;
	public float loopDelay = 0.0f;
	public bool switchOnTap = false;
	/// <summary>
	/// Set when playback returns to firstCader on a loop, so that frame waits loopDelay once.
	/// </summary>
	bool isLoopDelay = false;
	bool goLoop = false;
	// Use this for initialization
	void Start () {
		onTapMessageOn=false;
		currCader = firstCader;
        if (topCader < 0)
            topCader = lastCader;
		spr = gameObject.GetComponent<SpriteTextureMap2D>();
        if (startOnAwake)
            dir = 1;
        if (switchOnTap)
        {
            // Huge delays keep the timer from firing, leaving taps to step the frames.
            caderDelay = 9999999.99f;
            loopDelay = 9999999.99f;
            lastCaderDelay = 9999999.99f;
        }
        // Shows the first frame at once, before any switch.
        updateCader();
    }
	
	// Update is called once per frame
	protected override void Update_This () {
		if(dir != 0 && !switchOnTap)
		{
			float elapsed = Time.time-lastCaderTime;
            float delay = caderDelay;
            if (currCader == topCader)
                delay = lastCaderDelay;
			if(currCader == firstCader && isLoopDelay)
			{
				delay = loopDelay;
			}
			if(elapsed >= delay || switchOnTap)
			{
				switchCader();
			}
		}
	}
	
	void switchCader()
	{
		isLoopDelay = false;
		lastCaderTime = Time.time;
		// Clamped to the frame range, so a step past either end stays on the end frame; a loop
		// restarts from the first frame once the last one has been shown.
		if(loop && !frontAndBack && currCader == lastCader)
		{
			currCader = firstCader;
			isLoopDelay = true;
		}
		else
		{
			currCader = Mathf.Min(lastCader, Mathf.Max(firstCader, (currCader+dir)));
		}
        // goLoop was set by the previous switch at the last frame, so onLoopMessage goes out when
        // the frame after the last one is shown.
        if(goLoop)
		{
			if(onLoopMessage != null)
			{
				SendMessage(onLoopMessage);
			}
			goLoop = false;
		}

        
		// At the last frame, a bounce reverses direction. Otherwise playback stops, or the next
		// switch goes to the first frame, which waits loopDelay. goLoop makes the next switch send
		// onLoopMessage.
		if(currCader == lastCader)
		{
			if(frontAndBack)
			{
				dir = -1;
			}
			else
			{
				if(!loop)
				{
					dir = 0;
				}
				goLoop = true;
			}
		}
		if(currCader == firstCader && dir<0)
		{
			if(loop)
			{
				dir = 1;
				isLoopDelay = true;
			}
			else
			{
				dir = 0;
			}
		}
		updateCader();
		if(dir<0 && currCader == firstCader && !loop)
		{
			dir=0;
		}
	}
	
	void updateCader()
	{
		spr.setPictureName(cadersName+currCader+".png");
	}
	
	protected override void onTapAction ()
	{
		SendMessage(onTapMessage);
		// Play restarts only from a stop. With switchOnTap, the switch right after moves from
		// firstCader to the next frame.
		Play();
		if(switchOnTap)
		{
			switchCader();
		}
	}
	
	public void Stop()
	{
		dir = 0;
		currCader = firstCader;
		updateCader();
	}
	
	/// <summary>
	/// Leaves a running animation alone. From a stop it resets to firstCader, but the picture
	/// changes only at the next switch.
	/// </summary>
	public void Play()
	{
        if (dir == 0)
        {
            dir = 1;
            currCader = firstCader;
        }
	}
	
	public bool isPlaying()
	{
		bool result = false;
		if(dir != 0)
			result = true;
		return result;
	}
	
	protected override void CatchMessage (string message)
	{
        bool canStart = false;
        if (messagesToStart != null && messagesToStart.Length > 0)
        {
            foreach (string message_to_start in messagesToStart)
            {
                if (message == message_to_start)
                {
                    canStart = true;
                }
            }
        }

		if (message == startMessage || canStart)
        {
			activateOnTap();
        }
		
		// Reset jumps to the first frame without changing dir, so a running animation keeps going
		// from there.
		if(message == messageToReset)
		{
			currCader = firstCader;
			updateCader();
		}
		
        bool canStop = false;
        if (messagesToStop != null && messagesToStop.Length > 0)
        {
            foreach (string message_to_stop in messagesToStop)
            {
                if (message_to_stop == message)
                {
                    canStop = true;
                }
            }
        }
        // Any listed stop message shows the first frame and clears dir.
        if (canStop || message == messageToStop)
        {
            currCader = firstCader;
            updateCader();
            dir = 0;
        }
	}
}
