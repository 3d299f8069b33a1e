using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelloWorld.Tests
{
	/// <summary>
	/// Starts the plug-in the way the host stand-in does, with its config under a new folder, and
	/// keeps what the host stand-in prints.
	/// </summary>
	public class Harness : IDisposable
	{
		public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
		private static readonly string HostFile = Path.Combine(Folder, "host.xml");
		public readonly StringWriter Output = new StringWriter();
		public readonly StringWriter Errors = new StringWriter();
		public Form Main = new Form();
		public HelloWorld Plugin;
		private TextWriter stdout = Console.Out;
		private TextWriter stderr = Console.Error;
		private string hostSettings = File.ReadAllText(HostFile);

		public Harness()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "hw-" + Guid.NewGuid().ToString("N")));
			Environment.CurrentDirectory = Folder;
			Console.SetOut(Output);
			Console.SetError(Errors);
			Main.ClientSize = new Size(1024, 768);
		}

		public string ConfigFile
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Centrafuse/plugins/HelloWorld/config.xml"; }
		}

		/// <summary>Writes the defaults as the plug-in does, sets the given nodes, then loads it.</summary>
		public HelloWorld Start(params string[] settings)
		{
			new HelloWorld().Dispose();
			for (int i = 0; i < settings.Length; i += 2)
			{
				Set(settings[i], settings[i + 1]);
			}
			Plugin = Host.Program.Load(Main);
			return Plugin;
		}

		public void Set(string node, string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(ConfigFile);
			if (value == null)
			{
				XmlNode old = doc.SelectSingleNode("/APPCONFIG/" + node);
				old.ParentNode.RemoveChild(old);
			}
			else
			{
				doc.SelectSingleNode("/APPCONFIG/" + node).InnerText = value;
			}
			doc.Save(ConfigFile);
		}

		/// <summary>Changes the host stand-in's own settings, put back on Dispose.</summary>
		public void SetHost(string xpath, string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(HostFile);
			doc.SelectSingleNode(xpath).InnerText = value;
			doc.Save(HostFile);
		}

		public string Get(string node)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(ConfigFile);
			XmlNode found = doc.SelectSingleNode("/APPCONFIG/" + node);
			return found == null ? null : found.InnerText;
		}

		public static object Field(object owner, string name)
		{
			Type type = owner as Type ?? owner.GetType();
			return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(owner is Type ? null : owner);
		}

		/// <summary>Waits, pumping messages, until the host stand-in has printed text.</summary>
		public bool WaitFor(string text)
		{
			for (int i = 0; i < 100 && !Output.ToString().Contains(text); i++)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}
			return Output.ToString().Contains(text);
		}

		/// <summary>
		/// Answers modal forms as a person would: each step waits until the topmost open form
		/// matches, then acts on it. The next step is armed before acting, since acting may open
		/// the next modal form.
		/// </summary>
		private static List<System.Windows.Forms.Timer> scripts = new List<System.Windows.Forms.Timer>();

		public static void Script(params object[] steps)
		{
			Queue<object> queue = new Queue<object>(steps);
			Next(queue);
		}

		private static void Next(Queue<object> queue)
		{
			if (queue.Count == 0)
			{
				return;
			}
			Func<Form, bool> match = (Func<Form, bool>)queue.Dequeue();
			Action<Form> act = (Action<Form>)queue.Dequeue();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			scripts.Add(timer);
			timer.Tick += delegate
			{
				Form top = null;
				foreach (Form form in Application.OpenForms)
				{
					if (form.Visible)
					{
						top = form;
					}
				}
				if (top != null && match(top))
				{
					timer.Stop();
					Next(queue);
					act(top);
				}
			};
			timer.Start();
		}

		public static Func<Form, bool> Named(string name)
		{
			return form => form.Name == name;
		}

		public static void Press(Control form, string name)
		{
			((Button)form.Controls.Find(name, true)[0]).PerformClick();
		}

		/// <summary>Types text into a dialog's box and presses OK.</summary>
		public static Action<Form> Type(string text)
		{
			return form =>
			{
				form.Controls.Find("TEXT", true)[0].Text = text;
				Press(form, "OK");
			};
		}

		public static Action<Form> Pressing(params string[] names)
		{
			return form =>
			{
				foreach (string name in names)
				{
					Press(form, name);
				}
			};
		}

		public static string Text(Control form, string name)
		{
			return form.Controls.Find(name, true)[0].Text;
		}

		public void Dispose()
		{
			Thread drawing = Plugin == null ? null : (Thread)Field(Plugin, "oThread");
			if (drawing != null && drawing.IsAlive)
			{
				// Stopped before its window goes.
				drawing.Abort();
				drawing.Join(2000);
			}
			// A script left over from a failed test must not act on the next one.
			scripts.ForEach(timer => timer.Stop());
			scripts.Clear();
			Main.Dispose();
			File.WriteAllText(HostFile, hostSettings);
			Console.SetOut(stdout);
			Console.SetError(stderr);
		}
	}
}
