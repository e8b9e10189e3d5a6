using System.Windows.Forms;

namespace MP3JoinerExpert
{
	/// <summary>
	/// Base class of the program's forms.
	/// </summary>
	public class CustomForm : Form
	{
	}
}
