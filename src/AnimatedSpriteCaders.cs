/*
 * Animates a SpriteTextureMap2D by walking an index through the caders array. The picture is
 * cadersName plus caders[currIndex] plus ".png", so {1, 2, 1} shows frames 1, 2, 1. switchCader
 * advances the index on a timer from Update_This, or once per tap when switchOnTap is set, and
 * bounces at the last index when frontAndBack is on. Start sets no picture, so the sprite keeps
 * its current one until the first switch.
 */
using UnityEngine;

[RequireComponent (typeof(SpriteTextureMap2D)) ]

public class AnimatedSpriteCaders : TouchObject {
	public string cadersName="none";
	public int[] caders = new int[]{1,2, 1};
	public float caderDelay=0.1f;
	public float lastCaderDelay=0.1f;
	public bool frontAndBack=true;
    /// <summary>
    /// Index that waits lastCaderDelay; below 0 it becomes the last index in Start.
    /// </summary>
    public int topIndex = -1;
    int currIndex = -1;
    SpriteTextureMap2D spr = null;
	float lastCaderTime=0.0f;
	int dir = 0;
	
	public string startMessage=null;
    public bool startOnAwake = false;
	public bool loop = false;
	public float loopDelay = 0.0f;
	public bool switchOnTap = false;
	bool isLoopDelay = false;
	// Use this for initialization
	void Start () {
		onTapMessageOn=false;
        currIndex = 0;
        if (topIndex < 0)
            topIndex = caders.Length-1;
		spr = gameObject.GetComponent<SpriteTextureMap2D>();
        if (startOnAwake)
            dir = 1;
        if (switchOnTap)
        {
            caderDelay = 9999999.99f;
            loopDelay = 9999999.99f;
            lastCaderDelay = 9999999.99f;
        }
    }
	
	// Update is called once per frame
	protected override void Update_This () {
		if(dir != 0 && !switchOnTap)
		{
			float elapsed = Time.time-lastCaderTime;
            float delay = caderDelay;
            if (currIndex == topIndex)
                delay = lastCaderDelay;
			if(currIndex == 0 && isLoopDelay)
			{
				delay = loopDelay;
			}
			if(elapsed >= delay || switchOnTap)
			{
				switchCader();
			}
		}
	}
	#region util
	
	void switchCader()
	{
		isLoopDelay = false;
		lastCaderTime = Time.time;
		// Clamped to the array bounds, so caders must hold at least one entry; a loop restarts from
		// the first entry once the last one has been shown.
		if(loop && !frontAndBack && currIndex == caders.Length-1)
		{
			currIndex = 0;
			isLoopDelay = true;
		}
		else
		{
			currIndex = Mathf.Min(caders.Length-1, Mathf.Max(0, (currIndex + dir)));
		}
		// With caders {1, 2, 1} and frontAndBack, indices go 0, 1, 2, then back to 1 and 0. At 0 a
		// loop turns forward after loopDelay; otherwise playback stops.
		if(currIndex == caders.Length-1)
		{
			if(frontAndBack)
			{
				dir = -1;
            }
			else if(!loop)
            {
                dir = 0;
            }
		}
		if(currIndex == 0 && dir < 0)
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

        string picture = cadersName+caders[currIndex].ToString() + ".png";
        spr.setPictureName(picture);
        Debug.Log(currIndex + " pic=" + picture);
        if(dir<0 && currIndex == 0 && !loop)
		{
			dir=0;
		}
	}
	#endregion
	
	
	
	protected override void CatchMessage (string message)
	{
		if (message != null && message.Length>0 && message == startMessage)
        {
			activateOnTap();
        }
	}
	
	protected override void onTapAction ()
	{
        // onTapMessage is sent only when starting from a stop, and only if it is non-empty.
        if (dir == 0 && onTapMessage != null && onTapMessage.Length > 0)
        {
            SendMessage(onTapMessage);
        }
        Play();
        if (switchOnTap)
		{
			switchCader();
		}
	}
	

	
	public void Play()
	{
        print("play --- "+name);
        if (dir == 0)
        {
            dir = 1;
            currIndex = 0;
        }
	}

	public bool isPlaying()
	{
		bool result = false;
		if(dir != 0)
			result = true;
		return result;
	}
	
}
