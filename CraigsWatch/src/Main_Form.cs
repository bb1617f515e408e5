/*
 * Main window of a desktop tool that keeps saved listing searches and email alert settings as
 * values under one HKLM registry key, and runs a separate search program on a repeating Windows
 * Task Scheduler task. On load, set_registry makes sure every value exists. The form then reads
 * settings and the query table through CW.CW and binds the queries to a grid whose columns it
 * rearranges by position. Saving turns grid rows into comma-separated lines, passes the joined
 * text through CW.CW.b64Encode and stores it in value "Q"; email settings go to other values of
 * the same key. The static cities and categories tables are read once from dictionary files and
 * shared by the grid's combo columns and the per-row test query, so many handlers depend on the
 * fixed column indexes set up in Main_Form_Load.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Net.Mail;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using Microsoft.Win32;
using TaskScheduler;

namespace CraigsWatch
{
	/// <summary>
	/// Single form holding both tabs; the scheduler, registry and query-saving helpers are static
	/// so they need no form instance.
	/// </summary>
	public class Main_Form : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.MainMenu mainMenu1;
		/// <summary>
		/// Taken once from the process's current directory at type initialisation, so the scheduled
		/// program and both dictionary files are looked up where the process was started, with a
		/// trailing backslash already added for joining.
		/// </summary>
		public static string path = System.IO.Directory.GetCurrentDirectory() + "\\";
		/// <summary>
		/// File name joined to path by add_task to form the program the scheduled task runs.
		/// </summary>
		public static string clq = "clq.exe";
		public static string cities_file = "cities.dic";
		public static string categories_file = "cats.dic";
		public static int eval_period = 30;
		/// <summary>
		/// Shared query table, replaced in Main_Form_Load and bound to the grid; adding and
		/// deleting rows act on it directly.
		/// </summary>
		public static DataTable queries = new DataTable();
		private System.Windows.Forms.TabPage SearchesTab;
		private System.Windows.Forms.TabPage SettingsTab;
		private System.Windows.Forms.GroupBox SchedulerGroupBox;
		private System.Windows.Forms.GroupBox AlertsGroupBox;
		private System.Windows.Forms.GroupBox ChooseEmailEngineGroupBox;
		private System.Windows.Forms.RadioButton use_internal_emailer_button;
		private System.Windows.Forms.RadioButton use_external_emailer_button;
		private System.Windows.Forms.TextBox smtp_server_textbox;
		private System.Windows.Forms.Label smtp_server_textbox_label;
		private System.Windows.Forms.Label smtp_user_textbox_label;
		private System.Windows.Forms.TextBox smtp_user_textbox;
		private System.Windows.Forms.TextBox pw_confirm_textbox;
		private System.Windows.Forms.TextBox smtp_pw_textbox;
		private System.Windows.Forms.Label smtp_pw_textbox_label;
		private System.Windows.Forms.Label pw_confirm_textbox_label;
		private System.Windows.Forms.TextBox smtp_subject_textbox;
		private System.Windows.Forms.TextBox smtp_default_recipient_textbox;
		private System.Windows.Forms.TextBox smtp_sender_textbox;
		private System.Windows.Forms.Label smtp_subject_textbox_label;
		private System.Windows.Forms.Label smtp_default_recipient_textbox_label;
		private System.Windows.Forms.Label smtp_sender_textbox_label;
		private System.Windows.Forms.Button test_smtp_settings_button;
		private System.Windows.Forms.Button save_smtp_settings_button;
		private System.Windows.Forms.CheckBox enable_scheduler_checkbox;
		private System.Windows.Forms.Label search_period_listbox_label;
		private System.Windows.Forms.MenuItem system_menucategory;
		private System.Windows.Forms.MenuItem exit_menuitem;
		private System.Windows.Forms.MenuItem help_menucategory;
		private System.Windows.Forms.MenuItem onlinehelp_menuitem;
		private System.Windows.Forms.MenuItem contactus_menuitem;
		private System.Windows.Forms.MenuItem buy_menuitem;
		private System.Windows.Forms.MenuItem about_menuitem;
		private System.Windows.Forms.CheckBox STARTTLScheckbox;
		private System.Windows.Forms.ListBox search_period_listbox;
		private System.Windows.Forms.Button save_search_button;
		private System.Windows.Forms.DataGridView queries_datagridview;
		private System.Windows.Forms.BindingSource mainFormBindingSource;
		private System.Windows.Forms.BindingSource mainFormBindingSource1;
		private System.Windows.Forms.Button add_search_button;
		private System.Windows.Forms.Button clear_hits_cache_button;
		private System.Windows.Forms.Label smtp_port_textbox_label;
		private System.Windows.Forms.TextBox smtp_port_textbox;
		private System.Windows.Forms.Button donatebutton1;
		private System.Windows.Forms.Button donatebutton2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Static initialisers run in textual order, so path and the two file names declared above
		/// are already set when these loads run.
		/// </summary>
		public static DataTable cities = CW.CW.load_cities(path, cities_file);
		public static DataTable categories = CW.CW.load_categories(path, categories_file);

		/// <summary>
		/// Only builds the controls; all data loading waits for the Load event.
		/// </summary>
		public Main_Form()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when called from Dispose(); the finaliser path
			// skips them.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main_Form));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.SearchesTab = new System.Windows.Forms.TabPage();
            this.donatebutton1 = new System.Windows.Forms.Button();
            this.add_search_button = new System.Windows.Forms.Button();
            this.queries_datagridview = new System.Windows.Forms.DataGridView();
            this.save_search_button = new System.Windows.Forms.Button();
            this.SettingsTab = new System.Windows.Forms.TabPage();
            this.donatebutton2 = new System.Windows.Forms.Button();
            this.AlertsGroupBox = new System.Windows.Forms.GroupBox();
            this.smtp_port_textbox_label = new System.Windows.Forms.Label();
            this.smtp_port_textbox = new System.Windows.Forms.TextBox();
            this.save_smtp_settings_button = new System.Windows.Forms.Button();
            this.test_smtp_settings_button = new System.Windows.Forms.Button();
            this.smtp_subject_textbox_label = new System.Windows.Forms.Label();
            this.smtp_default_recipient_textbox_label = new System.Windows.Forms.Label();
            this.smtp_sender_textbox_label = new System.Windows.Forms.Label();
            this.smtp_subject_textbox = new System.Windows.Forms.TextBox();
            this.smtp_default_recipient_textbox = new System.Windows.Forms.TextBox();
            this.smtp_sender_textbox = new System.Windows.Forms.TextBox();
            this.pw_confirm_textbox_label = new System.Windows.Forms.Label();
            this.smtp_pw_textbox_label = new System.Windows.Forms.Label();
            this.smtp_pw_textbox = new System.Windows.Forms.TextBox();
            this.pw_confirm_textbox = new System.Windows.Forms.TextBox();
            this.smtp_user_textbox = new System.Windows.Forms.TextBox();
            this.smtp_user_textbox_label = new System.Windows.Forms.Label();
            this.smtp_server_textbox_label = new System.Windows.Forms.Label();
            this.smtp_server_textbox = new System.Windows.Forms.TextBox();
            this.STARTTLScheckbox = new System.Windows.Forms.CheckBox();
            this.ChooseEmailEngineGroupBox = new System.Windows.Forms.GroupBox();
            this.use_external_emailer_button = new System.Windows.Forms.RadioButton();
            this.use_internal_emailer_button = new System.Windows.Forms.RadioButton();
            this.SchedulerGroupBox = new System.Windows.Forms.GroupBox();
            this.clear_hits_cache_button = new System.Windows.Forms.Button();
            this.search_period_listbox_label = new System.Windows.Forms.Label();
            this.search_period_listbox = new System.Windows.Forms.ListBox();
            this.enable_scheduler_checkbox = new System.Windows.Forms.CheckBox();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.system_menucategory = new System.Windows.Forms.MenuItem();
            this.exit_menuitem = new System.Windows.Forms.MenuItem();
            this.help_menucategory = new System.Windows.Forms.MenuItem();
            this.onlinehelp_menuitem = new System.Windows.Forms.MenuItem();
            this.contactus_menuitem = new System.Windows.Forms.MenuItem();
            this.buy_menuitem = new System.Windows.Forms.MenuItem();
            this.about_menuitem = new System.Windows.Forms.MenuItem();
            this.mainFormBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.mainFormBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.tabControl1.SuspendLayout();
            this.SearchesTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.queries_datagridview)).BeginInit();
            this.SettingsTab.SuspendLayout();
            this.AlertsGroupBox.SuspendLayout();
            this.ChooseEmailEngineGroupBox.SuspendLayout();
            this.SchedulerGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainFormBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainFormBindingSource1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.SearchesTab);
            this.tabControl1.Controls.Add(this.SettingsTab);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(1008, 653);
            this.tabControl1.TabIndex = 0;
            // 
            // SearchesTab
            // 
            this.SearchesTab.Controls.Add(this.donatebutton1);
            this.SearchesTab.Controls.Add(this.add_search_button);
            this.SearchesTab.Controls.Add(this.queries_datagridview);
            this.SearchesTab.Controls.Add(this.save_search_button);
            this.SearchesTab.Location = new System.Drawing.Point(4, 22);
            this.SearchesTab.Name = "SearchesTab";
            this.SearchesTab.Size = new System.Drawing.Size(1000, 627);
            this.SearchesTab.TabIndex = 0;
            this.SearchesTab.Text = "Searches";
            // 
            // donatebutton1
            // 
            this.donatebutton1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.donatebutton1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.donatebutton1.ForeColor = System.Drawing.Color.Red;
            this.donatebutton1.Location = new System.Drawing.Point(62, 218);
            this.donatebutton1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
            this.donatebutton1.Name = "donatebutton1";
            this.donatebutton1.Size = new System.Drawing.Size(226, 35);
            this.donatebutton1.TabIndex = 6;
            this.donatebutton1.Text = "Donate to CraigsWatch";
            this.donatebutton1.UseVisualStyleBackColor = true;
            this.donatebutton1.Click += new System.EventHandler(this.donatebutton1_Click);
            // 
            // add_search_button
            // 
            this.add_search_button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.add_search_button.Location = new System.Drawing.Point(646, 224);
            this.add_search_button.Name = "add_search_button";
            this.add_search_button.Size = new System.Drawing.Size(99, 23);
            this.add_search_button.TabIndex = 5;
            this.add_search_button.Text = "Add a Search";
            this.add_search_button.UseVisualStyleBackColor = true;
            this.add_search_button.Click += new System.EventHandler(this.add_search_button_Click);
            // 
            // queries_datagridview
            // 
            this.queries_datagridview.AllowUserToAddRows = false;
            this.queries_datagridview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.queries_datagridview.ColumnHeadersHeight = 50;
            this.queries_datagridview.Location = new System.Drawing.Point(0, 0);
            this.queries_datagridview.Margin = new System.Windows.Forms.Padding(3, 3, 25, 3);
            this.queries_datagridview.Name = "queries_datagridview";
            this.queries_datagridview.RowHeadersVisible = false;
            this.queries_datagridview.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.queries_datagridview.Size = new System.Drawing.Size(980, 185);
            this.queries_datagridview.TabIndex = 4;
            this.queries_datagridview.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.queries_datagridview_CellContentClick);
            // 
            // save_search_button
            // 
            this.save_search_button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.save_search_button.Location = new System.Drawing.Point(391, 224);
            this.save_search_button.Name = "save_search_button";
            this.save_search_button.Size = new System.Drawing.Size(152, 23);
            this.save_search_button.TabIndex = 3;
            this.save_search_button.Text = "Save the Searches Table";
            this.save_search_button.Click += new System.EventHandler(this.save_search);
            // 
            // SettingsTab
            // 
            this.SettingsTab.Controls.Add(this.donatebutton2);
            this.SettingsTab.Controls.Add(this.AlertsGroupBox);
            this.SettingsTab.Controls.Add(this.SchedulerGroupBox);
            this.SettingsTab.Location = new System.Drawing.Point(4, 22);
            this.SettingsTab.Name = "SettingsTab";
            this.SettingsTab.Size = new System.Drawing.Size(1000, 648);
            this.SettingsTab.TabIndex = 1;
            this.SettingsTab.Text = "Settings";
            // 
            // donatebutton2
            // 
            this.donatebutton2.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.donatebutton2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.donatebutton2.ForeColor = System.Drawing.Color.Red;
            this.donatebutton2.Location = new System.Drawing.Point(81, 254);
            this.donatebutton2.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
            this.donatebutton2.Name = "donatebutton2";
            this.donatebutton2.Size = new System.Drawing.Size(226, 31);
            this.donatebutton2.TabIndex = 7;
            this.donatebutton2.Text = "Donate to CraigsWatch";
            this.donatebutton2.UseVisualStyleBackColor = true;
            this.donatebutton2.Click += new System.EventHandler(this.donatebutton2_Click);
            // 
            // AlertsGroupBox
            // 
            this.AlertsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AlertsGroupBox.Controls.Add(this.smtp_port_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_port_textbox);
            this.AlertsGroupBox.Controls.Add(this.save_smtp_settings_button);
            this.AlertsGroupBox.Controls.Add(this.test_smtp_settings_button);
            this.AlertsGroupBox.Controls.Add(this.smtp_subject_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_default_recipient_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_sender_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_subject_textbox);
            this.AlertsGroupBox.Controls.Add(this.smtp_default_recipient_textbox);
            this.AlertsGroupBox.Controls.Add(this.smtp_sender_textbox);
            this.AlertsGroupBox.Controls.Add(this.pw_confirm_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_pw_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_pw_textbox);
            this.AlertsGroupBox.Controls.Add(this.pw_confirm_textbox);
            this.AlertsGroupBox.Controls.Add(this.smtp_user_textbox);
            this.AlertsGroupBox.Controls.Add(this.smtp_user_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_server_textbox_label);
            this.AlertsGroupBox.Controls.Add(this.smtp_server_textbox);
            this.AlertsGroupBox.Controls.Add(this.STARTTLScheckbox);
            this.AlertsGroupBox.Controls.Add(this.ChooseEmailEngineGroupBox);
            this.AlertsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlertsGroupBox.Location = new System.Drawing.Point(0, 8);
            this.AlertsGroupBox.Name = "AlertsGroupBox";
            this.AlertsGroupBox.Size = new System.Drawing.Size(984, 152);
            this.AlertsGroupBox.TabIndex = 1;
            this.AlertsGroupBox.TabStop = false;
            this.AlertsGroupBox.Text = "Alerts";
            // 
            // smtp_port_textbox_label
            // 
            this.smtp_port_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_port_textbox_label.Location = new System.Drawing.Point(839, 39);
            this.smtp_port_textbox_label.Name = "smtp_port_textbox_label";
            this.smtp_port_textbox_label.Size = new System.Drawing.Size(95, 30);
            this.smtp_port_textbox_label.TabIndex = 21;
            this.smtp_port_textbox_label.Text = "Server Port (default: 25)";
            // 
            // smtp_port_textbox
            // 
            this.smtp_port_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_port_textbox.Location = new System.Drawing.Point(788, 44);
            this.smtp_port_textbox.Name = "smtp_port_textbox";
            this.smtp_port_textbox.Size = new System.Drawing.Size(45, 20);
            this.smtp_port_textbox.TabIndex = 20;
            this.smtp_port_textbox.Text = "25";
            // 
            // save_smtp_settings_button
            // 
            this.save_smtp_settings_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.save_smtp_settings_button.Location = new System.Drawing.Point(190, 111);
            this.save_smtp_settings_button.Name = "save_smtp_settings_button";
            this.save_smtp_settings_button.Size = new System.Drawing.Size(120, 23);
            this.save_smtp_settings_button.TabIndex = 19;
            this.save_smtp_settings_button.Text = "Save Email Settings";
            this.save_smtp_settings_button.Click += new System.EventHandler(this.save_smtp_settings);
            // 
            // test_smtp_settings_button
            // 
            this.test_smtp_settings_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.test_smtp_settings_button.Location = new System.Drawing.Point(14, 111);
            this.test_smtp_settings_button.Name = "test_smtp_settings_button";
            this.test_smtp_settings_button.Size = new System.Drawing.Size(120, 23);
            this.test_smtp_settings_button.TabIndex = 18;
            this.test_smtp_settings_button.Text = "Test Email Settings";
            this.test_smtp_settings_button.Click += new System.EventHandler(this.test_smtp_settings);
            // 
            // smtp_subject_textbox_label
            // 
            this.smtp_subject_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_subject_textbox_label.Location = new System.Drawing.Point(11, 73);
            this.smtp_subject_textbox_label.Name = "smtp_subject_textbox_label";
            this.smtp_subject_textbox_label.Size = new System.Drawing.Size(88, 16);
            this.smtp_subject_textbox_label.TabIndex = 17;
            this.smtp_subject_textbox_label.Text = "Email Subject";
            // 
            // smtp_default_recipient_textbox_label
            // 
            this.smtp_default_recipient_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_default_recipient_textbox_label.Location = new System.Drawing.Point(11, 49);
            this.smtp_default_recipient_textbox_label.Name = "smtp_default_recipient_textbox_label";
            this.smtp_default_recipient_textbox_label.Size = new System.Drawing.Size(88, 16);
            this.smtp_default_recipient_textbox_label.TabIndex = 16;
            this.smtp_default_recipient_textbox_label.Text = "To Email";
            // 
            // smtp_sender_textbox_label
            // 
            this.smtp_sender_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_sender_textbox_label.Location = new System.Drawing.Point(11, 25);
            this.smtp_sender_textbox_label.Name = "smtp_sender_textbox_label";
            this.smtp_sender_textbox_label.Size = new System.Drawing.Size(72, 16);
            this.smtp_sender_textbox_label.TabIndex = 15;
            this.smtp_sender_textbox_label.Text = "From Email";
            // 
            // smtp_subject_textbox
            // 
            this.smtp_subject_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_subject_textbox.Location = new System.Drawing.Point(107, 73);
            this.smtp_subject_textbox.Name = "smtp_subject_textbox";
            this.smtp_subject_textbox.Size = new System.Drawing.Size(200, 20);
            this.smtp_subject_textbox.TabIndex = 2;
            // 
            // smtp_default_recipient_textbox
            // 
            this.smtp_default_recipient_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_default_recipient_textbox.Location = new System.Drawing.Point(107, 49);
            this.smtp_default_recipient_textbox.Name = "smtp_default_recipient_textbox";
            this.smtp_default_recipient_textbox.Size = new System.Drawing.Size(200, 20);
            this.smtp_default_recipient_textbox.TabIndex = 1;
            // 
            // smtp_sender_textbox
            // 
            this.smtp_sender_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_sender_textbox.Location = new System.Drawing.Point(107, 25);
            this.smtp_sender_textbox.Name = "smtp_sender_textbox";
            this.smtp_sender_textbox.Size = new System.Drawing.Size(200, 20);
            this.smtp_sender_textbox.TabIndex = 0;
            // 
            // pw_confirm_textbox_label
            // 
            this.pw_confirm_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pw_confirm_textbox_label.Location = new System.Drawing.Point(518, 116);
            this.pw_confirm_textbox_label.Name = "pw_confirm_textbox_label";
            this.pw_confirm_textbox_label.Size = new System.Drawing.Size(88, 24);
            this.pw_confirm_textbox_label.TabIndex = 10;
            this.pw_confirm_textbox_label.Text = "User Password (confirm)";
            // 
            // smtp_pw_textbox_label
            // 
            this.smtp_pw_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_pw_textbox_label.Location = new System.Drawing.Point(518, 92);
            this.smtp_pw_textbox_label.Name = "smtp_pw_textbox_label";
            this.smtp_pw_textbox_label.Size = new System.Drawing.Size(88, 16);
            this.smtp_pw_textbox_label.TabIndex = 9;
            this.smtp_pw_textbox_label.Text = "User Password";
            // 
            // smtp_pw_textbox
            // 
            this.smtp_pw_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_pw_textbox.Location = new System.Drawing.Point(614, 92);
            this.smtp_pw_textbox.Name = "smtp_pw_textbox";
            this.smtp_pw_textbox.PasswordChar = '*';
            this.smtp_pw_textbox.Size = new System.Drawing.Size(168, 20);
            this.smtp_pw_textbox.TabIndex = 7;
            // 
            // pw_confirm_textbox
            // 
            this.pw_confirm_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pw_confirm_textbox.Location = new System.Drawing.Point(614, 116);
            this.pw_confirm_textbox.Name = "pw_confirm_textbox";
            this.pw_confirm_textbox.PasswordChar = '*';
            this.pw_confirm_textbox.Size = new System.Drawing.Size(168, 20);
            this.pw_confirm_textbox.TabIndex = 8;
            // 
            // smtp_user_textbox
            // 
            this.smtp_user_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_user_textbox.Location = new System.Drawing.Point(614, 68);
            this.smtp_user_textbox.Name = "smtp_user_textbox";
            this.smtp_user_textbox.Size = new System.Drawing.Size(168, 20);
            this.smtp_user_textbox.TabIndex = 6;
            // 
            // smtp_user_textbox_label
            // 
            this.smtp_user_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_user_textbox_label.Location = new System.Drawing.Point(518, 68);
            this.smtp_user_textbox_label.Name = "smtp_user_textbox_label";
            this.smtp_user_textbox_label.Size = new System.Drawing.Size(88, 16);
            this.smtp_user_textbox_label.TabIndex = 4;
            this.smtp_user_textbox_label.Text = "User ID";
            // 
            // smtp_server_textbox_label
            // 
            this.smtp_server_textbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_server_textbox_label.Location = new System.Drawing.Point(518, 44);
            this.smtp_server_textbox_label.Name = "smtp_server_textbox_label";
            this.smtp_server_textbox_label.Size = new System.Drawing.Size(72, 16);
            this.smtp_server_textbox_label.TabIndex = 3;
            this.smtp_server_textbox_label.Text = "Email Server";
            // 
            // smtp_server_textbox
            // 
            this.smtp_server_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smtp_server_textbox.Location = new System.Drawing.Point(614, 44);
            this.smtp_server_textbox.Name = "smtp_server_textbox";
            this.smtp_server_textbox.Size = new System.Drawing.Size(168, 20);
            this.smtp_server_textbox.TabIndex = 5;
            // 
            // STARTTLScheckbox
            // 
            this.STARTTLScheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.STARTTLScheckbox.Location = new System.Drawing.Point(614, 10);
            this.STARTTLScheckbox.Name = "STARTTLScheckbox";
            this.STARTTLScheckbox.Size = new System.Drawing.Size(144, 32);
            this.STARTTLScheckbox.TabIndex = 4;
            this.STARTTLScheckbox.Text = "Use Secure Connection (STARTTLS/SSL)";
            // 
            // ChooseEmailEngineGroupBox
            // 
            this.ChooseEmailEngineGroupBox.Controls.Add(this.use_external_emailer_button);
            this.ChooseEmailEngineGroupBox.Controls.Add(this.use_internal_emailer_button);
            this.ChooseEmailEngineGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChooseEmailEngineGroupBox.Location = new System.Drawing.Point(336, 24);
            this.ChooseEmailEngineGroupBox.Name = "ChooseEmailEngineGroupBox";
            this.ChooseEmailEngineGroupBox.Size = new System.Drawing.Size(176, 84);
            this.ChooseEmailEngineGroupBox.TabIndex = 3;
            this.ChooseEmailEngineGroupBox.TabStop = false;
            this.ChooseEmailEngineGroupBox.Text = "Choose Email Engine";
            // 
            // use_external_emailer_button
            // 
            this.use_external_emailer_button.Location = new System.Drawing.Point(40, 42);
            this.use_external_emailer_button.Name = "use_external_emailer_button";
            this.use_external_emailer_button.Size = new System.Drawing.Size(128, 32);
            this.use_external_emailer_button.TabIndex = 1;
            this.use_external_emailer_button.Text = "Use External Email Server";
            this.use_external_emailer_button.CheckedChanged += new System.EventHandler(this.toggle_email_engine);
            // 
            // use_internal_emailer_button
            // 
            this.use_internal_emailer_button.Checked = true;
            this.use_internal_emailer_button.Location = new System.Drawing.Point(40, 17);
            this.use_internal_emailer_button.Name = "use_internal_emailer_button";
            this.use_internal_emailer_button.Size = new System.Drawing.Size(104, 24);
            this.use_internal_emailer_button.TabIndex = 0;
            this.use_internal_emailer_button.TabStop = true;
            this.use_internal_emailer_button.Text = "Use Internal Emailer";
            this.use_internal_emailer_button.CheckedChanged += new System.EventHandler(this.toggle_email_engine);
            // 
            // SchedulerGroupBox
            // 
            this.SchedulerGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.SchedulerGroupBox.Controls.Add(this.clear_hits_cache_button);
            this.SchedulerGroupBox.Controls.Add(this.search_period_listbox_label);
            this.SchedulerGroupBox.Controls.Add(this.search_period_listbox);
            this.SchedulerGroupBox.Controls.Add(this.enable_scheduler_checkbox);
            this.SchedulerGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SchedulerGroupBox.Location = new System.Drawing.Point(0, 165);
            this.SchedulerGroupBox.Name = "SchedulerGroupBox";
            this.SchedulerGroupBox.Size = new System.Drawing.Size(984, 93);
            this.SchedulerGroupBox.TabIndex = 0;
            this.SchedulerGroupBox.TabStop = false;
            this.SchedulerGroupBox.Text = "Scheduling";
            this.SchedulerGroupBox.Enter += new System.EventHandler(this.SchedulerGroupBox_Enter);
            // 
            // clear_hits_cache_button
            // 
            this.clear_hits_cache_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clear_hits_cache_button.Location = new System.Drawing.Point(614, 40);
            this.clear_hits_cache_button.Name = "clear_hits_cache_button";
            this.clear_hits_cache_button.Size = new System.Drawing.Size(153, 23);
            this.clear_hits_cache_button.TabIndex = 19;
            this.clear_hits_cache_button.Text = "Clear Found Listings Cache";
            this.clear_hits_cache_button.Click += new System.EventHandler(this.clear_hits_cache_button_Click);
            // 
            // search_period_listbox_label
            // 
            this.search_period_listbox_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.search_period_listbox_label.Location = new System.Drawing.Point(266, 40);
            this.search_period_listbox_label.Name = "search_period_listbox_label";
            this.search_period_listbox_label.Size = new System.Drawing.Size(152, 16);
            this.search_period_listbox_label.TabIndex = 10;
            this.search_period_listbox_label.Text = "Search Frequency (minutes)";
            // 
            // search_period_listbox
            // 
            this.search_period_listbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.search_period_listbox.Items.AddRange(new object[] {
            "5",
            "15",
            "30",
            "45",
            "60"});
            this.search_period_listbox.Location = new System.Drawing.Point(418, 16);
            this.search_period_listbox.Name = "search_period_listbox";
            this.search_period_listbox.Size = new System.Drawing.Size(48, 69);
            this.search_period_listbox.TabIndex = 10;
            this.search_period_listbox.SelectedValueChanged += new System.EventHandler(this.change_search_frequency);
            // 
            // enable_scheduler_checkbox
            // 
            this.enable_scheduler_checkbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.enable_scheduler_checkbox.Location = new System.Drawing.Point(34, 32);
            this.enable_scheduler_checkbox.Name = "enable_scheduler_checkbox";
            this.enable_scheduler_checkbox.Size = new System.Drawing.Size(192, 32);
            this.enable_scheduler_checkbox.TabIndex = 9;
            this.enable_scheduler_checkbox.Text = "Enable Scheduled Searches";
            this.enable_scheduler_checkbox.Click += new System.EventHandler(this.enable_search_scheduler);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.system_menucategory,
            this.help_menucategory});
            // 
            // system_menucategory
            // 
            this.system_menucategory.Index = 0;
            this.system_menucategory.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.exit_menuitem});
            this.system_menucategory.Text = "System";
            // 
            // exit_menuitem
            // 
            this.exit_menuitem.Index = 0;
            this.exit_menuitem.Text = "Exit";
            this.exit_menuitem.Click += new System.EventHandler(this.close_craigswatch);
            // 
            // help_menucategory
            // 
            this.help_menucategory.Index = 1;
            this.help_menucategory.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.onlinehelp_menuitem,
            this.contactus_menuitem,
            this.buy_menuitem,
            this.about_menuitem});
            this.help_menucategory.Text = "Help";
            // 
            // onlinehelp_menuitem
            // 
            this.onlinehelp_menuitem.Index = 0;
            this.onlinehelp_menuitem.Text = "Online Help";
            this.onlinehelp_menuitem.Click += new System.EventHandler(this.onlinehelp_menuitem_Click);
            // 
            // contactus_menuitem
            // 
            this.contactus_menuitem.Index = 1;
            this.contactus_menuitem.Text = "Contact Us";
            this.contactus_menuitem.Click += new System.EventHandler(this.contactus_menuitem_Click);
            // 
            // buy_menuitem
            // 
            this.buy_menuitem.Index = 2;
            this.buy_menuitem.Text = "Make a donation to CraigsWatch";
            this.buy_menuitem.Click += new System.EventHandler(this.buy_menuitem_Click);
            // 
            // about_menuitem
            // 
            this.about_menuitem.Index = 3;
            this.about_menuitem.Text = "About";
            this.about_menuitem.Click += new System.EventHandler(this.about_menuitem_Click);
            // 
            // mainFormBindingSource
            // 
            this.mainFormBindingSource.DataSource = typeof(CraigsWatch.Main_Form);
            // 
            // mainFormBindingSource1
            // 
            this.mainFormBindingSource1.DataSource = typeof(CraigsWatch.Main_Form);
            // 
            // Main_Form
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(992, 291);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "Main_Form";
            this.Text = "craigswatch";
            this.Load += new System.EventHandler(this.Main_Form_Load);
            this.tabControl1.ResumeLayout(false);
            this.SearchesTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.queries_datagridview)).EndInit();
            this.SettingsTab.ResumeLayout(false);
            this.AlertsGroupBox.ResumeLayout(false);
            this.AlertsGroupBox.PerformLayout();
            this.ChooseEmailEngineGroupBox.ResumeLayout(false);
            this.SchedulerGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainFormBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainFormBindingSource1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Blocks on the message loop until the form closes or Application.Exit is called.
			Application.Run(new Main_Form());
		}

		/// <summary>
		/// Load handler that fills every control from the registry and builds the search grid;
		/// set_registry must run first so that load_settings and load_period find each value they
		/// read.
		/// </summary>
		public void Main_Form_Load(object sender, System.EventArgs e)
		{
			// make sure we have reg keys to read/save
			set_registry();

			// fetch settings from registry
			// smtps_server smtps_port smtps_use_ssl smtps_username smtps_password smtp_subject
			Hashtable settings = CW.CW.load_settings();

			// fetch list of queries
			queries = CW.CW.load_queries();

			// fill some text boxen with setting values
			smtp_sender_textbox.Text = settings["smtp_sender"].ToString();
			// Each key used here must be present in the table from load_settings, or the indexer
			// returns null and ToString throws.
			smtp_default_recipient_textbox.Text = settings["smtp_default_recipient"].ToString();
			smtp_subject_textbox.Text = settings["smtp_subject"].ToString();
			// Flags come back as the strings "1" or "0", so they are compared as text rather than
			// as numbers.
			if (settings["smtp_external_server"].ToString() == "1")	// use external smtp server
			{
				// set email settings
				use_external_emailer_button.Checked = true;
				if (settings["smtp_ssl"].ToString() == "1")	// use ssl or not
				{
					STARTTLScheckbox.Checked = true;
				}
				smtp_server_textbox.Text = settings["smtp_server"].ToString();
				smtp_user_textbox.Text = settings["smtp_user"].ToString();
				smtp_pw_textbox.Text = settings["smtp_pw"].ToString();
				// The confirm box gets the stored password too, so saving without retyping passes
				// the match check in save_smtp_settings.
				pw_confirm_textbox.Text = settings["smtp_pw"].ToString();
				smtp_port_textbox.Text = settings["smtp_port"].ToString();
			} 
			else 
			{
				// lock down external emailer fields (module default)
				use_internal_emailer_button.Checked = true;
				// With the internal emailer the external server fields are cleared of state and
				// locked, the same as toggle_email_engine does on a switch.
				STARTTLScheckbox.Checked = false;
				STARTTLScheckbox.Enabled = false;
				smtp_server_textbox.Enabled = false;
				smtp_user_textbox.Enabled = false;
				smtp_pw_textbox.Enabled = false;
				pw_confirm_textbox.Enabled = false;
				smtp_port_textbox.Enabled = false;
			}

			// set up grid to display queries
			queries_datagridview.AutoGenerateColumns = true;

			// AutoGenerateColumns makes one grid column per table column, in table order, before
			// any custom columns are inserted.
			queries_datagridview.DataSource = queries;
			// Unbound button column showing the fixed text "delete" in every row; CellContentClick
			// treats column index 0 as delete.
			DataGridViewButtonColumn deleteButtonColumn = new DataGridViewButtonColumn();
			deleteButtonColumn.Text = "delete";
			deleteButtonColumn.Width = 40;
			deleteButtonColumn.UseColumnTextForButtonValue = true;
			deleteButtonColumn.CellTemplate.Style.BackColor = Color.Red;
			deleteButtonColumn.CellTemplate.Style.SelectionBackColor = Color.Red;
			// Inserting at 0 shifts every generated column one place to the right.
			queries_datagridview.Columns.Insert(0, deleteButtonColumn);

			// Add the custom button.
			DataGridViewButtonColumn testButtonColumn = new DataGridViewButtonColumn();
			testButtonColumn.Text = "test";
			testButtonColumn.Width = 30;
			testButtonColumn.UseColumnTextForButtonValue = true;
			testButtonColumn.CellTemplate.Style.BackColor = Color.Green;
			testButtonColumn.CellTemplate.Style.SelectionBackColor = Color.Green;
			// After both inserts the first table column sits at index 2, which is why handlers
			// later read the enabled flag from Cells[2] and treat indexes 0 and 1 as buttons.
			queries_datagridview.Columns.Insert(1, testButtonColumn);

			queries_datagridview.Columns[2].HeaderText = "Search Enabled";
			queries_datagridview.Columns[2].Width = 45;
			queries_datagridview.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;

			// Combo column fed by the shared cities table and showing its city_name column; it has
			// no data property, so it is not bound to the query row.
			DataGridViewComboBoxColumn cities_combobox = new DataGridViewComboBoxColumn();
			cities_combobox.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			cities_combobox.AutoComplete = true;
			cities_combobox.DataSource = cities;
			cities_combobox.DisplayMember = cities.Columns["city_name"].ColumnName;
			cities_combobox.HeaderText = "City";
			cities_combobox.HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
			// The bound city column is removed and the combo takes its place at index 3, so the
			// city value has to be copied into each cell by hand.
			queries_datagridview.Columns.Remove("query_city");
			queries_datagridview.Columns.Insert(3, cities_combobox);
			// Grid row index matches table row index here because the grid has not been sorted
			// yet.
			for (int index=0; index < queries.Rows.Count; index++)
			{
				DataRow selectedrow = queries.Rows[index];
				string q_city = selectedrow["query_city"].ToString();
				// Double quotes are stripped from the stored city text before it is given to the
				// combo cell.
				q_city = Regex.Replace(q_city, "\"", "");
				queries_datagridview.Rows[index].Cells[3].Value = q_city;
			} // end for

			// Same approach for categories: the bound query_category column is replaced by an
			// unbound combo at index 4 and filled row by row below.
			DataGridViewComboBoxColumn categories_combobox = new DataGridViewComboBoxColumn();
			categories_combobox.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			categories_combobox.AutoComplete = true;
			categories_combobox.DataSource = categories;
			categories_combobox.DisplayMember = categories.Columns["category_name"].ColumnName;
			categories_combobox.HeaderText = "Category";
			categories_combobox.HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
			queries_datagridview.Columns.Remove("query_category");
			queries_datagridview.Columns.Insert(4, categories_combobox);
			for (int index=0; index < queries.Rows.Count; index++)
			{
				DataRow selectedrow = queries.Rows[index];
				string q_category = selectedrow["query_category"].ToString();
				queries_datagridview.Rows[index].Cells[4].Value = q_category;
			} // end for

			// From here on the indexes assume the layout built above: 5 keywords, 6 excluded
			// keywords, 7 and 8 min and max, 9 titles only, 10 has image, 11 alternate recipients.
			queries_datagridview.Columns[5].HeaderText = "Keywords";
			queries_datagridview.Columns[5].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			queries_datagridview.Columns[5].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
			// Free-text columns are made unsortable; sorting the grid would break the row-by-row
			// match between grid and table used when cells are copied back.
			queries_datagridview.Columns[5].SortMode = DataGridViewColumnSortMode.NotSortable;

			queries_datagridview.Columns[6].HeaderText = "Excluded Keywords";
			queries_datagridview.Columns[6].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			queries_datagridview.Columns[6].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
			queries_datagridview.Columns[6].SortMode = DataGridViewColumnSortMode.NotSortable;

			queries_datagridview.Columns[7].HeaderText = "Minimum Price/Age";
			queries_datagridview.Columns[7].Width = 60;
			queries_datagridview.Columns[7].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
			queries_datagridview.Columns[7].SortMode = DataGridViewColumnSortMode.NotSortable;

			queries_datagridview.Columns[8].HeaderText = "Maximum Price/Age";
			queries_datagridview.Columns[8].Width = 60;
			queries_datagridview.Columns[8].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
			queries_datagridview.Columns[8].SortMode = DataGridViewColumnSortMode.NotSortable;

			queries_datagridview.Columns[9].HeaderText = "Search Titles Only";
			queries_datagridview.Columns[9].Width = 50;
			queries_datagridview.Columns[9].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;

			queries_datagridview.Columns[10].HeaderText = "Has Image";
			queries_datagridview.Columns[10].Width = 50;
			queries_datagridview.Columns[10].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;

			queries_datagridview.Columns[11].HeaderText = "Alternate Recipient(s)";
			queries_datagridview.Columns[11].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
			queries_datagridview.Columns[11].SortMode = DataGridViewColumnSortMode.NotSortable;
			queries_datagridview.Columns[11].MinimumWidth = 90;
			// Fill lets the last column take the remaining width, with at least 90 pixels.
			queries_datagridview.Columns[11].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			// does the scheduled task exist?
			if (task_exists("craigswatch")) 
			{
				enable_scheduler_checkbox.Checked = true;
			} 
			else 
			{
				search_period_listbox.Enabled = false;
			} // end if
			// PER is an index into the five listed periods, so it must be 0 to 4. Setting the
			// index raises SelectedValueChanged, so change_search_frequency runs during load; it
			// writes PER back and, when the checkbox is checked, deletes and re-adds the task.
			search_period_listbox.SelectedIndex = load_period();
		}

		private void SchedulerGroupBox_Enter(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Ends the message loop, which closes this form and ends Main.
		/// </summary>
		private void close_craigswatch(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Both radio buttons raise CheckedChanged on a switch, so this runs twice. Each run looks
		/// at the current button state rather than the sender, so only one branch does any work per
		/// switch.
		/// </summary>
		private void toggle_email_engine(object sender, System.EventArgs e)
		{
			// enable/disable external email fields as needed
			if (use_internal_emailer_button.Checked)
			{
				// Switching to the internal emailer throws away the typed external values; they
				// are not saved here.
				STARTTLScheckbox.Checked = false;
				smtp_server_textbox.Text = "";
				smtp_user_textbox.Text = "";
				smtp_pw_textbox.Text = "";
				pw_confirm_textbox.Text = "";
				smtp_port_textbox.Text = "";
				STARTTLScheckbox.Enabled = false;
				smtp_server_textbox.Enabled = false;
				smtp_user_textbox.Enabled = false;
				smtp_pw_textbox.Enabled = false;
				pw_confirm_textbox.Enabled = false;
				smtp_port_textbox.Enabled = false;
			} // end if
			
			// Switching back to external reloads what is stored in the registry, so unsaved
			// external edits made before a switch are lost.
			if (use_external_emailer_button.Checked)
			{
				// load existing settings
				Hashtable settings = CW.CW.load_settings();

				STARTTLScheckbox.Enabled = true;
				smtp_server_textbox.Enabled = true;
				smtp_user_textbox.Enabled = true;
				smtp_pw_textbox.Enabled = true;
				pw_confirm_textbox.Enabled = true;
				smtp_port_textbox.Enabled = true;

				if (settings["smtp_ssl"].ToString() == "1")	// use ssl or not
				{
					STARTTLScheckbox.Checked = true;
				}
				smtp_server_textbox.Text = settings["smtp_server"].ToString();
				smtp_user_textbox.Text = settings["smtp_user"].ToString();
				smtp_pw_textbox.Text = settings["smtp_pw"].ToString();
				pw_confirm_textbox.Text = settings["smtp_pw"].ToString();
				smtp_port_textbox.Text = settings["smtp_port"].ToString();

			} // end if
		}

		/// <summary>
		/// Sends one test alert using the values currently on screen, without saving them, by
		/// building the same kind of settings table CW.CW.send_results receives for real alerts.
		/// </summary>
		private void test_smtp_settings(object sender, System.EventArgs e)
		{
			// Both addresses are required for either engine; only emptiness is checked, not
			// address format.
			if ((smtp_sender_textbox.Text.ToString() == "" || smtp_default_recipient_textbox.Text.ToString() == ""))
			{
				MessageBox.Show("Sender and Recipient fields must contain a valid email address", "Incomplete Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} 
			else 
			{
				// collect the entered settings
				Hashtable new_settings = new Hashtable();
				string alert_message = "Testing CraigsWatch email alerts!";
				
				new_settings["smtp_sender"] = smtp_sender_textbox.Text.ToString();
				// The subject gets a "TEST: " prefix so the message can be told apart from real
				// alerts.
				new_settings["smtp_subject"] = "TEST: " + smtp_subject_textbox.Text.ToString();
				new_settings["smtp_recipient"] = smtp_default_recipient_textbox.Text.ToString();
				// Defaults to the internal engine; for the internal engine only sender, subject,
				// recipient and this flag are passed on.
				new_settings["smtp_external_server"] = "0";

				if (use_external_emailer_button.Checked)
				{
					new_settings["smtp_external_server"] = "1";
					if (smtp_server_textbox.Text.ToString() == "")
					{
						MessageBox.Show("Email Server field must contain a valid host name", "Incomplete Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					} // end if

					new_settings["smtp_user"] = smtp_user_textbox.Text.ToString();
					new_settings["smtp_server"] = smtp_server_textbox.Text.ToString();

					// password confirm
					if (smtp_pw_textbox.Text != pw_confirm_textbox.Text)
					{
						MessageBox.Show("Entered passwords don't match!", "Password Mismatch", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					} // end if
					new_settings["smtp_pw"] = smtp_pw_textbox.Text.ToString();

					if (STARTTLScheckbox.Checked)	// use ssl or not
					{
						new_settings["smtp_ssl"] = "1";
					} 
					else 
					{
						new_settings["smtp_ssl"] = "0";
					} // end if
	
					// Digits only; an empty port passes this check and falls back to 25 below.
					Match ok_port = Regex.Match(smtp_port_textbox.Text.ToString(), @"^[0-9]+$");
					if (!ok_port.Success && smtp_port_textbox.Text.ToString() != "")
					{
						MessageBox.Show("SMTP Port must be a number!", "Invalid SMTP Port", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					} // end if
					if (smtp_port_textbox.Text.ToString() == "")
					{
						// The default is written back to the box as well, so the screen shows the
						// port that was actually used.
						smtp_port_textbox.Text = "25";
						new_settings["smtp_port"] = "25";
					}
					else
					{
						new_settings["smtp_port"] = smtp_port_textbox.Text.ToString();
					} // end if

				} // end if

				// try several times to send test message
				bool test_sent = false;
				// Up to five attempts, stopping at the first success; for example two failures
				// followed by a success give one "Sent" box and no failure box.
				for (int i=0;i<5;i++) 
				{
					if (CW.CW.send_results(new_settings, alert_message.ToString())) 
					{
						MessageBox.Show("Sent test message, check your inbox", "Sent Test Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
						test_sent = true;
						break;
					} 
				} // end for
				if (!test_sent)
				{
					MessageBox.Show("Test message failed to send, check your settings and/or firewall configuration", "Message Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
				} // end if
				test_sent = false;
			} // end if
		}

		/// <summary>
		/// Checks the entries and then writes the email settings to the registry; every check
		/// happens before the first write, so a rejected entry leaves the stored settings
		/// unchanged.
		/// </summary>
		private void save_smtp_settings(object sender, System.EventArgs e)
		{
			if (smtp_sender_textbox.Text.ToString() == "" || smtp_default_recipient_textbox.Text.ToString() == "")
			{
				MessageBox.Show("Sender and Recipient fields must contain a valid email address", "Incomplete Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} 
			else 
			{
				// The internal engine leaves the port box empty, so 25 is put in to give the
				// integer conversion below a number.
				if (smtp_port_textbox.Text.ToString() == "")
				{
					smtp_port_textbox.Text = "25";
				} // end if
				if (use_external_emailer_button.Checked)	// check the external server's entries before anything is saved
				{
					if (smtp_server_textbox.Text.ToString() == "")
					{
						MessageBox.Show("Email Server field must contain a valid host name", "Incomplete Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					} // end if

					Match ok_port = Regex.Match(smtp_port_textbox.Text.ToString(), @"^[0-9]+$");
					// Unlike the test path this does not accept an empty port, but the empty case
					// was already replaced with 25 above.
					if (!ok_port.Success)
					{
						MessageBox.Show("SMTP Port must be a number!", "Invalid SMTP Port", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					} // end if

					// password confirm
					if (smtp_pw_textbox.Text != pw_confirm_textbox.Text)
					{
						MessageBox.Show("Entered passwords don't match!", "Password Mismatch", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					} // end if
				} // end if
				// save new settings
				RegistryKey craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\EvmeRel Software\\Craigswatch\\CF", true);
				craigswatch_key.SetValue("FR", CW.CW.b64Encode(smtp_sender_textbox.Text.ToString()));
				craigswatch_key.SetValue("SUB", CW.CW.b64Encode(smtp_subject_textbox.Text.ToString()));
				craigswatch_key.SetValue("DR", CW.CW.b64Encode(smtp_default_recipient_textbox.Text.ToString()));
				// Internal-engine values are written first, which also clears any stored external
				// credentials; the block below overwrites them only when the external engine is
				// chosen.
				craigswatch_key.SetValue("EXT", 0);	// use internal default emailer
				craigswatch_key.SetValue("SU", string.Empty); 
				craigswatch_key.SetValue("SER", string.Empty); 
				craigswatch_key.SetValue("SP", string.Empty); 
				craigswatch_key.SetValue("TLS", 0);
				// Stored as an integer value; load_settings hands it back to the form as text.
				craigswatch_key.SetValue("PORT", Convert.ToInt32(smtp_port_textbox.Text.ToString())); // smtp port
	
				if (use_external_emailer_button.Checked)
				{
					craigswatch_key.SetValue("EXT", 1);	// use external server
					craigswatch_key.SetValue("SU", CW.CW.b64Encode(smtp_user_textbox.Text.ToString())); 
					craigswatch_key.SetValue("SER", CW.CW.b64Encode(smtp_server_textbox.Text.ToString())); 
					// Matches the double encoding set_registry uses for the default of this value.
					craigswatch_key.SetValue("SP", CW.CW.b64Encode(CW.CW.b64Encode(smtp_pw_textbox.Text.ToString()))); // encode twice

					if (STARTTLScheckbox.Checked)	// use ssl or not
					{
						craigswatch_key.SetValue("TLS", 1); 
					} 
					else 
					{
						craigswatch_key.SetValue("TLS", 0); 
					} // end if
				} // end if
				craigswatch_key.Close();
				MessageBox.Show("Saved messaging settings", "Saved Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
			} // end if
		}

		/// <summary>
		/// Wired to Click, which runs after the checkbox has already flipped, so Checked is the new
		/// state.
		/// </summary>
		private void enable_search_scheduler(object sender, System.EventArgs e)
		{
			if (enable_scheduler_checkbox.Checked)
			{
				search_period_listbox.Enabled = true;
				// The selected item text is the period in minutes, for example "15" gives 15; this
				// relies on an item being selected, which Main_Form_Load does through load_period.
				add_task("craigswatch", Convert.ToInt32(search_period_listbox.SelectedItem.ToString()));
				save_period(search_period_listbox.SelectedIndex);
			} 
			else 
			{
				search_period_listbox.Enabled = false;
				delete_task("craigswatch");
			}
		}

		/// <summary>
		/// Any period change stores the new index; the task is rebuilt only when scheduling is on,
		/// because delete_task followed by add_task is the only way the period reaches the
		/// scheduler.
		/// </summary>
		private void change_search_frequency(object sender, System.EventArgs e)
		{
			// delete old scheduled task/re-add it with the selected update frequency
			save_period(search_period_listbox.SelectedIndex);
			try { delete_task("craigswatch"); } catch {}
			if (enable_scheduler_checkbox.Checked) 
			{ 
				add_task("craigswatch", Convert.ToInt32(search_period_listbox.SelectedItem.ToString()));
			} // end if
		}

		/// <summary>
		/// Returns the stored listbox index, for example 0 for "5" minutes or 2 for "30"; the value
		/// is read as text and converted, so a non-numeric value throws.
		/// </summary>
		public static int load_period() {
			RegistryKey craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\EvmeRel Software\\Craigswatch\\CF");
			int period_index = Convert.ToInt32(craigswatch_key.GetValue("PER").ToString());
			craigswatch_key.Close();
			return period_index;
		} // end function

		/// <summary>
		/// Stores the index, not the minutes, so load_period can restore the selection directly.
		/// </summary>
		public static void save_period(int period_index) {
			RegistryKey craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\EvmeRel Software\\Craigswatch\\CF", true);
			craigswatch_key.SetValue("PER", period_index);
			craigswatch_key.Close();
		} // end function

		/// <summary>
		/// Linear scan over every registered task, comparing names exactly and case-sensitively; it
		/// returns at the first match.
		/// </summary>
		public static bool task_exists(string task) {
			TaskScheduler.Scheduler scheduler = new TaskScheduler.Scheduler();
			foreach(TaskScheduler.Task schedsearcher in scheduler.Tasks)
			{ // loop
				if (schedsearcher.Name.ToString() == task) 
				{ // if task name is match
					return true;
				} // end if
			} // end loop
			return false;
		} // end function

		/// <summary>
		/// Creates a task that runs clq.exe from path, in path as working directory, with a daily
		/// trigger starting at midnight that repeats every period minutes for 1440 minutes, which
		/// is the whole day; for example period 15 gives 96 runs a day.
		/// </summary>
		public static void add_task(string taskname, int period) {
			TaskScheduler.Scheduler scheduler = new TaskScheduler.Scheduler();
			try
			{
				// NewTask with a name that is already registered raises an error, which the catch
				// below discards, so callers delete the task first.
				Task sched_me_this = scheduler.Tasks.NewTask(taskname);
				sched_me_this.ApplicationName = path + clq;
				sched_me_this.Comment = "Craigswatch Runtime Search Module";
				sched_me_this.Creator = "EvmeRel Software";
				sched_me_this.WorkingDirectory = path;
				sched_me_this.SetAccountInformation("", null);	// (null = "built-in system account")
				Trigger sched_trigger = new DailyTrigger(0, 0); // start at midnight
				sched_trigger.DurationMinutes = 1440;
				sched_trigger.IntervalMinutes = period;
				sched_me_this.Triggers.Add(sched_trigger);
				// SystemRequired is set as the task's only flag.
				sched_me_this.Flags = TaskFlags.SystemRequired;
				sched_me_this.Save();
				// Save commits the task to the scheduler before the wrapper is released.
				sched_me_this.Dispose();
			} 
			catch  {} 
		} // end function

		/// <summary>
		/// Removes the task by name; any error, such as the task not existing, is caught and
		/// ignored, so callers can use it unconditionally.
		/// </summary>
		public static void delete_task(string taskname) {
			Scheduler scheduler = new Scheduler();
				try 
				{
					scheduler.Tasks.Delete(taskname);
				}
				catch {};
		} // end function

		/// <summary>
		/// Removes the grid's current row after confirmation and writes the shared queries table
		/// back.
		/// </summary>
		private void delete_search(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("Really delete the highlighted search?", "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				queries_datagridview.Rows.Remove(queries_datagridview.CurrentRow);
				save_queries(queries);
			} 
		} // end function

		/// <summary>
		/// Writes one line per row in the order enabled, city, category, keywords, excluded, min,
		/// max, titles only, has image, alternates, reading row fields by position 0 to 9, so the
		/// table passed in must use that column order. For example (True, "A", "B", "red,blue", "",
		/// "", "500", False, True, "") becomes "yes,A,B,red blue,,,500,no,yes," followed by a
		/// newline.
		/// </summary>
		public static void save_queries(DataTable queries_to_save) 
		{
			// write queries to the registry
			StringBuilder results_string = new StringBuilder();
			
			foreach (DataRow row in queries_to_save.Rows) 
			{
				string enabled_string;
				string city;
				string category;
				string keywords;
				string excluded_keywords;
				string titles_only;
				string has_image;
				string alternates;
				string min_price;
				string max_price;
				// Only the exact text "True" counts as yes; a DBNull or empty cell gives "no".
				if (row[0].ToString() == "True") {
					enabled_string = "yes";
				} else {
					enabled_string = "no";
				} // end if
				city = row[1].ToString();
				category = row[2].ToString();
				keywords = row[3].ToString().Replace(",", " ");	// a comma would split the field when the query is read back
				// Commas in keyword text are replaced by spaces for the same reason as the
				// keywords field above.
				excluded_keywords = row[4].ToString().Replace(",", " ");
				min_price = row[5].ToString();
				max_price = row[6].ToString();
				if (row[7].ToString() == "True") {
					titles_only = "yes";
				} else {
					titles_only = "no";
				} // end if
				if (row[8].ToString() == "True") {
					has_image = "yes";
				} else {
					has_image = "no";
				} // end if
				alternates = row[9].ToString();
				string rowstring = enabled_string + "," 
					+ city + "," 
					+ category + "," 
					+ keywords + "," 
					+ excluded_keywords + "," 
					+ min_price + "," 
					+ max_price  + "," 
					+ titles_only + "," 
					+ has_image + "," 
					+ alternates;
				// Every line ends in "\n", including the last, so the stored text ends with a
				// newline when there is at least one row.
				results_string.Append(rowstring + "\n");
			} // end loop
			RegistryKey craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\EvmeRel Software\\Craigswatch\\CF", true);
			// The whole string replaces "Q" in one write; earlier stored queries are not merged.
			craigswatch_key.SetValue("Q", CW.CW.b64Encode(results_string.ToString()));
			craigswatch_key.Close();
		} // end function

		/// <summary>
		/// Rebuilds the query table from grid cells instead of saving the bound table, because the
		/// city and category combos are not bound and their values exist only in the cells.
		/// </summary>
		private void save_search(object sender, System.EventArgs e)
		{
			// has some searches - build a new table to hold them
			if (queries_datagridview.Rows.Count == 0)
			{
				// With no rows nothing is written, so "Q" keeps whatever it held before.
				return;
			} 


			// Columns are added in the exact order save_queries reads by position.
			DataTable queries_to_save = new DataTable();

			// on/off switch column
			DataColumn search_enabled = new DataColumn();
			search_enabled.DataType = System.Type.GetType("System.Boolean");
			search_enabled.ColumnName = "query_enabled";
			search_enabled.Caption = "\n\nEnabled";
			search_enabled.ReadOnly = false;
			search_enabled.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(search_enabled);

			// city column
			DataColumn city = new DataColumn();
			city.DataType = System.Type.GetType("System.String");
			city.ColumnName = "query_city";
			city.Caption = "\n\nCity";
			city.ReadOnly = false;
			city.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(city);

			// category column
			DataColumn category = new DataColumn();
			category.DataType = System.Type.GetType("System.String");
			category.ColumnName = "query_category";
			category.Caption = "\n\nCategory";
			category.ReadOnly = false;
			category.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(category);

			// keywords column
			DataColumn keywords = new DataColumn();
			keywords.DataType = System.Type.GetType("System.String");
			keywords.ColumnName = "query_keywords";
			keywords.Caption = "\nKey\nWords";
			keywords.ReadOnly = false;
			keywords.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(keywords);

			// excluded keywords column
			DataColumn excluded_keywords = new DataColumn();
			excluded_keywords.DataType = System.Type.GetType("System.String");
			excluded_keywords.ColumnName = "query_excluded_keywords";
			excluded_keywords.Caption = "\nExcluded\nKeywords";
			excluded_keywords.ReadOnly = false;
			excluded_keywords.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(excluded_keywords);

			// minimum price column
			DataColumn minimumprice = new DataColumn();
			minimumprice.DataType = System.Type.GetType("System.String");
			minimumprice.ColumnName = "query_min_price";
			minimumprice.Caption = "\nMin\nPrice/Age";
			minimumprice.ReadOnly = false;
			minimumprice.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(minimumprice);

			// maximum price column
			DataColumn maximumprice = new DataColumn();
			maximumprice.DataType = System.Type.GetType("System.String");
			maximumprice.ColumnName = "query_max_price";
			maximumprice.Caption = "\nMax\nPrice/Age";
			maximumprice.ReadOnly = false;
			maximumprice.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(maximumprice);

			// use titles only?
			DataColumn titlesonly = new DataColumn();
			titlesonly.DataType = System.Type.GetType("System.Boolean");
			titlesonly.ColumnName = "query_titles_only";
			titlesonly.Caption = "Search\nTitles\nOnly";
			titlesonly.ReadOnly = false;
			titlesonly.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(titlesonly);

			// has image?
			DataColumn hasimage = new DataColumn();
			hasimage.DataType = System.Type.GetType("System.Boolean");
			hasimage.ColumnName = "query_has_image";
			hasimage.Caption = "\nHas\nImage?";
			hasimage.ReadOnly = false;
			hasimage.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(hasimage);

			// alternate recipients?
			DataColumn alternates = new DataColumn();
			alternates.DataType = System.Type.GetType("System.String");
			alternates.ColumnName = "query_alternate_recipients";
			alternates.Caption = "\nAlternate\nRecipients";
			alternates.ReadOnly = false;
			alternates.Unique = false;
			// Add the Column to the DataColumnCollection.
			queries_to_save.Columns.Add(alternates);

			// write out individual queries to this massive table
			for (int i=0; i < queries_datagridview.RowCount; i++)
			{
				// Clears highlighting on this row so that a later error leaves only the offending
				// cell selected.
				for (int j=0; j < 11; j++)
				{
					queries_datagridview.Rows[i].Cells[j].Selected = false;
				} // end for

				// create a new row
				DataRow single_query = queries_to_save.NewRow();

				// enabled?
				if (queries_datagridview.Rows[i].Cells[2].Value == null)
				{
					// default to disabled
					single_query["query_enabled"] = false;
				} 
				else 
				{
					single_query["query_enabled"] = queries_datagridview.Rows[i].Cells[2].Value;
				} // end if
			
				// city
				if (queries_datagridview.Rows[i].Cells[3].Value == null)
				{
					// abort the save
					MessageBox.Show("All search table rows must have a city selected!", "Incomplete Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
					queries_datagridview.Rows[i].Cells[3].Selected = true;
					return;
				} 
				else 
				{
					single_query["query_city"] = queries_datagridview.Rows[i].Cells[3].Value;
				} // end if
			
				// category
				if (queries_datagridview.Rows[i].Cells[4].Value == null)
				{
					// abort the save
					MessageBox.Show("All search table rows must have a category selected!", "Incomplete Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
					queries_datagridview.Rows[i].Cells[4].Selected = true;
					return;
				} 
				else 
				{
					single_query["query_category"] = queries_datagridview.Rows[i].Cells[4].Value;
				} // end if
				
				// keywords
				single_query["query_keywords"] = queries_datagridview.Rows[i].Cells[5].Value;

				// excluded keywords
				single_query["query_excluded_keywords"] = queries_datagridview.Rows[i].Cells[6].Value;

				// minimum price - empty or numeric only
				Match is_num = Regex.Match(queries_datagridview.Rows[i].Cells[7].Value.ToString(), @"^[0-9]*$"); 
				if (queries_datagridview.Rows[i].Cells[7].Value.ToString() != "" && !is_num.Success) 
				{ 
					MessageBox.Show("Min Price/Age fields must have only numeric input!", "Invalid Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
					queries_datagridview.Rows[i].Cells[7].Selected = true;
					return;
				} 
				else 
				{
					single_query["query_min_price"] = queries_datagridview.Rows[i].Cells[7].Value;
				} // end if

				// max price same handling as min
				is_num = Regex.Match(queries_datagridview.Rows[i].Cells[8].Value.ToString(), @"^[0-9]*$"); 
				if (queries_datagridview.Rows[i].Cells[8].Value.ToString() != "" && !is_num.Success) 
				{
					MessageBox.Show("Max Price/Age fields must have only numeric input!", "Invalid Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
					queries_datagridview.Rows[i].Cells[8].Selected = true;
					return;
				} 
				else 
				{
					single_query["query_max_price"] = queries_datagridview.Rows[i].Cells[8].Value;
				} // end if

				// titles only checkbox
				if (queries_datagridview.Rows[i].Cells[9].Value == null)
				{
					// default to disabled
					single_query["query_titles_only"] = false;
				} 
				else 
				{
					single_query["query_titles_only"] = queries_datagridview.Rows[i].Cells[9].Value;
				} // end if

				// has image checkbox
				if (queries_datagridview.Rows[i].Cells[10].Value == null)
				{
					// default to disabled
					single_query["query_has_image"] = false;
				} 
				else 
				{
					single_query["query_has_image"] = queries_datagridview.Rows[i].Cells[10].Value;
				} // end if

				// alternate recipients
				single_query["query_alternate_recipients"] = queries_datagridview.Rows[i].Cells[11].Value;	

				// A row is added only after all of its checks pass, and any failure returns before
				// save_queries, so nothing is written unless every row is valid.
				queries_to_save.Rows.Add(single_query);
			} // end for

			save_queries(queries_to_save);
			MessageBox.Show("Saved the Searches Table", "Saved Searches", MessageBoxButtons.OK, MessageBoxIcon.Information);

		} // end function

		/// <summary>
		/// Adding a row to the bound table makes a blank row appear in the grid; its city and
		/// category combos start empty, so save_search refuses it until both are chosen.
		/// </summary>
		private void add_search_button_Click(object sender, System.EventArgs e)
		{
			queries.Rows.Add();
		}

		/// <summary>
		/// Handles clicks on the two button columns; clicks on headers give a RowIndex of -1 and
		/// are ignored.
		/// </summary>
		private void queries_datagridview_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				#region delete
				if (e.ColumnIndex == 0) // delete
				{
					// Selects all 12 cells so the row being deleted is highlighted while the
					// confirmation box is open.
					for (int i=0; i<12; i++) {
						queries_datagridview.Rows[e.RowIndex].Cells[i].Selected = true;
					} // end for

					if (MessageBox.Show("Really delete the highlighted search?", "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
					{
						// remove the bound row from the table itself: Mono takes grid row removals off the grid only
						queries.Rows.Remove(((DataRowView)queries_datagridview.CurrentRow.DataBoundItem).Row);
						foreach (DataGridViewRow shown in queries_datagridview.Rows)	// the city and category combos are not bound: carry their values into the table
						{
							((DataRowView)shown.DataBoundItem).Row["query_city"] = shown.Cells[3].Value;
							((DataRowView)shown.DataBoundItem).Row["query_category"] = shown.Cells[4].Value;
						} // end loop
						// Writes the bound table, whose column order is the table's own load order
						// rather than the one built in save_search.
						save_queries(queries);
					} else { // end confirmation test
						// On "No" the highlight added above is removed again.
						for (int i=0; i<12; i++) {
							queries_datagridview.Rows[e.RowIndex].Cells[i].Selected = false;
						} // end for
					} // end if
				} // end delete
				#endregion

				#region test
				// Runs this single row through CW.CW.run_query straight away and lists the hits,
				// without saving the row first.
				if (e.ColumnIndex == 1) // test
				{
					// redraw highlighted row
					for (int i=0; i<12; i++) {
						queries_datagridview.Rows[e.RowIndex].Cells[i].Selected = true;
					} // end for
				
					// fetch cell values	
					DataGridViewRow queryrow = queries_datagridview.Rows[e.RowIndex];
					string enabled_string;
					// Read as text and compared with "True", matching save_queries, so the test
					// line has the same format as a stored line.
					if (queryrow.Cells[2].Value.ToString() == "True") {
						enabled_string = "yes";
					} else {
						enabled_string = "no";
					} // end if

				    // city
				    if (queryrow.Cells[3].Value == null)
					{
						// abort the test
						MessageBox.Show("All search table rows must have a city selected!", "Incomplete Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
						// de-highlight all columns
						for (int i=0; i<12; i++) {
							queries_datagridview.Rows[e.RowIndex].Cells[i].Selected = false;
						} // end for

						queryrow.Cells[3].Selected = true;
						return;
					} 
					// Checked for null first, because the unbound combo cell is null until a city
					// is chosen.
					string city = queryrow.Cells[3].Value.ToString();

				    // category
				    if (queryrow.Cells[4].Value == null)
					{
						// abort the test
						MessageBox.Show("All search table rows must have a category selected!", "Incomplete Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
						// de-highlight all columns
						for (int i=0; i<12; i++) {
							queries_datagridview.Rows[e.RowIndex].Cells[i].Selected = false;
						} // end for

						queryrow.Cells[4].Selected = true;
						return;
					} 
					string category = queryrow.Cells[4].Value.ToString();

					// Commas become spaces exactly as in save_queries, so the test sees the same
					// keywords a saved query would.
					string keywords = queryrow.Cells[5].Value.ToString().Replace(",", " ");
					string excluded_keywords = queryrow.Cells[6].Value.ToString().Replace(",", " ");
					// Same empty-or-digits rule as save_search applies to both bounds.
					Match is_num = Regex.Match(queryrow.Cells[7].Value.ToString(), @"^[0-9]*$"); 
					if (queryrow.Cells[7].Value.ToString() != "" && !is_num.Success) 
					{ 
						MessageBox.Show("Min Price/Age fields must have only numeric input!", "Invalid Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
						// de-highlight all columns
						for (int i=0; i<12; i++) {
							queries_datagridview.Rows[e.RowIndex].Cells[i].Selected = false;
						} // end for

						queryrow.Cells[7].Selected = true;
						return;
					} 
					string min_price = queryrow.Cells[7].Value.ToString();

					is_num = Regex.Match(queryrow.Cells[8].Value.ToString(), @"^[0-9]*$"); 
					if (queryrow.Cells[8].Value.ToString() != "" && !is_num.Success) 
					{ 
						MessageBox.Show("Max Price/Age fields must have only numeric input!", "Invalid Search Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
						// de-highlight all columns
						for (int i=0; i<12; i++) {
							queries_datagridview.Rows[e.RowIndex].Cells[i].Selected = false;
						} // end for
						queryrow.Cells[8].Selected = true;
						return;
					} 
					string max_price = queryrow.Cells[8].Value.ToString();

					string titles_only_string;
					if (queryrow.Cells[9].Value.ToString() == "True") {
						titles_only_string = "yes";
					} else {
						titles_only_string = "no";
					} // end if

					string has_image_string;
					if (queryrow.Cells[10].Value.ToString() == "True") {
						has_image_string = "yes";
					} else {
						has_image_string = "no";
					} // end if

					string alternates = queryrow.Cells[11].Value.ToString();

					// combine things to a string in the saved query format
					string thequery = enabled_string + "," 
						+ city + "," 
						+ category + "," 
						+ keywords + "," 
						+ excluded_keywords + "," 
						+ min_price + "," 
						+ max_price  + "," 
						+ titles_only_string + "," 
						+ has_image_string + "," 
						+ alternates;

					// test it
					ArrayList results = CW.CW.run_query(thequery, cities, categories);

					// report results
					test_results results_form = new test_results();

					// description link column
					DataGridViewLinkColumn column = new DataGridViewLinkColumn();
					column.Name = "description";
					column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
					// hidden text only column - url
					DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
					column2.Name = "url";
					column2.Visible = false;

					// The hidden url column is added before the description column, so Rows.Add
					// below fills url first and description second.
					results_form.test_results_dataGridView.Columns.Add(column2);
					results_form.test_results_dataGridView.Columns.Add(column);

					if (results.Count == 0) 
					{
						MessageBox.Show("No hits!", "No Hits", MessageBoxButtons.OK, MessageBoxIcon.Information);
					} 
					else 
					{
						foreach(string res in results) 
						{
							// hide html
							string res_body = System.Text.RegularExpressions.Regex.Replace(res, @"<(.|\n)*?>", "");
							// Then removes any remaining text from "http" up to the next ">",
							// which takes off an address that sits in front of the visible text.
							res_body = System.Text.RegularExpressions.Regex.Replace(res_body, @"http(.|\n)*?>", "");

							// split desc and url
							string listing_url = res.Split('"')[0];

							// description
							DataGridViewRow thepost = new DataGridViewRow();
							DataGridViewLinkCell thedes = new DataGridViewLinkCell();
							thedes.Value = listing_url;
							thepost.Cells.Add(thedes);

							// hide preview text, display urls
							results_form.test_results_dataGridView.Rows.Add(listing_url, res_body);
						} // end foreach

						// show results
						results_form.Show();

					} // end if
				} // end test
				#endregion
			} // end if
		}

		/// <summary>
		/// Opens a new About window without blocking, so several can be open at once.
		/// </summary>
		private void about_menuitem_Click(object sender, System.EventArgs e)
		{
			AboutCraigsWatch about_craigswatch = new AboutCraigsWatch();
			about_craigswatch.Show();
		}

		/// <summary>
		/// Starts a mailto link through the shell, which hands it to the default mail program.
		/// </summary>
		private void contactus_menuitem_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("mailto:info@vendor.example?subject=CraigsWatch%20Software");
			System.Diagnostics.Process.Start(sInfo);
		}

		/// <summary>
		/// Opens the online help page in the default browser through the shell.
		/// </summary>
		private void onlinehelp_menuitem_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("http://www.vendor.example/help.html");
			System.Diagnostics.Process.Start(sInfo);
		}

		private void buy_menuitem_Click(object sender, System.EventArgs e)
		{
			donate();
		}

		/// <summary>
		/// Makes sure the settings key and all its values exist before anything reads them. A
		/// missing key is created first, then each value is set to its default only when absent, so
		/// values the user has saved are never overwritten. Creating keys under HKLM needs write
		/// access to that hive.
		/// </summary>
		private void set_registry() 
		{
			// each "software product" requires lookup keys - make sure they are there
			RegistryKey craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\EvmeRel Software\\Craigswatch\\CF");
			if (craigswatch_key == null) 
			{
				craigswatch_key = Registry.LocalMachine.CreateSubKey("Software\\EvmeRel Software\\Craigswatch\\CF");
			} // end if
			craigswatch_key.Close();

			// level two key
			craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Shared");
			if (craigswatch_key == null) 
			{
				craigswatch_key = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\Shared");
			} // end if
			craigswatch_key.Close();

			// now, set keys w/defaults if they don't already exist
			craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\EvmeRel Software\\Craigswatch\\CF", true);
			if (craigswatch_key.GetValue("FR") == null) 
			{
				// Default sender and subject are stored encoded in the same way save_smtp_settings
				// stores them.
				craigswatch_key.SetValue("FR", CW.CW.b64Encode("craigswatch@vendor.example")); 
			} // end if
			if (craigswatch_key.GetValue("SUB") == null) 
			{
				craigswatch_key.SetValue("SUB", CW.CW.b64Encode("Found a new CraigsWatch listing!")); 
			} // end if
			if (craigswatch_key.GetValue("DR") == null) 
			{
				craigswatch_key.SetValue("DR", string.Empty); 
			} // end if
			if (craigswatch_key.GetValue("EXT") == null) 
			{
				craigswatch_key.SetValue("EXT", 0);	// false 
			} // end if
			if (craigswatch_key.GetValue("SU") == null) 
			{
				craigswatch_key.SetValue("SU", string.Empty); 
			} // end if
			if (craigswatch_key.GetValue("SER") == null) 
			{
				craigswatch_key.SetValue("SER", string.Empty); 
			} // end if
			if (craigswatch_key.GetValue("SP") == null) 
			{
				// The empty default password is encoded twice, matching save_smtp_settings.
				craigswatch_key.SetValue("SP", CW.CW.b64Encode(CW.CW.b64Encode(string.Empty))); 
			} // end if
			if (craigswatch_key.GetValue("TLS") == null) 
			{
				craigswatch_key.SetValue("TLS", 0);	// false 
			} // end if
			if (craigswatch_key.GetValue("Q") == null) 
			{
				// An empty "Q" means no saved searches.
				craigswatch_key.SetValue("Q", string.Empty); 
			} // end if
			if (craigswatch_key.GetValue("DB") == null) 
			{
				craigswatch_key.SetValue("DB", string.Empty); 
			} // end if
			// Index 0 selects the first listed period, 5 minutes.
			if (craigswatch_key.GetValue("PER") == null) 
			{
				craigswatch_key.SetValue("PER", 0); 
			} // end if
			if (craigswatch_key.GetValue("PORT") == null) 
			{
				craigswatch_key.SetValue("PORT", 25); // default smtp port
			} // end if
			craigswatch_key.Close();
		} // end function

		/// <summary>
		/// Empties "DB", the store of listings already reported; after confirmation, later searches
		/// may report the same listings again.
		/// </summary>
		private void clear_hits_cache_button_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("Really delete your cached hits? (You may receive redundant emails.)", "Confirm cache delete", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				RegistryKey craigswatch_key = Registry.LocalMachine.OpenSubKey("Software\\EvmeRel Software\\Craigswatch\\CF", true);
				craigswatch_key.SetValue("DB", "");	// zero out cache of results 
				craigswatch_key.Close();
			} 
		} // end function

		private void donatebutton1_Click(object sender, System.EventArgs e)
		{
			donate();
		}

		private void donatebutton2_Click(object sender, System.EventArgs e)
		{
			donate();
		}

		/// <summary>
		/// Shared by both donate buttons and the Help menu item; opens a hosted donation page in
		/// the default browser through the shell.
		/// </summary>
		public void donate() {
			// open paypal donation page
			System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID");
			System.Diagnostics.Process.Start(sInfo);
		}
	}
}
