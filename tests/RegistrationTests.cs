/*
 * Runs the registration dialogs that constructing DeepFreezePlugin opens on a core with no stored
 * status. It checks what the local registration service receives and which value lands in
 * RegistrationStatus. The service prints each received field as name='value' to the captured
 * console.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LANDesk.ManagementSuite.Obvilix;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class RegistrationTests : CoreTest
	{
		/// <summary>
		/// GetValue returns the null default when the key or the value is missing.
		/// </summary>
		private static object StoredStatus()
		{
			return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obvilix\Deep Freeze Enterprise\LANDesk", "RegistrationStatus", null);
		}

		[Fact]
		public void FirstStartRegistersWithTheServiceAndNextStartAsksNothing()
		{
			// The plugin is built directly, not through OpenTool, so the registration request
			// stays in place.
			var seen = Answering(form =>
			{
				if (form is PreRegistrationDlg)
					Click(form, "button1");
				else if (form is RegistrationDlg)
				{
					Control<TextBox>(form, "m_UserIdTextbox").Text = "admin42";
					Click(form, "button2");
				}
				else
					Field<Button[]>(form, "buttons").Last(b => b != null).PerformClick();
			}, () => new DeepFreezePlugin().Dispose());

			Assert.Equal(new[] { "PreRegistrationDlg", "RegistrationDlg", "Success: Thank you for registering with Obvilix" }, seen);
			// The user id travels in the field named talderenLogin.
			Assert.Contains("talderenLogin='admin42'", Output.ToString());
			// Once registered, a second construction shows no dialog, so the list is empty.
			Assert.Empty(Accepting(() => new DeepFreezePlugin().Dispose()));
		}

		[Fact]
		public void RemindMeAndDoNotRegisterStoreTheirAnswers()
		{
			Answering(form =>
			{
				((PreRegistrationDlg)form).m_RemindRegistrationBtn.Checked = true;
				Click(form, "button1");
			}, () => new DeepFreezePlugin().Dispose());
			DateTime reminder = DateTime.Today.AddDays(30);
			// The reminder date is packed as day*1000000 + month*10000 + year; day 15 of month 11
			// of year Y gives 15110000 + Y.
			Assert.Equal(reminder.Day * 1000000 + reminder.Month * 10000 + reminder.Year, StoredStatus());
			Assert.False(PersistData.RegistrationNeeded);

			// Storing 0 makes the next construction show the pre-registration dialog again.
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obvilix\Deep Freeze Enterprise\LANDesk", "RegistrationStatus", 0);
			Answering(form =>
			{
				Control<RadioButton>(form, "radioButton3").Checked = true;
				Click(form, "button1");
			}, () => new DeepFreezePlugin().Dispose());
			// Declining through radioButton3 stores 1 and also clears RegistrationNeeded.
			Assert.Equal(1, StoredStatus());
			Assert.False(PersistData.RegistrationNeeded);
		}

		[Fact]
		public void EmptyFormIsRefusedAndSendsNothing()
		{
			RegistrationDlg dlg = new RegistrationDlg();
			dlg.Show();

			var seen = Accepting(() => Click(dlg, "button2"));

			Assert.Equal(new[] { "Error: Please provide all fields." }, seen);
			// The refusal leaves m_bSuccess false and the dialog open.
			Assert.False(dlg.m_bSuccess || dlg.IsDisposed);
			// No service line means no request was sent.
			Assert.DoesNotContain("Registration service received", Output.ToString());
		}
	}
}
