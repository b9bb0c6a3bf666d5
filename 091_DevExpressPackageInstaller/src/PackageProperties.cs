/*
 * Fixed identity data for the menu package: its DLL file name, registry product name, installation
 * subfolder and partial assembly name, plus a string-keyed dictionary of further package
 * properties.
 */
using System.Collections.Generic;

namespace DevExpress.Package.Installer {
    public static class PackageProperties {
        public const string PackageDllName = "DevExpress.Menu.Package.dll";
        public const string RegistryProductName = "RalnoLin";
        /// <summary>
        /// The trailing backslash lets a file name be appended directly.
        /// </summary>
        public const string InstallationFolderName = @"DevExpress\RalnoLin\";
        public const string MainAssemblyPartialName = "DevExpress.Menu.Package";
        /// <summary>
        /// The field is readonly but the dictionary itself can still be changed. The AssemblyName
        /// entry holds bracketed names matching other keys here ([PackageName], [AssemblyVersion],
        /// [PublicKeyToken]), so it is a template rather than a finished assembly name.
        /// </summary>
        public static readonly Dictionary<string, string> Properties = new Dictionary<string, string> {
            {"AssemblyVersion", "1.0.0.0"},
            {"PublicKeyToken", "35c9f04b7764aa3d"},
            {"PackageName", "DevExpress.Menu.Package"},
            {"AssemblyName", "[PackageName], Version=[AssemblyVersion], Culture=neutral, PublicKeyToken=[PublicKeyToken], processorArchitecture=MSIL"},
            {"PackageGuid", "{8b0d07e8-bd3d-4c9a-b065-5378b0bb7c7d}"},
            {"ClassName", "DevExpress.Menu.Package.VSPackage"},
            {"CompanyName", "Example Vendor Inc."},
            {"ProductName", "DevExpress Menu"},
            {"AutoLoadContext", "{ADFC4E64-0397-11D1-9F4E-00A0C911004F}"}
        };
    }
}
