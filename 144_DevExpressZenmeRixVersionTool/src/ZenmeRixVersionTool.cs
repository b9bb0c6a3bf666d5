/*
 * Manages installed ZenmeRix versions by mapping a version to its install directory, wrapping that
 * directory in a ZenmeRixVersionInfo and delegating install or uninstall to it. When a version has
 * no existing directory, the lookup returns null and the caller logs a message through the
 * supplied logger and returns false. Diagnostic messages collect in the static Log buffer in
 * memory and reach disk only when Save is called, which appends them to a file beside the
 * executing assembly or in the temp folder.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace DevExpress.ZenmeRix.VersionTool {
	public class ZenmeRixVersionTool{
		const string StrCantFindZenmeRixVersionInformation = "Can't find ZenmeRix {0} version information!";
		public ZenmeRixVersionTool(){
		}
		/// <summary>
		/// Matching ignores case, so {"v1","V2"} with "v2" yields {"v1"}.
		/// </summary>
		string[] GetVersionsToUninstall(string[] allVersions, string version) {
			List<string> res = new List<string>();
			foreach(string ver in allVersions){
				if(String.Compare(ver, version, true) != 0) {
					res.Add(ver);
				}
			}
			return res.ToArray();
		}
		internal static string[] GetInstalledVersions(){
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			string[] allVersions = paths.GetInstalledZenmeRixVersions();
			List<string> res = new List<string>();
			foreach(string version in allVersions){
				string installDirectory = paths.GetZenmeRixInstallPath(version);
				// Versions whose install path is null, empty or missing on disk are dropped.
				if(!String.IsNullOrEmpty(installDirectory) && Directory.Exists(installDirectory))
						res.Add(version);
			}
			return res.ToArray();
		}
		bool Install(string version, ILogger logger, IProgress progress){
			ZenmeRixVersionInfo verInfo = GetVersionInfo(version);
			if(verInfo == null) {
				logger.LogLine(StrCantFindZenmeRixVersionInformation, version);
				return false;
			}
			return verInfo.Install(logger, progress);
		}
		public bool Uninstall(string[] versions, ILogger logger, IProgress progress){
			bool res = true;
			foreach(string version in versions){
				// Keeps going after a failure so that every version is attempted; the result is
				// false if any one failed.
				if (!Uninstall(version, logger, progress)) res = false;
			}
			return res;
		}
		public bool Uninstall(string version, ILogger logger, IProgress progress) {
			ZenmeRixVersionInfo verInfo = GetVersionInfo(version);
			if(verInfo == null) {
				logger.LogLine(StrCantFindZenmeRixVersionInformation, version);
				return false;
			}
			return verInfo.Uninstall(logger, progress);
		}
		public bool SwitchTo(string version, string[] allVersions, ILogger logger, IProgress progress){
			foreach(string ver in allVersions) {
				// This comparison is ordinal and case-sensitive. The uninstall results are
				// discarded, so only the install result is returned.
				if (ver != version)
					Uninstall(ver, logger, progress);
			}
			return Install(version, logger, progress);
	   }
		public ZenmeRixVersionInfo GetVersionInfo(string version) {
			string installDirectory = ZenmeRixPaths.GetInstance().GetZenmeRixInstallPath(version);
			return GetVersionInfo(version, installDirectory);
		}
		public ZenmeRixVersionInfo GetVersionInfo(string version, string path) {
			bool isActive = ZenmeRixPaths.GetInstance().IsVersionActive(version);
			Log.Write(String.Format("Install path: {0}", path));
			// Directory.Exists returns false for a null or empty path, so such versions yield
			// null.
			if(Directory.Exists(path)){
				return new ZenmeRixVersionInfo(path, isActive, version);
			}
			Log.Write("Install path not found! Canceling...");
			return null;
		}
	}
	public static class Log {
		public const string LineBreak = "\r\n";
		/// <summary>
		/// Builds one block: a timestamp line, every buffered entry, then an extra line break.
		/// </summary>
		static string GetLogData() {
			string log = DateTime.Now.ToString() + LineBreak;
			foreach(string entry in _Data){
				log += entry;
			}
			return log + LineBreak;
		}
		private static void RemoveFileIfItIsLarge(string fileName) {
			try {
				FileInfo fileInfo = new FileInfo(fileName);
				// A file larger than 65535 bytes is deleted, so the following append starts a
				// fresh log.
				if (fileInfo.Exists && fileInfo.Length > 65535) {
					fileInfo.Delete();
				}
			}
			catch (Exception e) {
				Console.WriteLine("Deleting log file failed for: " + fileName);
				Console.WriteLine("Error: " + e.Message);
			}
		}
		private static List<string> _Data = new List<string>();
		public static void Write(string msg) {
			string msgToWrite;
			// Ensures each entry ends with exactly one CRLF that it supplies, so entries
			// concatenate into separate lines.
			if(!msg.EndsWith(LineBreak)) {
				msgToWrite = msg + LineBreak;
			} else {
				msgToWrite = msg;
			}
			_Data.Add(msgToWrite);
		}
		public static void Save() {
			string directory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			// The assembly location can be empty, for example for an assembly loaded from bytes.
			if(string.IsNullOrEmpty(directory)) {
				directory = Path.GetTempPath();
			}
			Save(Path.Combine(directory, "VersionToolLog.log"));
		}
		public static void Save(string fileName) {
			// Errors are written to the console and not rethrown, so saving never fails the
			// caller.
			try {
				CreateDirectoryIfNeeded(fileName);
				Log.RemoveFileIfItIsLarge(fileName);
				string log = GetLogData();
				File.AppendAllText(fileName, log);
			}
			catch (Exception e) {
				Console.WriteLine("Saving log file failed for: " + fileName);
				Console.WriteLine("Error: " + e.Message);
			}
		}
		private static void CreateDirectoryIfNeeded(string fileName) {
			if(string.IsNullOrEmpty(fileName)){
				return;
			}
			FileInfo fileInfo = new FileInfo(fileName);
			DirectoryInfo directoryInfo = fileInfo.Directory;
			// Directory is null for a root path, and then there is nothing to create.
			if (directoryInfo != null && !directoryInfo.Exists) {
					directoryInfo.Create();
			}
		}
	}
}
