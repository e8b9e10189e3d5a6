/*
 * A resizable multi-line text editor dialog; OK and Cancel close it with their DialogResult, and
 * Escape cancels.
 */
using System.Windows.Forms;

namespace MP3JoinerExpert
{
	/// <summary>
	/// Shows a text to edit; OK and Cancel close the dialog with their DialogResult.
	/// </summary>
	public class frmTextBox : CustomForm
	{
		public TextBox txtBox;
		private Button btnOK;
		private Button btnCancel;

		public frmTextBox()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.txtBox = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.txtBox.Multiline = true;
			this.txtBox.AcceptsReturn = true;
			this.txtBox.ScrollBars = ScrollBars.Vertical;
			this.txtBox.Location = new System.Drawing.Point(12, 12);
			this.txtBox.Size = new System.Drawing.Size(360, 300);
			this.txtBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtBox.Name = "txtBox";

			this.btnOK.Text = "OK";
			this.btnOK.Location = new System.Drawing.Point(216, 324);
			this.btnOK.Size = new System.Drawing.Size(75, 25);
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Name = "btnOK";

			this.btnCancel.Text = "Cancel";
			this.btnCancel.Location = new System.Drawing.Point(297, 324);
			this.btnCancel.Size = new System.Drawing.Size(75, 25);
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";

			this.ClientSize = new System.Drawing.Size(384, 361);
			this.Controls.Add(this.txtBox);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.CancelButton = this.btnCancel;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "frmTextBox";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
