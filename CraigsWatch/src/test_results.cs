/*
 * Presents search test results in a read-only grid that fills the top of the window, with a link
 * label, a close button and a donation button beneath it. Clicking cell content opens the clicked
 * row's url value through the system shell, but only when it parses as an absolute http or https
 * address. The grid and link label are public, so their contents are set from outside this form.
 */
using CW;
using System.Windows.Forms;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

namespace CraigsWatch
{
	public class test_results : Form
	{
		private Button close_test_results_button;

		public LinkLabel hits_linklabel;

		public DataGridView test_results_dataGridView;

		private Button donatebutton1;

		private Container components = null;

		public test_results()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var dataGridViewCellStyle = new DataGridViewCellStyle();
			var componentResourceManager = new ComponentResourceManager(typeof(test_results));
			close_test_results_button = new Button();
			hits_linklabel = new LinkLabel();
			test_results_dataGridView = new DataGridView();
			donatebutton1 = new Button();
			((ISupportInitialize)test_results_dataGridView).BeginInit();
			SuspendLayout();
			close_test_results_button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			close_test_results_button.Location = new System.Drawing.Point(592, 397);
			close_test_results_button.Name = "close_test_results_button";
			close_test_results_button.Size = new System.Drawing.Size(75, 23);
			close_test_results_button.TabIndex = 0;
			close_test_results_button.Text = "Close";
			close_test_results_button.Click += new EventHandler(close_test_results);
			hits_linklabel.AutoSize = true;
			hits_linklabel.Location = new System.Drawing.Point(16, 16);
			hits_linklabel.Name = "hits_linklabel";
			hits_linklabel.Size = new System.Drawing.Size(0, 13);
			hits_linklabel.TabIndex = 1;
			test_results_dataGridView.AllowUserToAddRows = false;
			test_results_dataGridView.AllowUserToDeleteRows = false;
			test_results_dataGridView.AllowUserToResizeColumns = false;
			test_results_dataGridView.AllowUserToResizeRows = false;
			test_results_dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			test_results_dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			test_results_dataGridView.Dock = DockStyle.Top;
			test_results_dataGridView.Location = new System.Drawing.Point(0, 0);
			test_results_dataGridView.Name = "test_results_dataGridView";
			test_results_dataGridView.ReadOnly = true;
			test_results_dataGridView.RowHeadersVisible = false;
			dataGridViewCellStyle.SelectionBackColor = Color.White;
			dataGridViewCellStyle.SelectionForeColor = Color.Black;
			test_results_dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle;
			test_results_dataGridView.Size = new System.Drawing.Size(680, 342);
			test_results_dataGridView.TabIndex = 2;
			test_results_dataGridView.CellContentClick += new DataGridViewCellEventHandler(test_results_dataGridView_CellContentClick);
			donatebutton1.Anchor = AnchorStyles.Bottom;
			donatebutton1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, 0);
			donatebutton1.ForeColor = Color.Red;
			donatebutton1.Location = new System.Drawing.Point(108, 365);
			donatebutton1.Margin = new Padding(3, 3, 3, 7);
			donatebutton1.Name = "donatebutton1";
			donatebutton1.Size = new System.Drawing.Size(226, 35);
			donatebutton1.TabIndex = 7;
			donatebutton1.Text = "Donate to CraigsWatch";
			donatebutton1.UseVisualStyleBackColor = true;
			donatebutton1.Click += new EventHandler(donatebutton1_Click);
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(680, 427);
			Controls.Add(donatebutton1);
			Controls.Add(test_results_dataGridView);
			Controls.Add(hits_linklabel);
			Controls.Add(close_test_results_button);
			Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			Name = "test_results";
			Text = "Search Test Results";
			((ISupportInitialize)test_results_dataGridView).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Closes whichever form is active when the button is clicked.
		/// </summary>
		private void close_test_results(object sender, EventArgs e)
		{
			ActiveForm.Close();
		}

		private void test_results_dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// Clicks on the column header row report a negative row index and carry no listing.
			if (e.RowIndex >= 0)
			{
				// The grid must have a column named url with a value in every row.
				var text = test_results_dataGridView.Rows[e.RowIndex].Cells["url"].Value.ToString();
				Uri uri;
				// Only absolute http or https addresses are handed to the shell; any other cell
				// text is ignored.
				if (!Uri.TryCreate(text, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
				{
					return;
				}
				var startInfo = new ProcessStartInfo(text);
				Process.Start(startInfo);
			}
		}

		/// <summary>
		/// Opens the fixed donation address through the system shell.
		/// </summary>
		private void donatebutton1_Click(object sender, EventArgs e)
		{
			var startInfo = new ProcessStartInfo("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID");
			Process.Start(startInfo);
		}
	}
}
