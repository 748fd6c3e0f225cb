/// <summary>
/// Shuffles the letters of a word.
/// </summary>
public class WordMixer
{
	/// <summary>
	/// The same letters in another order, unless every order reads the same.
	/// </summary>
	public static string Mix(string text)
	{
		char[] letters = text.ToCharArray();
		for (int attempt = 0; attempt < 100; attempt++)
		{
			for (int i = letters.Length - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				char c = letters[i];
				letters[i] = letters[j];
				letters[j] = c;
			}
			if (new string(letters) != text)
				break;
		}
		return new string(letters);
	}
}
