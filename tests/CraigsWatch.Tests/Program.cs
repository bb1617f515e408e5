using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CraigsWatch.Tests
{
	// Drives the program's own code as the program joins it: the main window's handlers, its
	// message boxes, and local listeners standing in for the site and for mail servers.
	static class Program
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		public const string Key = @"Software\EvmeRel Software\Craigswatch\CF";

		// Removes all settings and saved tasks, writes the defaults as the main window does and
		// saves the given searches.
		public static void Reset(params string[] searches)
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\EvmeRel Software", false);
			if (Directory.Exists(TaskScheduler.Scheduler.Folder)) { Directory.Delete(TaskScheduler.Scheduler.Folder, true); }
			using (Main_Form form = new Main_Form()) { Call(form, "set_registry"); }
			Set("Q", CW.CW.b64Encode(string.Join("\n", searches)));
		}

		public static object Value(string name) { return Registry.LocalMachine.OpenSubKey(Key).GetValue(name); }

		public static void Set(string name, object value) { Registry.LocalMachine.OpenSubKey(Key, true).SetValue(name, value); }

		public static Main_Form Open()
		{
			Main_Form form = new Main_Form();
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, Any).GetValue(o); }

		public static object Call(object o, string method, params object[] args)
		{
			Type t = o as Type ?? o.GetType();
			if (args.Length == 0 && t.GetMethod(method, Any).GetParameters().Length == 2) { args = new object[] { null, EventArgs.Empty }; }
			try { return t.GetMethod(method, Any).Invoke(o is Type ? null : o, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		// Runs the action, answers every message box it opens and returns their texts.
		public static List<string> Boxes(Action action, DialogResult answer = DialogResult.OK)
		{
			List<string> shown = new List<string>();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form box in Application.OpenForms)
				{
					if (box.GetType().Name == "MessageBoxForm" && box.Visible && box.DialogResult == DialogResult.None)
					{
						shown.Add(Get<string>(box, "msgbox_text"));
						box.DialogResult = answer;
						break;
					}
				}
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			return shown;
		}

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}
	}

	// Answers each request with a page of the responder's, after recording the URL that was asked
	// for. The program's WebClient reaches it as its proxy, as it would reach the site.
	class Site : IDisposable
	{
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public readonly List<string> Urls = new List<string>();

		public Site(Func<string, string> responder)
		{
			listener.Start();
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
			new Thread(() => Serve(responder)) { IsBackground = true }.Start();
		}

		void Serve(Func<string, string> responder)
		{
			try
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					{
						StreamReader reader = new StreamReader(client.GetStream());
						string url = reader.ReadLine().Split(' ')[1];
						while (reader.ReadLine() != "") {}
						lock (Urls) { Urls.Add(url); }
						byte[] body = Encoding.UTF8.GetBytes(responder(url));
						byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
						client.GetStream().Write(head, 0, head.Length);
						client.GetStream().Write(body, 0, body.Length);
					}
				}
			}
			catch (Exception) {}
		}

		public void Dispose() { listener.Stop(); }
	}

	// A mail server on 127.0.0.1 that keeps each message it receives, its RCPT lines included.
	class Smtp : IDisposable
	{
		readonly TcpListener listener;
		public readonly List<string> Messages = new List<string>();

		public Smtp(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					{
						StreamReader reader = new StreamReader(client.GetStream());
						StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
						StringBuilder message = new StringBuilder();
						bool data = false;
						writer.WriteLine("220 localhost");
						for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
						{
							if (data && line == ".") { lock (Messages) { Messages.Add(message.ToString()); } message.Clear(); data = false; writer.WriteLine("250 ok"); }
							else if (data || line.StartsWith("RCPT")) { message.AppendLine(line); if (!data) { writer.WriteLine("250 ok"); } }
							else if (line.StartsWith("DATA")) { data = true; writer.WriteLine("354 go on"); }
							else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
							else { writer.WriteLine("250 ok"); }
						}
					}
				}
			}
			catch (Exception) {}
		}

		public void Dispose() { listener.Stop(); }
	}
}
