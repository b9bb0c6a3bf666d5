using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Finds the .NET Framework's folders and assemblies on this machine: the running runtime's
	/// folder, the folders of the other installed versions beside it, the folders registered
	/// under AssemblyFolders, and the Silverlight reference assemblies. A path that can't be
	/// found is returned as null.
	/// </summary>
	public static class FrameworkHelper
	{
		const string STR_MSCorLib = "mscorlib.dll";
		const string STR_VBRuntime = "Microsoft.VisualBasic.dll";
		const string STR_AssemblyFoldersKey = @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders";
		const string STR_SilverlightPart = @"Reference Assemblies\Microsoft\Framework\Silverlight";

		/// <summary>The folder of the running runtime (…\Microsoft.NET\Framework\v4.0.30319).</summary>
		public static string GetActiveFrameworkPath()
		{
			return RuntimeEnvironment.GetRuntimeDirectory();
		}
		/// <summary>The folder that holds one folder per installed framework version.</summary>
		public static string GetFrameworkRootPath()
		{
			string active = GetActiveFrameworkPath();
			if (string.IsNullOrEmpty(active))
				return string.Empty;
			string parent = Path.GetDirectoryName(active.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			return parent ?? string.Empty;
		}
		public static string GetActiveMSCorLibPath()
		{
			return typeof(object).Assembly.Location;
		}
		public static string GetMSCorLibPath(FrameworkVersion version)
		{
			return GetFrameworkFile(version, STR_MSCorLib);
		}
		public static string GetVBRuntimeLibPath()
		{
			return GetAssemblyPath(STR_VBRuntime);
		}
		public static string GetVBRuntimeLibPath(FrameworkVersion version)
		{
			return GetFrameworkFile(version, STR_VBRuntime);
		}
		/// <summary>The assembly of that name in the running runtime's folder.</summary>
		public static string GetAssemblyPath(string assemblyName)
		{
			return GetAssemblyPath(assemblyName, new string[] { GetActiveFrameworkPath() });
		}
		/// <summary>The first of the folders that holds the assembly.</summary>
		public static string GetAssemblyPath(string assemblyName, string[] folders)
		{
			if (string.IsNullOrEmpty(assemblyName) || folders == null)
				return null;
			string fileName = GetFileName(assemblyName);
			foreach (string folder in folders)
			{
				if (string.IsNullOrEmpty(folder))
					continue;
				string path = Path.Combine(folder, fileName);
				if (File.Exists(path))
					return path;
			}
			return null;
		}
		/// <summary>The folders that the machine registers for extra reference assemblies.</summary>
		public static string[] GetAssemblyFoldersPaths()
		{
			List<string> result = new List<string>();
			try
			{
				AddRegisteredFolders(result, Registry.LocalMachine);
				AddRegisteredFolders(result, Registry.CurrentUser);
			}
			catch (Exception)
			{
				// No registry (or no right to read it): only what was read so far.
			}
			return result.ToArray();
		}
		/// <summary>The assembly among the Silverlight reference assemblies, newest version first.</summary>
		public static string GetSilverlightAssemblyPath(string assemblyName)
		{
			List<string> folders = new List<string>();
			foreach (string programFiles in new string[] {
				Environment.GetEnvironmentVariable("ProgramFiles(x86)"),
				Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) })
			{
				if (string.IsNullOrEmpty(programFiles))
					continue;
				string root = Path.Combine(programFiles, STR_SilverlightPart);
				if (!Directory.Exists(root))
					continue;
				string[] versions = Directory.GetDirectories(root);
				Array.Sort(versions, StringComparer.OrdinalIgnoreCase);
				Array.Reverse(versions);
				folders.AddRange(versions);
			}
			return GetAssemblyPath(assemblyName, folders.ToArray());
		}

		static string GetFileName(string assemblyName)
		{
			// A display name (Name, Version=..., Culture=...) names its file by the simple name.
			int comma = assemblyName.IndexOf(',');
			string name = (comma < 0 ? assemblyName : assemblyName.Substring(0, comma)).Trim();
			if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
				return name;
			return name + ".dll";
		}
		/// <summary>The file in the folder of the given version; 3.0 and 3.5 run on the 2.0 runtime, 4.5 to 4.8 on 4.0.</summary>
		static string GetFrameworkFile(FrameworkVersion version, string fileName)
		{
			string prefix = GetVersionFolderPrefix(version);
			if (prefix == null)
				return null;
			string root = GetFrameworkRootPath();
			if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
				return null;
			string[] folders = Directory.GetDirectories(root, prefix + "*");
			Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
			Array.Reverse(folders);
			return GetAssemblyPath(fileName, folders);
		}
		static string GetVersionFolderPrefix(FrameworkVersion version)
		{
			switch (version)
			{
				case FrameworkVersion.Framework1_0:
				case FrameworkVersion.Framework1_1:
					return "v1.";
				case FrameworkVersion.Framework2_0:
				case FrameworkVersion.Framework3_0:
				case FrameworkVersion.Framework3_5:
					return "v2.";
				case FrameworkVersion.Framework4_0:
				case FrameworkVersion.Framework4_5:
				case FrameworkVersion.Framework4_6:
				case FrameworkVersion.Framework4_7:
				case FrameworkVersion.Framework4_8:
					return "v4.";
				default:
					return null;
			}
		}
		static void AddRegisteredFolders(List<string> result, RegistryKey hive)
		{
			using (RegistryKey key = hive.OpenSubKey(STR_AssemblyFoldersKey))
			{
				if (key == null)
					return;
				foreach (string name in key.GetSubKeyNames())
				{
					using (RegistryKey folderKey = key.OpenSubKey(name))
					{
						string folder = folderKey == null ? null : folderKey.GetValue(string.Empty) as string;
						if (!string.IsNullOrEmpty(folder) && !result.Contains(folder))
							result.Add(folder);
					}
				}
			}
		}
	}
}
