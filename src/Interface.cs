using UnityEngine;

/// <summary>
/// The level HUD: the earned stars against the level's thresholds, the progress circle with its
/// caption (time or lives left) and the pause button.
/// </summary>
public class Interface : ObjBase
{
	public float starCopper;
	public float starSilver;
	public float starGold;
	public int progressMax;
	public int progressValue;
	public bool paused;

	void Start()
	{
		Menu.attachTapAction(gameObject, "button-pause", onPause);
	}

	public void InitStars(float copper, float silver, float gold)
	{
		starCopper = copper;
		starSilver = silver;
		starGold = gold;
	}

	public void SetProgressCircle(int max, int value, string caption)
	{
		SetProgressCircle(max, value);
		MenuClass.SetText(gameObject, "txt-progress", caption);
	}

	public void SetProgressCircle(int max, int value)
	{
		progressMax = max;
		SetProgressCircle(value);
	}

	/// <summary>
	/// The circle's fill follows value/max.
	/// </summary>
	public void SetProgressCircle(int value)
	{
		progressValue = value;
		GameObject circle = findWithNameDeep("progress");
		if (circle != null && circle.GetComponent<ProgressBar>() != null)
			circle.GetComponent<ProgressBar>().Init(progressMax, value);
	}

	public void SetStars(int stars)
	{
		for (int i = 1; i <= 3; i++)
			MenuClass.SetPicture(gameObject, "star-" + i, i <= stars ? "star-full.png" : "star-empty.png");
	}

	/// <summary>
	/// Pauses or resumes the level through Game.pauseCount and shows the pause sign meanwhile.
	/// </summary>
	public void onPause()
	{
		paused = !paused;
		if (paused)
			Game.pauseCount++;
		else
			Game.pauseCount--;
		GameObject sign = findWithNameDeep("pause-sign");
		if (sign != null)
			sign.SetActive(paused);
	}

	/// <summary>
	/// Going away with its level while paused, the HUD gives its pause back.
	/// </summary>
	void OnDestroy()
	{
		if (paused)
			Game.pauseCount--;
	}
}
