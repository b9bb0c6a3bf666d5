/*
 * Describes a product module to its host: the plug-in assemblies it bundles, its identity, display
 * text, icon and the lowest engine version it needs. Every member is an override of the base
 * module and returns a constant or a static field, except Version, which defers to the base, and
 * GetImage, which loads an embedded picture. The class attribute binds licensing to the provider
 * type declared alongside.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.LicenseUtils;

namespace CR_ProductModule {
    [LicenseProvider(typeof(CodeRushLicenseProvider))]
    public class CodeRushProductModule : ProductModule {
        private const string STR_ProductName = "CodeRush";
        private const string STR_InternalName = "CodeRush";
        private static DevExpress.CodeRush.Common.Version _MinimumEngineVersion = new DevExpress.CodeRush.Common.Version(1, 1, 9, 0);
        private static string STR_UpdateURL = "https://www.mydevexpress.com";

        /// <summary>
        /// Registers sixteen plug-in assemblies by file name through DefinePlugIn.
        /// </summary>
        protected override void BuildDefenition() {
            DefinePlugIn("CR_CreateCode_All.dll");
            DefinePlugIn("CR_Navigate_All.dll");
            DefinePlugIn("CR_UnitTestRunner.dll");
            DefinePlugIn("CR_ContinuousTesting.dll");
            DefinePlugIn("CR_Visualize_All.dll");
            DefinePlugIn("CR_DebuggerVisualizer.dll");
            DefinePlugIn("CR_IntelliRush.dll");
            DefinePlugIn("CR_SharedSource_All.dll");
            DefinePlugIn("CR_MbUnitTesting.dll");
            DefinePlugIn("CR_NUnitTesting.dll");
            DefinePlugIn("CR_VSTesting.dll");
            DefinePlugIn("CR_xUnitTesting.dll");
            DefinePlugIn("CR_SlUnitTesting.dll");
            DefinePlugIn("CR_MSpecTesting.dll");
            DefinePlugIn("CR_DecompilerUI.dll");
            DefinePlugIn("CR_DuplicateCodeUI.dll");
        }

        public override Image GetImage() {
            // Builds a new Bitmap from the embedded resource on each call. If the resource name
            // does not match the manifest name exactly, the stream is null and the Bitmap
            // constructor throws.
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("CR_ProductModule.CodeRushProductModule.png"));
        }

        public override Guid ID {
            get { return ProductIds.CodeRush; }
        }
        public override string Name {
            get { return STR_ProductName; }
        }
        public override string InternalName {
            get { return STR_InternalName; }
        }
        public override string Description {
            get { return "The ultimate productivity toolset for Visual Studio developers. Features are organized into three categories: code creation, navigation, and visualization. Features can be chained together to dramatically increase developer speed and efficiency. CodeRush is built on the ZenmeRix engine."; }
        }
        public override DevExpress.CodeRush.Common.Version Version {
            // Returns whatever version the base module reports instead of a fixed value.
            get { return base.Version; }
        }
        public override DevExpress.CodeRush.Common.Version MinimumEngineVersion {
            get { return _MinimumEngineVersion; }
        }
        public override string Title {
            get { return "CodeRush for Visual Studio .NET"; }
        }
        public override string UpdateURL {
            get { return STR_UpdateURL; }
        }
        public override ModuleTypes ModuleType {
            get { return ModuleTypes.VisualStudioCode; }
        }
        /// <summary>
        /// Returns one entry, "All", rather than a list of language names. A fresh array is built
        /// on each access, so callers never share one instance.
        /// </summary>
        public override string[] SupportedLanguages {
            get {
                return new string[] {
				"All",
			};
            }
        }
    }
}
