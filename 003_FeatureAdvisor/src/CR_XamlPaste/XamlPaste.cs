/*
 * Converts an enhanced metafile on the clipboard into SVG, GDI code or XAML text. Each public Get
 * method clears BrushCache and has the metafile reader build a WPF element. It then saves the
 * bitmaps the reader created as PNG files under the active project, adds them to the project, and
 * hands the element to a converter or to XamlWriter. Saving comes first because it gives each
 * Image the Name from which the SVG output and the XAML fix-up build ConvertedImages/<name>.png.
 * Exceptions thrown after the reader is created are swallowed, and the method then returns an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using System.Windows.Markup;

namespace CR_XamlPaste
{
    class XamlPaste
    {
        /// <summary>
        /// Only the first line is edited, because the indented XamlWriter output keeps the root
        /// element and its attributes there; each search string includes its leading space and
        /// quotes, so attributes written any other way remain. An empty line array makes
        /// allLines[0] throw, and the caller's catch turns that into an empty result.
        /// </summary>
        private static void CleanUpNamespaces(string[] allLines)
        {
            string firstLine = allLines[0];
            firstLine = firstLine.Replace(" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"", "");
            firstLine = firstLine.Replace(" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"", "");
            firstLine = firstLine.Replace(" Stretch=\"Uniform\"", "");
            allLines[0] = firstLine;
        }

        public static bool ClipboardHasWmf()
        {
            return System.Windows.Clipboard.ContainsData("EnhancedMetafile");
        }

        private static string SaveImage(System.Windows.Controls.Image image, string path)
        {
            System.Windows.Media.Imaging.BitmapImage bitmapImage = image.Source as System.Windows.Media.Imaging.BitmapImage;
            // Sources that are not a BitmapImage are not saved, and null is returned.
            if (bitmapImage == null)
                return null;
            var basePath = System.IO.Path.Combine(path, "ConvertedImage");
            int counter = 0;
            // Picks the first unused number: with ConvertedImage0.png and ConvertedImage1.png
            // present, the file is ConvertedImage2.png and the image is named ConvertedImage2;
            // files written earlier in the same paste count too, so names in one paste do not
            // collide.
            while (System.IO.File.Exists(basePath + counter.ToString() + ".png"))
                counter++;

            // This Name is what SvgConverter.ConvertImage and FixupImageReferences put into
            // ConvertedImages/<Name>.png.
            image.Name = "ConvertedImage" + counter;

            var filePath = basePath + counter.ToString() + ".png";
            bitmapImage.BaseUri = new Uri(filePath, UriKind.RelativeOrAbsolute);

            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder { Frames = { System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage) } };
            using (var file = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                encoder.Save(file);
            return filePath;
        }

        private static void AddFileToActiveProject(string imageFileName)
        {
            // When there is no active project, the saved file is not added to any project.
            var activeProject = DevExpress.CodeRush.Core.CodeRush.Project.Active;
            if (activeProject == null)
                return;
            var projectFullName = activeProject.Name;
            DevExpress.CodeRush.Core.CodeRush.Solution.AddFileToProject(projectFullName, imageFileName);
            // Pairs the project change with an undo unit for the same project and file.
            DevExpress.CodeRush.Core.CodeRush.UndoStack.Add(new DevExpress.Refactor.Core.AddedProjectFileUndoUnit(projectFullName, imageFileName));
        }
        private static void ConvertImage(System.Windows.Controls.Image image, string path)
        {
            string imageFileName = SaveImage(image, path);
            AddFileToActiveProject(imageFileName);
        }
        private static string GetFolderPath()
        {
            DevExpress.CodeRush.Core.Project activeProject = DevExpress.CodeRush.Core.CodeRush.Project.Active;
            // Without an active project the path stays empty, so saved files end up relative to
            // the process working directory.
            string path = string.Empty;
            if (activeProject != null)
            {
                string projectFolderPath = Path.GetDirectoryName(activeProject.FullName);
                path = Path.Combine(projectFolderPath, "ConvertedImages");
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        // If the folder cannot be created, images go straight into the project
                        // folder.
                        path = projectFolderPath;
                    }
                }
            }
            return path;
        }
        private static void ConvertImages(List<System.Windows.Controls.Image> images)
        {
            if (images == null)
                return;
            string path = GetFolderPath();
            foreach (System.Windows.Controls.Image image in images)
                ConvertImage(image, path);
        }
        public static string GetSvgFromWmfOnClipboard()
        {
            string svgCode = string.Empty;
            DevExpress.XamlTools.ReaderWmf reader = new DevExpress.XamlTools.ReaderWmf();
            try
            {
                // Clears brushes cached by an earlier paste, so only this paste's gradients are
                // listed in the SVG defs.
                BrushCache.Clear();
                var canvas = reader.GetFromClipboard();
                if (canvas != null)
                {
                    ConvertImages(reader.CreatedImages);
                    SvgConverter converter = new SvgConverter();
                    svgCode = converter.GetFromWpf(canvas);
                    return svgCode;
                }
            }
            catch { }
            return svgCode;
        }
        public static string GetGdiCodeFromWmfOnClipboard()
        {
            string gdiCode = string.Empty;
            DevExpress.XamlTools.ReaderWmf reader = new DevExpress.XamlTools.ReaderWmf();
            try
            {
                BrushCache.Clear();
                var canvas = reader.GetFromClipboard();
                if (canvas != null)
                {
                    ConvertImages(reader.CreatedImages);
                    GdiConverter converter = new GdiConverter();
                    gdiCode = converter.GetFromWpf(canvas);
                }
            }
            catch { }
            return gdiCode;
        }
        /// <summary>
        /// Rewrites each BitmapImage line written with a null BaseUri into an ImageSource that
        /// points at the saved file of the enclosing Image, using a stack for nesting: after
        /// &lt;Image Name="ConvertedImage0"&gt;, the line "    &lt;BitmapImage BaseUri="{x:Null}"
        /// .../&gt;" becomes "
        /// &lt;ImageSource&gt;ConvertedImages/ConvertedImage0.png&lt;/ImageSource&gt;", and
        /// &lt;/Image&gt; pops the name.
        /// </summary>
        private static void FixupImageReferences(string[] allLines)
        {
            Stack<string> parentImages = new Stack<string>();
            for (var x = 0; x < allLines.Length; x++)
            {
                var line = allLines[x];
                var xStart = line.IndexOf("<Image Name=\"");
                var xEnd = line.IndexOf("</Image>");
                var xSource = line.IndexOf("<BitmapImage BaseUri=\"{x:Null}\" ");
                // The three markers are searched separately, but a line containing an Image start
                // is handled only as a start, even if it also holds another marker.
                if (xStart >= 0)
                {
                    var name = line.Substring(xStart + "<Image Name=\"".Length);
                    var xQuote = name.IndexOf("\"");
                    if (xQuote >= 0)
                    {
                        name = name.Substring(0, xQuote);
                        parentImages.Push(name);
                    }
                }
                else if (xSource >= 0)
                {
                    // The indentation before the marker is kept and the rest of the line is
                    // replaced; with no open Image the line is left unchanged.
                    var preamble = line.Substring(0, xSource);
                    if (parentImages.Count > 0)
                        allLines[x] = preamble + string.Format("<ImageSource>ConvertedImages/{0}.png</ImageSource>", parentImages.Peek());
                }
                else if (xEnd >= 0)
                {
                    if (parentImages.Count > 0)
                        parentImages.Pop();
                }
            }
        }

        public static string GetXamlFromWmfOnClipboard(bool cleanUpNamespaces)
        {
            string xamlCode = string.Empty;
            DevExpress.XamlTools.ReaderWmf reader = new DevExpress.XamlTools.ReaderWmf();
            try
            {
                BrushCache.Clear();
                var canvas = reader.GetFromClipboard();
                if (canvas != null)
                {
                    ConvertImages(reader.CreatedImages);
                    StringBuilder xaml = new StringBuilder();
                    // Indented formatting puts elements on separate lines, which the line-based
                    // edits below depend on.
                    XmlTextWriter xmltw = new XmlTextWriter(new StringWriter(xaml)) { Formatting = Formatting.Indented };
                    XamlWriter.Save(canvas, xmltw);
                    xmltw.Close();
                    // RemoveEmptyEntries drops blank lines, and they are not restored when the
                    // lines are joined again.
                    string[] allLines = xaml.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    if (cleanUpNamespaces)
                        CleanUpNamespaces(allLines);
                    // The image fix-up runs only when the reader created images.
                    if (reader.CreatedImages != null && reader.CreatedImages.Count > 0)
                        FixupImageReferences(allLines);
                    xaml.Clear();
                    foreach (string line in allLines)
                        xaml.AppendLine(line);
                    xamlCode = xaml.ToString();
                }
            }
            catch { }
            return xamlCode;
        }
    }
}
