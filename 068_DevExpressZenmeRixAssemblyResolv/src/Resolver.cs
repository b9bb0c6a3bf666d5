/*
 * Maps an assembly display name to a file path on disk. GetAssemblyPath first searches the file
 * system: the context's initial folder, then the two GAC roots under SystemRoot, then the target
 * framework's reference folder, whose assembly identity is looked up in the GAC. If the file
 * system search fails, a temporary AppDomain loads the assembly through a ResolverProxy and
 * reports its Location; the domain is then unloaded. A successful lookup raises AssemblyResolved
 * on the shared instance with the time the lookup took.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Text;

namespace DevExpress.ZenmeRix.AssemblyResolver {
	public sealed class Resolver {
		/// <summary>
		/// Holds the instance in a nested type so that its static constructor runs, and creates the
		/// Resolver, only when Instance is first read.
		/// </summary>
		class Singleton {
			internal static Resolver g_Instance;
			static Singleton() {
				g_Instance = new Resolver();
			}
		}
		private const string STR_GacPart = @"\assembly";
		private const string STR_Gac40Part = @"\Microsoft.NET\assembly";
		private static readonly string WinDir;
		private static readonly string ProgramFiles;
		private const string STR_FrameworkPart = @"Reference Assemblies\Microsoft\Framework\";
		static Resolver() {
			WinDir = Environment.GetEnvironmentVariable("SystemRoot");
			ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
		}
		private Resolver() { }
		/// <summary>
		/// Synchronized on an instance method locks on this instance, so concurrent lookups raise
		/// the event one at a time.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnAssemblyResolved(AssemblyResolvedEventArgs e) {
			if(AssemblyResolved != null)
				AssemblyResolved(this, e);
		}

		public event AssemblyResolvedEventHandler AssemblyResolved;

		/// <summary>
		/// Returns null when the name lacks a name, version or public key token, or when no GAC
		/// folder holds the file.
		/// </summary>
		public static string FindAssemblyInGac(string assemblyFullName) {
			AssemblyName aname = new AssemblyName(assemblyFullName);
			return SearchInGAC(aname).FirstOrDefault();
		}
		/// <summary>
		/// Turns any failure into an empty string, unlike FindAssemblyInGac, which returns null.
		/// </summary>
		public static string FindAssemblyViaFileSystem(string assemblyName, IResolvingContext context) {
			string resultPath;
			ResolutionResult result = ResolveViaFileSystem(assemblyName, context, out resultPath);
			if(result != ResolutionResult.Succeeded)
				return string.Empty;
			return resultPath;
		}
		public static Resolver Instance {
			get {
				return Singleton.g_Instance;
			}
		}
		public string GetAssemblyPath(string assemblyName, IResolvingContext context) { 
			return GetAssemblyPath(assemblyName, context, false);
		}
		/// <summary>
		/// The timer spans both stages, so Duration in the event includes any AppDomain fallback.
		/// On failure the result can be null, because the proxy sets its out path to null.
		/// Exceptions other than file-not-found and bad-image propagate after the timer stops.
		/// </summary>
		public string GetAssemblyPath(string assemblyName, IResolvingContext context, bool partialName) {
			string resultPath;
			ResolutionResult result = ResolutionResult.Failed;
			var watch = new DevExpress.ZenmeRix.Win32.HighResolutionTimer(true);
			try {
				result = ResolveViaFileSystem(assemblyName, context, out resultPath);
				if(result != ResolutionResult.Succeeded)
					result = ResolveViaAppDomain(assemblyName, null, null, partialName, null, out resultPath);

			} finally {
				watch.Stop();
			}
			if(result == ResolutionResult.Succeeded)
				OnAssemblyResolved(new AssemblyResolvedEventArgs(assemblyName, resultPath, watch.Duration));
			return resultPath;
		}

		/// <summary>
		/// Encodes each byte as two lowercase hex digits, e.g. {0x0A, 0xFF} gives "0aff". Null or
		/// empty input gives null rather than "".
		/// </summary>
		static string AsString(byte[] value) {
			StringBuilder sb = new StringBuilder();
			if(value == null || value.Length == 0) return null;

			for(int n = value.Length, i = 0; i < n; i++) {
				sb.AppendFormat("{0:x2}", value[i]);
			}
			return sb.ToString();
		}
		static string GACPathPart { get { return string.Format("{0}{1}", WinDir, STR_GacPart); } }
		static string GAC40PathPart { get { return string.Format("{0}{1}", WinDir, STR_Gac40Part); } }
		static string FrameworkReferencesPathPart { get { return Path.Combine(ProgramFiles, STR_FrameworkPart); } }

		/// <summary>
		/// For version numbers "3.0" and "3.5" without a profile, the reference path omits the Name
		/// segment. Every other case inserts Name before Version.
		/// </summary>
		static bool NeedCombineWithName(TargetFrameworkDescription tfDescription) {
			return (tfDescription.VersionNumber != "3.0" && tfDescription.VersionNumber != "3.5") || tfDescription.HasProfile;
		}
		/// <summary>
		/// Yields six candidates in a fixed order: the classic and the 4.0 GAC root, each combined
		/// with GAC, GAC_32 and GAC_MSIL and the simple name.
		/// </summary>
		static IEnumerable<string> EnumerateGACFolders(AssemblyName name) {
			string[] pathParts = new string[] { GACPathPart, GAC40PathPart };
			string[] folderParts = new string[] { "GAC", "GAC_32", "GAC_MSIL" };

			foreach(string part in pathParts)
				foreach(string folderPart in folderParts)
					yield return Path.Combine(part, folderPart, name.Name);
		}
		static IEnumerable<string> GetGacAssemblies(AssemblyName name) {
			string publicKeyToken = AsString(name.GetPublicKeyToken());
			string versionNumber = string.Format("{0}__{1}", name.Version.ToString(), publicKeyToken);
			string dllName = string.Format("{0}.dll", name.Name);
			foreach(string folder in EnumerateGACFolders(name)) {
				if(!Directory.Exists(folder))
					continue;
				string assemblyPath = string.Format(@"{0}\{1}\{2}", folder, versionNumber, dllName);
				if(!File.Exists(assemblyPath))// 4.0 version
					assemblyPath = string.Format(@"{0}\v4.0_{1}\{2}", folder, versionNumber, dllName);
				if(!File.Exists(assemblyPath))
					continue;
				yield return assemblyPath;
			}
			yield break;
		}
		/// <summary>
		/// These checks keep GetGacAssemblies from dereferencing a null Version and from building a
		/// folder name without a token.
		/// </summary>
		static bool CanSearchInGAC(AssemblyName name) {
			return !string.IsNullOrEmpty(name.Name) && name.Version != null && name.GetPublicKeyToken() != null;
		}
		static bool CanSearchInTargetFramework(IResolvingContext context) {
			if(context == null || context.TargetFramework.IsEmpty)
				return false;
			return true;
		}
		/// <summary>
		/// As an iterator, this check runs only when enumeration starts, not when the method is
		/// called.
		/// </summary>
		static IEnumerable<string> SearchInGAC(AssemblyName name) {
			if(!CanSearchInGAC(name))
				yield break;
			foreach(string assemblyPath in GetGacAssemblies(name))
				yield return assemblyPath;
			yield break;
		}
		static string GetFrameworkReferencesPath(TargetFrameworkDescription tfDescription) {
			if(tfDescription.IsEmpty)
				return string.Empty;
			string path = FrameworkReferencesPathPart;
			if(NeedCombineWithName(tfDescription))
				path = Path.Combine(path, tfDescription.Name);
			path = Path.Combine(path, tfDescription.Version);
			if(tfDescription.HasProfile) {
				path = Path.Combine(path, "Profile");
				path = Path.Combine(path, tfDescription.Profile);
			}
			return path;
		}
		/// <summary>
		/// A file found among the reference assemblies is not returned itself. Its full identity is
		/// read from the file and used to find the matching GAC copy, so nothing is yielded if the
		/// GAC lacks it.
		/// </summary>
		static IEnumerable<string> SearchThrougTargetFramework(AssemblyName name, IResolvingContext context) {
			if(!CanSearchInTargetFramework(context))
				yield break;
			string frameworkPath = GetFrameworkReferencesPath(context.TargetFramework);
			string assemblyPath = Path.Combine(frameworkPath, string.Format("{0}.dll", name.Name));
			if(!File.Exists(assemblyPath))
				yield break;
			AssemblyName assemblyName = AssemblyName.GetAssemblyName(assemblyPath);
			foreach(string path in SearchInGAC(assemblyName))
				yield return path;
			yield break;
		}
		/// <summary>
		/// Searches only the top folder, and yields .dll matches before .exe matches.
		/// </summary>
		static IEnumerable<string> SearchInInitialDir(AssemblyName name, IResolvingContext context) {
			if(context == null) yield break;
			string initFolder = context.InitialFolder;
			if(string.IsNullOrEmpty(initFolder) || !Directory.Exists(initFolder))
				yield break;
			string dllName = string.Format("{0}.dll", name.Name);
			foreach(string file in Directory.EnumerateFiles(initFolder, dllName, SearchOption.TopDirectoryOnly))
				yield return file;
			string exeName = string.Format("{0}.exe", name.Name);
			foreach(string file in Directory.EnumerateFiles(initFolder, exeName, SearchOption.TopDirectoryOnly))
				yield return file;
			yield break;
		}
		/// <summary>
		/// The stages are lazy, so with FirstOrDefault a later stage runs only when every earlier
		/// one yields nothing.
		/// </summary>
		static IEnumerable<string> SearchAssemblies(AssemblyName name, IResolvingContext context) {
			foreach (string file in SearchInInitialDir(name, context)) {
				yield return file;
			}
			foreach(string file in SearchInGAC(name)) {
				yield return file;
			}
			foreach(string file in SearchThrougTargetFramework(name, context)) {
				yield return file;
			}
		}
		/// <summary>
		/// Any exception, such as a malformed name or an unreadable reference file, is reported as
		/// Failed, with location left empty.
		/// </summary>
		static ResolutionResult ResolveViaFileSystem(string assemblyName, IResolvingContext context, out string location) {
			location = string.Empty;
			try {
				AssemblyName aname = new AssemblyName(assemblyName);
				var assemblyPath = SearchAssemblies(aname, context).FirstOrDefault();
				if(!(string.IsNullOrEmpty(assemblyPath))) {
					location = assemblyPath;
					return ResolutionResult.Succeeded;
				}
			} catch {
				return ResolutionResult.Failed;
			}

			return ResolutionResult.Failed;
		}
		/// <summary>
		/// A supplied proxy is used as is and no domain is created. Otherwise a fresh domain is
		/// created and always unloaded in finally, even when the proxy throws.
		/// </summary>
		static ResolutionResult ResolveViaAppDomain(string assemblyName, string appBasePath, string privateBinPath,bool partialName, ResolverProxy proxy, out string location) {
			ResolutionResult result = ResolutionResult.Failed;
			AppDomain resolveDomain = null;
			if(proxy == null) {
				AppDomainSetup setup = GetAppDomainSetup(appBasePath, privateBinPath);
				resolveDomain = GetAppDomain(setup);
			}

			try {
				if(proxy == null)
					proxy = GetResolverProxy(resolveDomain);
				result = proxy.GetAssemblyPath(assemblyName, partialName, out location);
			} finally {
				if(resolveDomain != null)
					AppDomain.Unload(resolveDomain);
			}
			return result;
		}
		/// <summary>
		/// With a null appBasePath, the new domain copies the current domain's base and private bin
		/// path, and the privateBinPath argument is ignored.
		/// </summary>
		static AppDomainSetup GetAppDomainSetup(string appBasePath, string privateBinPath) {
			AppDomainSetup setup = new AppDomainSetup();
			if(appBasePath == null) {
				AppDomainSetup appDomainSetup = AppDomain.CurrentDomain.SetupInformation;
				setup.ApplicationBase = appDomainSetup.ApplicationBase;
				setup.PrivateBinPath = appDomainSetup.PrivateBinPath;
			} else {
				setup.ApplicationBase = appBasePath;
				setup.PrivateBinPath = privateBinPath;
			}
			setup.DisallowBindingRedirects = false;
			setup.DisallowCodeDownload = false;
			setup.DisallowPublisherPolicy = false;
			return setup;
		}
		static AppDomain GetAppDomain(AppDomainSetup setup) {
			return AppDomain.CreateDomain("ZenmeRix AssemblyResolver", null, setup);
		}
		static ResolverProxy GetResolverProxy(AppDomain domain) {
			// Loads this assembly into the new domain by its CodeBase. Because ResolverProxy
			// derives from MarshalByRefObject, calls on the returned object run inside that
			// domain.
			return (ResolverProxy)domain.CreateInstanceFromAndUnwrap(Assembly.GetExecutingAssembly().CodeBase, "DevExpress.ZenmeRix.AssemblyResolver.ResolverProxy");
		} 
	}
	public sealed class ResolverProxy : MarshalByRefObject {
		/// <summary>
		/// LoadWithPartialName signals a missing assembly by returning null, while Load throws
		/// FileNotFoundException. Both map to FileNotFound.
		/// </summary>
		public ResolutionResult GetAssemblyPath(string assemblyName,bool partialName, out string path) {
			path = null;
			AppDomain appDomain = AppDomain.CurrentDomain;
			try {
				Assembly assembly;
				if(partialName)
					assembly = Assembly.LoadWithPartialName(assemblyName);
				else
					assembly = Assembly.Load(assemblyName);
				if(assembly == null)
					return ResolutionResult.FileNotFound;
				path = assembly.Location;
			} catch(FileNotFoundException) {
				return ResolutionResult.FileNotFound;
			} catch(BadImageFormatException) {
				return ResolutionResult.BadImage;
			} catch {
				throw;
			}
			return ResolutionResult.Succeeded;
		}
	}
	/// <summary>
	/// Every failure value includes the Failed bit, e.g. 0x11 &amp; 0x01 = 1, so testing that bit
	/// detects any failure. Succeeded is 0.
	/// </summary>
	[Flags]
	public enum ResolutionResult {
		Succeeded = 0,
		Failed = 0x01,
		FileNotFound = 0x11,
		BadImage = 0x21,
	}
	[Obsolete("Use DevExpress.CodeRush.StructuralParser.FrameworkVersion")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum FrameworkVersion {
		Unknown = 0,
		Version10,
		Version11,
		Version20,
		Version35
	}
	public delegate void AssemblyResolvedEventHandler(object sender, AssemblyResolvedEventArgs e);
	/// <summary>
	/// A null context skips the initial-folder and target-framework stages, leaving only the GAC
	/// search.
	/// </summary>
	public interface IResolvingContext {
		TargetFrameworkDescription TargetFramework { get; }
		string InitialFolder { get; }
	}
}
