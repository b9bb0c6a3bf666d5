/*
 * Checks that a test leaves the CodeRush settings XML files as it found them. When _Enabled is
 * true, the constructor records an MD5 digest for each file, copies each file to a backup folder
 * and starts a FileSystemWatcher that collects changed paths. OnSetUp clears that list. OnTearDown
 * keeps only the paths whose digest differs, diffs each against its backup with an external tool
 * and asserts with the differences. While _Enabled is false, the constructor and both test hooks
 * return at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.CodeRush.Core;
using System.Text;
using System.IO;

namespace DevExpress.ZenmeRix.Testing
{

	public class OptionsWatcher
	{

		#region Struct

		/// <summary>
		/// Maps full file paths to lowercase hex MD5 digests of their contents. ReInit builds the
		/// baseline from a folder, and FileIsChanged compares a fresh digest against it.
		/// </summary>
		internal class ChekSumStore
		{

			#region Fields

			private Dictionary<string, string> _FileData = new Dictionary<string,string>();
			private System.Security.Cryptography.MD5 _MD5 = System.Security.Cryptography.MD5.Create();

			#endregion

			#region Private methods

			private string GetMd5(byte[] bytes)
			{
				byte[] hash = _MD5.ComputeHash(bytes);
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < hash.Length; i++)
				{
					// The x2 format gives two lowercase hex digits per byte, so a 16-byte MD5
					// becomes a 32-character string.
					sb.Append(hash[i].ToString("x2"));
				}
				return sb.ToString();
			}

			private string GetMd5(string fileName)
			{
				byte[] fileBytes = File.ReadAllBytes(fileName);
				return GetMd5(fileBytes);
			}

			#endregion

			#region Public methods

			public void ReInit(string path)
			{
				_FileData.Clear();

				string[] pathArray = Directory.GetFiles(path, STR_XmlExt, SearchOption.AllDirectories);
				foreach (string item in pathArray)
				{
					if (!_FileData.ContainsKey(item))
						_FileData.Add(item, GetMd5(item));
				}
			}

			/// <summary>
			/// A path seen for the first time is recorded and reported as unchanged. The fresh
			/// digest is always passed back through checkSum, but a known path's stored digest is
			/// left alone until UpdateRecord is called. An unreadable or deleted file makes
			/// File.ReadAllBytes throw.
			/// </summary>
			public bool FileIsChanged(string fileName, out string checkSum)
			{
				checkSum = GetMd5(fileName);
				if (_FileData.ContainsKey(fileName))
					return _FileData[fileName] != checkSum;
				else
				{
					_FileData.Add(fileName, checkSum);
					return false;
				}
			}

			public void UpdateRecord(string fileName, string checkSum)
			{
				if (_FileData.ContainsKey(fileName))
					_FileData[fileName] = checkSum;
				else
					_FileData.Add(fileName, checkSum);
			}

			#endregion
			
			#region Constructors

			public ChekSumStore(string path)
			{
				ReInit(path);
			}

			#endregion

		}

		#endregion

		#region Fields & properties

		private const string STR_XmlExt = "*.xml";

		/// <summary>
		/// Assigned only here, so by default no backups, checksums or watcher are created and both
		/// test hooks do nothing.
		/// </summary>
		private bool _Enabled = false;

		private static OptionsWatcher _OptionsWatcher = null;

		private FileSystemWatcher _FileWatcher;
		private ChekSumStore _CheckSumStore;
		private List<string> _ChanghedFiles = new List<string>();

		public string BackupPath
		{
			get { return Path.Combine(this.SettingsPath, "WatchBkUp"); }
		}
		
		public string GetBackupPath(string filePath)
		{
			return GetBackupPath(filePath, this.BackupPath);
		}

		public string SettingsPath
		{
			get
			{
				// If appdata is unset, the null concatenates as empty, and GetFullPath resolves
				// the resulting relative path against the current directory.
				string r = System.Environment.GetEnvironmentVariable ( "appdata" ) + "\\CodeRush for VS .NET\\1.1\\Settings.xml";
				return Path.GetFullPath ( r );
			}
		}

		public static OptionsWatcher Instance
		{
			get
			{
				if (_OptionsWatcher == null)
					_OptionsWatcher = new OptionsWatcher();
				return _OptionsWatcher;
			}
		}

		public string FixtureName { get; set; }

		public string TestName { get; set; }

		public List<string> ChanghedFiles
		{
			get { return _ChanghedFiles; }
		}

		#endregion

		#region Constructors

		public OptionsWatcher()
		{
			if (!_Enabled)
				return;

			// Checksums and backups are taken before the watcher starts, so later writes are
			// measured against this baseline.
			_CheckSumStore = new ChekSumStore(this.SettingsPath);

			BackupOptions();
			CreateWatcher();
		}
		#endregion
		
		private string GetBackupPath(string filePath, string backupDirPath)
		{
			// The backup name comes only from the path's hash code, so GetFilesDiff and
			// GetChanghedFilesAsStr find a file's backup by recomputing the same hash.
			string name = filePath.GetHashCode().ToString();
			return Path.Combine(backupDirPath, name + ".xml");
		}

		private void BackupOptions()
		{
			string bkUpDirPath = BackupPath;
			string settingsDirPath = this.SettingsPath;

			// Clearing the folder first matters because File.Copy does not overwrite an existing
			// target.
			if (Directory.Exists(bkUpDirPath))
				Directory.Delete(bkUpDirPath, true);
			Directory.CreateDirectory(bkUpDirPath);
			
			string[] files = Directory.GetFiles(settingsDirPath, STR_XmlExt, SearchOption.AllDirectories);
			foreach (string item in files)
				BackupOptionFile(item, bkUpDirPath);
		}

		private void BackupOptionFile(string filePath, string backupPath)
		{
			File.Copy(filePath, GetBackupPath(filePath, backupPath));
		}

		private void OnChanged(object source, FileSystemEventArgs e)
		{
			string file = e.FullPath;
			if (string.IsNullOrEmpty(file))
				return;
			// The Contains check keeps each path once, so Remove in UpdateChangedFiles takes out
			// the only entry.
			if (!_ChanghedFiles.Contains(file))
				_ChanghedFiles.Add(file);
		}

		private void CreateWatcher()
		{
			if (!_Enabled && _FileWatcher != null)
				return;


			_FileWatcher = new FileSystemWatcher(this.SettingsPath, STR_XmlExt);
			_FileWatcher.EnableRaisingEvents = true;
			_FileWatcher.IncludeSubdirectories = true;
			// With LastAccess included, even reads can raise Changed, which is why teardown
			// confirms each change by checksum.
			_FileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
			_FileWatcher.Changed += new FileSystemEventHandler(OnChanged);

		}

		#region Test events

		public void OnSetUp()
		{
			if (!_Enabled)
				return;

			_ChanghedFiles.Clear();
		}

		public void OnTearDown()
		{
			if (!_Enabled)
				return;

			UpdateChangedFiles();
			string s = GetFilesDiff();
			// The assertion runs only when the diff tool produced some text other than Ignore. A
			// file whose checksum changed but whose diff is blank does not fail the test.
			if (!string.IsNullOrEmpty(s.Trim()))
			{
				s = "</pre>" + s + "<pre wrap = \"off\">";
				Assert.AreEqual(_ChanghedFiles.Count, 0, string.Format("Options are not restored:\r\n{0}", s));
			}
		}

		private string GetChanghedFilesAsStr() 
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("</pre>\r\n  <script language=\"javascript\" runat=\"server\">\r\n    function OnOptionXMLClick(path, backup) \r\n    {\r\n      var s = '\"D:/OpenXmlDiff/OpenXmlDiff.exe\"';\r\n      s += ' \"' + path + '\"';\r\n      s += ' \"' + backup + '\"';\r\n      var ws = new ActiveXObject(\"WScript.Shell\")\r\n      ws.Exec(s);\r\n    }\r\n  </script>");

			sb.Append("<pre wrap = \"off\">");
			for (int i = 0; i < _ChanghedFiles.Count; i++)
			{
				string file = _ChanghedFiles[i];
				string sFile = file.Replace("\\", "/");
				string bkUpPath = GetBackupPath(file, this.BackupPath).Replace("\\", "/");
				string line = string.Format("<a onclick = \"OnOptionXMLClick('{0}', '{1}')\">{0}</a>\r\n", sFile, bkUpPath);
				sb.Append(line);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Runs XmlDiff.exe from c:\XmlDiff on each listed file and its backup, then reads
		/// diffreport.html, or diffgramm.xml when that is blank. The first exception, such as a
		/// missing tool or report, ends the loop and returns the text gathered so far.
		/// </summary>
		private string GetFilesDiff()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < _ChanghedFiles.Count; i++)
			{
				string file = _ChanghedFiles[i];
				string bkUpPath = GetBackupPath(file, this.BackupPath);
				try
				{

					string target = "c:\\XmlDiff";

					ProcessStartInfo info = new ProcessStartInfo()
					{
						FileName = Path.Combine(target, "XmlDiff.exe"),
						Arguments = string.Format("\"{0}\" \"{1}\"", file, bkUpPath),
						UseShellExecute = false
					};

					Process p = new Process() { StartInfo = info };
					p.Start();
					p.WaitForExit();

					string s = File.ReadAllText(Path.Combine(target, "diffreport.html"));
					if (s.Trim() == string.Empty)
						s = File.ReadAllText(Path.Combine(target, "diffgramm.xml"));
					if (s.Trim() != "Ignore")
						sb.Append(s);
				}
				catch (Exception)
				{
					break;
				}
			}
			return sb.ToString();
		}

		private void UpdateChangedFiles()
		{
			if (_CheckSumStore == null || _ChanghedFiles == null)
				return;

			// Walks backward because Remove shrinks the list. A changed file has its stored digest
			// moved to the new content, so later checks compare against this changed state rather
			// than the original.
			for (int i = _ChanghedFiles.Count - 1; i >= 0; i--)
			{
				string s = _ChanghedFiles[i];
				string checkSum;
				if (_CheckSumStore.FileIsChanged(s, out checkSum))
					_CheckSumStore.UpdateRecord(s, checkSum);
				else
					_ChanghedFiles.Remove(s);
			}
		}

		#endregion
	}
}
