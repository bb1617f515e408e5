/*
 * Tests the main window's searches table, scheduler, found-listings cache and menu handlers
 * through Program's reflection helpers. A search is one line of ten comma-separated fields, and
 * Program.Reset stores the lines in Q. In the grid, field n sits in cell n + 2: Bikes shows its
 * city "SF bay area" in cell 3 and its price 500 in cell 8. Clicks on cell 0 delete a row, while
 * SearchTests clicks cell 1 to test one.
 */
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CraigsWatch.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// Bikes fills every field but the last. Tables leaves the words and prices empty and ends
		/// with a recipient address.
		/// </summary>
		const string Bikes = "yes,SF bay area,bicycles,bike,kids,10,500,no,yes,";
		const string Tables = "no,seattle,furniture,table,,,,yes,no,a@example.test";

		static DataGridView Grid(Main_Form form) { return Program.Get<DataGridView>(form, "queries_datagridview"); }

		/// <summary>
		/// The sender and PORT 25 are the defaults Reset wrote through set_registry.
		/// </summary>
		[Fact]
		public void Opens_with_default_settings_and_shows_a_saved_search()
		{
			Program.Reset(Bikes);
			using (Main_Form form = Program.Open())
			{
				Assert.Equal("craigswatch@vendor.example", Program.Get<TextBox>(form, "smtp_sender_textbox").Text);
				Assert.Equal(25, Program.Value("PORT"));
				Assert.Equal(1, Grid(form).Rows.Count);
				Assert.Equal("SF bay area", Grid(form).Rows[0].Cells[3].Value);
				Assert.Equal("bicycles", Grid(form).Rows[0].Cells[4].Value);
				Assert.Equal("bike", Grid(form).Rows[0].Cells[5].Value);
			}
		}

		[Fact]
		public void Add_a_search_adds_an_empty_row()
		{
			Program.Reset(Bikes);
			using (Main_Form form = Program.Open())
			{
				Program.Call(form, "add_search_button_Click");
				Assert.Equal(2, Grid(form).Rows.Count);
				// A new row's cells are null, not empty strings.
				Assert.Null(Grid(form).Rows[1].Cells[3].Value);
			}
		}

		[Fact]
		public void Save_writes_one_line_per_row()
		{
			Program.Reset(Bikes, Tables);
			using (Main_Form form = Program.Open())
			{
				// A comma typed into a cell is saved as a space ("kids,teens" becomes "kids
				// teens"), so the line keeps its ten fields.
				Grid(form).Rows[0].Cells[6].Value = "kids,teens";
				Assert.Equal(new[] { "Saved the Searches Table" }, Program.Boxes(() => Program.Call(form, "save_search")));
				// Save ends every line with "\n", the last one included, unlike Reset, which only
				// joins the lines.
				Assert.Equal("yes,SF bay area,bicycles,bike,kids teens,10,500,no,yes,\n" + Tables + "\n", CW.CW.b64Decode((string)Program.Value("Q")));
			}
		}

		[Fact]
		public void Save_refuses_a_row_without_city_or_category_or_with_a_price_that_is_not_a_number()
		{
			Program.Reset(Bikes);
			using (Main_Form form = Program.Open())
			{
				// Q is kept so the test can check that the refused saves below leave it unchanged.
				string saved = (string)Program.Value("Q");
				Program.Call(form, "add_search_button_Click");
				DataGridViewRow row = Grid(form).Rows[1];
				// The checks run in order: city, then category, then numeric prices. Each refusal
				// is met by filling the missing cell.
				Assert.Equal(new[] { "All search table rows must have a city selected!" }, Program.Boxes(() => Program.Call(form, "save_search")));
				row.Cells[3].Value = "seattle";
				Assert.Equal(new[] { "All search table rows must have a category selected!" }, Program.Boxes(() => Program.Call(form, "save_search")));
				row.Cells[4].Value = "furniture";
				row.Cells[8].Value = "cheap";
				Assert.Equal(new[] { "Max Price/Age fields must have only numeric input!" }, Program.Boxes(() => Program.Call(form, "save_search")));
				Assert.Equal(saved, Program.Value("Q"));
			}
		}

		[Fact]
		public void Delete_asks_then_removes_the_row_and_saves()
		{
			Program.Reset(Bikes, Tables);
			using (Main_Form form = Program.Open())
			{
				// Column 0 of the clicked cell is the delete button. It acts on row 0, the current
				// row.
				Grid(form).CurrentCell = Grid(form).Rows[0].Cells[2];
				DataGridViewCellEventArgs delete = new DataGridViewCellEventArgs(0, 0);
				// Answering No keeps both rows.
				Assert.Equal(new[] { "Really delete the highlighted search?" }, Program.Boxes(() => Program.Call(form, "queries_datagridview_CellContentClick", Grid(form), delete), DialogResult.No));
				Assert.Equal(2, Grid(form).Rows.Count);
				// Row 1 is edited before the confirmed delete, and the saved Q carries that edit:
				// the delete saves the table as it stands.
				Grid(form).Rows[1].Cells[3].Value = "SF bay area";
				Program.Boxes(() => Program.Call(form, "queries_datagridview_CellContentClick", Grid(form), delete), DialogResult.Yes);
				Assert.Equal(1, Grid(form).Rows.Count);
				Assert.Equal("no,SF bay area,furniture,table,,,,yes,no,a@example.test\n", CW.CW.b64Decode((string)Program.Value("Q")));
			}
		}

		[Fact]
		public void Scheduled_searches_save_the_task_keep_it_across_restarts_and_delete_it()
		{
			Program.Reset();
			// The stub scheduler keeps the task as craigswatch.job in its folder, listing the
			// application and the trigger's interval.
			string job = Path.Combine(TaskScheduler.Scheduler.Folder, "craigswatch.job");
			using (Main_Form form = Program.Open())
			{
				Program.Get<CheckBox>(form, "enable_scheduler_checkbox").Checked = true;
				// The test calls the handler itself after setting the box.
				Program.Call(form, "enable_search_scheduler");
				Assert.Contains("application=" + Main_Form.path + "clq.exe", File.ReadAllLines(job));
				// The default period gives a 5-minute interval.
				Assert.Contains("interval_minutes=5", File.ReadAllLines(job));
			}
			using (Main_Form form = Program.Open())
			{
				Assert.True(Program.Get<CheckBox>(form, "enable_scheduler_checkbox").Checked);
				// Choosing index 2 alone stores PER as 2 and rewrites the task with 30 minutes.
				Program.Get<ListBox>(form, "search_period_listbox").SelectedIndex = 2;
				Assert.Equal(2, Program.Value("PER"));
				Assert.Contains("interval_minutes=30", File.ReadAllLines(job));
				Program.Get<CheckBox>(form, "enable_scheduler_checkbox").Checked = false;
				Program.Call(form, "enable_search_scheduler");
				// Clearing the box and calling the handler again removes the task.
				Assert.False(Main_Form.task_exists("craigswatch"));
			}
		}

		[Fact]
		public void Clear_found_listings_cache_asks_then_empties_DB()
		{
			Program.Reset();
			// DB gets some non-empty value, so the test can see the cache emptied after the
			// confirmation is answered Yes.
			Program.Set("DB", "c29tZQ==");
			using (Main_Form form = Program.Open())
			{
				Assert.Equal(new[] { "Really delete your cached hits? (You may receive redundant emails.)" }, Program.Boxes(() => Program.Call(form, "clear_hits_cache_button_Click"), DialogResult.Yes));
				Assert.Equal("", Program.Value("DB"));
			}
		}

		[Fact]
		public void About_opens_its_window_and_Exit_ends_the_program()
		{
			Program.Reset();
			bool about = false, closed = false;
			// Exit posts a quit to the thread it runs on: this thread's, not the other tests'.
			Thread program = new Thread(() =>
			{
				Main_Form form = Program.Open();
				Program.Call(form, "about_menuitem_Click");
				// The About window is found by the Name its InitializeComponent sets.
				about = Application.OpenForms["AboutCraigsWatch"] != null;
				Program.Call(form, "close_craigswatch");
				// DoEvents lets the posted close be handled before the window and the open-forms
				// list are checked.
				Application.DoEvents();
				closed = !form.Visible && Application.OpenForms.Count == 0;
			});
			program.Start();
			program.Join();
			Assert.True(about);
			Assert.True(closed);
		}
	}
}
