// Stand-in for the classifieds site's search, which these machines cannot reach: an HTTP server on
// 127.0.0.1, port from the command line, that the program reaches through http_proxy. It answers
// http://<city code>.craigslist.org/search/<category>[/<subdir>]?query=... from listings.txt beside
// it (tab-separated: city code, subdir or -, category, id, title, text, price, has picture yes/no).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SiteServer
{
	class SiteServer
	{
		static void Main(string[] args)
		{
			string[] listings = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "listings.txt"));
			TcpListener listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(args[0]));
			listener.Start();
			Console.WriteLine("listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string target = reader.ReadLine().Split(' ')[1];
					string host = "";
					for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
					{
						if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) { host = line.Substring(5).Trim(); }
					}
					Console.WriteLine(host + " " + target);
					byte[] body = Encoding.UTF8.GetBytes(Search(listings, host, new Uri(new Uri("http://" + host), target)));
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
			}
		}

		public static string Search(string[] listings, string host, Uri url)
		{
			string city = host.Split('.')[0];
			string[] path = url.AbsolutePath.Trim('/').Split('/');
			Dictionary<string, string> query = new Dictionary<string, string>();
			foreach (string pair in url.Query.TrimStart('?').Split('&'))
			{
				string[] kv = pair.Split(new char[] { '=' }, 2);
				query[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
			}
			string words = query.ContainsKey("query") ? query["query"] : "";
			string min = query.ContainsKey("minAsk") ? query["minAsk"] : "";
			string max = query.ContainsKey("maxAsk") ? query["maxAsk"] : "";
			bool titles_only = query.ContainsKey("srchType") && query["srchType"] == "T";
			bool has_pic = query.ContainsKey("hasPic") && query["hasPic"] == "1";

			StringBuilder page = new StringBuilder("<html><body>\n");
			int hits = 0;
			foreach (string line in listings)
			{
				string[] l = line.Split('\t');
				if (l.Length < 8 || path.Length < 2 || path[0] != "search" || l[0] != city || l[2] != path[1]) { continue; }
				if (path.Length > 2 && l[1] != path[2]) { continue; }
				int price = Convert.ToInt32(l[6]);
				if ((min != "" && price < Convert.ToInt32(min)) || (max != "" && price > Convert.ToInt32(max))) { continue; }
				if (has_pic && l[7] != "yes") { continue; }
				string text = (titles_only ? l[4] : l[4] + " " + l[5]).ToLowerInvariant();
				bool match = true;
				foreach (string word in words.ToLowerInvariant().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (word.StartsWith("-") ? text.Contains(word.Substring(1)) : !text.Contains(word)) { match = false; }
				}
				if (!match) { continue; }
				string subdir = l[1] == "-" ? "" : l[1] + "/";
				page.Append("<p class=\"row\"><a href=\"/" + subdir + l[2] + "/" + l[3] + ".html\">" + WebUtility.HtmlEncode(l[4]) + "</a> - $" + price + "</p>\n");
				hits++;
			}
			if (hits == 0)
			{
				page.Append("<p>Nothing found for that search term.</p>\n");
			}
			return page.Append("</body></html>\n").ToString();
		}
	}
}
