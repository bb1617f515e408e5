/*
 * Drives the main window's messaging settings by reflection: Fill and External type into its text
 * boxes, and Save and Test run the save and test handlers under Program.Boxes, which answers each
 * message box and returns its text. Every test starts from Program.Reset, so the registry key
 * holds the defaults the window writes. Saved text values are read back through CW.CW.b64Decode.
 * Sent mail is caught by the Smtp listener, which keeps each RCPT line and the message data.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace CraigsWatch.Tests
{
	public class EmailTests
	{
		/// <summary>
		/// The subject "New listing" comes back as "TEST: New listing" in test sends.
		/// </summary>
		static void Fill(Main_Form form, string sender, string recipient)
		{
			Program.Get<TextBox>(form, "smtp_sender_textbox").Text = sender;
			Program.Get<TextBox>(form, "smtp_default_recipient_textbox").Text = recipient;
			Program.Get<TextBox>(form, "smtp_subject_textbox").Text = "New listing";
		}

		/// <summary>
		/// The radio button is checked before the boxes are filled because switching to the
		/// external server loads the stored server and port into them, and the typed values must
		/// win.
		/// </summary>
		static void External(Main_Form form, string server, string port, string pw, string confirm)
		{
			Program.Get<RadioButton>(form, "use_external_emailer_button").Checked = true;
			Program.Get<TextBox>(form, "smtp_server_textbox").Text = server;
			Program.Get<TextBox>(form, "smtp_port_textbox").Text = port;
			Program.Get<TextBox>(form, "smtp_pw_textbox").Text = pw;
			Program.Get<TextBox>(form, "pw_confirm_textbox").Text = confirm;
		}

		/// <summary>
		/// Joining the box texts with "|" turns one box into a plain string and makes any extra box
		/// show up in the comparison.
		/// </summary>
		static string Save(Main_Form form) { return string.Join("|", Program.Boxes(() => Program.Call(form, "save_smtp_settings"))); }

		static string Test(Main_Form form) { return string.Join("|", Program.Boxes(() => Program.Call(form, "test_smtp_settings"))); }

		[Fact]
		public void Save_email_settings_for_either_engine_and_show_them_after_a_restart()
		{
			Program.Reset();
			using (Main_Form form = Program.Open())
			{
				Fill(form, "cw@example.test", "me@example.test");
				Assert.Equal("Saved messaging settings", Save(form));
				// With the internal engine, EXT stays 0 and PORT keeps its default of 25.
				Assert.Equal(new object[] { "cw@example.test", "New listing", "me@example.test", 0, 25 },
					new[] { CW.CW.b64Decode((string)Program.Value("FR")), CW.CW.b64Decode((string)Program.Value("SUB")), CW.CW.b64Decode((string)Program.Value("DR")), Program.Value("EXT"), Program.Value("PORT") });
				External(form, "smtp.example.test", "587", "secret", "secret");
				Program.Get<TextBox>(form, "smtp_user_textbox").Text = "me";
				Program.Get<CheckBox>(form, "STARTTLScheckbox").Checked = true;
				Assert.Equal("Saved messaging settings", Save(form));
				// The password is decoded twice, so SP holds it encoded twice. TLS becomes 1 from
				// the STARTTLS box, and the port is stored as the number 587.
				Assert.Equal(new object[] { 1, "smtp.example.test", "me", "secret", 1, 587 },
					new[] { Program.Value("EXT"), CW.CW.b64Decode((string)Program.Value("SER")), CW.CW.b64Decode((string)Program.Value("SU")), CW.CW.b64Decode(CW.CW.b64Decode((string)Program.Value("SP"))), Program.Value("TLS"), Program.Value("PORT") });
			}
			// A second window reads everything back from the registry, which stands for a restart.
			// The confirmation box is filled with the stored password too.
			using (Main_Form form = Program.Open())
			{
				Assert.True(Program.Get<RadioButton>(form, "use_external_emailer_button").Checked);
				Assert.True(Program.Get<CheckBox>(form, "STARTTLScheckbox").Checked);
				Assert.Equal("smtp.example.test", Program.Get<TextBox>(form, "smtp_server_textbox").Text);
				Assert.Equal("secret", Program.Get<TextBox>(form, "pw_confirm_textbox").Text);
				Assert.Equal("587", Program.Get<TextBox>(form, "smtp_port_textbox").Text);
				Assert.Equal("me@example.test", Program.Get<TextBox>(form, "smtp_default_recipient_textbox").Text);
			}
		}

		[Fact]
		public void Save_email_settings_refuses_incomplete_or_invalid_entries()
		{
			Program.Reset();
			using (Main_Form form = Program.Open())
			{
				// Each entry fixes the previous error so that the next check is reached: sender,
				// then server, then port, then password match.
				Fill(form, "", "me@example.test");
				Assert.Equal("Sender and Recipient fields must contain a valid email address", Save(form));
				Fill(form, "cw@example.test", "me@example.test");
				External(form, "", "25", "", "");
				Assert.Equal("Email Server field must contain a valid host name", Save(form));
				External(form, "smtp.example.test", "port", "", "");
				Assert.Equal("SMTP Port must be a number!", Save(form));
				External(form, "smtp.example.test", "25", "secret", "secrets");
				Assert.Equal("Entered passwords don't match!", Save(form));
				// After four refused saves, EXT and SER still hold the defaults Reset wrote.
				Assert.Equal(new object[] { 0, "" }, new[] { Program.Value("EXT"), Program.Value("SER") });
			}
		}

		[Fact]
		public void Test_email_settings_sends_through_the_external_server()
		{
			Program.Reset();
			// FreePort releases the port before returning it, so Smtp can bind it.
			int port = Program.FreePort();
			using (Smtp smtp = new Smtp(port))
			using (Main_Form form = Program.Open())
			{
				Fill(form, "cw@example.test", "me@example.test");
				External(form, "127.0.0.1", port.ToString(), "", "");
				Assert.Equal("Sent test message, check your inbox", Test(form));
				// The recipient appears in angle brackets because Smtp records the RCPT line.
				Assert.Contains("<me@example.test>", smtp.Messages[0]);
				Assert.Contains("Subject: TEST: New listing", smtp.Messages[0]);
			}
		}

		[Fact]
		public void Test_email_settings_sends_through_the_recipients_mail_exchanger()
		{
			// No external server is set here. The Smtp listener takes port 25, which the test-send
			// reaches for a recipient at example.test.
			Program.Reset();
			using (Smtp smtp = new Smtp(25))
			using (Main_Form form = Program.Open())
			{
				Fill(form, "cw@example.test", "me@example.test");
				Assert.Equal("Sent test message, check your inbox", Test(form));
				Assert.Contains("Subject: TEST: New listing", smtp.Messages[0]);
				Fill(form, "cw@example.test", "me@unknown.test");
				// A recipient at unknown.test fails, and no second message arrives.
				Assert.Equal("Test message failed to send, check your settings and/or firewall configuration", Test(form));
				Assert.Equal(1, smtp.Messages.Count);
			}
		}

		[Fact]
		public void Switching_to_the_external_server_loads_its_settings_and_back_clears_them()
		{
			Program.Reset();
			// The values are stored before the window opens, so that checking the external button
			// has something to load.
			Program.Set("SER", CW.CW.b64Encode("smtp.example.test"));
			Program.Set("PORT", 587);
			using (Main_Form form = Program.Open())
			{
				TextBox server = Program.Get<TextBox>(form, "smtp_server_textbox");
				Program.Get<RadioButton>(form, "use_external_emailer_button").Checked = true;
				Assert.Equal("smtp.example.test", server.Text);
				Assert.Equal("587", Program.Get<TextBox>(form, "smtp_port_textbox").Text);
				Assert.True(server.Enabled);
				Program.Get<RadioButton>(form, "use_internal_emailer_button").Checked = true;
				Assert.Equal("", server.Text);
				Assert.False(server.Enabled);
			}
		}
	}
}
