using UnityEngine;
using System.Collections;

/// <summary>
/// Blinks the object blinkCount times over blinkTime seconds, between full alpha and alphaMin; a tap
/// starts it too unless ignoreTap.
/// </summary>
public class ObjectBlink : TouchObject
{
	public float blinkTime = 1f;
	public int blinkCount = 3;
	public float alphaMin = 0f;
	public bool ignoreTap;

	public void StartBlink()
	{
		StopAllCoroutines();
		StartCoroutine(blink());
	}

	private IEnumerator blink()
	{
		float startTime = Time.time;
		while (Time.time - startTime < blinkTime)
		{
			float phase = (Time.time - startTime) / blinkTime * blinkCount;
			float k = (float)System.Math.Abs(System.Math.Cos(Mathf.PI * phase));
			SetAlpha(alphaMin + (1 - alphaMin) * k);
			yield return null;
		}
		SetAlpha(1);
	}

	protected override void onTapAction()
	{
		if (!ignoreTap)
			StartBlink();
	}
}
