using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace CrissCross.Tests
{
	// Answers the dialogs that a path shows, in turn, from a System.Windows.Forms.Timer, and keeps what they said;
	// a dialog with no answer left is cancelled
	internal class CDialogs : IDisposable
	{
		public List<string> Shown = new List<string>();

		private Queue<Action<Form>> answers;
		private Form answered;
		private Timer timer = new Timer();

		/// <summary>
		/// Answers are used in order, one per dialog. A Windows Forms timer ticks only while a
		/// message loop runs, which a modal dialog keeps going.
		/// </summary>
		public CDialogs(params Action<Form>[] answers)
		{
			this.answers = new Queue<Action<Form>>(answers);
			timer.Interval = 200;
			timer.Tick += new EventHandler(timer_Tick);
			timer.Start();
		}

		// Click the button with this text
		public static Action<Form> Press(string button)
		{
			return delegate(Form dialog)
			{
				foreach (Control control in dialog.Controls)
				{
					// Every button with this text is clicked; where none matches, the dialog is
					// left open.
					if (control is Button && control.Text == button)
					{
						((Button)control).PerformClick();
					}
				}
			};
		}

		// Type into the text box, then click OK
		public static Action<Form> Type(string text)
		{
			return delegate(Form dialog)
			{
				foreach (Control control in dialog.Controls)
				{
					if (control is TextBox)
					{
						control.Text = text;
					}
				}
				Press("OK")(dialog);
			};
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			Form dialog = null;
			foreach (Form form in Application.OpenForms)
			{
				// The last matching form, the one opened latest, is taken. Skipping the one just
				// answered keeps it from being recorded twice while it closes.
				if (form.Modal && form.Visible && form != answered)
				{
					dialog = form;
				}
			}
			if (dialog == null)
			{
				return;
			}

			// Mono's message box keeps its text in a field of its own
			FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			// Gives entries such as "CrissCross Trial: Days remaining: ...". Where the field is
			// missing, only the title and ": " are kept.
			Shown.Add(dialog.Text + ": " + (text != null ? text.GetValue(dialog) : ""));
			answered = dialog;
			if (answers.Count > 0)
			{
				answers.Dequeue()(dialog);
			}
			else
			{
				// Setting DialogResult on a modal form closes it.
				dialog.DialogResult = DialogResult.Cancel;
			}
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
