/*
 * Turns an enhanced metafile on the clipboard into markup for pasting. ReaderWmf reads the
 * clipboard into a WPF element tree. Any images it created are saved as PNG files beside the
 * active project and added to it, and each image is renamed so its file can be referenced. The
 * tree is then written as SVG through SvgConverter, or as indented XAML that is fixed up line by
 * line. Both public conversions catch every exception and return an empty string on failure or
 * when nothing was read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;

namespace DevExpress.CodeRush.XamlPaste.Service
{
    class XamlPaste
    {
        static void CleanUpNamespaces(string[] allLines)
        {
            // Only the first line, the root tag, is edited. The default WPF and x namespace
            // declarations and Stretch="Uniform" are removed there, and the same text on other
            // lines is left alone.
            string topLine = allLines[0];
            topLine = topLine.Replace(" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"", "");
            topLine = topLine.Replace(" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"", "");
            topLine = topLine.Replace(" Stretch=\"Uniform\"", "");
            allLines[0] = topLine;
        }
        static string SaveImage(Image image, string path)
        {
            string result;
            // Only BitmapImage sources are saved; any other source returns null.
            System.Windows.Media.Imaging.BitmapImage bitmap = image.Source as System.Windows.Media.Imaging.BitmapImage;
            if (bitmap == null)
                return null;
            // With no active project the path is empty, so the file is written relative to the
            // current directory of the process.
            string fileName = Path.Combine(path, "ConvertedImage");
            // Picks the lowest index without an existing file, for example ConvertedImage0.png and
            // ConvertedImage1.png present gives ConvertedImage2.png.
            int index = 0;
            while (File.Exists(fileName + index + ".png"))
                index++;
            // Renaming the image lets both writers build ConvertedImages/<Name>.png from the name
            // alone.
            image.Name = "ConvertedImage" + index;
            result = fileName + index + ".png";
            bitmap.BaseUri = new Uri(result, UriKind.RelativeOrAbsolute);
            using (FileStream stream = new FileStream(result, FileMode.Create))
            {
                System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
                encoder.Save(stream);
            }
            return result;
        }
        static void AddFileToActiveProject(IXamlPasteProjectServices services, string imageFileName)
        {
            services.AddFileToActiveProject(imageFileName);
        }
        static void ConvertImage(IXamlPasteProjectServices services, Image image, string path)
        {
            string imageFileName = SaveImage(image, path);
            AddFileToActiveProject(services, imageFileName);
        }
        /// <summary>
        /// Returns ConvertedImages under the project directory and creates it if needed. If
        /// creation throws, the project directory itself is used, and with no active project the
        /// result is empty.
        /// </summary>
        static string GetFolderPath(IXamlPasteProjectServices services)
        {
            string projectFullName = services.GetActiveProjectFullName();
            string path = string.Empty;
            if (projectFullName != null)
            {
                string projectLocation = Path.GetDirectoryName(projectFullName);
                path = Path.Combine(projectLocation, "ConvertedImages");
                if (!Directory.Exists(path))
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        path = projectLocation;
                    }
            }
            return path;
        }
        static void ConvertImages(IXamlPasteProjectServices services, List<Image> images)
        {
            // A null list does nothing, and the folder is resolved only once for all images.
            if (images == null)
                return;
            string path = GetFolderPath(services);
            foreach (Image image in images)
                ConvertImage(services, image, path);
        }
        /// <summary>
        /// Relies on indented XamlWriter output with one tag per line. Each &lt;Image
        /// Name="..."&gt; line pushes its name. A BitmapImage line with a null BaseUri becomes an
        /// ImageSource element pointing at ConvertedImages/&lt;name&gt;.png, with its indentation
        /// kept. Each &lt;/Image&gt; pops, so nested images resolve to the nearest enclosing name.
        /// </summary>
        static void FixupImageReferences(string[] allLines)
        {
            Stack<string> stack = new Stack<string>();
            for (int i = 0; i < allLines.Length; i++)
            {
                string line = allLines[i];

                int imageStart = line.IndexOf("<Image Name=\"");
                int imageEnd = line.IndexOf("</Image>");
                int imageSource = line.IndexOf("<BitmapImage BaseUri=\"{x:Null}\" ");

                if (imageStart >= 0)
                {
                    string rest = line.Substring(imageStart + "<Image Name=\"".Length);
                    int nextQuote = rest.IndexOf("\"");
                    if (nextQuote >= 0)
                    {
                        rest = rest.Substring(0, nextQuote);
                        stack.Push(rest);
                    }
                }
                else if (imageSource >= 0)
                {
                    string beginningOfLine = line.Substring(0, imageSource);
                    if (stack.Count > 0)
                        allLines[i] = beginningOfLine + string.Format("<ImageSource>ConvertedImages/{0}.png</ImageSource>", stack.Peek());
                }
                else if (imageEnd >= 0 && stack.Count > 0)
                    stack.Pop();
            }
        }
        #region Public API
        public static bool ClipboardHasWmf()
        {
            // Checks only for the enhanced metafile clipboard format.
            return System.Windows.Clipboard.ContainsData("EnhancedMetafile");
        }
        public static string GetSvgFromWmfOnClipboard(IXamlPasteProjectServices services)
        {
            string result = string.Empty;
            DevExpress.XamlTools.ReaderWmf reader = new DevExpress.XamlTools.ReaderWmf();
            try
            {
                FrameworkElement element = reader.GetFromClipboard();
                if (element != null)
                {
                    // Images are saved first because that sets their Names, which SvgConverter
                    // uses in image hrefs.
                    ConvertImages(services, reader.CreatedImages);
                    SvgConverter xamlWriter = new SvgConverter();
                    result = xamlWriter.GetFromWpf(element);
                }
            }
            catch { }
            return result;
        }
        public static string GetXamlFromWmfOnClipboard(IXamlPasteProjectServices services, bool cleanUpNamespaces)
        {
            string result = string.Empty;
            DevExpress.XamlTools.ReaderWmf reader = new DevExpress.XamlTools.ReaderWmf();
            try
            {
                FrameworkElement element = reader.GetFromClipboard();
                if (element != null)
                {
                    // Saving images first puts their new Names into the serialized XAML, which
                    // FixupImageReferences reads.
                    ConvertImages(services, reader.CreatedImages);

                    StringBuilder sb = new StringBuilder();
                    StringWriter sw = new StringWriter(sb);
                    XmlTextWriter xw = new XmlTextWriter(sw);
                    xw.Formatting = Formatting.Indented;
                    XamlWriter.Save(element, xw);
                    xw.Close();

                    // Splitting with RemoveEmptyEntries also drops blank lines from the output.
                    string[] allLines = sb.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    if (cleanUpNamespaces)
                        CleanUpNamespaces(allLines);
                    if (reader.CreatedImages != null && reader.CreatedImages.Count > 0)
                        FixupImageReferences(allLines);
                    sb.Clear();
                    foreach (string line in allLines)
                        sb.AppendLine(line);
                    result = sb.ToString();
                }
            }
            catch { }
            return result;
        }
        #endregion
    }
}
