/*
 * Static helpers that find resource dictionaries and resource keys in the parsed source tree of
 * the active project. GetDictionaryFiles reaches the application XAML file through the project's
 * StartupObject property. It collects that file and the given file, plus every merged dictionary
 * they reference by Source, resolving each path with GetSourceFileByName. GetUniqueXKey then
 * gathers every key attribute across those files and picks an unused name. Other helpers map a tag
 * or attribute to the type it names, find the root element's Resources section, and apply a batch
 * of file changes as one compound action.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using EnvDTE;
using Project = EnvDTE.Project;
using Property = EnvDTE.Property;

namespace Refactor_ExtractionsXAML
{
    static class XamlHelper
    {
        /// <summary>
        /// XAML language namespace URI; the prefix a file maps to it qualifies the Key attributes
        /// that the key helpers look for.
        /// </summary>
        public const string STR_XMLnsSchemasMicrosoftWinFX2006Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        public const char CHAR_XamlSeparator = ':';
        public const string STR_XamlSeparator = ":";

        /// <summary>
        /// Returns the first attribute whose name matches exactly, comparing case-sensitively, or
        /// null if there is none or an argument is empty.
        /// </summary>
        static IXmlAttribute GetAttribute(HtmlElement element, string attrName)
        {
            if (element == null || String.IsNullOrEmpty(attrName))
                return null;
            foreach(IXmlAttribute attr in element.Attributes)
            {
                if (attr.Name == attrName)
                    return attr;
            }
            return null;
        }
        /// <summary>
        /// Reads the StartupObject project property through the EnvDTE project model and resolves
        /// that full name in the parsed project. The inner try skips a property that throws on
        /// access instead of abandoning the scan. A missing or empty value gives null.
        /// </summary>
        static IElement GetStartupObject(ProjectElement project)
        {
            if (project == null)
                return null;
            Project dteProj = CodeRush.Solution.FindEnvDTEProject(project.Name);
            if (dteProj == null)
                return null;
            string strObjName = String.Empty;
            try
            {
                foreach (Property objProp in dteProj.Properties)
                {
                    try
                    {
                        if (objProp.Name == "StartupObject")
                        {
                            // The 'as' cast turns a non-string value into null, which the empty
                            // check below treats as no startup object.
                            strObjName = objProp.Value as String;
                            break;
                        }
                    }
                    catch { }
                }
            }
            catch { }
            if (String.IsNullOrEmpty(strObjName))
                return null;
            return project.FindElementByFullName(strObjName);
        }
        /// <summary>
        /// Returns the first file of the startup element whose extension the parser maps to XAML,
        /// so a partial class split over a .xaml file and a code file yields the .xaml one.
        /// </summary>
        static SourceFile GetAppXamlFile(ProjectElement project)
        {
            IElement objStartupElement = GetStartupObject(project);
            if (objStartupElement == null)
                return null;
            foreach (ISourceFile sf in objStartupElement.Files)
            {
                if (ParserLanguage.FromFileExtension(System.IO.Path.GetExtension(sf.Name)) == ParserLanguageID.Xaml)
                    return sf.ToLanguageElement() as SourceFile;
            }
            return null;
        }
        /// <summary>
        /// Lists the file itself when its first child is a ResourceDictionary root, then each
        /// merged dictionary in the file's "ResourceDictionary.MergedDictionaries" child, found by
        /// name. Merged entries without a Source attribute, or whose Source matches no project
        /// file, are skipped. A null file gives an empty list.
        /// </summary>
        static List<SourceFile> GetDictionaryFilesInternal(SourceFile file)
        {
            List<SourceFile> ResultList = new List<SourceFile>();
            if (file == null)
                return ResultList;
            //Add Root Dictionary
            if (file.FirstChild != null && file.FirstChild.Name == "ResourceDictionary")
                ResultList.Add(file);
            //Add Merged
            HtmlElement element = file.FindChildByName("ResourceDictionary.MergedDictionaries") as HtmlElement;
            // Without a merged-dictionaries section only the root dictionary, if any, is returned.
            if (element == null || element.Nodes == null || element.NodeCount == 0)
                return ResultList;
            foreach (object obj in element.Nodes)
            {
                HtmlElement el = obj as HtmlElement;
                if (el == null || el.Name != "ResourceDictionary")
                    continue;
                IXmlAttribute attr = GetAttribute(el, "Source");
                if (attr == null)
                    continue;
                SourceFile sf = GetSourceFileByName(attr.Value);
                if (sf != null)
                    ResultList.Add(sf);
            }
            return ResultList;

        }
        /// <summary>
        /// Puts the application file's dictionaries first, then those of the given file, keeping
        /// the first occurrence of a file both lists contain. A null file gives null rather than an
        /// empty array. A missing application file adds nothing, because the internal helper
        /// returns an empty list for null.
        /// </summary>
        public static SourceFile[] GetDictionaryFiles(SourceFile file)
        {
            if (file == null)
                return null;
            List<SourceFile> ResultList = new List<SourceFile>();
            //App
            SourceFile appFile = GetAppXamlFile(file.Project as ProjectElement);
            foreach (SourceFile sf in GetDictionaryFilesInternal(appFile))
            {
                if (!ResultList.Contains(sf))
                    ResultList.Add(sf);
            }
            foreach (SourceFile sf in GetDictionaryFilesInternal(file))
            {
                if (!ResultList.Contains(sf))
                    ResultList.Add(sf);
            }
            return ResultList.ToArray();
        }
        /// <summary>
        /// A rooted path is returned unchanged. A relative path is joined to the active project's
        /// folder after converting '/' to the platform separator, so "Themes/Brushes.xaml" in
        /// project "C:\P\P.csproj" becomes "C:\P\Themes\Brushes.xaml". With no active project the
        /// name is returned as given.
        /// </summary>
        public static string GetFullFileName(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                return String.Empty;
            if (!String.IsNullOrEmpty(System.IO.Path.GetPathRoot(fileName)))
                return fileName;
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return fileName;
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(project.FullName), fileName.Replace('/', System.IO.Path.DirectorySeparatorChar));
        }
        /// <summary>
        /// Expands the name to a full path, then scans every file of the active project for the
        /// first match; null if nothing matches or there is no active project.
        /// </summary>
        public static SourceFile GetSourceFileByName(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                return null;
            fileName = GetFullFileName(fileName);
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return null;
            NodeList nodes = project.AllFiles;
            if (nodes == null)
                return null;
            foreach (SourceFile sourceFile in nodes)
            {
                // Case-insensitive string match against the full file name.
                if (String.Equals(sourceFile.Name, fileName, StringComparison.OrdinalIgnoreCase))
                    return sourceFile;
            }
            return null;
        }

        /// <summary>
        /// Returns the prefix declared for a namespace URI, reading the part after the colon of the
        /// first attribute whose value equals that URI. For example, xmlns:x with this URI gives
        /// "x". A default declaration with no prefix, or no declaration at all, gives an empty
        /// string.
        /// </summary>
        public static string GetXmlnsQualifier(SourceFile file, string xmlNamespace)
        {
            if (file == null || String.IsNullOrEmpty(xmlNamespace))
                return String.Empty;
            foreach (HtmlAttribute attr in new DevExpress.CodeRush.StructuralParser.ElementEnumerable(file, LanguageElementType.HtmlAttribute, true))
            {
                if (attr.Value == xmlNamespace)
                {
                    string[] arr = attr.Name.Split(CHAR_XamlSeparator);
                    if (arr == null || arr.Length < 2)
                        return String.Empty;
                    return arr[1];
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Joins a prefix and a local name, so ("Key", "x") gives "x:Key". Without a prefix the
        /// bare name is returned.
        /// </summary>
        public static string GetQualifiedName(string name, string qualifier)
        {
            if (String.IsNullOrEmpty(name))
                return String.Empty;
            if (String.IsNullOrEmpty(qualifier))
                return name;
            return qualifier + STR_XamlSeparator + name;
        }
        /// <summary>
        /// Exact, case-sensitive name comparison; an empty prefix never matches, so unqualified Key
        /// attributes are not counted.
        /// </summary>
        public static bool AttributeIsKey(HtmlAttribute attr, string qualifier)
        {
            if (attr == null || String.IsNullOrEmpty(qualifier))
                return false;
            return attr.Name == GetQualifiedName("Key", qualifier);
        }

        /// <summary>
        /// Values of every key attribute in the file. The list is empty when the file declares no
        /// prefix for the XAML language namespace.
        /// </summary>
        public static ArrayList GetAllXKeys(SourceFile file)
        {
            ArrayList ResultList = new ArrayList();
            if (file == null)
                return ResultList;
            string qualifier = GetXmlnsQualifier(file, STR_XMLnsSchemasMicrosoftWinFX2006Xaml);
            if (String.IsNullOrEmpty(qualifier))
                return ResultList;
            foreach (HtmlAttribute attr in new DevExpress.CodeRush.StructuralParser.ElementEnumerable(file, LanguageElementType.HtmlAttribute, true))
            {
                if (AttributeIsKey(attr, qualifier))
                    ResultList.Add(attr.Value);
            }
            return ResultList;
        }
        /// <summary>
        /// Checks only the element's own attributes, using the prefix declared in its file; an
        /// empty string means no key.
        /// </summary>
        public static string GetElementKey(HtmlElement element)
        {
            if (element == null)
                return String.Empty;
            string qualifier = GetXmlnsQualifier(element.FileNode, STR_XMLnsSchemasMicrosoftWinFX2006Xaml);
            if (String.IsNullOrEmpty(qualifier))
                return string.Empty;
            foreach (HtmlAttribute attr in element.Attributes)
            {
                if (AttributeIsKey(attr, qualifier))
                    return attr.Value;
            }
            return String.Empty;
        }
        /// <summary>
        /// The candidate is checked against keys from the file itself and from every dictionary
        /// GetDictionaryFiles reports. The file can appear in that list too; the repeated keys only
        /// duplicate entries.
        /// </summary>
        public static string GetUniqueXKey(string key, SourceFile file)
        {
            if (String.IsNullOrEmpty(key) || file == null )
                return String.Empty;
            ArrayList AllKeys = GetAllXKeys(file);
            SourceFile[] files = GetDictionaryFiles(file);
            if (files != null && files.Length > 0)
            {
                foreach (SourceFile sf in files)
                {
                    AllKeys.AddRange(GetAllXKeys(sf));
                }
            }
            AllKeys.Sort();
            int uniqueIndex = 0;
            while (AllKeys.Contains(uniqueIndex == 0 ? key : key + uniqueIndex.ToString()))
            {
                // Index 0 waits for the bare key, and index n waits for key + n. With
                // "Brush", "Brush1", "Brush2", the counter reaches 3 and the
                // result is "Brush3". If "Brush" is absent, it is returned as is.
                ++uniqueIndex;

            }
            // A zero counter means the bare key was free, so no suffix is appended.
            if (uniqueIndex == 0)
                return key;
            else
                return String.Format("{0}{1}", key, uniqueIndex);
        }
        #region Resource Dictionaries
        /// <summary>
        /// The string overloads resolve the path through GetSourceFileByName first and return null
        /// when no project file matches.
        /// </summary>
        public static HtmlElement GetResourceDictionary(string file)
        {
            return GetResourceDictionary(GetSourceFileByName(file));
        }
        /// <summary>
        /// Looks for a ResourceDictionary child inside the root element's Resources section. A
        /// missing file, root element or section gives null.
        /// </summary>
        public static HtmlElement GetResourceDictionary(SourceFile file)
        {
            if (file == null)
                return null;
            HtmlElement objResourcesElement = GetClassResourcesElement(file);
            if (objResourcesElement == null)
                return null;
            return objResourcesElement.FindChildByName("ResourceDictionary") as HtmlElement;
        }
        public static HtmlElement GetClassResourcesElement(string file)
        {
            return GetClassResourcesElement(GetSourceFileByName(file));
        }
        public static HtmlElement GetClassResourcesElement(SourceFile file)
        {
            if (file == null)
                return null;
            HtmlElement classElement = GetClassElement(file);
            if (classElement == null)
                return null;
            // The property-element name is built from the root tag, so a root "Window" is searched
            // for "Window.Resources".
            return classElement.FindChildByName(String.Format("{0}.Resources", classElement.Name)) as HtmlElement;
        }
        #endregion Resource Dictionaries

        public static HtmlElement GetClassElement(string file)
        {
            return GetClassElement(GetSourceFileByName(file));
        }
        /// <summary>
        /// Treats the file's first node as the root element. A file with no nodes, or whose first
        /// node is not an HtmlElement, gives null.
        /// </summary>
        public static HtmlElement GetClassElement(SourceFile file)
        {
            if (file == null || file.Nodes == null || file.NodeCount == 0)
                return null;
            return file.Nodes[0] as HtmlElement;
        }
        /// <summary>
        /// A prefixed tag is handed to GetTypeForQualifiedTag. An unprefixed tag is tried as
        /// "ns.Tag" for each namespace in scope at the element's end, returning the first type that
        /// resolves, or null if none does.
        /// </summary>
        public static ITypeElement GetTypeForTag(HtmlElement element)
        {
            if (element == null)
                return null;
            if (element.Name.Contains(STR_XamlSeparator))
                return GetTypeForQualifiedTag(element);
            IEnumerable<string> list = NamespaceHelper.GetNameSpacesBeforePoint(element.FileNode, element.Range.End);
            ITypeElement type = null;
            foreach (string ns in list)
            {
                string fullName = ns + "." + element.Name;
                type = ParserServices.SourceTreeResolver.ResolveType(element, fullName) as ITypeElement;
                if (type != null)
                    return type;
            }
            return type;
        }
        /// <summary>
        /// Splits "prefix:Type" and finds the matching xmlns:prefix declaration. For a value like
        /// "clr-namespace:My.Controls;assembly=Lib", it keeps the text before ';' and after the
        /// first ':' to form "My.Controls". It then appends the type name to give
        /// "My.Controls.Type" and resolves that. Without a matching declaration the result is null.
        /// </summary>
        public static ITypeElement GetTypeForQualifiedTag(HtmlElement element)
        {
            if (element == null || !element.Name.Contains(STR_XamlSeparator))
                return null;
            //valid element = "qualifier:type"
            string[] arr = element.Name.Split(CHAR_XamlSeparator);
            //get qualifier
            string qualifier = arr[0];
            //get typeName
            string typeName = arr[1];
            //Resolve Namespace by file
            SourceFile file = element.FileNode;
            if (String.IsNullOrEmpty(qualifier) || String.IsNullOrEmpty(typeName) || file == null)
                return null;
            string nameSpace = String.Empty;
            foreach (HtmlAttribute attr in new DevExpress.CodeRush.StructuralParser.ElementEnumerable(file, LanguageElementType.HtmlAttribute, true))
            {
                if (attr.Name != "xmlns" + STR_XamlSeparator + qualifier)
                    continue;
                nameSpace = attr.Value.Split(';')[0].Split(':')[1];
                nameSpace += "." + typeName;
                break;
            }
            if (String.IsNullOrEmpty(nameSpace))
                return null;
            return ParserServices.SourceTreeResolver.ResolveType(element, nameSpace) as ITypeElement;
        }

        /// <summary>
        /// Resolves the element the attribute refers to and takes its declaration's type. A
        /// dependency member's type is tried first, then a property's type. A declared type of
        /// System.Object is reported as System.String.
        /// </summary>
        public static ITypeElement GetTypeForAttribute(HtmlAttribute attr)
        {
            IElement objElement = XamlResolvingHelper.FindXamlElement(attr);
            if (objElement == null)
                return null;
            ITypeElement objClass = null;
            IElement objTypeParser = objElement.GetDeclaration();

            IDependencyMember member = objTypeParser as IDependencyMember;
            if (member != null && member.MemberType != null)
                objClass = member.MemberType.GetDeclaration() as ITypeElement;
            if (objClass == null)
            {
                IPropertyElement propElement = objTypeParser as IPropertyElement;
                if (propElement != null && propElement.Type != null)
                    objClass = propElement.Type.GetDeclaration() as ITypeElement;
            }
            if (objClass == null)
                return null;
            if (objClass.FullName == "System.Object")//string by Default
                return ParserServices.SourceTreeResolver.ResolveType(attr, "System.String") as ITypeElement;
            return objClass;
        }

        /// <summary>
        /// Opens a multi-file compound action and a linked-identifier group before applying the
        /// changes. The finally block closes both even when ApplyChanges throws. An exception is
        /// sent to the diagnostics log and not rethrown. A null change set or empty display name
        /// does nothing.
        /// </summary>
        public static void ApplyChanges(DevExpress.CodeRush.Core.Replacement.FileChangeCollection changes, string displayName)
        {
            if (changes == null || String.IsNullOrEmpty(displayName))
                return;
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction AtomicAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(displayName, true);
            DevExpress.CodeRush.Core.IMultiLidContainerGroup objMultiLID = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                CodeRush.File.ApplyChanges(changes, true, true);
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(ex);
            }
            finally
            {
                if (objMultiLID != null)
                    objMultiLID.Close();
                if (AtomicAction != null)
                    AtomicAction.Close();
            }
        }

    }

}
