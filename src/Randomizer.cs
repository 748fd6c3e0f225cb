/// <summary>
/// Shuffle bag over from..to-1: each value comes up once per cycle, then the bag is refilled and
/// reshuffled. A new cycle never starts with the value just returned when the range holds more
/// than one value. An empty range always gives from.
/// </summary>
public class Randomizer
{
	private int from;
	private int[] bag;
	private int next;
	private int last;
	private bool hasLast = false;

	public Randomizer(int count) : this(0, count)
	{
	}

	/// <summary>
	/// to is exclusive, as in Random.Range(int, int).
	/// </summary>
	public Randomizer(int from, int to)
	{
		this.from = from;
		bag = new int[to > from ? to - from : 0];
		next = bag.Length;
	}

	public int GetRandom()
	{
		if (bag.Length == 0)
			return from;

		if (next >= bag.Length)
			refill();

		last = bag[next];
		hasLast = true;
		next++;
		return last;
	}

	private void refill()
	{
		for (int i = 0; i < bag.Length; i++)
			bag[i] = from + i;

		for (int i = bag.Length - 1; i > 0; i--)
			swap(i, UnityEngine.Random.Range(0, i + 1));

		if (hasLast && bag.Length > 1 && bag[0] == last)
			swap(0, UnityEngine.Random.Range(1, bag.Length));

		next = 0;
	}

	private void swap(int i, int j)
	{
		int temp = bag[i];
		bag[i] = bag[j];
		bag[j] = temp;
	}
}
