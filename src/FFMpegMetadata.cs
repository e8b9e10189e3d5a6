using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace MP3JoinerExpert
{
	/// <summary>
	/// The global tags of an audio file, as ffprobe (of the ffmpeg package) reads them. A file that
	/// it cannot read gives an empty list.
	/// </summary>
	public class FFMpegMetadata
	{
		public List<KeyValuePair<string, string>> Metadata = new List<KeyValuePair<string, string>>();

		public FFMpegMetadata(string audioFile)
		{
			ProcessStartInfo psi = new ProcessStartInfo("ffprobe", "-v quiet -show_entries format_tags -of ini \"" + audioFile + "\"");
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardOutput = true;
			psi.StandardOutputEncoding = Encoding.UTF8;

			string strOutput;
			using (Process p = Process.Start(psi))
			{
				strOutput = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
			}

			// The tags stand in the section [format.tags], one key=value a line. A backslash escapes
			// the next character: b, f, n, r and t stand for control characters.
			bool inTags = false;
			foreach (string line in strOutput.Split('\n'))
			{
				if (line.StartsWith("["))
				{
					inTags = (line == "[format.tags]");
					continue;
				}
				if (!inTags || line.Length == 0 || line.StartsWith("#")) continue;

				string key = null;
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < line.Length; i++)
				{
					char c = line[i];
					if (c == '\\' && i + 1 < line.Length)
					{
						c = line[++i];
						int idx = "bfnrt".IndexOf(c);
						sb.Append(idx < 0 ? c : "\b\f\n\r\t"[idx]);
					}
					else if (c == '=' && key == null)
					{
						key = sb.ToString();
						sb.Length = 0;
					}
					else
					{
						sb.Append(c);
					}
				}
				if (key != null)
				{
					Metadata.Add(new KeyValuePair<string, string>(key, sb.ToString()));
				}
			}
		}
	}
}
