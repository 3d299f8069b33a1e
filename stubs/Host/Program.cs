// Host stand-in: the host program can't be had, so this does its part in loading the plug-in and no
// more. It opens its main window, creates HelloWorld.HelloWorld, sets MainForm, calls CF_pluginInit
// and CF_pluginShow, shows the plug-in in its window and calls CF_pluginClose when that window
// closes. With the argument "setup" it calls CF_pluginShowSetup instead and prints the result.
// Its working folder is its own, which holds plugins/HelloWorld/ and the host's Skins/.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Host
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Form main = new Form();
			main.Text = "Host";
			main.ClientSize = new Size(1024, 768);
			HelloWorld.HelloWorld plugin = Load(main);
			if (args.Length > 0 && args[0] == "setup")
			{
				Console.WriteLine(plugin.CF_pluginShowSetup());
				return;
			}
			main.Shown += delegate { plugin.CF_pluginShow(); };
			main.FormClosed += delegate { plugin.CF_pluginClose(); };
			Application.Run(main);
		}

		/// <summary>Creates the plug-in inside main and initialises it, as the host does.</summary>
		public static HelloWorld.HelloWorld Load(Form main)
		{
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			HelloWorld.HelloWorld plugin = new HelloWorld.HelloWorld();
			plugin.TopLevel = false;
			main.Controls.Add(plugin);
			plugin.MainForm = main;
			plugin.CF_pluginInit();
			return plugin;
		}
	}
}
