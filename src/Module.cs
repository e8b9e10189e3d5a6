using System.Windows.Forms;

namespace MP3JoinerExpert
{
	public static class Module
	{
		/// <summary>
		/// Name of the folder under the user's application data that holds the per-user files.
		/// </summary>
		public const string ShortApplicationTitle = "TagEditor";

		public static void ShowMessage(string message)
		{
			MessageBox.Show(message, ShortApplicationTitle);
		}
	}
}
