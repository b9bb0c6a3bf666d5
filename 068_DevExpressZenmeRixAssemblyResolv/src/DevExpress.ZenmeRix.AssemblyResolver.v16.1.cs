/*
 * Splits a target framework moniker into its name, version and profile parts, and rebuilds the
 * moniker from those parts. Parse takes the name up to the first comma, then searches the whole
 * string for the "Version=" and "Profile=" keys. ToString joins back only the parts that are set.
 * The event-args class carries the name, location and time of a resolved assembly.
 */
namespace DevExpress.ZenmeRix.AssemblyResolver {
	using System;
	using System.Linq;
	using System.Text;
	using System.Reflection;
	using Microsoft.Win32;

	// TargetFramework
	// Example: ".NETFramework,Version=v4.0,Profile=Client"
	public struct TargetFrameworkDescription {
		private const char COMMA = ',';
		private const string STR_Version = "Version=";
		private const string STR_Profile = "Profile=";
		public string Name;
		public string Version;   // "v4.0"
		public string Profile;   // null, "Client"
		public string VersionNumber {
			// Strips any leading 'v' characters, so "v4.0" becomes "4.0".
			get { return Version.TrimStart('v'); }
		}
		public static TargetFrameworkDescription Empty {
			get { return new TargetFrameworkDescription(); }
		}
		public bool IsEmpty {
			get { return string.IsNullOrEmpty(Name); }
		}
		public bool HasProfile {
			get { return !string.IsNullOrEmpty(Profile); }
		}
		public bool VersionGreaterThanOrEqual(string version) {
			// Compares as text, not as numbers: for Version "v4.5", "4.5".CompareTo("4.0") is
			// positive, so this returns true.
			return VersionNumber.CompareTo(version) >= 0;
		}

		public static TargetFrameworkDescription Parse(string moniker) {
			if(string.IsNullOrEmpty(moniker))
				return Empty;

			int index = moniker.IndexOf(COMMA);

			// With no comma the whole moniker is the name, and Version and Profile stay null.
			if(index == -1)
				return new TargetFrameworkDescription() { Name = moniker };

			TargetFrameworkDescription description = new TargetFrameworkDescription();

			description.Name = moniker.Substring(0, index);

			// check for version
			int versionIndex = moniker.IndexOf(STR_Version);
			// The value runs from just after "Version=" to the next comma or to the end of the
			// string; the example moniker gives "v4.0".
			if(versionIndex >= 0) {
				index = moniker.IndexOf(COMMA, versionIndex);
				index = index < 0 ? moniker.Length : index;
				versionIndex += STR_Version.Length;
				description.Version = moniker.Substring(versionIndex, index - versionIndex);
			}

			// check for profile
			int profileIndex = moniker.IndexOf(STR_Profile);
			// Read the same way as the version; the example moniker gives "Client".
			if(profileIndex >= 0) {
				index = moniker.IndexOf(COMMA, profileIndex);
				index = index < 0 ? moniker.Length : index;
				profileIndex += STR_Profile.Length;
				description.Profile = moniker.Substring(profileIndex, index - profileIndex);
			}

			return description;
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();

			// Skipping empty parts means parsing the example and calling ToString gives back the
			// same string.
			if(!string.IsNullOrEmpty(this.Name))
				sb.Append(Name);

			if(!string.IsNullOrEmpty(this.Version)) {
				sb.Append(COMMA);
				sb.Append(STR_Version);
				sb.Append(Version);
			}

			if(!string.IsNullOrEmpty(this.Profile)) {
				sb.Append(COMMA);
				sb.Append(STR_Profile);
				sb.Append(Profile);
			}

			return sb.ToString();
		}
	}

	public class AssemblyResolvedEventArgs : EventArgs {
		private string m_AssemblyName;
		private string m_Location;
		private double m_Time;
		/// <summary>
		/// Being internal, these args can only be built inside this assembly.
		/// </summary>
		internal AssemblyResolvedEventArgs(string assemblyName, string location, double time) {
			m_AssemblyName = assemblyName;
			m_Location = location;
			m_Time = time;
		}
		public string AssemblyName { get { return m_AssemblyName; } }
		public string Location { get { return m_Location; } }
		public double Time { get { return m_Time; } }
	}
}
