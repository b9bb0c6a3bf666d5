/*
 * Registers a product module with the host: BuildDefenition declares its plug-in assemblies and
 * restricted features, the property overrides supply its identity, version and display details,
 * and GetImage loads its icon from an embedded resource. The class attribute ties it to a license
 * provider whose only override reports the product kind.
 */
using System;
using System.Drawing;
using System.Reflection;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.LicenseUtils;
using Version = DevExpress.CodeRush.Common.Version;

namespace Refactor_ProductModule {
    /// <summary>
    /// The component-model licensing mechanism uses this attribute to find the provider type that
    /// validates licenses for this class.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(RefactorProLicenseProvider))]
    public class RefactorProductModule : ProductModule {
        public const string STR_ProductName = "Refactor! Pro";
        private static string STR_UpdateURL = "https://www.updates.example";
        private const string STR_InternalName = "Refactor";
        /// <summary>
        /// This must match the embedded resource's namespace-qualified manifest name exactly,
        /// because GetImage looks the stream up by this string.
        /// </summary>
        public const string STR_ModuleImageFileName = "Refactor_ProductModule.RefactorProductModule.png";
        protected override void BuildDefenition() {
            DefinePlugIn("Refactor_ASPNET_All.dll");
            DefinePlugIn("Refactor_All.dll");
            DefineRestrictedFeature("Update Obsolete Reference");
            DefineRestrictedFeature("Combine Like Statements");
            DefineRestrictedFeature("Consolidate Conditional Blocks");
        }
        public override Image GetImage() {
            // If no resource has that name, GetManifestResourceStream returns null and the Bitmap
            // constructor then throws.
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(STR_ModuleImageFileName));
        }
        public override Guid ID {
            get { return ProductIds.Refactor; }
        }
        public override string Name {
            get { return STR_ProductName; }
        }
        public override string InternalName {
            get { return STR_InternalName; }
        }
        public override string Description {
            get { return "Revolutionary refactoring and code simplification tools for Visual Studio developers. Refactor combines extreme power with unprecedented ease of use. Refactor is built on the ZenmeRix engine."; }
        }
        public override Version MinimumEngineVersion {
            get { return new Version(1, 1, 9, 0, ReleaseType.Full); }
        }
        public override Version Version {
            // The override passes the base value through unchanged.
            get { return base.Version; }
        }
        public override string Title {
            get { return "Refactor! for Visual Studio .NET"; }
        }
        public override string UpdateURL {
            get { return STR_UpdateURL; }
        }
        public override ModuleTypes ModuleType {
            get { return ModuleTypes.Standard; }
        }
        public override string[] SupportedLanguages {
            // Each call builds a new one-element array.
            get { return new string[] { "All" }; }
        }
        public override string ProductDocumentation {
            get { return "RefactorPro"; }
        }

    }
    internal class RefactorProLicenseProvider : DXLicenseProvider {
        protected override ProductKind Kind {
            get { return ProductKind.Refactor; }
        }
    }
}
