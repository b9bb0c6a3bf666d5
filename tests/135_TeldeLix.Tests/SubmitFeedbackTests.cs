using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TeldeLix;
using Xunit;

namespace TeldeLix.Tests
{
	public class SubmitFeedbackTests : IDisposable
	{
		readonly string _Folder = Path.Combine(Path.GetTempPath(), "teldelix-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_Folder))
				Directory.Delete(_Folder, true);
		}

		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		[Fact]
		public void Send_HandsTheMessageWithItsAttachmentToTheMailProgram()
		{
			// The desktop's mail program: a stand-in xdg-email on the PATH that writes down what it is given.
			Directory.CreateDirectory(_Folder);
			string received = Path.Combine(_Folder, "received.txt");
			string mailProgram = Path.Combine(_Folder, "xdg-email");
			File.WriteAllText(mailProgram, "#!/bin/sh\nfor a in \"$@\"; do printf '%s\\n' \"$a\"; done > '" + received + "'\n");
			System.Diagnostics.Process.Start("chmod", "+x \"" + mailProgram + "\"").WaitForExit();
			Environment.SetEnvironmentVariable("PATH", _Folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			string attachment = Path.Combine(_Folder, "log.txt");
			File.WriteAllText(attachment, "trace");

			using (SubmitFeedbackForm form = new SubmitFeedbackForm())
			{
				form.Show();
				Field<Control>(form, "memoEdit").Text = "The \"Send\" button works.";
				Field<Control>(form, "attachmentEdit1").Text = attachment;
				Field<Button>(form, "btnOK").PerformClick();
				Assert.False(form.Visible);
			}

			string[] arguments = File.ReadAllLines(received);
			Assert.Equal(new[] { "--utf8", "--subject", "CodeRush Feedback", "--body", "The \"Send\" button works.", "--attach", attachment, "help@northwind.example" }, arguments);
		}
	}
}
