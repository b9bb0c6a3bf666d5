/*
 * Maps each short product key declared here to a display label and a bitmap, and both tables use
 * the same key string. The static constructor fills both dictionaries once, images first, before
 * either property is first read. If a resource getter throws there, the runtime wraps the error in
 * TypeInitializationException, and every later use of the class fails. ProductDisplayNames and
 * ProductWithImages hand out the live dictionaries, so a change made by one caller is seen by all.
 * Both tables hold the same 18 keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace InstallerWPFUI
{
    public static class DevSollaLor
    {
        // short product names (internal use)
        public const string ASP = "ASP.NET";
        public const string ASPFree = "ASP.NET_Free";
        public const string SL = "SL Components";
        public const string Win = "Windows Forms";
        public const string WinFree = "Windows Forms_Free";
        public const string WPF = "WPF Components";
        public const string WPFFree = "WPF Components_Free";
        public const string Xaf = "eXpressAppFramework";
        public const string WinRT = "WinRT";
        public const string UWP = "UWP";
        public const string DevExtreme = "DevExtreme";
        public const string DevExtremeNew = "DevExtreme HTML JS";
        public const string DevExtremeASPMVC = "DevExtreme ASP.NET MVC Controls";
        public const string CodeRush = "CodeRush";
        public const string CodeRushForRoslyn = "CodeRush for Roslyn";
        public const string Dashboard = "Dashboard";
        public const string DocServer = "Docs";
        public const string Reporting = "XtraReports";

        private static Dictionary<string, Bitmap> productWithImages;
        private static Dictionary<string, string> productDisplayNames;

        static DevSollaLor() {
            InitProductImages();
            InitDisplayNames();
        }

        private static void InitDisplayNames() {
            // Entries are set through the indexer, not Add, so a repeated key would overwrite
            // silently instead of throwing; the 18 keys here are distinct.
            productDisplayNames = new Dictionary<string, string>();
            // Environment.NewLine splits a label over two lines. For example, the WPF key yields
            // "WPF" and then "Controls".
            productDisplayNames[ASP] = "ASP.NET Controls &" + Environment.NewLine + "MVC Extensions";
            productDisplayNames[SL] = "Silverlight" + Environment.NewLine + "Controls";
            productDisplayNames[Win] = "WinForms" + Environment.NewLine + "Controls";
            productDisplayNames[WPF] = "WPF" + Environment.NewLine + "Controls";
            productDisplayNames[Xaf] = "eXpressApp" + Environment.NewLine + "Framework";
            productDisplayNames[WinRT] = "Windows 8 XAML";
            productDisplayNames[UWP] = "Windows 10 Apps";
            // Single-line labels such as DevExtreme, CodeRush and Dashboard reuse the key string
            // itself as the display text.
            productDisplayNames[DevExtreme] = DevExtreme;
            productDisplayNames[DevExtremeNew] = "DevExtreme" + Environment.NewLine + "HTML JS";
            productDisplayNames[DevExtremeASPMVC] = "DevExtreme ASP.NET" + Environment.NewLine + "MVC Controls";
            productDisplayNames[CodeRush] = CodeRush;
            productDisplayNames[CodeRushForRoslyn] = "CodeRush" + Environment.NewLine + "For Roslyn";
            productDisplayNames[Dashboard] = Dashboard;
            productDisplayNames[DocServer] = "Document" + Environment.NewLine + "Server";
            productDisplayNames[Reporting] = "Reporting";
            productDisplayNames[WinFree] = "WinForms" + Environment.NewLine + "Free Controls";
            productDisplayNames[WPFFree] = "WPF" + Environment.NewLine + "Free Controls";
            productDisplayNames[ASPFree] = "ASP.NET & MVC" + Environment.NewLine + "Free Controls";
        }

        private static void InitProductImages() {
            productWithImages = new Dictionary<string, Bitmap>();
            productWithImages[ASP] = InstallerUIEngine.Properties.Resources.ASP;
            productWithImages[SL] = InstallerUIEngine.Properties.Resources.SL;
            productWithImages[Win] = InstallerUIEngine.Properties.Resources.WinForms;
            productWithImages[WPF] = InstallerUIEngine.Properties.Resources.WPF;
            productWithImages[Xaf] = InstallerUIEngine.Properties.Resources.XAF;
            productWithImages[WinRT] = InstallerUIEngine.Properties.Resources.Win8;
            // WinRT and UWP share the same Win8 bitmap.
            productWithImages[UWP] = InstallerUIEngine.Properties.Resources.Win8;
            productWithImages[DevExtreme] = InstallerUIEngine.Properties.Resources.DXMobile;
            productWithImages[DevExtremeNew] = InstallerUIEngine.Properties.Resources.HTML5;
            productWithImages[DevExtremeASPMVC] = InstallerUIEngine.Properties.Resources.MVC;
            productWithImages[CodeRush] = InstallerUIEngine.Properties.Resources.CodeRush;
            productWithImages[CodeRushForRoslyn] = InstallerUIEngine.Properties.Resources.CodeRushForRoslyn;
            productWithImages[Dashboard] = InstallerUIEngine.Properties.Resources.Dashboard;
            productWithImages[DocServer] = InstallerUIEngine.Properties.Resources.Doc_Server;
            productWithImages[Reporting] = InstallerUIEngine.Properties.Resources.Reporting;
            // The free variants reuse the bitmaps of their full products, so WinFree and Win
            // return the same image.
            productWithImages[WinFree] = InstallerUIEngine.Properties.Resources.WinForms;
            productWithImages[WPFFree] = InstallerUIEngine.Properties.Resources.WPF;
            productWithImages[ASPFree] = InstallerUIEngine.Properties.Resources.ASP;
        }

        /// <summary>
        /// Reading a key that is not in the table through the indexer throws KeyNotFoundException;
        /// TryGetValue avoids that.
        /// </summary>
        public static Dictionary<string, string> ProductDisplayNames {
            get { return productDisplayNames; }
        }

        public static Dictionary<string, Bitmap> ProductWithImages {
            get { return productWithImages; }
        }

    }
}
