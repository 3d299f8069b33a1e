using System.Drawing;
using centrafuse.Plugins;

namespace HelloWorld
{
	/// <summary>
	/// A panel slot: the variant it shows (index into the variants) and its hit area.
	/// </summary>
	public class c_igo8_button
	{
		public int index;
		public Win32.RECT pos;

		public c_igo8_button(int index, Win32.RECT pos)
		{
			this.index = index;
			this.pos = pos;
		}
	}

	/// <summary>
	/// A panel button variant: its name, the host action it sends, its icon file and bitmap.
	/// </summary>
	public class c_igo8_panel_button
	{
		public string name;
		public CF_Actions action;
		public string icon;
		public Bitmap bitmap;

		public c_igo8_panel_button(string name, CF_Actions action, string icon)
		{
			this.name = name;
			this.action = action;
			this.icon = icon;
		}
	}
}
