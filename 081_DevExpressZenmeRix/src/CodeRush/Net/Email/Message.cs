using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace DevExpress.CodeRush.Net.Email {
	/// <summary>
	/// A mail message handed to the user's mail program, which shows it for the user to check and send:
	/// through Simple MAPI on Windows, through the desktop's xdg-email elsewhere.
	/// </summary>
	public class Message {
		readonly List<Recipient> _To = new List<Recipient>();
		readonly List<Attachment> _Attachments = new List<Attachment>();

		public List<Recipient> To { get { return _To; } }
		public List<Attachment> Attachments { get { return _Attachments; } }
		public string Subject { get; set; }
		public string Body { get; set; }

		/// <summary>Opens the mail program's window with the message filled in; throws when no mail program takes it.</summary>
		public void SendDialog() {
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				SendWithMapi();
			else
				SendWithXdgEmail();
		}

		static string Quote(string argument) {
			return "\"" + (argument ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}
		void SendWithXdgEmail() {
			StringBuilder arguments = new StringBuilder("--utf8");
			if (!string.IsNullOrEmpty(Subject))
				arguments.Append(" --subject ").Append(Quote(Subject));
			if (!string.IsNullOrEmpty(Body))
				arguments.Append(" --body ").Append(Quote(Body));
			foreach (Attachment attachment in _Attachments)
				arguments.Append(" --attach ").Append(Quote(attachment.Path));
			foreach (Recipient recipient in _To)
				arguments.Append(' ').Append(Quote(recipient.Address));
			ProcessStartInfo start = new ProcessStartInfo("xdg-email", arguments.ToString());
			start.UseShellExecute = false;
			using (Process process = Process.Start(start)) {
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new InvalidOperationException("xdg-email failed with exit code " + process.ExitCode + ".");
			}
		}

		#region Simple MAPI
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		class MapiMessage {
			public int Reserved;
			public string Subject;
			public string NoteText;
			public string MessageType;
			public string DateReceived;
			public string ConversationID;
			public int Flags;
			public IntPtr Originator;
			public int RecipCount;
			public IntPtr Recips;
			public int FileCount;
			public IntPtr Files;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		struct MapiRecipDesc {
			public int Reserved;
			public int RecipClass;
			public string Name;
			public string Address;
			public int EIDSize;
			public IntPtr EntryID;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		struct MapiFileDesc {
			public int Reserved;
			public int Flags;
			public int Position;
			public string PathName;
			public string FileName;
			public IntPtr FileType;
		}
		const int MAPI_TO = 1;
		const int MAPI_LOGON_UI = 0x1;
		const int MAPI_DIALOG = 0x8;
		const int SUCCESS_SUCCESS = 0;
		const int MAPI_USER_ABORT = 1;
		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
		static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

		static IntPtr ToArray<T>(List<T> items) {
			int size = Marshal.SizeOf(typeof(T));
			IntPtr array = Marshal.AllocHGlobal(size * Math.Max(items.Count, 1));
			for (int i = 0; i < items.Count; i++)
				Marshal.StructureToPtr(items[i], new IntPtr(array.ToInt64() + i * size), false);
			return array;
		}
		static void FreeArray<T>(IntPtr array, int count) {
			int size = Marshal.SizeOf(typeof(T));
			for (int i = 0; i < count; i++)
				Marshal.DestroyStructure(new IntPtr(array.ToInt64() + i * size), typeof(T));
			Marshal.FreeHGlobal(array);
		}
		void SendWithMapi() {
			List<MapiRecipDesc> recipients = _To.ConvertAll(r => new MapiRecipDesc { RecipClass = MAPI_TO, Name = r.Name, Address = "SMTP:" + r.Address });
			List<MapiFileDesc> files = _Attachments.ConvertAll(a => new MapiFileDesc { Position = -1, PathName = a.Path, FileName = a.Name });
			MapiMessage message = new MapiMessage { Subject = Subject, NoteText = Body, RecipCount = recipients.Count, FileCount = files.Count };
			message.Recips = ToArray(recipients);
			message.Files = ToArray(files);
			try {
				int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
				if (result != SUCCESS_SUCCESS && result != MAPI_USER_ABORT)
					throw new InvalidOperationException("The mail program refused the message (MAPI error " + result + ").");
			}
			finally {
				FreeArray<MapiRecipDesc>(message.Recips, recipients.Count);
				FreeArray<MapiFileDesc>(message.Files, files.Count);
			}
		}
		#endregion
	}
}
