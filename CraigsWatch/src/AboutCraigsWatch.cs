/*
 * Shows a fixed-size About window with the program's name and a Close button that closes it.
 */
using System.Windows.Forms;
using System;

namespace CraigsWatch
{
	public class AboutCraigsWatch : Form
	{
		private Label name_label;

		private Button close_about_button;

		public AboutCraigsWatch()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			name_label = new Label();
			close_about_button = new Button();
			SuspendLayout();
			name_label.AutoSize = true;
			name_label.Location = new System.Drawing.Point(16, 16);
			name_label.Name = "name_label";
			name_label.TabIndex = 0;
			name_label.Text = "CraigsWatch";
			close_about_button.Location = new System.Drawing.Point(157, 55);
			close_about_button.Name = "close_about_button";
			close_about_button.Size = new System.Drawing.Size(75, 23);
			close_about_button.TabIndex = 1;
			close_about_button.Text = "Close";
			close_about_button.Click += new EventHandler(close_about);
			ClientSize = new System.Drawing.Size(244, 90);
			Controls.Add(close_about_button);
			Controls.Add(name_label);
			Name = "AboutCraigsWatch";
			Text = "About CraigsWatch";
			ResumeLayout(false);
			PerformLayout();
		}

		private void close_about(object sender, EventArgs e)
		{
			Close();
		}
	}
}
