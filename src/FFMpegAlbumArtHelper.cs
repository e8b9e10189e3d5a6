using System.Diagnostics;
using System.IO;

namespace MP3JoinerExpert
{
	public class FFMpegAlbumArtHelper
	{
		/// <summary>
		/// Kept in the AlbumArtImageFile setting: the album art is the picture of the input file.
		/// </summary>
		public const string SameAsInputFile = "<SameAsInputFile>";

		/// <summary>
		/// Kept in the settings where there is no album art.
		/// </summary>
		public const string None = "<None>";

		/// <summary>
		/// Extracts the picture embedded in the audio file with ffmpeg into a temporary image file.
		/// Returns its path, or null when the file holds no picture.
		/// </summary>
		public string GetAlbumArtImage(string audioFile)
		{
			string strImageFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");

			ProcessStartInfo psi = new ProcessStartInfo("ffmpeg", "-nostdin -v quiet -y -i \"" + audioFile + "\" -an -frames:v 1 \"" + strImageFile + "\"");
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;

			using (Process p = Process.Start(psi))
			{
				p.WaitForExit();
			}

			return File.Exists(strImageFile) ? strImageFile : null;
		}
	}
}
