namespace MP3JoinerExpert
{
	public static class TranslateHelper
	{
		/// <summary>
		/// The program ships no translations, so the text is returned as it is given.
		/// </summary>
		public static string Translate(string text)
		{
			return text;
		}
	}
}
