using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExampleHost;
using LANDesk.ManagementSuite.Obvilix;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test starts on a core prepared as the example host prepares it, with none of the
	/// plug-in's settings, tasks or passwords.
	/// </summary>
	public class CoreTest : IDisposable
	{
		protected static readonly string Ldmain = "/" + System.Net.Dns.GetHostName() + "/ldmain/";
		protected static readonly string TasksDir = Ldmain + "DFTasks/";

		private TextWriter m_Stdout = Console.Out;
		protected StringWriter Output = new StringWriter();

		static CoreTest()
		{
			// The first SOAP client makes Mono switch to the web configuration system, which outside
			// a web application reads the entry assembly's configuration only; the test runner's
			// domain has none. Keep the domain's own configuration, as the example host has it.
			FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			ConfigurationManager.AppSettings.ToString();
			object own = system.GetValue(null);
			new RegistrationInsertWS().Dispose();
			system.SetValue(null, own);
			new RegistrationService(ConfigurationManager.AppSettings["DeepFreezePlugin.RegistrationInsertWS"]);
		}

		public CoreTest()
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Obvilix", false);
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\LANDesk", false);
			if (Directory.Exists(Ldmain))
				Directory.Delete(Ldmain, true);
			Program.PrepareCore();
			Console.SetOut(Output);
		}

		public void Dispose()
		{
			Console.SetOut(m_Stdout);
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				form.Dispose();
		}

		/// <summary>
		/// Opens the tool as the console does, registration already answered.
		/// </summary>
		protected static DeepFreezePlugin OpenTool()
		{
			PersistData.RegistrationNeeded = false;
			DeepFreezePlugin tool = new DeepFreezePlugin();
			tool.Show();
			return tool;
		}

		protected static string[] ListedTasks(DeepFreezePlugin tool)
		{
			return Control<ListView>(tool, "listView_DFTasks").Items.Cast<ListViewItem>()
				.Select(i => i.Text + "#" + i.ImageIndex).ToArray();
		}

		protected static T Control<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		protected static void Click(Control parent, string buttonName)
		{
			Control<Button>(parent, buttonName).PerformClick();
		}

		protected static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Raises a control's event as a user's action would, through its protected OnX method.
		/// </summary>
		protected static void Raise(object target, string onMethod, EventArgs e)
		{
			target.GetType().GetMethod(onMethod, BindingFlags.NonPublic | BindingFlags.Instance, null,
				new Type[] { e.GetType() }, null).Invoke(target, new object[] { e });
		}

		/// <summary>
		/// Runs action; each modal dialog that opens meanwhile is described, then handed to answer,
		/// which must close it. Answers the descriptions: "caption: text" for a message box.
		/// </summary>
		protected static List<string> Answering(Action<Form> answer, Action action)
		{
			List<string> seen = new List<string>();
			HashSet<Form> handled = new HashSet<Form>();
			DateTime deadline = DateTime.Now.AddSeconds(20);
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					if (form.Modal && DateTime.Now > deadline)
					{
						seen.Add("left open: " + Describe(form));
						form.Close();
					}
					else if (form.Modal && form.Visible && handled.Add(form))
					{
						seen.Add(Describe(form));
						// Posted, so that a dialog which the answer opens finds the timer free.
						Form dialog = form;
						form.BeginInvoke(new MethodInvoker(() => answer(dialog)));
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
			return seen;
		}

		/// <summary>
		/// Answers each dialog with its first button: OK or Yes on a message box.
		/// </summary>
		protected static List<string> Accepting(Action action)
		{
			return Answering(PressFirstButton, action);
		}

		protected static void PressFirstButton(Form messageBox)
		{
			Field<Button[]>(messageBox, "buttons")[0].PerformClick();
		}

		private static string Describe(Form form)
		{
			FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return text != null ? form.Text + ": " + text.GetValue(form) : form.GetType().Name;
		}

		protected static string Script(string fileName)
		{
			return File.ReadAllText(TasksDir + fileName);
		}
	}
}
