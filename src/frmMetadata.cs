/*
 * Edits the tag list and the album art choice for the joined audio file in a dialog. The
 * constructor loads tag name/value pairs and shows them in a two-column grid. The pairs come from
 * the static table left by the last accepted dialog or, on first use, from the audio file named in
 * settings. Name cells are combo boxes, and value cells become genre combo boxes when the name is
 * "genre". Grid events swap cell types and feed typed names and genres into the shared lists
 * lstTagNames and lstGenres, which refill the editing combo boxes each time they open. The genre
 * list lives in a per-user text file copied from the program folder on first use. OK checks the
 * image choice, writes the grid back into the table and stores options in application settings,
 * while Cancel changes neither.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MP3JoinerExpert
{
	/// <summary>
	/// Name cells are always DataGridViewComboBoxCell, and value cells are text cells except in
	/// genre rows, where they become combo cells; the handlers that cast CurrentCell rely on this.
	/// </summary>
	public class frmMetadata : CustomForm
	{
		#region Private Control Declarations
		private Button btnOK;
		private Button btnCancel;
		private DataGridView dgMetadata;
		private ToolStrip toolStrip1;
		private ToolStripButton tsbAdd;
		private ToolStripButton tsbRemove;
		private ToolStripSeparator toolStripSeparator4;
		private ToolTip toolTip1;
		private ToolStripButton tsbClear;
		private PictureBox picAlbumArt;
		private Label label1;
		private Button btnImageFile;
		private OpenFileDialog openFileDialog1;
		private GroupBox grpAlbumArt;
		public ComboBox cmbImageFile;
		private CheckBox chkID3v2;
		private CheckBox chkID3v2_3;
		private ToolStripButton tsbEditGenres;
		private ToolStripButton tsbResetGenres;
		private CheckBox chkAlbumArt;
		#endregion

		/// <summary>
		/// Holds the rows from the last accepted dialog for the whole process; when set, a new
		/// dialog shows it instead of rereading the audio file, and btnOK_Click clears and refills
		/// that same table object.
		/// </summary>
		public static DataTable dtMetadata = null;
		/// <summary>
		/// Table behind this dialog, with string columns tagname and tagvalue; it is rewritten from
		/// the grid only when OK is pressed.
		/// </summary>
		public DataTable dt = null;
		/// <summary>
		/// Suggested tag names; str_tagdesc holds a description at the same index for each of the
		/// 21 names.
		/// </summary>
		public string[] str_tagnames = null;
		public string[] str_tagdesc = null;
		/// <summary>
		/// Choices for the tag name editor: the suggested names first, then names read from the
		/// table, then names typed by the user, each listed once.
		/// </summary>
		public List<string> lstTagNames = new List<string>();
		/// <summary>
		/// Choices for the genre editor: the lines of the genre file, plus genres found in tags or
		/// typed in; FillGenres clears it and reloads it from the file.
		/// </summary>
		public List<string> lstGenres = new List<string>();
		/// <summary>
		/// Image path read from settings at construction; frmMetadata_Load turns it into the
		/// selection of cmbImageFile.
		/// </summary>
		public string AlbumArtImageFile = "";

		/// <summary>
		/// Set when a name or value editor is shown and cleared by cmb_Validated_TagName, so that
		/// handler does its work once per editing session.
		/// </summary>
		private bool InEditingControlShowed = false;

		/// <summary>
		/// FillGenres must run before the grid is built, because building the grid adds genres
		/// found in the tags to lstGenres and a later FillGenres would clear them.
		/// </summary>
		public frmMetadata()
		{
			this.InitializeComponent();

			str_tagnames = new string[]{
"album",
"album_artist",
"artist",
"comment",
"composer",
"copyright",
"creation_time",
"date",
"disc",
"encoder",
"encoded_by",
"filename",
"genre",
"language",
"performer",
"publisher",
"service_name",
"service_provider",
"title",
"track",
"variant_bitrate"};

			this.FillGenres();

			if (dtMetadata == null)
			{
				// First use: the existing tags of the audio file named in settings are read, one
				// row per key/value pair, in their original order.
				FFMpegMetadata ffData = new FFMpegMetadata(Properties.Settings.Default.AlbumAudioFile);

				dt = new DataTable("table");
				dt.Columns.Add("tagname");
				dt.Columns.Add("tagvalue");

				for (int i = 0; i < ffData.Metadata.Count; i++)
				{
					DataRow dr = dt.NewRow();
					dr["tagname"] = ffData.Metadata[i].Key;
					dr["tagvalue"] = ffData.Metadata[i].Value;

					dt.Rows.Add(dr);
				}
			}
			else
			{
				dt = dtMetadata;
			}


			// album art image filename
			AlbumArtImageFile = Properties.Settings.Default.AlbumArtImageFile;

			// Every handler looks up cells by the names colTagName and colTagValue, so these names
			// must match those lookups.
			dgMetadata.ColumnCount = 2;
			dgMetadata.Columns[0].Name = "colTagName";
			dgMetadata.Columns[0].HeaderText = TranslateHelper.Translate("Tag Name");

			dgMetadata.Columns[1].Name = "colTagValue";
			dgMetadata.Columns[1].HeaderText = TranslateHelper.Translate("Tag Value");

			for (int j = 0; j < str_tagnames.Length; j++)
			{
				lstTagNames.Add(str_tagnames[j]);
			}
			// Each table row becomes a grid row with a combo name cell; tag names and genres not
			// yet listed are added to the shared lists so the editors offer them later.
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				DataGridViewRow rw = new DataGridViewRow();


				DataGridViewComboBoxCell cmbTagName = new DataGridViewComboBoxCell();

				if (!lstTagNames.Contains(dt.Rows[i]["tagname"].ToString()))
				{
					lstTagNames.Add(dt.Rows[i]["tagname"].ToString());
				}

				if (!cmbTagName.Items.Contains(dt.Rows[i]["tagname"].ToString()))
				{
					cmbTagName.Items.Add(dt.Rows[i]["tagname"].ToString());
				}
				// A combo cell's value has to be one of its items, which is why the name is added
				// to the cell's own items first.
				cmbTagName.Value = dt.Rows[i]["tagname"].ToString();

				// Lower-casing makes "Genre" or "GENRE" count as the genre tag too.
				if (dt.Rows[i]["tagname"].ToString().ToLower() == "genre")
				{
					DataGridViewComboBoxCell cmbTagValue = new DataGridViewComboBoxCell();

					if (!lstGenres.Contains(dt.Rows[i]["tagvalue"].ToString()))
					{
						lstGenres.Add(dt.Rows[i]["tagvalue"].ToString());
					}

					if (!cmbTagValue.Items.Contains(dt.Rows[i]["tagvalue"].ToString()))
					{
						cmbTagValue.Items.Add(dt.Rows[i]["tagvalue"].ToString());
					}
					cmbTagValue.Value = dt.Rows[i]["tagvalue"].ToString();

					rw.Cells.Add(cmbTagName);
					rw.Cells.Add(cmbTagValue);
				}
				else
				{
					DataGridViewTextBoxCell txtTagValue = new DataGridViewTextBoxCell();

					txtTagValue.Value = dt.Rows[i]["tagvalue"].ToString();

					rw.Cells.Add(cmbTagName);
					rw.Cells.Add(txtTagValue);
				}
				dgMetadata.Rows.Add(rw);
			}

			str_tagdesc = new string[]{
"name of the set this work belongs to",
"main creator of the set/album, if different from artist. e.g. 'Various Artists' for compilation albums.",
"main creator of the work",
"any additional description of the file.",
"who composed the work, if different from artist.",
"name of copyright holder.",
"date when the file was created, preferably in ISO 8601.",
"date when the work was created, preferably in ISO 8601.",
"number of a subset, e.g. disc in a multi-disc collection.",
"name/settings of the software/hardware that produced the file.",
"person/group who created the file.",
"original name of the file.",
"genre",
"main language in which the work is performed, preferably in ISO 639-2 format. Multiple languages can be specified by separating them with commas.",
"artist who performed the work, if different from artist. E.g for 'Also sprach Zarathustra', artist would be 'Richard Strauss' and performer 'London Philharmonic Orchestra'.",
"name of the label/publisher.",
"name of the service in broadcasting (channel name).",
"name of the service provider in broadcasting.",
"name of the work.",
"number of this work in the set, can be in form current/total.",
"the total bitrate of the bitrate variant that the current stream is part of"};
		}

		/// <summary>
		/// Loads one genre per line from the per-user Genres.txt under the application data folder.
		/// If no user copy exists, it first creates the folder and copies the default file from the
		/// program folder. An empty line in the file becomes an empty genre.
		/// </summary>
		private void FillGenres()
		{
			string strGenrePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + Module.ShortApplicationTitle + "\\" + "Genres.txt";

			if (!File.Exists(strGenrePath))
			{
				if (!Directory.Exists(Path.GetDirectoryName(strGenrePath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(strGenrePath));
				}
				File.Copy(Application.StartupPath + "\\" + "Genres.txt", strGenrePath, true);
			}
			this.lstGenres.Clear();
			using (StreamReader sr = new StreamReader(strGenrePath))
			{
				string str = null;
				while ((str = sr.ReadLine()) != null)
				{
					this.lstGenres.Add(str);
				}
			}
		}

		/// <summary>
		/// Adds a row named after the first entry of lstTagNames, normally "album" since the
		/// suggested names come first; an empty entry is added when the list is empty so index 0
		/// always exists.
		/// </summary>
		private void tsbAdd_Click(object sender, EventArgs e)
		{
			DataGridViewRow rw = new DataGridViewRow();

			DataGridViewComboBoxCell cmbTagName = new DataGridViewComboBoxCell();

			if (this.lstTagNames.Count == 0) this.lstTagNames.Add("");
			cmbTagName.Items.Add(this.lstTagNames[0]);
			cmbTagName.Value = this.lstTagNames[0];

			// The value cell starts as a text cell even for genre; dgMetadata_CellEnter and
			// dgMetadata_CellClick turn it into a combo cell when the row is entered.
			DataGridViewTextBoxCell txtTagValue = new DataGridViewTextBoxCell();

			if (lstTagNames[0].ToLower() == "genre")
			{
				if (this.lstGenres.Count == 0) this.lstGenres.Add("");
				txtTagValue.Value = lstGenres[0];
			}
			else
			{
				txtTagValue.Value = "";
			}

			rw.Cells.Add(cmbTagName);
			rw.Cells.Add(txtTagValue);

			this.dgMetadata.Rows.Add(rw);
		}

		/// <summary>
		/// Removes only the row holding the current cell; nothing happens on an empty grid or with
		/// no current cell.
		/// </summary>
		private void tsbRemove_Click(object sender, EventArgs e)
		{
			if (this.dgMetadata.Rows.Count == 0) return;
			if (this.dgMetadata.CurrentRow == null) return;

			this.dgMetadata.Rows.Remove(this.dgMetadata.CurrentRow);
		}

		/// <summary>
		/// Empties the grid only; since the table is rebuilt from the grid on OK, clearing and then
		/// pressing OK stores no tags.
		/// </summary>
		private void tsbClear_Click(object sender, EventArgs e)
		{
			this.dgMetadata.Rows.Clear();
		}

		/// <summary>
		/// Stops without closing when album art is on and a selected entry past the first is not an
		/// existing file; otherwise saves options and rows and closes with OK.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			if (this.chkAlbumArt.Checked)
			{
				// Index 0 is "Same as Input File" and index 1 is the "<Custom Image File>"
				// placeholder. Index 1 and up are checked on disk, so the placeholder, which names
				// no file, asks for a real image.
				if ((this.cmbImageFile.SelectedIndex > 0) && !File.Exists(this.cmbImageFile.SelectedItem.ToString()))
				{
					Module.ShowMessage("Please specify a valid Album Art Image !");
					return;
				}
			}

			// grpAlbumArt.Enabled follows chkAlbumArt through chkAlbumArt_CheckedChanged, so this
			// stores the checkbox state.
			Properties.Settings.Default.KeepAlbumArt = this.grpAlbumArt.Enabled;
			Properties.Settings.Default.MetadataID3v2 = this.chkID3v2.Checked;
			Properties.Settings.Default.MetadataID3v2_3 = this.chkID3v2_3.Checked;
			Properties.Settings.Default.CopyMetadataFromAudio = false;
			// The table is emptied and refilled in grid order, so removed grid rows disappear from
			// it; every cell must hold a value here, as ToString is called on it directly.
			this.dt.Rows.Clear();

			for (int i = 0; i < this.dgMetadata.Rows.Count; i++)
			{
				DataRow dr = this.dt.NewRow();

				dr["tagname"] = this.dgMetadata.Rows[i].Cells["colTagName"].Value.ToString();
				dr["tagvalue"] = this.dgMetadata.Rows[i].Cells["colTagValue"].Value.ToString();
				this.dt.Rows.Add(dr);
			}
			// Publishing the table makes the next dialog, and any reader of dtMetadata, see these
			// rows.
			dtMetadata = this.dt;

			// With album art unchecked, or with index 0 selected, the setting falls back to
			// SameAsInputFile.
			if (!this.chkAlbumArt.Checked || this.cmbImageFile.SelectedIndex == 0)
			{
				Properties.Settings.Default.AlbumArtImageFile = FFMpegAlbumArtHelper.SameAsInputFile;
			}
			else
			{ 
				// Example: with a picked file at index 2, its full path is stored, and
				// frmMetadata_Load brings it back as the selected entry.
				Properties.Settings.Default.AlbumArtImageFile = this.cmbImageFile.SelectedItem.ToString();
			}

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Cancel writes no settings and leaves dtMetadata as it was.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Overwrites the user's genre file with the default copy from the program folder, then
		/// reloads lstGenres, which drops genres added during this session.
		/// </summary>
		private void btnResetGenres_Click(object sender, EventArgs e)
		{
			string strGenrePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + Module.ShortApplicationTitle + "\\" + "Genres.txt";

			if (!Directory.Exists(Path.GetDirectoryName(strGenrePath)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(strGenrePath));
			}
			File.Copy(Application.StartupPath + "\\" + "Genres.txt", strGenrePath, true);
			this.FillGenres();
		}

		/// <summary>
		/// Shows the whole genre file in a text box dialog. On OK the text replaces the file and
		/// lstGenres is reloaded, and on cancel the file is left alone. The dialog is disposed
		/// either way.
		/// </summary>
		private void btnEditGenres_Click(object sender, EventArgs e)
		{
			string strGenrePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + Module.ShortApplicationTitle + "\\" + "Genres.txt";

			if (!File.Exists(strGenrePath))
			{
				if (!Directory.Exists(Path.GetDirectoryName(strGenrePath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(strGenrePath));
				}
				File.Copy(Application.StartupPath + "\\" + "Genres.txt", strGenrePath, true);
			}

			string strGenres = "";
			frmTextBox frmTextBox;

			using (StreamReader sr = new StreamReader(strGenrePath))
			{
				strGenres = sr.ReadToEnd();
			}

			frmTextBox = new frmTextBox();
			frmTextBox.txtBox.Text = strGenres;
			frmTextBox.Text = TranslateHelper.Translate("Edit Genres");

			if (frmTextBox.ShowDialog() == DialogResult.OK)
			{
				using (StreamWriter sw = new StreamWriter(strGenrePath))
				{
					sw.Write(frmTextBox.txtBox.Text);
				}
				this.FillGenres();
			}
			frmTextBox.Dispose();
		}

		/// <summary>
		/// The grid reuses its editing control, so each time an editor opens it is refilled from
		/// the list for its column and given exactly one Validated handler. The two removals drop
		/// whichever handler a previous cell attached; removing one that is not attached does
		/// nothing.
		/// </summary>
		private void dgMetadata_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control is ComboBox && dgMetadata.CurrentCell.OwningColumn.Name == "colTagValue")
			{
				this.InEditingControlShowed = true;

				ComboBox cb = e.Control as ComboBox;
				cb.BackColor = Color.White;
				// DropDown style lets the user type a genre that is not in the list.
				cb.DropDownStyle = ComboBoxStyle.DropDown;

				cb.Items.Clear();
				for (int i = 0; i < this.lstGenres.Count; i++)
				{
					cb.Items.Add(this.lstGenres[i]);

					if (this.lstGenres[i] == e.Control.Text)
					{
						cb.SelectedIndex = i;
					}
				}
				// The cell's own value is put back as the text, so a value missing from lstGenres
				// still shows.
				if (dgMetadata.CurrentCell.Value != null)
				{
					cb.Text = dgMetadata.CurrentCell.Value.ToString();
				}

				cb.Validated -= new EventHandler(this.cmb_Validated_TagValue);
				cb.Validated -= new EventHandler(this.cmb_Validated_TagName);
				cb.Validated += new EventHandler(this.cmb_Validated_TagValue);
			}
			else if (e.Control is ComboBox && dgMetadata.CurrentCell.OwningColumn.Name == "colTagName")
			{
				this.InEditingControlShowed = true;

				ComboBox cb = e.Control as ComboBox;

				cb.Validated -= new EventHandler(this.cmb_Validated_TagValue);
				cb.Validated -= new EventHandler(this.cmb_Validated_TagName);
				cb.Validated += new EventHandler(this.cmb_Validated_TagName);

				// The text is taken before the items are cleared and restored afterwards if it
				// changed, so the name being edited survives the refill.
				string strTag = cb.Text;
				cb.DropDownStyle = ComboBoxStyle.DropDown;

				cb.Items.Clear();
				for (int i = 0; i < this.lstTagNames.Count; i++)
				{
					cb.Items.Add(this.lstTagNames[i]);
					if (this.lstTagNames[i] == strTag)
					{
						cb.SelectedIndex = i;
					}
				}
				// A name not in lstTagNames is appended so the editor can still select it.
				if (!cb.Items.Contains(strTag))
				{
					cb.Items.Add(strTag);
					cb.SelectedIndex = cb.Items.Count - 1;
				}
				if (cb.Text != strTag)
				{
					cb.Text = strTag;
				}
				// The grid cell also needs the name among its items, or the grid raises a data
				// error for its value.
				DataGridViewComboBoxCell dgvccTagName = (DataGridViewComboBoxCell)dgMetadata.CurrentCell;

				if (!dgvccTagName.Items.Contains(strTag))
				{
					dgvccTagName.Items.Add(strTag);
					dgvccTagName.Value = strTag;
				} 
			}
		}

		/// <summary>
		/// Runs once, when the genre editor is validated. It detaches itself and makes sure the
		/// typed text is an item of the editor and of the cell and is in lstGenres. It then commits
		/// the text to the cell.
		/// </summary>
		private void cmb_Validated_TagValue(object sender, EventArgs e)
		{
			ComboBox cb = (ComboBox)sender;
			cb.Validated -= new EventHandler(this.cmb_Validated_TagValue);

			DataGridViewComboBoxCell dgvCmb = (DataGridViewComboBoxCell)dgMetadata.CurrentCell;
			string strTag = cb.Text;

			int idx = cb.Items.IndexOf(strTag);
			if (idx < 0)
			{
				cb.Items.Add(strTag);
				cb.SelectedIndex = cb.Items.Count - 1;
			}
			else
			{
				cb.SelectedIndex = idx;
			}
			if (dgvCmb.Items.IndexOf(strTag) < 0)
			{
				dgvCmb.Items.Add(strTag);
			}
			if (!this.lstGenres.Contains(strTag))
			{
				this.lstGenres.Add(strTag);
			}
			dgvCmb.Value = strTag;

			// The value is set both before and after EndEdit so the typed text is what remains in
			// the cell once the edit is committed.
			dgMetadata.CurrentCell.Value = strTag;
			dgMetadata.EndEdit();
			dgMetadata.CurrentCell.Value = strTag;
		}

		/// <summary>
		/// Same steps as cmb_Validated_TagValue for a name, with new names added to lstTagNames;
		/// the InEditingControlShowed check makes later Validated events do nothing until the next
		/// editor is shown.
		/// </summary>
		private void cmb_Validated_TagName(object sender, EventArgs e)
		{
			if (!this.InEditingControlShowed) return;
			this.InEditingControlShowed = false;
			ComboBox cb = (ComboBox)sender;
			cb.Validated -= new EventHandler(this.cmb_Validated_TagName);
			DataGridViewComboBoxCell dgvCmb = (DataGridViewComboBoxCell)dgMetadata.CurrentCell;
			string strTag = cb.Text;

			int idx = cb.Items.IndexOf(strTag);
			if (idx < 0)
			{
				cb.Items.Add(strTag);
				cb.SelectedIndex = cb.Items.Count - 1;
			}
			else
			{
				cb.SelectedIndex = idx;
			}
			if (dgvCmb.Items.IndexOf(strTag) < 0)
			{
				dgvCmb.Items.Add(strTag);
			}
			if (!this.lstTagNames.Contains(strTag))
			{
				this.lstTagNames.Add(strTag);
			}
			dgMetadata.CurrentCell.Value = strTag;
			dgMetadata.EndEdit();
			dgMetadata.CurrentCell.Value = strTag;
		}

		private void fillcmb()
		{
		}

		/// <summary>
		/// When a name is being committed as genre, turns the row's value cell into a combo cell
		/// that keeps the current text. Example: a row named "date" with value "Jazz", retyped to
		/// "genre", gets a combo cell holding "Jazz", and "Jazz" joins lstGenres if it was missing.
		/// </summary>
		private void dgMetadata_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (dgMetadata.Columns[e.ColumnIndex].Name == "colTagName")
			{
				// FormattedValue is the pending text, so this check sees the new name before it is
				// stored.
				if (e.FormattedValue.ToString().ToLower() == "genre")
				{
					string strTag = (string)dgMetadata["colTagValue", e.RowIndex].Value;
					DataGridViewComboBoxCell cmb = null;

					if (!(dgMetadata["colTagValue", e.RowIndex] is DataGridViewComboBoxCell))
					{
						cmb = new DataGridViewComboBoxCell();
						dgMetadata["colTagValue", e.RowIndex] = cmb;
					}
					else
					{
						cmb = (DataGridViewComboBoxCell)dgMetadata["colTagValue", e.RowIndex];
					}
					if (strTag != null)
					{
						if (!cmb.Items.Contains(strTag))
						{
							cmb.Items.Add(strTag);
							if (!this.lstGenres.Contains(strTag)) this.lstGenres.Add(strTag);
						}
						cmb.Value = strTag;
					}
				}
			}
		}

		/// <summary>
		/// When a genre row whose value is still a text cell is entered, such as one made by
		/// tsbAdd_Click, a combo cell with the same text is swapped in and its editor is opened at
		/// once.
		/// </summary>
		private void dgMetadata_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			if (dgMetadata["colTagName", e.RowIndex].Value == null) return;
			if (dgMetadata["colTagName", e.RowIndex].Value.ToString().ToLower() == "genre")
			{
				if (!(dgMetadata["colTagValue", e.RowIndex] is DataGridViewComboBoxCell))
				{
					string strTag = (string)dgMetadata["colTagValue", e.RowIndex].Value;
					DataGridViewComboBoxCell cmb = new DataGridViewComboBoxCell();
					dgMetadata["colTagValue", e.RowIndex] = cmb;
					if (strTag != null)
					{
						if (!cmb.Items.Contains(strTag))
						{
							cmb.Items.Add(strTag);
						}
						cmb.Value = strTag;
					}
					dgMetadata.BeginEdit(true);
				}
			}
		}

		/// <summary>
		/// Same swap as dgMetadata_CellEnter, for clicks; a header click has row index -1 and is
		/// ignored.
		/// </summary>
		private void dgMetadata_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || dgMetadata["colTagName", e.RowIndex].Value == null) return;
			if (dgMetadata["colTagName", e.RowIndex].Value.ToString().ToLower() == "genre")
			{
				if (!(dgMetadata["colTagValue", e.RowIndex] is DataGridViewComboBoxCell))
				{
					string strTag = (string)dgMetadata["colTagValue", e.RowIndex].Value;
					DataGridViewComboBoxCell cmb = new DataGridViewComboBoxCell();
					dgMetadata["colTagValue", e.RowIndex] = cmb;
					if (strTag != null)
					{
						if (!cmb.Items.Contains(strTag))
						{
							cmb.Items.Add(strTag);
						}
						cmb.Value = strTag;
					}
					dgMetadata.BeginEdit(true);
				}
			}
		}

		/// <summary>
		/// Suppresses the grid's exception for bad cell values, such as a combo value missing from
		/// its items.
		/// </summary>
		private void dgMetadata_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			e.ThrowException = false;
		}

		/// <summary>
		/// Restores the checkboxes from settings and builds the image list. Index 0 takes art from
		/// the input file and index 1 is the custom placeholder. A stored custom path is added as
		/// index 2 and selected, and a stored None turns album art off with index 0 selected.
		/// </summary>
		private void frmMetadata_Load(object sender, EventArgs e)
		{
			this.chkID3v2.Checked = Properties.Settings.Default.MetadataID3v2;
			this.chkID3v2_3.Checked = Properties.Settings.Default.MetadataID3v2_3;
			this.chkAlbumArt.Checked = Properties.Settings.Default.KeepAlbumArt;
			this.grpAlbumArt.Enabled = this.chkAlbumArt.Checked;

			this.cmbImageFile.Items.Add(TranslateHelper.Translate("Same as Input File"));
			this.cmbImageFile.Items.Add(TranslateHelper.Translate("<Custom Image File>"));

			if ((AlbumArtImageFile != FFMpegAlbumArtHelper.SameAsInputFile) && (AlbumArtImageFile != FFMpegAlbumArtHelper.None))
			{
				this.cmbImageFile.Items.Add(AlbumArtImageFile);

				this.cmbImageFile.SelectedIndex = cmbImageFile.Items.Count - 1;
			}
			else if (AlbumArtImageFile == FFMpegAlbumArtHelper.None)
			{
				this.chkAlbumArt.Checked = false;
				this.grpAlbumArt.Enabled = false;
				this.cmbImageFile.SelectedIndex = 0;
			}
			else
			{
				this.cmbImageFile.SelectedIndex = 0;
			}

			// Called directly so the preview matches the final selection.
			cmbImageFile_SelectedIndexChanged(null,null);
		}

		/// <summary>
		/// Each chosen file is appended as a new entry and selected, so picking the same file twice
		/// lists it twice.
		/// </summary>
		private void btnImageFile_Click(object sender, EventArgs e)
		{
			this.openFileDialog1.FileName = "";
			this.openFileDialog1.Filter = "Image Files (*.gif;*.jpg;*.png)|*.gif;*.jpg;*.png|All Files (*.*)|*.*";
			if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				this.cmbImageFile.Items.Add(this.openFileDialog1.FileName);
				this.cmbImageFile.SelectedIndex = this.cmbImageFile.Items.Count - 1;
				this.cmbImageFile_SelectedIndexChanged(null,null);
			}

		}

		/// <summary>
		/// Updates the album art preview. Index 0 shows the image taken from the input audio file,
		/// the placeholder or a path not on disk shows nothing, and any other entry is loaded from its
		/// path.
		/// </summary>
		private void cmbImageFile_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The replaced preview is disposed at the end, which releases its file.
			Image imgOld = this.picAlbumArt.Image;

			if (this.cmbImageFile.SelectedIndex == 0)
			{
				// The extracted image path is cached in settings, so the input file is read only
				// once, or again when the cached image is gone. None is stored when the file has no
				// art, so extraction is not retried.
				if (string.IsNullOrEmpty(Properties.Settings.Default.SameAsInputAlbumArtImageFile) || (Properties.Settings.Default.SameAsInputAlbumArtImageFile != FFMpegAlbumArtHelper.None && !File.Exists(Properties.Settings.Default.SameAsInputAlbumArtImageFile)))
				{
					FFMpegAlbumArtHelper ffh = new FFMpegAlbumArtHelper();
					string strImageFile = ffh.GetAlbumArtImage(Properties.Settings.Default.AlbumAudioFile);
					Properties.Settings.Default.SameAsInputAlbumArtImageFile = strImageFile;
					if (strImageFile != null)
					{
						this.picAlbumArt.Image = Image.FromFile(strImageFile);
					}
					else
					{
						Properties.Settings.Default.SameAsInputAlbumArtImageFile = FFMpegAlbumArtHelper.None;
					}
				}
				else if (Properties.Settings.Default.SameAsInputAlbumArtImageFile != FFMpegAlbumArtHelper.None)
				{
					this.picAlbumArt.Image = Image.FromFile(Properties.Settings.Default.SameAsInputAlbumArtImageFile);
				}
			}
			else
			{
				// The placeholder is matched by its translated text, the same text added in
				// frmMetadata_Load.
				if (this.cmbImageFile.Text == TranslateHelper.Translate("<Custom Image File>") || !File.Exists(this.cmbImageFile.Items[this.cmbImageFile.SelectedIndex].ToString()))
				{
					this.picAlbumArt.Image = null;
				}
				else
				{
					this.picAlbumArt.Image = Image.FromFile(this.cmbImageFile.Items[this.cmbImageFile.SelectedIndex].ToString());
				}
			}
			// Example: with None cached and index 0 chosen, no new image is set, so the old
			// preview is still the one shown and is not disposed.
			if (imgOld != null && imgOld != this.picAlbumArt.Image) imgOld.Dispose();
		}

		/// <summary>
		/// Disabling the group greys out the image list, the picker button and the preview
		/// together.
		/// </summary>
		private void chkAlbumArt_CheckedChanged(object sender, EventArgs e)
		{
			this.grpAlbumArt.Enabled = this.chkAlbumArt.Checked;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMetadata));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.chkID3v2 = new System.Windows.Forms.CheckBox();
			this.chkID3v2_3 = new System.Windows.Forms.CheckBox();
			this.grpAlbumArt = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnImageFile = new System.Windows.Forms.Button();
			this.picAlbumArt = new System.Windows.Forms.PictureBox();
			this.cmbImageFile = new System.Windows.Forms.ComboBox();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbAdd = new System.Windows.Forms.ToolStripButton();
			this.tsbRemove = new System.Windows.Forms.ToolStripButton();
			this.tsbClear = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbEditGenres = new System.Windows.Forms.ToolStripButton();
			this.tsbResetGenres = new System.Windows.Forms.ToolStripButton();
			this.dgMetadata = new System.Windows.Forms.DataGridView();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.chkAlbumArt = new System.Windows.Forms.CheckBox();
			this.grpAlbumArt.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picAlbumArt)).BeginInit();
			this.toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgMetadata)).BeginInit();
			this.SuspendLayout();
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// chkID3v2
			// 
			resources.ApplyResources(this.chkID3v2, "chkID3v2");
			this.chkID3v2.BackColor = System.Drawing.Color.Transparent;
			this.chkID3v2.ForeColor = System.Drawing.Color.DarkBlue;
			this.chkID3v2.Name = "chkID3v2";
			this.chkID3v2.UseVisualStyleBackColor = false;
			// 
			// chkID3v2_3
			// 
			resources.ApplyResources(this.chkID3v2_3, "chkID3v2_3");
			this.chkID3v2_3.BackColor = System.Drawing.Color.Transparent;
			this.chkID3v2_3.ForeColor = System.Drawing.Color.DarkBlue;
			this.chkID3v2_3.Name = "chkID3v2_3";
			this.chkID3v2_3.UseVisualStyleBackColor = false;
			// 
			// grpAlbumArt
			// 
			this.grpAlbumArt.Controls.Add(this.label1);
			this.grpAlbumArt.Controls.Add(this.btnImageFile);
			this.grpAlbumArt.Controls.Add(this.picAlbumArt);
			this.grpAlbumArt.Controls.Add(this.cmbImageFile);
			resources.ApplyResources(this.grpAlbumArt, "grpAlbumArt");
			this.grpAlbumArt.Name = "grpAlbumArt";
			this.grpAlbumArt.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Name = "label1";
			// 
			// btnImageFile
			// 
			resources.ApplyResources(this.btnImageFile, "btnImageFile");
			this.btnImageFile.Name = "btnImageFile";
			this.btnImageFile.UseVisualStyleBackColor = true;
			this.btnImageFile.Click += new System.EventHandler(this.btnImageFile_Click);
			// 
			// picAlbumArt
			// 
			resources.ApplyResources(this.picAlbumArt, "picAlbumArt");
			this.picAlbumArt.Name = "picAlbumArt";
			this.picAlbumArt.TabStop = false;
			// 
			// cmbImageFile
			// 
			resources.ApplyResources(this.cmbImageFile, "cmbImageFile");
			this.cmbImageFile.FormattingEnabled = true;
			this.cmbImageFile.Name = "cmbImageFile";
			this.cmbImageFile.SelectedIndexChanged += new System.EventHandler(this.cmbImageFile_SelectedIndexChanged);
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAdd,
            this.tsbRemove,
            this.tsbClear,
            this.toolStripSeparator4,
            this.tsbEditGenres,
            this.tsbResetGenres});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// tsbAdd
			// 
			resources.ApplyResources(this.tsbAdd, "tsbAdd");
			this.tsbAdd.Image = global::MP3JoinerExpert.Properties.Resources.add1;
			this.tsbAdd.Name = "tsbAdd";
			this.tsbAdd.Click += new System.EventHandler(this.tsbAdd_Click);
			// 
			// tsbRemove
			// 
			resources.ApplyResources(this.tsbRemove, "tsbRemove");
			this.tsbRemove.Image = global::MP3JoinerExpert.Properties.Resources.delete1;
			this.tsbRemove.Name = "tsbRemove";
			this.tsbRemove.Click += new System.EventHandler(this.tsbRemove_Click);
			// 
			// tsbClear
			// 
			resources.ApplyResources(this.tsbClear, "tsbClear");
			this.tsbClear.Image = global::MP3JoinerExpert.Properties.Resources.brush21;
			this.tsbClear.Name = "tsbClear";
			this.tsbClear.Click += new System.EventHandler(this.tsbClear_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// tsbEditGenres
			// 
			resources.ApplyResources(this.tsbEditGenres, "tsbEditGenres");
			this.tsbEditGenres.Image = global::MP3JoinerExpert.Properties.Resources.edit1;
			this.tsbEditGenres.Name = "tsbEditGenres";
			this.tsbEditGenres.Click += new System.EventHandler(this.btnEditGenres_Click);
			// 
			// tsbResetGenres
			// 
			resources.ApplyResources(this.tsbResetGenres, "tsbResetGenres");
			this.tsbResetGenres.Image = global::MP3JoinerExpert.Properties.Resources.refresh;
			this.tsbResetGenres.Name = "tsbResetGenres";
			this.tsbResetGenres.Click += new System.EventHandler(this.btnResetGenres_Click);
			// 
			// dgMetadata
			// 
			this.dgMetadata.AllowUserToAddRows = false;
			this.dgMetadata.AllowUserToDeleteRows = false;
			resources.ApplyResources(this.dgMetadata, "dgMetadata");
			this.dgMetadata.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dgMetadata.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgMetadata.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dgMetadata.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dgMetadata.DefaultCellStyle = dataGridViewCellStyle2;
			this.dgMetadata.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dgMetadata.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.dgMetadata.Name = "dgMetadata";
			this.dgMetadata.RowHeadersVisible = false;
			this.dgMetadata.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgMetadata_CellClick);
			this.dgMetadata.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgMetadata_CellEnter);
			this.dgMetadata.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgMetadata_CellValidating);
			this.dgMetadata.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgMetadata_DataError);
			this.dgMetadata.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgMetadata_EditingControlShowing);
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Image = global::MP3JoinerExpert.Properties.Resources.check;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Image = global::MP3JoinerExpert.Properties.Resources.exit;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// chkAlbumArt
			// 
			resources.ApplyResources(this.chkAlbumArt, "chkAlbumArt");
			this.chkAlbumArt.BackColor = System.Drawing.Color.Transparent;
			this.chkAlbumArt.ForeColor = System.Drawing.Color.DarkBlue;
			this.chkAlbumArt.Name = "chkAlbumArt";
			this.chkAlbumArt.UseVisualStyleBackColor = false;
			this.chkAlbumArt.CheckedChanged += new System.EventHandler(this.chkAlbumArt_CheckedChanged);
			// 
			// frmMetadata
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.chkAlbumArt);
			this.Controls.Add(this.chkID3v2);
			this.Controls.Add(this.chkID3v2_3);
			this.Controls.Add(this.grpAlbumArt);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.dgMetadata);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "frmMetadata";
			this.Load += new System.EventHandler(this.frmMetadata_Load);
			this.grpAlbumArt.ResumeLayout(false);
			this.grpAlbumArt.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picAlbumArt)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgMetadata)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
