/*
 * Shows the about box on top of AboutForm12, using product state that the static constructor reads
 * once from ProductManager. Painting adds a build version string, read from an XML file two
 * folders above the install path, in the bottom-right corner of the product info area. A
 * right-click inside that area opens a menu that opens the settings folder or the plug-in folders
 * in Explorer. Holding Shift while choosing an item also closes the form, and errors in those
 * handlers are logged rather than thrown.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.Utils;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using About = DevExpress.ZenmeRix.Controls.Utils.About;

namespace DX_About {
    public class About2012 : AboutForm12 {
        private const string StrUpdaterUpdateInfoXml = "Updater-UpdateInfo.xml";

        /// <summary>
        /// These three fields are shared by all instances and passed to the base constructor. The
        /// static constructor sets them once, so later trial or expiry changes are not seen while
        /// the AppDomain lives.
        /// </summary>
        static DevExpress.ZenmeRix.Controls.Utils.About.ProductInfo _ProductInfo;
        static bool _Trial = false;
        static bool _Expired = false;

        /// <summary>
        /// When no product is named CodeRush, the stage stays Custom and both flags stay false.
        /// Otherwise the stage follows IsTrial, and expiry compares the full expiration timestamp
        /// with the current time.
        /// </summary>
        static About2012() {
            About.ProductKind kind = About.ProductKind.DevExpress;
            About.ProductInfoStage stage = About.ProductInfoStage.Custom;
            foreach (ZenmeRixProduct product in ProductManager.Products) {
                if (product.Name == "CodeRush") {
                    _Trial = product.IsTrial;
                    _Expired = product.ExpirationDate < DateTime.Now;
                    stage = _Trial ? About.ProductInfoStage.Trial : About.ProductInfoStage.Registered;
                    break;
                }
            }
            _ProductInfo = new DevExpress.ZenmeRix.Controls.Utils.About.ProductInfo(kind.ToString(), typeof(CodeRush), kind, stage);
        }
        public About2012()
            : base(_ProductInfo, _Trial, _Expired) {
        }
        
        void OpenPathInExplorer(string filePath) {
            Process.Start("explorer.exe", filePath);
        }
        /// <summary>
        /// Lets a Shift+click on a menu item both open the folder and dismiss the about box.
        /// </summary>
        void CloseIfShiftKeyDown() {
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                Close();
        }
        string GetPlugInPath() {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            return paths.PlugInsPath;
        }
        string GetCommunityPath() {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            return paths.CommunityPlugInsPath;
        }

        /// <summary>
        /// Any exception, such as a malformed XML file, yields null, and DrawBuildVersionString
        /// then draws nothing.
        /// </summary>
        string GetUpdaterBuildVersionString() {
            try {
                ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
                string installPath = paths.InstallPath;
                // Trailing separators are trimmed so GetDirectoryName returns the parent rather
                // than the same folder. For example, C:\A\B\C\ becomes C:\A\B\C, then C:\A\B, then
                // C:\A, giving C:\A\Updater-UpdateInfo.xml.
                installPath = installPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string parentFolder = Path.GetDirectoryName(installPath);
                string updaterFolder = Path.GetDirectoryName(parentFolder);
                string updateInfoXmlPath = Path.Combine(updaterFolder, StrUpdaterUpdateInfoXml);
                var updateInfo = UpdateInfo.LoadFrom(updateInfoXmlPath);
                if (updateInfo != null)
                    return updateInfo.VersionString;
            }
            catch {
                return null;
            }
            return null;
        }

        string GetBuildVersionString() {
            return GetUpdaterBuildVersionString();
        }

        void DrawBuildVersionString(Graphics graphics, Rectangle rect) {
            string versionString = GetBuildVersionString();
            if (string.IsNullOrEmpty(versionString))
                return;
            // The text is anti-aliased and drawn at half the platform font size, so 16 pt becomes
            // 8 pt. Far alignment on both axes pins it to the bottom-right corner of rect.
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            using (var sf = new StringFormat()) {
                using (Font font = new Font(_ProductPlatformFont.FontFamily, (float)(_ProductPlatformFont.Size / 2.0), FontStyle.Regular)) {
                    sf.Alignment = StringAlignment.Far;
                    sf.LineAlignment = StringAlignment.Far;
                    graphics.DrawString(versionString, font, Brushes.White, rect, sf);
                }
            }
        }

        ContextMenu _FoldersMenu;
        ContextMenu FoldersMenu {
            get {
                // The menu is built on the first right-click and reused for the life of the form,
                // with its items bound to this instance's handlers.
                if (_FoldersMenu != null)
                    return _FoldersMenu;
                _FoldersMenu = new ContextMenu(new MenuItem[] { 
                    new MenuItem("Open Settings folder...", new EventHandler(SettingsClick)),
                    new MenuItem("Open Plug-ins folder...", new EventHandler(PluginsClick))
                });
                return _FoldersMenu;
            }
        }

        /// <summary>
        /// XmlSerializer needs the public parameterless constructor and the public read-write
        /// property. The root element maps to the class name and VersionString maps to a child
        /// element.
        /// </summary>
        public class UpdateInfo {
            string _VersionString;
            public UpdateInfo() { }
            [XmlElement]
            public string VersionString {
                get { return _VersionString; }
                set { _VersionString = value; }
            }
            /// <summary>
            /// Returns null when the file is absent; deserialization errors reach the caller.
            /// </summary>
            public static UpdateInfo LoadFrom(string path) {
                if (!File.Exists(path))
                    return null;
                using (Stream stream = File.OpenRead(path)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(UpdateInfo));
                    return (UpdateInfo)serializer.Deserialize(stream);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            DrawBuildVersionString(e.Graphics, _ProductInfoRect);
        }
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Right || !_ProductInfoRect.Contains(e.Location))
                return;
            // Opens the menu at the cursor, converted from screen to client coordinates.
            FoldersMenu.Show(this, PointToClient(Control.MousePosition));
        }

        void PluginsClick(object sender, EventArgs e) {
            try {
                string mainDir = GetPlugInPath();
                OpenPathInExplorer(mainDir);
                string communityDir = GetCommunityPath();
                // The community folder is opened too only when it is set, differs from the main
                // folder ignoring case, and exists, so no folder gets two Explorer windows.
                if (!string.IsNullOrEmpty(communityDir) && 
                    !string.Equals( mainDir, communityDir, StringComparison.OrdinalIgnoreCase) && 
                    Directory.Exists(communityDir) ) {
                        OpenPathInExplorer(communityDir);
                }
                CloseIfShiftKeyDown();
            }
            catch (Exception exc) {
                LogBase<DevExpress.CodeRush.Diagnostics.ToolWindows.Log>.SendException(exc);
            }
        }

        void SettingsClick(object sender, EventArgs e) {
            try {
                ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
                // A non-empty override path wins over the user path.
                string settingsFolder = paths.SettingsOverridePath;
                if (string.IsNullOrEmpty(settingsFolder))
                    settingsFolder = paths.UserPath;
                OpenPathInExplorer(settingsFolder);
                CloseIfShiftKeyDown();
            }
            catch (Exception exc) {
                LogBase<DevExpress.CodeRush.Diagnostics.ToolWindows.Log>.SendException(exc);
            }
        }
    }
}
