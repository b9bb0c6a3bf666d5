/*
 * Builds framework-related folder paths from the Program Files folder and the SystemRoot
 * environment variable, and reads a project's TargetFrameworkMoniker through the EnvDTE project
 * found by name. GetTargetFrameworkDescription chains the moniker read into
 * TargetFrameworkDescription.Parse. Any failure while finding the project or property becomes
 * null, so callers get no exceptions from these lookups.
 */
using System;
using DevExpress.CodeRush.Core;
using EnvDTE;
using Project = EnvDTE.Project;
using System.IO;

namespace CR_ImportNamespace.CustomImplementation 
{
	public static class FrameworkHelper
	{
		public const string STR_FrameworkPart = @"Reference Assemblies\Microsoft\Framework\";
		public const string STR_GacPart = @"\assembly";
		public const string STR_Gac40Part = @"\Microsoft.NET\assembly";
		public const string STR_XmlnsDefinitionAttribute = @"System.Windows.Markup.XmlnsDefinitionAttribute";
		public const string STR_XmlnsPrefixAttribute = @"System.Windows.Markup.XmlnsPrefixAttribute";

		public const string STR_DotNetFramework = @".NetFramework";
		public const string STR_DotNetPortable = @".NETPortable";
		public const string STR_DotNetCorePart = @".NETCore";
		public const string STR_Silverlight = @"Silverlight";
		public const string STR_WindowsPhone = "WindowsPhone";
		public const string STR_WindowsPhoneApp = "WindowsPhoneApp";
		/// <summary>
		/// Both roots are read once, when the type is first initialized, and reused by every path
		/// builder below.
		/// </summary>
		public static readonly string ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
		public static readonly string WinDir = Environment.GetEnvironmentVariable("SystemRoot");

		private static Property GetProperty(string projectName, string name) {
			try {
				Project project = CodeRush.Solution.FindEnvDTEProject(projectName);
				if (project == null)
					return null;
				Properties properties = project.Properties;
				if (properties == null)
					return null;
				// An exception during lookup yields null, the same result as a missing project or
				// property collection.
				return properties.Item(name);
			}
			catch {
				return null;
			}
		}

		public static string GetTargetFrameworkMonikerPropertyValue(string projectName) {
			// A missing name returns string.Empty, while a failed lookup below returns null, so
			// Parse can receive either.
			if (string.IsNullOrEmpty(projectName))
				return string.Empty;
			// A profiling task is started only when the option is on and the profiling service
			// exists; the finally block ends it on every exit path.
			DevExpress.CodeRush.Common.IProfilingTask task = ImportNamespaceOptions.ProfilingEnabled && CodeRush.Profiling != null
				? CodeRush.Profiling.Task("ImportNamespace : GetTargetFrameworkMonikerPropertyValue")
				: null;
			try {
				Property property = GetProperty(projectName, "TargetFrameworkMoniker");
				if (property == null)
					return null;
				return property.Value as string;
			}
			catch {
				return null;
			}
			finally {
				if(task != null)
					CodeRush.Profiling.EndTask(task);
			}
		}

		public static TargetFrameworkDescription GetTargetFrameworkDescription(string projectName) {
			string s = GetTargetFrameworkMonikerPropertyValue(projectName);
			return TargetFrameworkDescription.Parse(s);
		}
		public static string GetFrameworkReferencesPathPart() {
			return Path.Combine(ProgramFiles, STR_FrameworkPart);
		}
		public static string GetGacPathPart() {
			// Plain concatenation is used because the part starts with a backslash, which
			// Path.Combine would treat as rooted and drop WinDir; "C:\Windows" gives
			// "C:\Windows\assembly".
			return WinDir + STR_GacPart;
		}
		public static string GetGac40PathPart() {
			return WinDir + STR_Gac40Part;
		}
	}
}
