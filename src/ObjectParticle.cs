using UnityEngine;

/// <summary>
/// Particles shown while emitting: the children are the visible particles.
/// </summary>
public class ObjectParticle : ObjBase
{
	public void StartParticles()
	{
		setEmitting(true);
	}

	public void StopParticles()
	{
		setEmitting(false);
	}

	private void setEmitting(bool on)
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(on);
	}
}
