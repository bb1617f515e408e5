/*
 * Runs each enabled saved query, groups results that are new for each recipient, emails each
 * recipient an HTML list, and records what was sent in the registry. Main flattens each query row
 * into a comma string. Field 0 is "yes" when the query is enabled, and fields from 9 on are
 * recipients. load_db supplies the recipient-and-id keys already sent, which seed nodups so
 * repeats are skipped. save_db persists nodups after the emails go out, storing a day count since
 * 1970 so load_db can drop old entries.
 */
using System; 
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;
using System.Resources;
using System.Text;
using System.Data;
using CW;
using Microsoft.Win32;


namespace ListingAlerts
{
	class ListingNotifier
	{

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			string base_path = Directory.GetCurrentDirectory() + @"\";
			string cities_file = @"cities.dic";
			string cats_file = @"cats.dic";

			Hashtable settings = CW.CW.load_settings();
			DataTable cities = CW.CW.load_cities(base_path, cities_file);
			DataTable categories = CW.CW.load_categories(base_path, cats_file);

			Hashtable db = load_db();

			DataTable queries = CW.CW.load_queries();
			ArrayList recipients = new ArrayList();
			Hashtable results = new Hashtable();
			Hashtable nodups = new Hashtable();
			ArrayList query_strings = new ArrayList();

			foreach (DataRow dr in queries.Rows)
			{
				StringBuilder b = new StringBuilder();

				for (int x = 0; x < 100; x++)
				{
					string s = "";
					try
					{
						s = dr[x].ToString();
					}
					catch
					{
						break;
					}

					if (s == "True")
					{
						s = "yes";
					}

					if (s == "False")
					{
						s = "no";
					}
					b.Append(s+",");
				}
				
				string z = b.ToString();
				z = Regex.Replace(z, @",$","");
				query_strings.Add(z);
			}
			
			foreach(string s in db.Keys)
			{
				nodups[s] = db[s];
			}

			foreach(string sf in query_strings)
			{
	
				string[] f = sf.Split(',');	

				if (f[0] == "yes")
				{
					recipients.Clear();

					// Recipients start at field 9; if that field is empty, the default recipient
					// from settings is used instead.
					if (f[9] != "")
					{
						for(int x = 9; x < f.Length; x++)
						{
							recipients.Add(f[x]);
						}
					}
					else
					{
						recipients.Add(settings["smtp_default_recipient"].ToString());
					}

					ArrayList query_results = CW.CW.run_query(sf, cities, categories);

					if (query_results.Count == 0)
					{
						continue;
					}

					foreach (string s in query_results)
					{
						foreach (string r in recipients)
						{
							// The id is the text before the first double quote of a result string.
							string id = Regex.Split(s, "\"")[0];

							// Keys join recipient and id with "::://:::"; an entry already in the
							// registry, or found by an earlier search, is skipped for that recipient.
							if (nodups.ContainsKey(r + "::://:::" + id))
							{
								continue;
							}
					
							if (!results.ContainsKey(r))
							{
								ArrayList z = new ArrayList();
								z.Add(s);
								results[r] = z; 
							}
							else
							{
								(results[r] as ArrayList).Add(s);
							}
						}
					}


					// Every result gathered so far is marked seen with today's day number, so
					// later queries in this loop skip the same id for the same recipient.
					foreach (string r in results.Keys)
					{
						ArrayList entities = (ArrayList)results[r];
						TimeSpan t = DateTime.Now - new DateTime(1970, 1, 1); 
						// Whole days since 1970, truncated; 1.7 days gives 1.
						int timestamp = (int)t.TotalDays;
						
						foreach(string s in entities)
						{
							string id = Regex.Split(s, "\"")[0];
							nodups[r + "::://:::" + id] = timestamp;
						}
					}
				}				
			}

			// One email per recipient; settings["smtp_recipient"] is overwritten before each send.
			foreach(string s in results.Keys)
			{
				ArrayList entities = (ArrayList)results[s];

				settings["smtp_recipient"] = s;

				StringBuilder m = new StringBuilder();
				m.Append("<br>");

				if (results.Count == 0)
				{
					continue;
				}

				foreach(string z in entities)
				{
					// Each result string is treated as starting just after an opening anchor's
					// href quote, so that prefix is restored. Font, paragraph and small tags and
					// closing anchors are stripped, and a single "</a><p>" is appended.
					string z1 = "<a href=\"" + z;
						
					z1 = z1.Replace("<font size=\"-1\">","");
					z1 = z1.Replace("</font>","");
					z1 = z1.Replace("</p>","");
					z1 = z1.Replace("<small class=\"gc\">","");
					z1 = z1.Replace("</a>","") + "</a><p>";
					m.Append(z1);
				}

				m.Append("<br><strong><h2>Sent to you by <a href=\"http://mellanor.com/craigswatch.html\">CraigsWatch!</a><br><br><a href=\"https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID\">Found a great deal? Make a donation to CraigsWatch!</a></strong></h2>");

				// Up to five send attempts, stopping at the first one that returns true.
				for(int b = 0; b < 5; b++)
				{
					if (CW.CW.send_results(settings, m.ToString()))
					{
						break;
					}
				}

			}
			save_db(nodups);
		}

		public static Hashtable load_db()
		{
			Hashtable db_of_results = new Hashtable();
			// The DB value is base64 of newline-separated lines, and each line is itself base64 of
			// "user::://:::id::://:::day". If the value is absent, it is created empty and an
			// empty table is returned.
			RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\EvmeRel Software\Craigswatch\CF");

			if (rk.GetValue("DB") == null)
			{
				RegistryKey wk = Registry.LocalMachine.OpenSubKey(@"Software\EvmeRel Software\Craigswatch\CF", true);
				wk.SetValue("DB", String.Empty);

				return db_of_results;
			}

			string[] raw_entries = CW.CW.b64Decode(rk.GetValue("DB").ToString()).Split('\n');

			foreach(string ss in raw_entries)
			{
				string entry = CW.CW.b64Decode(ss);
				
				// Comment lines and blank lines are skipped; the trailing newline written by
				// save_db leaves an empty last line.
				Match match_comment = Regex.Match(entry, "^#");
				Match match_whitespace = Regex.Match(entry.Trim(), "^$");

				if (match_comment.Success || match_whitespace.Success)
				{
						continue;
				}

				string[] e = Regex.Split(entry, "::://:::");

				int thisday = Convert.ToInt32(e[2].Trim(), 10);

				TimeSpan t = DateTime.Now - new DateTime(1970, 1, 1); 
				int timestamp = (int)t.TotalDays;
				// Entries nine or more days old are dropped and therefore not saved again. For
				// example, stored day 100 with today 109 is skipped, while 108 is kept.
				if (timestamp - thisday >= 9)
				{
					continue;
				}

				string user = e[0];
				string aid = e[1];

				db_of_results[user + "::://:::" + aid] = thisday;
			}

			return db_of_results;
		}

		public static void save_db(Hashtable hits)
		{
			StringBuilder s = new StringBuilder();

			foreach (string k in hits.Keys)
			{
				string[] e = Regex.Split(k, "::://:::");
				string user = e[0];
				string aid = e[1];

				// Each key and its day count are encoded separately, then the joined text is
				// encoded again, matching load_db's two decoding steps.
				string x = CW.CW.b64Encode(user + "::://:::" + aid + "::://:::" + hits[k].ToString());
				s.Append(x+"\n");
			}

			RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\EvmeRel Software\Craigswatch\CF", true);
			rk.SetValue("DB", CW.CW.b64Encode(s.ToString()));
		}
	}
}
