using UnityEngine;

/// <summary>
/// Data carried by an object: the letter it shows.
/// </summary>
public class ObjectInfo : MonoBehaviour
{
	public string txt_rus;
}
