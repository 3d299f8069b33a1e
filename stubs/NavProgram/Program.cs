// Stand-in for the navigation program, which can't be had: it opens a window named "Navigation"
// and runs until that window is closed or the process is ended.
using System.Windows.Forms;

namespace NavProgram
{
	public static class Program
	{
		public static void Main()
		{
			Form window = new Form();
			window.Text = "Navigation";
			// Beside the host's 1024x768 window rather than over it.
			window.StartPosition = FormStartPosition.Manual;
			window.SetBounds(1060, 0, 200, 150);
			Application.Run(window);
		}
	}
}
