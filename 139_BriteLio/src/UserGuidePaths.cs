/*
 * Builds documentation paths under the CodeRush install path, in the layout install path, then
 * "Documentation", then product folder, then file. The product overloads funnel down: a
 * ZenmeRixProduct supplies its ProductDocumentation string, which is combined under the root
 * folder. Bare file names are resolved by checking each registered product's folder in turn. The
 * class also handles file URIs, tilde-prefixed names and a fixed temp file.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace BriteLio
{
	public class UserGuidePaths
	{
		private UserGuidePaths()
		{
		}
    private const string STR_Documentation = "Documentation";
    private const string STR_ClassdocXslt = "classdoc.xslt";
    private const string STR_XmlExtension = ".xml";
    private const string STR_TempFile = "----TEMP----.HTM";
    private const string STR_Tilde = "~";
    private const string STR_NotCTilde = "!C~";
    private const string STR_NotLTilde = "!L~";
    private const string STR_NotTilde = "!~";
		public static string GetDocumentationPath(string folder)
		{
			// For example, install path "C:\CR" with folder "Documentation" gives
			// "C:\CR\Documentation".
			string docRoot = CodeRush.Options.Paths.InstallPath;
			return Path.Combine(docRoot, folder);
		}
		public static string GetProductDocumentationFile(ZenmeRixProduct product)
		{
			return GetProductDocumentationFile(STR_Documentation, product);
		}
		/// <summary>
		/// A null product gives an empty string; otherwise the result is the product folder plus
		/// "&lt;Name&gt;.xml".
		/// </summary>
		public static string GetProductDocumentationFile(string rootFolder, ZenmeRixProduct product)
		{
			if (product == null)
				return string.Empty;
			string docFolder = GetProductDocumentationFolder(rootFolder, product);
			string docFileName = GetDocumentationFileName(product);
			return Path.Combine(docFolder, docFileName);
		}
    public static string GetProductDocumentationFolder(ZenmeRixProduct product)
		{
			return GetProductDocumentationFolder(STR_Documentation, product);
		}
		public static string GetProductDocumentationFolder(string rootFolder, ZenmeRixProduct product)
    {
			if (product == null)
				return string.Empty;
			// The folder comes from ProductDocumentation, while the file name in
			// GetDocumentationFileName comes from Name.
			return GetProductDocumentationFolder(rootFolder, product.ProductDocumentation);
		}
		public static string GetProductDocumentationFolder(string product)
		{
			return GetProductDocumentationFolder(STR_Documentation, product);
		}
		public static string GetProductDocumentationFolder(string rootFolder, string product)
    { 
			string docFolder = GetDocumentationPath(rootFolder);
			return Path.Combine(docFolder, product);
		}
		/// <summary>
		/// Has no null check; the two-argument GetProductDocumentationFile checks for null before
		/// calling it.
		/// </summary>
		public  static string GetDocumentationFileName(ZenmeRixProduct product)
		{
			return String.Format("{0}{1}", product.Name, STR_XmlExtension);
		}
		/// <summary>
		/// Returns null for a null product, the full path when the file exists, and an empty string
		/// otherwise.
		/// </summary>
		public static string FindFileByProduct(ZenmeRixProduct product, string fileName)
		{
			if (product == null)
				return null;
			string productPath = GetProductDocumentationFolder(product);
			string filePath = Path.Combine(productPath, fileName);
			if (File.Exists(filePath))
				return filePath;
			return string.Empty;
		}
		/// <summary>
		/// The first product, in ProductManager.Products order, whose folder holds the file wins.
		/// The result is empty when none does.
		/// </summary>
		public static string RootedPath(string fileName)
		{
			foreach (ZenmeRixProduct product in ProductManager.Products)
			{
				string result = FindFileByProduct(product, fileName);
				if (result != null && result.Length > 0)
					return result;
			}
			return string.Empty;
		}
		/// <summary>
		/// True when the path contains any of the three markers. The path must not be null.
		/// </summary>
		public static bool IsPathWithInternal(string path)
		{
      bool result = ((path.IndexOf(STR_NotTilde) > -1) || (path.IndexOf(STR_NotLTilde) > -1) || (path.IndexOf(STR_NotCTilde) > -1));
      return result;
		}
		public static bool IsUriFilePath(string path)
		{
			if (path == null || path.Length == 0)
				return false;
			else
				return path.StartsWith("file://");
		}
		public static string CompleteMediaPath(string path)
		{
			if (path == null || path.Length == 0)
				return string.Empty;
			// Convert uri path to local path
			string result = path;
			if (IsUriFilePath(result))
			{
				Uri uri = new Uri(path);
				result = uri.LocalPath;
			}
			if (File.Exists (result))
				return result;
			string fileName =  RootedPath(result);
			if (fileName == null || fileName.Length == 0)
			  return result;
			return fileName;
		}
		public static string ExtractFileName(string path)
		{
      // Keeps the text after the last tilde, so "abc~def.htm" gives "def.htm"; a name without a
      // tilde is returned whole.
      int pos = path.LastIndexOf(STR_Tilde);
      if (pos > -1)
        return path.Substring (pos + 1);
			else
				return path;
		}
		public static string RootedHtmlPath (string file)
		{
			string fileName = UserGuidePaths.ExtractFileName(file);
			return RootedPath(fileName);
		}
		public static string GetTempFilePath()
		{
			string tempDir = Path.GetTempPath();
			// The file name is fixed, so every call returns the same path.
			return Path.Combine(tempDir, STR_TempFile);
		}
    public static string DocumentationPath
    {
      get{return GetDocumentationPath(STR_Documentation);}
    }
		public static string ZenmeRixPath
    {
			// Nested under DocumentationPath, and XslTransformFilePath below points to
			// classdoc.xslt inside it.
			get{return Path.Combine(DocumentationPath, "ZenmeRix");}
    }
		public static string XslTransformFilePath
		{
			get{return Path.Combine(ZenmeRixPath, STR_ClassdocXslt);}
  	}
	}
}
