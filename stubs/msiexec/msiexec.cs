// Stand-in for Windows Installer's msiexec.exe, a host these machines lack: it prints what it was
// asked to do (the options and the action with its product) and exits 0. It removes nothing.
using System;

namespace msiexec
{
	class msiexec
	{
		static int Main(string[] args)
		{
			string options = "";
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "/uninstall" || args[i] == "/x")
				{
					Console.WriteLine("msiexec stand-in:" + options + " uninstall of \"" + (i + 1 < args.Length ? args[i + 1] : "") + "\"");
					return 0;
				}
				options += " " + args[i].TrimStart('/');
			}
			Console.WriteLine("msiexec stand-in: no action in:" + options);
			return 0;
		}
	}
}
