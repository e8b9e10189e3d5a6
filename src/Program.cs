using System;
using System.Windows.Forms;

namespace MP3JoinerExpert
{
	static class Program
	{
		/// <summary>
		/// Opens the tag dialog on the audio file given as the first argument, and saves the
		/// settings when the dialog closes with OK.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length > 0)
			{
				Properties.Settings.Default.AlbumAudioFile = args[0];
				Properties.Settings.Default.SameAsInputAlbumArtImageFile = "";
			}

			if (new frmMetadata().ShowDialog() == DialogResult.OK)
			{
				Properties.Settings.Default.Save();
			}
		}
	}
}
