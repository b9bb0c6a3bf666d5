/*
 * Finds and loads assemblies for unit test runs, using a list of search directories and a handler
 * on AppDomain.AssemblyResolve. One static instance holds all shared state: the directory list,
 * the assemblies it has loaded, a cache mapping file paths to assembly full names, and the names
 * being resolved at the moment. The static entry points create that instance when first needed and
 * forward to it. A lookup first checks assemblies already loaded, then searches the directories by
 * file name and then by full name, and finally tries the requested name directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DevExpress.CodeRush.Core.Testing {
	public class UnitTestAssemblyResolver : MarshalByRefObject {
		#region Fields... 
		private List<string> _Dirs;
		private List<Assembly> _Loaded;
		private Hashtable _AssemblyFullnameCache;
		private List<string> _LookingAssemblies;
		private static UnitTestAssemblyResolver _Instance;
		#endregion

		/// <summary>
		/// Only the first instance sets up the fields and subscribes to AssemblyResolve. Any later
		/// instance keeps null fields, so its instance methods work through _Instance.
		/// </summary>
		public UnitTestAssemblyResolver() : base() {
			if (_Instance != null) return;
			
			_Instance = this;
			_Loaded = new List<Assembly>();
			_LookingAssemblies = new List<string>();
			_Dirs = new List<string>();
			_AssemblyFullnameCache = new Hashtable();

			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		public UnitTestAssemblyResolver(string basePath) : this() {
			// The path goes into the shared instance's list with no existence or duplicate check,
			// unlike AddDirectory.
			_Instance._Dirs.Add(basePath);
		}		

		/// <summary>
		/// Returns an empty string when the path is empty, the file is missing, or the file can't
		/// be read as an assembly. A failed read is also cached as an empty string, so a
		/// non-assembly file is opened only once.
		/// </summary>
		private string GetAssemblyFullname(string file) {
			if (string.IsNullOrEmpty(file)) return string.Empty;
			
			try {
				FileInfo info = new FileInfo(file);
				if (!info.Exists) return string.Empty;
				// The cache key is the full path, so relative and absolute spellings of the same
				// file share one entry.
				string result = _AssemblyFullnameCache[info.FullName] as string;
				if (result != null) return result;
				try {
					result = AssemblyName.GetAssemblyName(info.FullName).FullName;
					_AssemblyFullnameCache[info.FullName] = result;
				} catch {
					_AssemblyFullnameCache[info.FullName] = string.Empty;
					return string.Empty;
				}
				return result;
			} catch {
				return string.Empty;
			}
		}		

		/// <summary>
		/// The name may be a file path or a display name. If it is an existing assembly file, its
		/// full name replaces it, and the comparison with each loaded FullName is exact and
		/// case-sensitive.
		/// </summary>
		private Assembly GetLoaded(string name) {
			if (_Loaded == null || string.IsNullOrEmpty(name)) return null;

			string fullname = GetAssemblyFullname(name);
			if (!string.IsNullOrEmpty(fullname)) name = fullname;
			foreach (Assembly assembly in _Loaded) {
				if (assembly.FullName == name) return assembly;
			}
			return null;
		}		

		/// <summary>
		/// For each file, it first checks the file name while ignoring case, then optionally the
		/// assembly full name, and returns the first match in directory order.
		/// </summary>
		private string FindInDirectory(string fileName, DirectoryInfo baseDir, string extension, string name, bool checkByFullName) {
			if (!fileName.EndsWith(extension)) fileName = fileName + extension;

			FileInfo[] info = baseDir.GetFiles("*" + extension);
			foreach (FileInfo file in info) {
				if (string.Compare(fileName, file.Name, true) == 0)
					return file.FullName;
				if (checkByFullName && GetAssemblyFullname(file.FullName) == name)
					return file.FullName;
			}
			return null;
		}

		private string FindInDirectory(string name, string dir, bool checkByFullName) {
			if (string.IsNullOrEmpty(dir)) return null;

			DirectoryInfo info = new DirectoryInfo(dir);
			if (!info.Exists) return null;

			string[] parts = name.Split(',');
			bool hasParts = parts.Length > 1;
			string fileName = parts[0];

			// .dll files are searched before .exe files.
			string result = FindInDirectory(fileName, info, ".dll", name, hasParts & checkByFullName);
			if (!string.IsNullOrEmpty(result)) return result;

			return FindInDirectory(fileName, info, ".exe", name, hasParts & checkByFullName);
		}		

		private Assembly LoadInternal(string fileName) {
			Assembly result = GetLoaded(fileName);

			if (result != null) return result;

			if (File.Exists(fileName)) {
				string fullName = GetAssemblyFullname(fileName);
				// If a search directory holds a file with the same simple name, or failing that
				// the same full name, that copy is loaded instead of the given path.
				string existingFileName = FindInDirectoriesInternal(fullName);
				if (!string.IsNullOrEmpty(existingFileName)) fileName = existingFileName;
				try {
					result = Assembly.LoadFrom(fileName);
				} catch {
					// If LoadFrom fails, the file is loaded from its bytes as a second attempt.
					try {
						byte[] bytes = File.ReadAllBytes(fileName);
						result = Assembly.Load(bytes);
					} catch {
					}
				}
			} else {
				try {
					// An argument that is not an existing file is treated as an assembly display
					// name.
					result = Assembly.Load(fileName);
				} catch {
				}
			}

			if (result != null && !_Loaded.Contains(result))
				_Loaded.Add(result);

			return result;
		}		

		/// <summary>
		/// The search makes two passes over all directories. Because every file-name match is tried
		/// first, a file-name hit in a later directory wins over a full-name hit in an earlier one.
		/// </summary>
		private string FindInDirectoriesInternal(string name) {
			foreach (string baseDir in _Dirs) {
				string res = FindInDirectory(name, baseDir, false);
				if (!string.IsNullOrEmpty(res)) return res;
			}

			foreach (string baseDir in _Dirs) {
				string res = FindInDirectory(name, baseDir, true);
				if (!string.IsNullOrEmpty(res)) return res;
			}

			return null;
		}		

		public static Assembly Load(string fileName) {
			if (_Instance == null)
				_Instance = new UnitTestAssemblyResolver();

			return _Instance.LoadAssembly(fileName);
		}		

		/// <summary>
		/// This routes through the shared instance, so calls on a later, uninitialized instance
		/// still use the populated lists.
		/// </summary>
		public Assembly LoadAssembly(string fileName) {
			if (_Instance != null)
				return _Instance.LoadInternal(fileName);

			return LoadInternal(fileName);
		}		

		public static void RemovePath(string path) {
			if (_Instance == null) _Instance = new UnitTestAssemblyResolver();

			_Instance.RemoveDirectory(path);
		}

		public void RemoveDirectory(string path) {
			if (string.IsNullOrEmpty(path)) return;

			if (_Instance != null && _Instance._Dirs.Contains(path)){
				_Instance._Dirs.Remove(path);
			} else
				if (_Instance == null && _Dirs.Contains(path)) _Dirs.Remove(path);
		}		

		public static void AddPath(string path) {
			if (_Instance == null) _Instance = new UnitTestAssemblyResolver();

			_Instance.AddDirectory(path);
		}		

		/// <summary>
		/// A directory that doesn't exist, or is already in the list, is ignored.
		/// </summary>
		public void AddDirectory(string path) {
			if (!Directory.Exists(path)) return;

			if (_Instance != null && !_Instance._Dirs.Contains(path)){
				_Instance._Dirs.Add(path);
			} else
				if (_Instance == null && !_Dirs.Contains(path)) _Dirs.Add(path);
		}		

		/// <summary>
		/// A null lease keeps a remoting proxy to this object from expiring.
		/// </summary>
		public override object InitializeLifetimeService() {
			return null;
		}		

		public static string FindInDirectories(string name) {
			if (_Instance == null) _Instance = new UnitTestAssemblyResolver();

			return _Instance.FindInDirectoriesInternal(name);
		}		

		/// <summary>
		/// Loading from inside this handler can raise AssemblyResolve again for the same name. That
		/// nested call returns null instead of recursing.
		/// </summary>
		Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			if (_LookingAssemblies.Contains(args.Name)) return null;

			_LookingAssemblies.Add(args.Name);
			Assembly asm = null;
			try {
				asm = GetLoaded(args.Name);
				if (asm != null) return asm;

				string fileName =  FindInDirectoriesInternal(args.Name);
				if (!string.IsNullOrEmpty(fileName))
					return LoadAssembly(fileName);

				// As a last resort the requested name is treated as a path. If that fails, the
				// catch returns null.
				asm = Assembly.LoadFrom(args.Name);
				if (asm != null && !_Loaded.Contains(asm))
					_Loaded.Add(asm);

			} catch {
				return null;
			} finally {
				// The name is cleared even after an early return or an exception, so a later
				// request can retry it.
				_LookingAssemblies.Remove(args.Name);
			}

			return asm;
		}		
	}
}
