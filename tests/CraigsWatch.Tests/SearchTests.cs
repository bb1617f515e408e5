/*
 * Tests search from both ends: the main window's Test cell and the scheduled notifier
 * ListingAlerts.ListingNotifier in the clq assembly, whose static methods run through
 * Program.Call. Each Site answers every request with its responder's page and records the URL that
 * was asked for. Hits builds listing rows in the shape the site stub writes. The city and category
 * tables are loaded once from the program's own files and shared by every test.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CraigsWatch.Tests
{
	public class SearchTests
	{
		/// <summary>
		/// Program.Call invokes a method on a Type with no instance, which is how the notifier's
		/// static Main, load_db and save_db are reached.
		/// </summary>
		static readonly Type Notifier = Assembly.Load("clq").GetType("ListingAlerts.ListingNotifier");
		static readonly DataTable Cities = CW.CW.load_cities(Main_Form.path, Main_Form.cities_file);
		static readonly DataTable Categories = CW.CW.load_categories(Main_Form.path, Main_Form.categories_file);

		/// <summary>
		/// Each id becomes one row: Hits("123456789") gives a link to /bia/123456789.html titled
		/// "Red bike 123456789" at $150. With no ids, the page has no rows.
		/// </summary>
		static string Hits(params string[] ids)
		{
			string page = "<html><body>\n";
			foreach (string id in ids) { page += "<p class=\"row\"><a href=\"/bia/" + id + ".html\">Red bike " + id + "</a> - $150</p>\n"; }
			return page + "</body></html>";
		}

		/// <summary>
		/// The Site stops listening once run_query has returned its list of hits.
		/// </summary>
		static ArrayList Run(string query, string page)
		{
			using (new Site(url => page)) { return CW.CW.run_query(query, Cities, Categories); }
		}

		static void Test(Main_Form form)
		{
			// Cell (1, 0) is row 0's Test button.
			Program.Call(form, "queries_datagridview_CellContentClick", Program.Get<DataGridView>(form, "queries_datagridview"), new DataGridViewCellEventArgs(1, 0));
		}

		[Fact]
		public void Test_cell_lists_the_hits_as_links_and_closes()
		{
			Program.Reset("yes,SF bay area,bicycles,red bike,,,,no,no,");
			using (Site site = new Site(url => Hits("123456789", "234567890")))
			using (Main_Form form = Program.Open())
			{
				// The query cell is set to "red,bike", yet the URL below asks for red+bike.
				Program.Get<DataGridView>(form, "queries_datagridview").Rows[0].Cells[5].Value = "red,bike";
				Test(form);
				test_results results = (test_results)Application.OpenForms["test_results"];
				DataGridView grid = results.test_results_dataGridView;
				// "SF bay area" maps to the sfbay host and "bicycles" to bia. Empty prices are
				// still sent as empty minAsk and maxAsk.
				Assert.Equal("http://sfbay.craigslist.org/search/bia?query=red+bike&minAsk=&maxAsk=", site.Urls[0]);
				Assert.Equal(2, grid.Rows.Count);
				Assert.False(grid.Columns["url"].Visible);
				Assert.IsType<DataGridViewLinkColumn>(grid.Columns["description"]);
				// Each hit's relative link becomes absolute on the city's host. The link is kept
				// in a hidden column, and the title and price show as link text.
				Assert.Equal("http://sfbay.craigslist.org/bia/123456789.html", grid.Rows[0].Cells["url"].Value);
				Assert.Equal("Red bike 123456789 - $150", grid.Rows[0].Cells["description"].Value);
				// The test waits up to about two seconds (100 × 20 ms) for the results window to
				// become active before closing it.
				for (int i = 0; i < 100 && Form.ActiveForm != results; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
				Program.Call(results, "close_test_results");
				Assert.True(results.IsDisposed);
			}
		}

		[Fact]
		public void Test_cell_says_no_hits()
		{
			Program.Reset("yes,seattle,bicycles,unicycle,,,,no,no,");
			using (new Site(url => "<p>Nothing found for that search term.</p>"))
			using (Main_Form form = Program.Open())
			{
				Assert.Equal(new[] { "No hits!" }, Program.Boxes(() => Test(form)));
			}
		}

		[Fact]
		public void Scheduled_run_mails_one_digest_per_recipient_once()
		{
			Program.Reset("yes,SF bay area,bicycles,bike,,,,no,no,alt@example.test", "yes,seattle,bicycles,bike,,,,no,no,", "no,new york,bicycles,bike,,,,no,no,");
			int port = Program.FreePort();
			Program.Set("EXT", 1);
			Program.Set("SER", CW.CW.b64Encode("127.0.0.1"));
			Program.Set("PORT", port);
			Program.Set("DR", CW.CW.b64Encode("me@example.test"));
			bool nothing = false;
			using (Smtp smtp = new Smtp(port))
			using (Site site = new Site(url => nothing ? Hits() : url.Contains("seattle") ? Hits("345678901") : Hits("123456789", "234567890")))
			{
				Program.Call(Notifier, "Main", new object[] { new string[0] });
				Assert.Equal(2, site.Urls.Count);
				// One digest goes to each recipient. The cache then holds all three found links.
				Assert.Equal(2, smtp.Messages.Count);
				string alt = smtp.Messages.Find(m => m.Contains("<alt@example.test>"));
				string me = smtp.Messages.Find(m => m.Contains("<me@example.test>"));
				Assert.Contains("http://sfbay.craigslist.org/bia/123456789.html", alt);
				Assert.Contains("http://sfbay.craigslist.org/bia/234567890.html", alt);
				Assert.Contains("http://seattle.craigslist.org/bia/345678901.html", me);
				Assert.Equal(3, ((Hashtable)Program.Call(Notifier, "load_db")).Count);

				// Every hit is now cached, so a second run mails nothing.
				Program.Call(Notifier, "Main", new object[] { new string[0] });
				Assert.Equal(2, smtp.Messages.Count);

				// A run that finds nothing keeps the three cached entries.
				nothing = true;
				Program.Call(Notifier, "Main", new object[] { new string[0] });
				Assert.Equal(3, ((Hashtable)Program.Call(Notifier, "load_db")).Count);
			}
		}

		[Theory]
		[InlineData("no,SF bay area,bicycles,bike,,0,,no,no,", "http://sfbay.craigslist.org/search/bia?query=bike&minAsk=&maxAsk=")]
		[InlineData("yes,SF bay area - east bay,furniture,oak table,ikea glass,10,500,yes,yes,", "http://sfbay.craigslist.org/search/fua/eby?query=oak+table+-ikea+-glass&minAsk=10&maxAsk=500&srchType=T&hasPic=1")]
		public void Run_query_asks_for_the_search_url(string query, string url)
		{
			using (Site site = new Site(u => Hits()))
			{
				CW.CW.run_query(query, Cities, Categories);
				Assert.Equal(url, site.Urls[0]);
			}
		}

		[Fact]
		public void Run_query_skips_sticky_rows_and_links_that_are_not_listings()
		{
			// The pinned row with a star span, the /about link and the short id 12345 are all
			// skipped. Only the 9-digit listing from Hits counts.
			string page = "<p class=\"row\"><a href=\"/bia/111111111.html\">Pinned</a> <span class=\"star\"></span></p>\n"
				+ "<p><a href=\"/about/help.html\">Help</a></p>\n<p><a href=\"/bia/12345.html\">Short</a></p>\n" + Hits("123456789");
			ArrayList hits = Run("yes,SF bay area,bicycles,bike,,,,no,no,", page);
			// A hit is the absolute URL followed by the rest of its row up to </p>.
			Assert.Equal(new object[] { "http://sfbay.craigslist.org/bia/123456789.html\">Red bike 123456789</a> - $150</p>" }, hits.ToArray());
			// When the page contains the no-hits sentence, nothing is returned even though a row
			// follows. An unknown city or category also gives no hits.
			Assert.Empty(Run("yes,SF bay area,bicycles,bike,,,,no,no,", "<p>Nothing found for that search term.</p>" + Hits("123456789")));
			Assert.Empty(Run("yes,nowhere,bicycles,bike,,,,no,no,", Hits("123456789")));
			Assert.Empty(Run("yes,SF bay area,unicycles,bike,,,,no,no,", Hits("123456789")));
		}

		[Fact]
		public void Found_listings_cache_round_trips_and_drops_entries_nine_days_old()
		{
			Program.Reset();
			// Ages are counted in whole days since 1970 by the local clock. Each cache key joins
			// the recipient and the listing URL with "::://:::".
			int today = (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalDays;
			Hashtable db = new Hashtable();
			db["me@example.test::://:::http://sfbay.craigslist.org/bia/123456789.html"] = today - 8;
			db["me@example.test::://:::http://sfbay.craigslist.org/bia/234567890.html"] = today - 9;
			Program.Call(Notifier, "save_db", db);
			Hashtable loaded = (Hashtable)Program.Call(Notifier, "load_db");
			// After the save and load round trip, the 8-day-old entry is kept and the 9-day-old
			// one is gone.
			Assert.Equal(1, loaded.Count);
			Assert.Equal(today - 8, loaded["me@example.test::://:::http://sfbay.craigslist.org/bia/123456789.html"]);
		}
	}
}
