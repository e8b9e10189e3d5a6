/*
 * Drives the tag dialog in-process through its private controls, reached by reflection, checking
 * what it reads from audio files, how rows, genres and album art behave, and what OK and Cancel
 * store in the settings. The static constructor makes the test files with ffmpeg once per run.
 * Before each dialog, Prepare resets the shared settings, the static row table and the per-user
 * genre file, since these outlive any one test. Modal windows are answered by OnModal's timer,
 * which has to be armed before the call that blocks. Dispose disposes every shown form and
 * rethrows any failure caught inside a modal answer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MP3JoinerExpert;
using MP3JoinerExpert.Properties;
using Xunit;
using Module = MP3JoinerExpert.Module;

namespace TagEditor.Tests
{
	/// <summary>
	/// The jobs of the tag dialog, on audio files that ffmpeg makes here, with the real settings,
	/// ffmpeg and the Genres.txt beside the executable.
	/// </summary>
	public class DialogTests : IDisposable
	{
		/// <summary>
		/// A fresh random folder holds the generated audio and image files; it is made when the
		/// class is first used.
		/// </summary>
		static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		static readonly string Art = Path.Combine(Dir, "art.png");
		static readonly string Tone = Path.Combine(Dir, "tone.mp3");
		static readonly string Plain = Path.Combine(Dir, "plain.mp3");
		static readonly string UserGenres = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Module.ShortApplicationTitle, "Genres.txt");
		/// <summary>
		/// The row table the dialog holds before any OK; Prepare puts it back so rows stored by one
		/// test do not reach the next.
		/// </summary>
		static readonly System.Data.DataTable StartRows = frmMetadata.dtMetadata;
		/// <summary>
		/// The genre list shipped beside the executable, which the per-user copy starts from and
		/// Reset Genres restores.
		/// </summary>
		static readonly string[] ExeGenres = File.ReadAllLines(Path.Combine(Application.StartupPath, "Genres.txt"));

		static DialogTests()
		{
			// The picture embedded in tone.mp3 is 48 pixels wide, art.png 32.
			FFMpeg("-f lavfi -i color=c=red:s=32x32 -frames:v 1 \"" + Art + "\"");
			// The title holds '=', ';', '#' and a backslash so ReadTags can be checked on them;
			// attached_pic marks the blue frame as the file's embedded cover picture.
			FFMpeg("-f lavfi -i sine=duration=1 -f lavfi -i color=c=blue:s=48x48:d=0.1 -map 0 -map 1 -frames:v 1 -c:v png -disposition:v attached_pic"
				+ " -metadata \"title=Tone = A;#\\x\" -metadata artist=Tester -metadata album=Tests -metadata genre=Blues -metadata mood=Calm \"" + Tone + "\"");
			// A tone with no picture stream, for the case where no album art can be extracted.
			FFMpeg("-f lavfi -i sine=duration=1 -metadata title=Plain \"" + Plain + "\"");
		}

		/// <summary>
		/// Runs ffmpeg to completion; -y overwrites earlier outputs and -nostdin keeps it from
		/// waiting on console input.
		/// </summary>
		static void FFMpeg(string args)
		{
			using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -v error -y " + args) { UseShellExecute = false }))
			{
				p.WaitForExit();
			}
		}

		/// <summary>
		/// Forms shown by this test, disposed in Dispose so no window outlives it.
		/// </summary>
		readonly List<Form> forms = new List<Form>();
		/// <summary>
		/// A failure thrown inside a modal answer; it cannot escape the timer tick, so it is kept
		/// here for Dispose to rethrow.
		/// </summary>
		Exception modalError;

		public void Dispose()
		{
			foreach (Form f in forms) f.Dispose();
			if (modalError != null) throw modalError;
		}

		/// <summary>
		/// The state a start on audioFile leaves: the rows that a start begins with, the art read anew from the file, and
		/// the per-user genre file not made yet, or holding userGenres.
		/// </summary>
		static void Prepare(string audioFile, bool keepAlbumArt = true, string userGenres = null)
		{
			frmMetadata.dtMetadata = StartRows;
			// A null userGenres deletes the per-user file so the dialog must make it from the
			// shipped list; otherwise the file is written with the given text.
			if (userGenres == null) File.Delete(UserGenres); else File.WriteAllText(UserGenres, userGenres);
			Settings s = Settings.Default;
			s.AlbumAudioFile = audioFile;
			// Empty means no picture is cached yet, so the dialog extracts the art from the audio
			// file anew.
			s.SameAsInputAlbumArtImageFile = "";
			s.AlbumArtImageFile = FFMpegAlbumArtHelper.SameAsInputFile;
			s.KeepAlbumArt = keepAlbumArt;
			s.MetadataID3v2 = true;
			s.MetadataID3v2_3 = false;
			// CopyMetadataFromAudio stays true until an OK, which turns it off, as the OK tests
			// check.
			s.CopyMetadataFromAudio = true;
		}

		/// <summary>
		/// Prepares the state and shows a new dialog modelessly, so the test keeps control and
		/// drives it directly.
		/// </summary>
		frmMetadata Open(string audioFile, bool keepAlbumArt = true, string userGenres = null)
		{
			Prepare(audioFile, keepAlbumArt, userGenres);
			return Show(new frmMetadata());
		}

		/// <summary>
		/// Registers the form for disposal before showing it, and returns it so calls can chain.
		/// </summary>
		frmMetadata Show(frmMetadata f)
		{
			forms.Add(f);
			f.Show();
			return f;
		}

		/// <summary>
		/// Reads an instance field, public or private, by name; a wrong name makes GetField return
		/// null and the call throw NullReferenceException.
		/// </summary>
		static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Toolbar items and dialog buttons are clicked through PerformClick, so their handlers run
		/// as for a user.
		/// </summary>
		static void Click(Form f, string button)
		{
			object b = Get<object>(f, button);
			if (b is ToolStripItem) ((ToolStripItem)b).PerformClick(); else ((Button)b).PerformClick();
		}

		/// <summary>
		/// Text of one column for every row; a null cell value gives an empty string through
		/// Convert.ToString.
		/// </summary>
		static string[] Column(DataGridView dg, int col)
		{
			return dg.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[col].Value)).ToArray();
		}

		/// <summary>
		/// Index of the first row whose tag name matches, or -1 when none does.
		/// </summary>
		static int Row(DataGridView dg, string tagName)
		{
			return Array.IndexOf(Column(dg, 0), tagName);
		}

		/// <summary>
		/// Enters a cell as a user does and returns its drop-down editor, focused, so that leaving
		/// the cell validates what was typed.
		/// </summary>
		static ComboBox Edit(DataGridView dg, int col, int row)
		{
			// Making the cell current opens its editor; the cast needs a combo box cell, such as a
			// name cell or the genre value cell.
			dg.CurrentCell = dg[col, row];
			ComboBox cb = (ComboBox)dg.EditingControl;
			cb.Focus();
			return cb;
		}

		/// <summary>
		/// Answers the next modal window whose class is named typeName: a timer finds it among the
		/// open forms and hands it to answer, which closes it. What answer throws fails the test.
		/// </summary>
		void OnModal(string typeName, Action<Form> answer)
		{
			// A WinForms timer ticks on the UI thread, so it still runs while a ShowDialog message
			// loop blocks the test; it polls every 100 ms until the window is visible.
			Timer t = new Timer { Interval = 100 };
			t.Tick += (s, e) =>
			{
				// Matching by class name also reaches windows whose types the test cannot
				// reference, such as the message box and the file dialog.
				Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Visible && x.GetType().Name == typeName);
				if (f == null) return;
				// Stopped before answering, so each answer runs only once even if it opens further
				// windows.
				t.Stop();
				t.Dispose();
				try
				{
					answer(f);
				}
				catch (Exception ex)
				{
					// Closing the form ends its modal loop so the test returns instead of hanging.
					modalError = ex;
					f.Close();
				}
			};
			t.Start();
		}

		[Fact]
		public void Start_OpensTheDialogFromTheSettings_AndSavesThemOnOK()
		{
			// A first start: every setting at its default.
			Settings.Default.Reset();
			frmMetadata.dtMetadata = StartRows;
			Dictionary<string, string> seen = new Dictionary<string, string>();
			// Runs inside Main's ShowDialog: records what the dialog shows, unticks ID3v2, then
			// presses OK so Main saves.
			OnModal("frmMetadata", f =>
			{
				seen["toolbar"] = string.Join(",", Get<ToolStrip>(f, "toolStrip1").Items.OfType<ToolStripButton>().Select(b => b.Text));
				seen["rows"] = Get<DataGridView>(f, "dgMetadata").Rows.Count.ToString();
				seen["checks"] = string.Join(",", new[] { "chkID3v2", "chkID3v2_3", "chkAlbumArt" }.Select(c => Get<CheckBox>(f, c).Text + "=" + Get<CheckBox>(f, c).Checked));
				seen["buttons"] = Get<Button>(f, "btnOK").Text + "," + Get<Button>(f, "btnCancel").Text;
				seen["placed"] = (Get<GroupBox>(f, "grpAlbumArt").Left > Get<DataGridView>(f, "dgMetadata").Right).ToString();
				Get<CheckBox>(f, "chkID3v2").Checked = false;
				Click(f, "btnOK");
			});

			// Calls Main itself with tone.mp3 as its argument, covering the argument handling and
			// the save on OK; it blocks until the answer closes the dialog.
			typeof(frmMetadata).Assembly.EntryPoint.Invoke(null, new object[] { new[] { Tone } });

			Assert.Equal("Add,Remove,Clear,Edit Genres,Reset Genres", seen["toolbar"]);
			Assert.Equal("6", seen["rows"]);
			Assert.Equal("ID3v2=True,ID3v2.3=True,Album Art=True", seen["checks"]);
			Assert.Equal("OK,Cancel", seen["buttons"]);
			Assert.Equal("True", seen["placed"]);

			// Reload reads back what Save wrote, so the checks prove the values were persisted
			// rather than merely held in memory.
			Settings.Default.Reload();
			Assert.Equal(Tone, Settings.Default.AlbumAudioFile);
			Assert.False(Settings.Default.MetadataID3v2);
			Assert.False(Settings.Default.CopyMetadataFromAudio);
			Assert.Equal(FFMpegAlbumArtHelper.SameAsInputFile, Settings.Default.AlbumArtImageFile);
			// A new dialog takes its check box from the reloaded settings.
			Assert.False(Get<CheckBox>(Show(new frmMetadata()), "chkID3v2").Checked);
		}

		[Fact]
		public void ReadTags_ListsTheFileTags_OneRowATag()
		{
			DataGridView dg = Get<DataGridView>(Open(Tone), "dgMetadata");

			// ffmpeg adds an encoder tag of its own when writing, giving six rows; its value
			// varies, so only the first five values are compared.
			Assert.Equal(new[] { "title", "artist", "album", "genre", "mood", "encoder" }, Column(dg, 0));
			// The title's '=', ';', '#' and backslash come through ReadTags unchanged.
			Assert.Equal(new[] { "Tone = A;#\\x", "Tester", "Tests", "Blues", "Calm" }, Column(dg, 1).Take(5));
			Assert.All(dg.Rows.Cast<DataGridViewRow>(), r => Assert.IsType<DataGridViewComboBoxCell>(r.Cells[0]));
			// Only the genre row's value cell is a drop-down; the other value cells are text
			// cells.
			Assert.IsType<DataGridViewTextBoxCell>(dg[1, 0]);
			Assert.IsType<DataGridViewComboBoxCell>(dg[1, 3]);
		}

		[Fact]
		public void ReadTags_AFileFfmpegCannotRead_GivesAnEmptyGrid()
		{
			// ffprobe gives no tags for a missing file, so the grid is empty and nothing throws.
			Assert.Equal(0, Get<DataGridView>(Open(Path.Combine(Dir, "missing.mp3")), "dgMetadata").Rows.Count);
		}

		[Fact]
		public void EditRows_AddRemoveAndClear()
		{
			frmMetadata f = Open(Tone);
			DataGridView dg = Get<DataGridView>(f, "dgMetadata");

			// Add appends a row named album with an empty value.
			Click(f, "tsbAdd");
			Assert.Equal(7, dg.Rows.Count);
			Assert.Equal("album", dg[0, 6].Value);
			Assert.Equal("", dg[1, 6].Value);

			// Remove deletes the row of the current cell.
			dg.CurrentCell = dg[1, 0];
			Click(f, "tsbRemove");
			Assert.Equal("artist", dg[0, 0].Value);
			Assert.Equal(6, dg.Rows.Count);

			Click(f, "tsbClear");
			Assert.Equal(0, dg.Rows.Count);
			// With no rows, Remove does nothing.
			Click(f, "tsbRemove");
			Assert.Equal(0, dg.Rows.Count);
		}

		[Fact]
		public void TagNames_OfferTheStandardAndTheFileNames_AndKeepATypedName()
		{
			frmMetadata f = Open(Tone);
			DataGridView dg = Get<DataGridView>(f, "dgMetadata");

			// The 21 standard names come first, then names from the file not among them, here only
			// mood.
			ComboBox cb = Edit(dg, 0, 0);
			Assert.Equal(21, f.str_tagnames.Length);
			Assert.Equal(f.str_tagnames.Concat(new[] { "mood" }), cb.Items.Cast<string>());

			// Moving to another cell validates the typed name, so the cell keeps it even though no
			// list held it.
			cb.Text = "lyricist";
			dg.CurrentCell = dg[1, 1];
			Assert.Equal("lyricist", dg[0, 0].Value);
			// The typed name now appears in the drop-down of other rows too.
			Assert.Contains("lyricist", Edit(dg, 0, 2).Items.Cast<string>());
		}

		[Fact]
		public void Genres_ComeFromThePerUserCopy_AndATypedGenreIsKept()
		{
			frmMetadata f = Open(Tone);
			DataGridView dg = Get<DataGridView>(f, "dgMetadata");
			// Opening copies the shipped genre list to the per-user file when that file is
			// missing.
			Assert.Equal(ExeGenres, File.ReadAllLines(UserGenres));

			ComboBox cb = Edit(dg, 1, 3);
			Assert.Equal(ExeGenres, cb.Items.Cast<string>());
			Assert.Equal("Blues", cb.Text);

			// A genre not in the list is kept in the cell and added to the drop-down.
			cb.Text = "Chiptune";
			dg.CurrentCell = dg[1, 0];
			Assert.Equal("Chiptune", dg[1, 3].Value);
			Assert.Contains("Chiptune", Edit(dg, 1, 3).Items.Cast<string>());
		}

		[Fact]
		public void Genres_ARowRenamedToGenre_GetsADropDownThatKeepsItsValue()
		{
			DataGridView dg = Get<DataGridView>(Open(Tone), "dgMetadata");

			// Renaming the artist row to genre turns its value cell into a drop-down; Tester is
			// added to the list so the value is kept.
			Edit(dg, 0, 1).Text = "genre";
			dg.CurrentCell = dg[1, 0];

			Assert.IsType<DataGridViewComboBoxCell>(dg[1, 1]);
			Assert.Equal("Tester", dg[1, 1].Value);
			Assert.Contains("Tester", Edit(dg, 1, 1).Items.Cast<string>());
		}

		[Fact]
		public void EditGenres_OKWritesTheFileAndTheDropDownFollows_CancelLeavesIt()
		{
			frmMetadata f = Open(Tone);
			DataGridView dg = Get<DataGridView>(f, "dgMetadata");
			string shown = null;

			// Armed before the click because Edit Genres opens frmTextBox modally and blocks.
			OnModal("frmTextBox", t =>
			{
				shown = ((frmTextBox)t).txtBox.Text;
				((frmTextBox)t).txtBox.Text = "Alpha" + Environment.NewLine + "Beta";
				Click(t, "btnOK");
			});
			Click(f, "tsbEditGenres");
			// The editor shows the per-user file, which here still equals the shipped one.
			Assert.Equal(File.ReadAllText(Path.Combine(Application.StartupPath, "Genres.txt")), shown);
			Assert.Equal(new[] { "Alpha", "Beta" }, File.ReadAllLines(UserGenres));
			// The genre drop-down follows the saved list at once.
			Assert.Equal(new[] { "Alpha", "Beta" }, Edit(dg, 1, 3).Items.Cast<string>());

			OnModal("frmTextBox", t =>
			{
				((frmTextBox)t).txtBox.Text = "Gamma";
				Click(t, "btnCancel");
			});
			Click(f, "tsbEditGenres");
			// Cancel leaves the file as OK last wrote it.
			Assert.Equal(new[] { "Alpha", "Beta" }, File.ReadAllLines(UserGenres));
		}

		[Fact]
		public void ResetGenres_OverwritesThePerUserFile_AndTheDropDownFollows()
		{
			frmMetadata f = Open(Tone, userGenres: "Alpha");
			// The list holds the per-user file's Alpha and also the genre read from the file,
			// Blues.
			Assert.Equal(new[] { "Alpha", "Blues" }, f.lstGenres);

			// Reset writes the shipped list over the per-user file.
			Click(f, "tsbResetGenres");

			Assert.Equal(ExeGenres, File.ReadAllLines(UserGenres));
			Assert.Equal(ExeGenres, f.lstGenres);
		}

		[Fact]
		public void AlbumArt_PreviewsTheFilePicture_ABrowsedImage_OrNothing_AndTheCheckBoxDrivesTheGroup()
		{
			// keepAlbumArt false leaves the check box clear and the group disabled until it is
			// ticked.
			frmMetadata f = Open(Tone, keepAlbumArt: false);
			PictureBox pic = Get<PictureBox>(f, "picAlbumArt");
			CheckBox chk = Get<CheckBox>(f, "chkAlbumArt");
			GroupBox grp = Get<GroupBox>(f, "grpAlbumArt");

			Assert.False(chk.Checked);
			Assert.False(grp.Enabled);
			chk.Checked = true;
			Assert.True(grp.Enabled);

			// The picture shown is tone.mp3's 48-pixel cover, extracted to a temporary file whose
			// path is cached in SameAsInputAlbumArtImageFile.
			Assert.Equal(48, pic.Image.Width);
			string cached = Settings.Default.SameAsInputAlbumArtImageFile;
			Assert.True(File.Exists(cached));

			// In the file dialog, the path is typed into the combo box level with the Open button,
			// then Open is pressed.
			OnModal("DialogForm", d =>
			{
				Button open = d.Controls.OfType<Button>().First(b => b.Text == "Open");
				d.Controls.OfType<ComboBox>().First(c => c.Top == open.Top).Text = Art;
				open.PerformClick();
			});
			Click(f, "btnImageFile");
			// A browsed image becomes the third entry and is shown, 32 pixels wide.
			Assert.Equal(2, f.cmbImageFile.SelectedIndex);
			Assert.Equal(Art, f.cmbImageFile.SelectedItem);
			Assert.Equal(32, pic.Image.Width);

			// Index 1 shows no picture.
			f.cmbImageFile.SelectedIndex = 1;
			Assert.Null(pic.Image);

			f.cmbImageFile.SelectedIndex = 0;
			Assert.Equal(48, pic.Image.Width);
			// Back at index 0 the cached extraction is reused, with the same path.
			Assert.Equal(cached, Settings.Default.SameAsInputAlbumArtImageFile);

			// A cached picture that is gone is read from the audio file again.
			f.cmbImageFile.SelectedIndex = 1;
			File.Delete(cached);
			f.cmbImageFile.SelectedIndex = 0;
			Assert.Equal(48, pic.Image.Width);

			chk.Checked = false;
			Assert.False(grp.Enabled);
		}

		[Fact]
		public void AlbumArt_AFileWithoutPicture_CachesNoneAndShowsNothing()
		{
			frmMetadata f = Open(Plain);

			// A file without a picture caches the None marker instead of a path.
			Assert.Equal(FFMpegAlbumArtHelper.None, Settings.Default.SameAsInputAlbumArtImageFile);
			Assert.Null(Get<PictureBox>(f, "picAlbumArt").Image);
		}

		[Fact]
		public void OK_StoresTheSettingsAndTheRows_WhichTheDialogShowsWhenOpenedAgain()
		{
			frmMetadata f = Open(Tone);
			DataGridView dg = Get<DataGridView>(f, "dgMetadata");
			Click(f, "tsbAdd");
			// The added image is entry 2, so OK stores its path.
			dg[1, 6].Value = "Best Of";
			Get<CheckBox>(f, "chkID3v2_3").Checked = true;
			f.cmbImageFile.Items.Add(Art);
			f.cmbImageFile.SelectedIndex = 2;

			Click(f, "btnOK");

			Assert.Equal(DialogResult.OK, f.DialogResult);
			Assert.True(Settings.Default.KeepAlbumArt);
			Assert.True(Settings.Default.MetadataID3v2);
			Assert.True(Settings.Default.MetadataID3v2_3);
			Assert.False(Settings.Default.CopyMetadataFromAudio);
			Assert.Equal(Art, Settings.Default.AlbumArtImageFile);
			string[] rows = dg.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();
			// OK copies the grid rows into the static table in their order.
			Assert.Equal(rows, frmMetadata.dtMetadata.Rows.Cast<System.Data.DataRow>().Select(r => r["tagname"] + "=" + r["tagvalue"]));
			Assert.Equal("album=Best Of", rows[6]);

			// Another audio file still shows the stored rows, since CopyMetadataFromAudio is now
			// false.
			Settings.Default.AlbumAudioFile = Plain;
			frmMetadata second = Show(new frmMetadata());
			DataGridView again = Get<DataGridView>(second, "dgMetadata");
			Assert.Equal(rows, again.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value));

			// Going back from the stored image to the input file's picture is stored too.
			Assert.Equal(Art, second.cmbImageFile.SelectedItem);
			// Choosing index 0 after a stored image path stores the SameAsInputFile marker again.
			second.cmbImageFile.SelectedIndex = 0;
			Click(second, "btnOK");
			Assert.Equal(FFMpegAlbumArtHelper.SameAsInputFile, Settings.Default.AlbumArtImageFile);
		}

		[Fact]
		public void OK_WithAStoredImagePathNotOnDisk_OrThePlaceholder_ShowsTheMessageAndStoresNothing()
		{
			// A stored path that is not on disk is still listed and selected, but shows no
			// picture.
			Prepare(Tone);
			string gone = Path.Combine(Dir, "gone.png");
			Settings.Default.AlbumArtImageFile = gone;
			frmMetadata f = Show(new frmMetadata());
			Assert.Equal(gone, f.cmbImageFile.SelectedItem);
			Assert.Null(Get<PictureBox>(f, "picAlbumArt").Image);

			// Both the missing file (2) and entry 1 have to block OK.
			foreach (int index in new[] { 2, 1 })
			{
				f.cmbImageFile.SelectedIndex = index;
				string message = null;

				// msgbox_text is the message box window's private text field.
				OnModal("MessageBoxForm", m =>
				{
					message = Get<string>(m, "msgbox_text");
					m.Close();
				});
				Click(f, "btnOK");

				Assert.Equal("Please specify a valid Album Art Image !", message);
				// DialogResult None means the dialog stays open; neither the settings nor the rows
				// are stored.
				Assert.Equal(DialogResult.None, f.DialogResult);
				Assert.Same(StartRows, frmMetadata.dtMetadata);
				Assert.True(Settings.Default.CopyMetadataFromAudio);
				Assert.Equal(gone, Settings.Default.AlbumArtImageFile);
			}
		}

		[Fact]
		public void Cancel_ClosesTheDialogAndStoresNothing()
		{
			Prepare(Tone);
			frmMetadata f = new frmMetadata();
			forms.Add(f);
			// The dialog is changed before Cancel so the checks show that the changes are dropped.
			OnModal("frmMetadata", m =>
			{
				Get<CheckBox>(m, "chkID3v2").Checked = false;
				Get<DataGridView>(m, "dgMetadata").Rows.Clear();
				Click(m, "btnCancel");
			});

			// ShowDialog, not Show, so the Cancel result is what it returns.
			Assert.Equal(DialogResult.Cancel, f.ShowDialog());
			Assert.True(Settings.Default.MetadataID3v2);
			Assert.True(Settings.Default.CopyMetadataFromAudio);
			// The row table is still the start one, so Cancel copied no rows.
			Assert.Same(StartRows, frmMetadata.dtMetadata);
		}
	}
}
