using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CraigsWatch.Tests
{
	public class UninstallTests
	{
		// Runs unstCW.exe with a registry of its own that holds the main window's settings, and the
		// msiexec.exe stand-in on PATH under both names Mono looks for; returns what they printed.
		static string Uninstall(string registry, string args)
		{
			string here = AppDomain.CurrentDomain.BaseDirectory;
			string tools = Path.Combine(registry, "tools");
			Directory.CreateDirectory(Path.Combine(registry, "LocalMachine", "software", "evmerel software", "craigswatch", "cf"));
			Directory.CreateDirectory(tools);
			// ln, not File.Copy: MONO_IOMAP would turn the backslash of the second name into a slash.
			foreach (string name in new[] { "msiexec.exe", "'\\msiexec.exe'" })
			{
				ProcessStartInfo ln = new ProcessStartInfo("ln", "-s \"" + Path.Combine(here, "msiexec.exe") + "\" " + name);
				ln.WorkingDirectory = tools;
				ln.UseShellExecute = false;
				Process.Start(ln).WaitForExit();
			}
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(here, "unstCW.exe") + "\" " + args);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
			start.EnvironmentVariables["PATH"] = tools + ":" + Environment.GetEnvironmentVariable("PATH");
			using (Process unst = Process.Start(start))
			{
				string output = unst.StandardOutput.ReadToEnd();
				unst.WaitForExit();
				Assert.Equal(0, unst.ExitCode);
				return output;
			}
		}

		static string Registry() { return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()); }

		[Fact]
		public void Uninstall_removes_the_settings_and_hands_the_product_to_the_installer()
		{
			string registry = Registry();
			string output = Uninstall(registry, "/u=CraigsWatch");
			Assert.Contains("msiexec stand-in: passive uninstall of \"CraigsWatch\"", output);
			Assert.False(Directory.Exists(Path.Combine(registry, "LocalMachine", "software", "evmerel software")));
		}

		[Fact]
		public void Without_a_u_switch_nothing_changes_and_nothing_starts()
		{
			string registry = Registry();
			Assert.Equal("", Uninstall(registry, "/q"));
			Assert.True(Directory.Exists(Path.Combine(registry, "LocalMachine", "software", "evmerel software", "craigswatch", "cf")));
		}
	}
}
