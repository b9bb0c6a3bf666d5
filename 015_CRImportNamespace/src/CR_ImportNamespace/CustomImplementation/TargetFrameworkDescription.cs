/*
 * Splits a target framework moniker into name, version and profile and formats it back. For
 * example, ".NETFramework,Version=v4.0,Profile=Client" parses to Name ".NETFramework", Version
 * "v4.0" and Profile "Client", and ToString rebuilds that same text. A moniker with no comma
 * becomes a Name only, and IsEmpty is true only when Name is missing.
 */
using System;
using System.Linq;
using System.Text;

namespace CR_ImportNamespace.CustomImplementation
{
    public class TargetFrameworkDescription
    {
        private const char COMMA = ',';
        private const string STR_Version = "Version=";
        private const string STR_Profile = "Profile=";

        /// <summary>
        /// Strips leading 'v' characters: "v4.0" gives "4.0".
        /// </summary>
        public string VersionNumber
        {
            get { return Version.TrimStart('v'); }
        }

        public string Name;
        public string Version;
        public string Profile;

        public bool IsEmpty
        {
            get { return String.IsNullOrEmpty(Name); }
        }

        public bool HasProfile
        {
            get { return !String.IsNullOrEmpty(Profile); }
        }

        /// <summary>
        /// Compares strings, not numeric versions: with VersionNumber "4.5", "4.0" gives true and
        /// "4.6" false.
        /// </summary>
        public bool VersionGreaterThanOrEqual(string version)
        {
            return VersionNumber.CompareTo(version) >= 0;
        }

        public static TargetFrameworkDescription Parse(string moniker)
        {
            if (string.IsNullOrEmpty(moniker))
                return null;
            // The name is everything before the first comma; with no comma the whole moniker is
            // the name.
            int p = moniker.IndexOf(COMMA);
            if (p == -1)
                return new TargetFrameworkDescription() { Name = moniker };
            TargetFrameworkDescription result = new TargetFrameworkDescription();
            result.Name = moniker.Substring(0, p);
            // The key is searched anywhere in the moniker, not only after the name. The value runs
            // from just past "Version=" to the next comma or the end: in
            // ".NETFramework,Version=v4.0,Profile=Client", it is "v4.0".
            int q = moniker.IndexOf(STR_Version);

            if (q >= 0)
            {
                p = moniker.IndexOf(COMMA, q);
                p = p < 0 ? moniker.Length : p;
                q = q + STR_Version.Length;
                result.Version = moniker.Substring(q, p - q);
            }

            // Same extraction for the profile; if the key is absent, Profile stays null and
            // HasProfile is false.
            q = moniker.IndexOf(STR_Profile);
            if (q >= 0)
            {
                p = moniker.IndexOf(COMMA, q);
                p = p < 0 ? moniker.Length : p;
                q = q + STR_Profile.Length;
                result.Profile = moniker.Substring(q, p - q);
            }
            return result;
        }

        /// <summary>
        /// Appends each part only when non-empty, with no spaces, so a description with only a Name
        /// prints just the name.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (!String.IsNullOrEmpty(Name))
                builder.Append(Name);
            if (!String.IsNullOrEmpty(Version))
            {
                builder.Append("," + STR_Version);
                builder.Append(Version);
            }
            if (!String.IsNullOrEmpty(Profile))
            {
                builder.Append("," + STR_Profile);
                builder.Append(Profile);
            }
            return builder.ToString();
        }
    }
}
