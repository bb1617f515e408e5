// Stand-in for Windows' nslookup.exe, since these machines have no DNS: it answers
// "-type=MX <domain>" from the table mx.txt beside it (domain, preference, mail host per line)
// in the shape Windows' nslookup prints, with CRLF line ends.
using System;
using System.IO;
using System.Text;

namespace nslookup
{
	class nslookup
	{
		static int Main(string[] args)
		{
			string domain = args.Length > 0 ? args[args.Length - 1] : "";
			StringBuilder output = new StringBuilder("Server:  UnKnown\r\nAddress:  127.0.0.1\r\n\r\n");
			bool found = false;
			foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mx.txt")))
			{
				string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 3 && !line.StartsWith("#") && string.Equals(parts[0], domain, StringComparison.OrdinalIgnoreCase))
				{
					output.Append(parts[0] + "\tMX preference = " + parts[1] + ", mail exchanger = " + parts[2] + "\r\n");
					found = true;
				}
			}
			if (!found)
			{
				output.Append("*** UnKnown can't find " + domain + ": Non-existent domain\r\n");
			}
			Console.Out.Write(output.ToString());
			return found ? 0 : 1;
		}
	}
}
