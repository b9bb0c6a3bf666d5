/*
 * Provides a CodeRush search provider that finds the places that name an ASP.NET web service
 * class, for navigation and renaming. Its availability check accepts the caret on the name of a
 * class derived from System.Web.Services.WebService, on the Class value of a WebService directive
 * in an .asmx file, or on a class reference in an .aspx or Razor page that resolves through a
 * ServiceReference. The search then pairs the class in its code-behind file with the directive in
 * the .asmx file, linking the two through Visual Studio project items. When the class carries
 * ScriptServiceAttribute, it also scans the project's .aspx and Razor pages that point at the
 * .asmx and collects matching class references inside their script blocks.
 */
using System.ComponentModel;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Project = EnvDTE.Project;

namespace ObreRio.Searchers
{
    /// <summary>
    /// Hosts the designer-created SearchProvider whose two events drive all the work; the other
    /// members are private helpers reached from those handlers, and the only fields are constants
    /// and the two designer fields.
    /// </summary>
    public class ASPSearcherPlugin : StandardPlugIn
    {
        /// <summary>
        /// Full type names compared with resolved base types and attribute types; both comparisons
        /// are exact and case-sensitive.
        /// </summary>
        private const string STR_SystemWebServicesWebService = "System.Web.Services.WebService";
        private const string STR_SystemWebScriptServicesScriptService = "System.Web.Script.Services.ScriptServiceAttribute";
        /// <summary>
        /// The directive name and the directive attribute that holds the service class name in an
        /// .asmx file.
        /// </summary>
        private const string STR_WebService = "WebService";
        private const string STR_Class = "Class";
        /// <summary>
        /// Server control tag names, matched ignoring case by SearchTags in page markup.
        /// </summary>
        private const string STR_aspScriptManager = "asp:ScriptManager";
        private const string STR_aspServiceReference = "asp:ServiceReference";
        /// <summary>
        /// HTML tag name of script blocks, used both for the Razor src lookup and for collecting
        /// class references.
        /// </summary>
        private const string STR_script = "script";
        /// <summary>
        /// Proxy suffixes stripped from a ServiceReference Path or a script src after slashes
        /// become backslashes, so Orders.asmx/js and Orders.asmx/jsdebug both resolve to
        /// Orders.asmx.
        /// </summary>
        private const string STR_js = "\\js";
        private const string STR_jsdebug = "\\jsdebug";
        /// <summary>
        /// Application-root prefix, after slash conversion, that is resolved against the project
        /// file's folder.
        /// </summary>
        private const string STR_tilda = "~\\";

        #region InitializePlugIn

        /// <summary>
        /// Only defers to the base class; the provider and its event handlers are set up in
        /// InitializeComponent.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #endregion

        /// <summary>
        /// True only when the file exists in the model and its path ends in .asmx;
        /// Path.GetExtension keeps the dot and the comparison is case-sensitive, so Service.ASMX
        /// gives false.
        /// </summary>
        private bool IsAsmxFile(SourceFile fileNode)
        {
            if (fileNode == null)
                return false;
            string filePath = fileNode.FilePath;
            if (string.IsNullOrEmpty(filePath))
                return false;
            string ext = Path.GetExtension(filePath);
            return ext == ".asmx";
        }

        /// <summary>
        /// A project that is not a ProjectElement counts as not being a web application.
        /// </summary>
        private bool IsWebApplication(IProjectElement project)
        {
            ProjectElement prjElement = project as ProjectElement;
            return (prjElement != null) && prjElement.IsWebApplication;
        }

        /// <summary>
        /// Resolves the class's base types through the parser's source tree resolver and succeeds
        /// when any of them has the exact full name System.Web.Services.WebService. A null argument
        /// passes the cast unchanged and gives false, and WebServiceReferenceIsActive relies on
        /// this when its lookup finds no class.
        /// </summary>
        private bool IsWebServiceClass(LanguageElement activeElement)
        {
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            Class activeClass = (Class)activeElement;
            if (activeClass == null)
                return false;
            ITypeElement[] baseTypes = activeClass.GetBaseTypes(resolver);
            if (baseTypes == null || baseTypes.Length == 0)
                return false;
            foreach (ITypeElement baseType in baseTypes)
                if (baseType.FullName == STR_SystemWebServicesWebService)
                    return true;
            return false;
        }

        /// <summary>
        /// Walks up to the enclosing HTML directive and accepts it only when it is an AspDirective
        /// named exactly WebService; otherwise the out value stays null.
        /// </summary>
        private bool IsWebServiceDirective(LanguageElement activeElement, out AspDirective webServiceDirective)
        {
            webServiceDirective = null;
            AspDirective directive = activeElement.GetParent(LanguageElementType.HtmlDirective) as AspDirective;
            if (directive == null)
                return false;
            if (directive.Name != STR_WebService)
                return false;
            webServiceDirective = directive;
            return true;
        }

        /// <summary>
        /// Decides which of three caret cases applies; the first branch whose element kind matches
        /// returns without trying the others.
        /// </summary>
        private bool IsWebServiceActive(LanguageElement activeElement, SourcePoint caret, out AspDirective webServiceDirective, out Class webServiceClass)
        {
            webServiceDirective = null;
            webServiceClass = null;
            // Case one: the caret must lie on the class name itself, not anywhere in the class
            // body, and the class must derive from WebService.
            if (activeElement.ElementType == LanguageElementType.Class)
            {
                if (!activeElement.NameRange.Contains(caret))
                    return false;
                if (!IsWebServiceClass(activeElement))
                    return false;
                webServiceClass = (Class)activeElement;
                return true;
            }
            // Case two: inside an .asmx WebService directive the active element is either the
            // attribute or something within it, and only the value of the Class attribute counts.
            // webServiceDirective is already set at this point, even when the caret test below
            // fails.
            if (IsAsmxFile(activeElement.FileNode) && IsWebServiceDirective(activeElement, out webServiceDirective))
            {
                HtmlAttribute classNameAttribute = activeElement is HtmlAttribute ? (HtmlAttribute)activeElement : activeElement.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
                if (classNameAttribute == null)
                    return false;
                if (classNameAttribute.Name != STR_Class)
                    return false;
                return classNameAttribute.ValueRange.Contains(caret);
            }
            SourceFile sourceFile = activeElement.FileNode;
            if (sourceFile == null)
                return false;
            // Case three: a class reference in an .aspx or Razor page, resolved through the
            // ServiceReference controls of its enclosing form.
            if (activeElement.ElementType == LanguageElementType.ClassReference)
                if (SourceModelUtils.IsAspxFile(sourceFile) || SourceModelUtils.IsRazorFile(sourceFile))
                    if (WebServiceReferenceIsActive(activeElement, out webServiceClass))
                        return true;
            return false;
        }

        /// <summary>
        /// Resolves a class reference in page markup to its service class. It finds the enclosing
        /// form, reads the Path of each asp:ServiceReference in it and maps that to a project file.
        /// When that file is an .asmx, it looks in the single code-behind file for an element with
        /// the reference's name that derives from WebService. For example, Path="~/Orders.asmx/js"
        /// leads to Orders.asmx in the project folder, then to its code-behind, where an element
        /// named like the reference is sought.
        /// </summary>
        private bool WebServiceReferenceIsActive(LanguageElement activeElement, out Class webServiceClass)
        {
            webServiceClass = null;
            IProjectElement project = activeElement.Project;
            if (project == null || activeElement.FileNode == null)
                return false;
            // A reference that is not inside a form element gives false, because only
            // ServiceReference tags within that form are searched.
            LanguageElement invocationArea = GetParentFormDefinition(activeElement);
            if (invocationArea == null)
                return false;
            IEnumerable<LanguageElement> serviceReferences = SearchTags(invocationArea, LanguageElementType.ServerControl, STR_aspServiceReference);
            foreach (LanguageElement serviceReference in serviceReferences)
            {
                ServerControlElement serverElement = serviceReference as ServerControlElement;
                XmlAttribute pathAttribute = serverElement != null ? serverElement.GetAttribute("Path", true) as XmlAttribute : null;
                if (pathAttribute != null)
                {
                    string filePath = GetFilePathFromAttributeValue(pathAttribute.Value, activeElement.FileNode);
                    SourceFile fileNode = project.FindDiskFile(filePath) as SourceFile;
                    if (IsAsmxFile(fileNode))
                    {
                        SourceFile dependentUpon = GetCodeBehind(fileNode);
                        if (dependentUpon != null)
                        {
                            IElement webServiceElement = ((LanguageElement)dependentUpon).FindChildByName(activeElement.Name);
                            webServiceClass = webServiceElement as Class;
                            if (IsWebServiceClass(webServiceClass))
                                return true;
                        }
                    }
                }
            }
            // Cleared because the loop may have assigned a candidate before the WebService check
            // rejected it.
            webServiceClass = null;
            return false;
        }

        /// <summary>
        /// Backs the availability check. It needs a file, a web application project and one of the
        /// caret cases from IsWebServiceActive. Each successful case sets one of the two out
        /// values, so the final test confirms which end was found.
        /// </summary>
        private bool WebServiceSearcherIsAvailable(LanguageElement activeElement, SourcePoint caret)
        {
            if (activeElement == null || activeElement.FileNode == null || activeElement.Project == null)
                return false;
            if (!IsWebApplication(activeElement.Project))
                return false;
            AspDirective aspDirective;
            Class webServiceClass;
            if (!IsWebServiceActive(activeElement, caret, out aspDirective, out webServiceClass))
                return false;
            return (aspDirective != null) || (webServiceClass != null);
        }

        /// <summary>
        /// Maps a code-behind file to the file it is nested under. It finds the matching EnvDTE
        /// project and project item and reads the item's DependentUpon property, which leads from
        /// the service class file to its .asmx.
        /// </summary>
        private SourceFile GetDependentUpon(SourceFile fileNode)
        {
            ProjectElement prjElement = fileNode.Project as ProjectElement;
            if (prjElement == null)
                return null;
            Project prj = CodeRush.Solution.FindEnvDTEProject(prjElement.Name);
            if (prj == null)
                return null;
            ProjectItem pi = CodeRush.Solution.FindProjectItemByPath(prj, fileNode.FilePath);
            string dependentUpon = EnvDTEUtils.GetDependentUpon(pi);
            if (string.IsNullOrEmpty(dependentUpon))
                return null;
            return prjElement.FindDiskFile(dependentUpon);
        }

        /// <summary>
        /// The reverse of GetDependentUpon: it takes the .asmx project item and proceeds only when
        /// exactly one item is nested under it, treating that item as the code-behind. EnvDTE
        /// collections are indexed from 1, so Item(1) is the single child.
        /// </summary>
        private SourceFile GetCodeBehind(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;
            ProjectElement prjElement = fileNode.Project as ProjectElement;
            if (prjElement == null)
                return null;
            Project prj = CodeRush.Solution.FindEnvDTEProject(prjElement.Name);
            if (prj == null)
                return null;
            ProjectItem pi = CodeRush.Solution.FindProjectItemByPath(prj, fileNode.FilePath);
            if (pi.ProjectItems == null || pi.ProjectItems.Count != 1)
                return null;
            ProjectItem codeBehind = pi.ProjectItems.Item(1);
            if (codeBehind == null)
                return null;
            string fullPath = EnvDTEUtils.GetFullPathProperty(codeBehind.Properties);
            if (string.IsNullOrEmpty(fullPath))
                return null;
            return prjElement.FindDiskFile(fullPath);
        }

        /// <summary>
        /// Returns the first entry of the file's Nodes whose directive name equals the given name;
        /// a file that is not an .asmx gives null.
        /// </summary>
        private AspDirective GetAspDirective(SourceFile fileNode, string directiveName)
        {
            if (fileNode == null || !IsAsmxFile(fileNode))
                return null;
            foreach (AspDirective webServiceDirective in fileNode.Nodes)
                if (webServiceDirective != null)
                    if (webServiceDirective.Name == directiveName)
                        return webServiceDirective;
            return null;
        }

        /// <summary>
        /// Computes the range of the class name inside the directive's Class value. With an empty
        /// name it takes the text after the last dot and writes it back through the ref parameter:
        /// for Shop.Services.Orders, LastIndexOf(".") is 13, so the start is 14 and the name is
        /// Orders. A value with no dot gives start 0, the whole value. With a given name, it uses
        /// the name's last occurrence instead, and a name that is not found gives
        /// SourceRange.Empty. The range runs from that offset to the end of the value.
        /// </summary>
        private SourceRange GetWebServiceNameRange(AspDirective webServiceDirective, ref string webServiceClassName)
        {
            HtmlAttribute classNameAttr = webServiceDirective.GetAttribute(STR_Class, true) as HtmlAttribute;
            string directiveClass = classNameAttr.Value;
            SourceRange webServiceClassNameRange = classNameAttr.ValueRange;
            int startName = -1;
            if (string.IsNullOrEmpty(webServiceClassName))
            {
                startName = directiveClass.LastIndexOf(".") + 1;
                webServiceClassName = directiveClass.Substring(startName);
            }
            else
            {
                startName = directiveClass.LastIndexOf(webServiceClassName);
            }
            if (startName < 0)
                return SourceRange.Empty;
            return new SourceRange(new SourcePoint(webServiceClassNameRange.Start.Line, webServiceClassNameRange.Start.Offset + startName), webServiceClassNameRange.End);
        }

        /// <summary>
        /// Used when the search starts from the class. It adds the class name range, then finds the
        /// .asmx the class file is nested under. If that file has a WebService directive, it adds
        /// the range of the class's simple name inside the Class value. The directive is passed
        /// back so the script search can use the .asmx path.
        /// </summary>
        private void AddRangeFromWebServiceClass(Class webServiceClass, FileSourceRangeCollection ranges, out AspDirective webServiceDirective)
        {
            webServiceDirective = null;
            SourceFile fileNode = ((LanguageElement)webServiceClass).FileNode;
            if (fileNode == null)
                return;
            ranges.Add(new FileSourceRange(fileNode, webServiceClass.NameRange));
            SourceFile dependentUpon = GetDependentUpon(fileNode);
            if (dependentUpon == null)
                return;
            webServiceDirective = GetAspDirective(dependentUpon, STR_WebService);
            if (webServiceDirective == null)
                return;
            string name = webServiceClass.Name;
            SourceRange nameRange = GetWebServiceNameRange(webServiceDirective, ref name);
            ranges.Add(new FileSourceRange(dependentUpon, nameRange));
        }

        /// <summary>
        /// Matches by element type and exact name among the elements that enumerating the file
        /// yields. A null file gives null, which happens when GetCodeBehind finds no code-behind.
        /// </summary>
        private Class GetClassElement(SourceFile fileNode, string name)
        {
            if (fileNode == null)
                return null;
            foreach (LanguageElement element in fileNode)
                if (element != null)
                    if (element.ElementType == LanguageElementType.Class && element.Name == name)
                        return element as Class;
            return null;
        }

        /// <summary>
        /// Used when the search starts from the directive. The empty name makes
        /// GetWebServiceNameRange derive the simple name from the Class value, and that name is
        /// then looked up in the code-behind file. When no class is found, only the directive range
        /// is added and the out value stays null, which skips the script search.
        /// </summary>
        private void AddRangeFromWebServiceDirective(AspDirective webServiceDirective, FileSourceRangeCollection ranges, out Class webServiceClass)
        {
            webServiceClass = null;
            SourceFile fileNode = webServiceDirective.FileNode;
            if (fileNode == null)
                return;
            string name = string.Empty;
            SourceRange nameRange = GetWebServiceNameRange(webServiceDirective, ref name);
            ranges.Add(new FileSourceRange(fileNode, nameRange));
            SourceFile dependentUpon = GetCodeBehind(fileNode);
            webServiceClass = GetClassElement(dependentUpon, name);
            if (webServiceClass != null)
                ranges.Add(new FileSourceRange(dependentUpon, webServiceClass.NameRange));
        }

        /// <summary>
        /// True when any attribute on the class has a resolved declaration whose full name is
        /// System.Web.Script.Services.ScriptServiceAttribute; attributes that do not resolve to a
        /// type are skipped.
        /// </summary>
        private bool AllowToBeCalledFromScripts(Class webServiceClass)
        {
            if (webServiceClass == null)
                return false;
            if (webServiceClass.AttributeCount > 0)
                foreach (DevExpress.CodeRush.StructuralParser.Attribute attribute in webServiceClass.Attributes)
                {
                    ITypeElement attributeType = attribute.GetDeclaration(false) as ITypeElement;
                    if (attributeType != null)
                        if (attributeType.FullName == STR_SystemWebScriptServicesScriptService)
                            return true;
                }
            return false;
        }

        /// <summary>
        /// Backs the search. It returns null when nothing applies; otherwise it starts the
        /// collection from the class or from the directive, and each step supplies the other end
        /// through its out parameter so both files are covered.
        /// </summary>
        private FileSourceRangeCollection GetWebServiceRanges(LanguageElement activeElement, SourcePoint caret)
        {
            if (activeElement == null)
                return null;
            ProjectElement project = activeElement.Project as ProjectElement;
            if (project == null)
                return null;
            Class webServiceClass;
            AspDirective webServiceDirective;
            // If no caret case applies, the reference lookup is still tried for any element type;
            // it only succeeds inside a form with a matching ServiceReference.
            if (!IsWebServiceActive(activeElement, caret, out webServiceDirective, out webServiceClass) && !WebServiceReferenceIsActive(activeElement, out webServiceClass))
                return null;
            FileSourceRangeCollection ranges = new FileSourceRangeCollection();
            if (webServiceClass != null)
            {
                AddRangeFromWebServiceClass(webServiceClass, ranges, out webServiceDirective);
            }
            else if (webServiceDirective != null)
            {
                AddRangeFromWebServiceDirective(webServiceDirective, ranges, out webServiceClass);
            }
            // Script references are searched only when both ends were found and the class carries
            // ScriptServiceAttribute; the directive provides the .asmx path that the pages are
            // matched against.
            if (webServiceClass != null && webServiceDirective != null && AllowToBeCalledFromScripts(webServiceClass))
                GetWebServiceRangesFromScripts(webServiceClass, webServiceDirective, ranges);
            return ranges;
        }

        /// <summary>
        /// Lets a source file be searched directly; a file that is not a LanguageElement becomes
        /// null and yields nothing.
        /// </summary>
        private IEnumerable<LanguageElement> SearchTags(ISourceFile element, LanguageElementType type, string name)
        {
            return SearchTags(element as LanguageElement, type, name);
        }

        /// <summary>
        /// Lazily yields the elements enumerated from the given element whose type matches and
        /// whose name equals the tag name ignoring case, so asp:scriptmanager also matches. A null
        /// element or an empty name yields nothing.
        /// </summary>
        private IEnumerable<LanguageElement> SearchTags(LanguageElement element, LanguageElementType type, string name)
        {
            if (element == null || string.IsNullOrEmpty(name))
                yield break;
            foreach (LanguageElement childElement in element)
            {
                if (childElement.ElementType != type || string.Compare(childElement.Name, name, true) != 0)
                    continue;
                yield return childElement;
            }
        }

        /// <summary>
        /// Turns a ServiceReference Path or a script src into a file path. Slashes become
        /// backslashes and a trailing \js or \jsdebug suffix is dropped. A leading ~\ is then
        /// resolved against the project file's folder and a leading \ against the page's folder;
        /// any other value is returned as it stands. For example, ~/Services/Orders.asmx/js becomes
        /// Services\Orders.asmx combined with the project folder.
        /// </summary>
        private string GetFilePathFromAttributeValue(string attributeValue, ISourceFile sourceFile)
        {
            attributeValue = attributeValue.Replace("/", "\\");
            if (attributeValue.EndsWith(STR_js))
            {
                attributeValue = attributeValue.Substring(0, attributeValue.Length - STR_js.Length);
            }
            else
                if (attributeValue.EndsWith(STR_jsdebug))
                {
                    attributeValue = attributeValue.Substring(0, attributeValue.Length - STR_jsdebug.Length);
                }
            IProjectElement project = sourceFile != null ? sourceFile.Project : null;
            if (attributeValue.StartsWith(STR_tilda) && project != null)
            {
                attributeValue = attributeValue.Replace(STR_tilda, string.Empty);
                attributeValue = Path.Combine(Path.GetDirectoryName(project.FilePath), attributeValue);
            }
            else
                if (attributeValue.StartsWith("\\"))
                {
                    attributeValue = attributeValue.Substring(1);
                    attributeValue = Path.Combine(Path.GetDirectoryName(sourceFile.Name), attributeValue);
                }
            return attributeValue;
        }

        /// <summary>
        /// Compares the resolved page value with the .asmx path as an exact, case-sensitive string,
        /// so both must be written in the same form to match.
        /// </summary>
        private bool AsmxPathsAreEqual(string attributeValue, string asmxFilePath, ISourceFile sourceFile)
        {
            string pageFilePath = GetFilePathFromAttributeValue(attributeValue, sourceFile);
            return pageFilePath == asmxFilePath;
        }

        /// <summary>
        /// Walks the parents returned by SourceModelUtils.GetParents and returns the first one
        /// whose element type equals the numeric value tested here and whose name is form ignoring
        /// case, or null if there is none.
        /// </summary>
        private LanguageElement GetParentFormDefinition(LanguageElement element)
        {
            List<IElement> parents = SourceModelUtils.GetParents(element);
            foreach (LanguageElement parent in parents)
                if ((int)(parent.ElementType) == 231)
                    if (string.Compare(parent.Name, "form", true) == 0)
                        return parent;
            return null;
        }

        /// <summary>
        /// Reports whether a page points at the given .asmx and returns the area to search. In
        /// .aspx pages it checks ServiceReference controls inside ScriptManager controls and
        /// narrows the scope to the form around the matching reference; that scope is null when no
        /// form encloses it. In Razor pages a script tag whose src resolves to the .asmx is enough,
        /// and the scope stays the whole file.
        /// </summary>
        private bool PageHasServiceReference(ISourceFile sourceFile, string asmxFilePath, out LanguageElement scope)
        {
            scope = sourceFile as LanguageElement;
            if (SourceModelUtils.IsAspxFile(sourceFile))
            {
                IEnumerable<LanguageElement> scriptManagerNodes = SearchTags(sourceFile, LanguageElementType.ServerControl, STR_aspScriptManager);
                foreach (LanguageElement scriptManagerNode in scriptManagerNodes)
                {
                    IEnumerable<LanguageElement> serviceReferenceNodes = SearchTags(scriptManagerNode, LanguageElementType.ServerControl, STR_aspServiceReference);
                    foreach (LanguageElement serviceReferenceNode in serviceReferenceNodes)
                    {
                        ServerControlElement serverElement = serviceReferenceNode as ServerControlElement;
                        XmlAttribute pathAttribute = serverElement != null ? serverElement.GetAttribute("Path", true) : null;
                        if (pathAttribute != null)
                            if (AsmxPathsAreEqual(pathAttribute.Value, asmxFilePath, sourceFile))
                            {
                                // Only script blocks within this form are searched afterwards.
                                scope = GetParentFormDefinition(serverElement);
                                return true;
                            }
                    }
                }
            }
            else
                if (SourceModelUtils.IsRazorFile(sourceFile))
                {
                    IEnumerable<LanguageElement> scriptNodes = SearchTags(sourceFile, LanguageElementType.HtmlElement, STR_script);
                    foreach (LanguageElement scriptNode in scriptNodes)
                    {
                        HtmlScriptDefinition scriptDefinition = scriptNode as HtmlScriptDefinition;
                        XmlAttribute srcAttribute = scriptDefinition != null ? scriptDefinition.GetAttribute("src", true) : null;
                        if (srcAttribute != null)
                            if (AsmxPathsAreEqual(srcAttribute.Value, asmxFilePath, sourceFile))
                            {
                                return true;
                            }
                    }
                }
            return false;
        }

        /// <summary>
        /// Adds the full range of each class reference inside the scope's script blocks whose name
        /// equals the service class name exactly; the ranges are attributed to the scope's file.
        /// </summary>
        private void GetWebServiceRangesFromScripts(LanguageElement scope, string name, FileSourceRangeCollection ranges)
        {
            IEnumerable<LanguageElement> scriptNodes = SearchTags(scope, LanguageElementType.HtmlElement, STR_script);
            foreach (LanguageElement scriptNode in scriptNodes)
            {
                HtmlScriptDefinition scriptDefinition = scriptNode as HtmlScriptDefinition;
                foreach (LanguageElement classReference in scriptDefinition)
                {
                    if (classReference.ElementType == LanguageElementType.ClassReference)
                    {
                        if (classReference.Name == name)
                            ranges.Add(new FileSourceRange(scope.FileNode, classReference.Range));
                    }
                }
            }
        }

        /// <summary>
        /// Entry point of the script search. It takes the .asmx path from the directive's file and
        /// checks each .aspx and Razor file of the class's project. A project with no files, or a
        /// directive without a file path, ends the search here.
        /// </summary>
        private void GetWebServiceRangesFromScripts(Class webServiceClass, AspDirective webServiceDirective, FileSourceRangeCollection ranges)
        {
            if (webServiceClass == null || webServiceDirective == null || ranges == null)
                return;
            IProjectElement project = ((LanguageElement)webServiceClass).Project;
            if (project == null || project.AllFilesCount == 0)
                return;
            string asmxFilePath = webServiceDirective.FileNode != null ? webServiceDirective.FileNode.FilePath : string.Empty;
            if (string.IsNullOrEmpty(asmxFilePath))
                return;
            foreach (ISourceFile sourceFile in project.AllFiles)
            {
                if (!SourceModelUtils.IsAspxFile(sourceFile) && !SourceModelUtils.IsRazorFile(sourceFile))
                    continue;
                LanguageElement scope;
                if (PageHasServiceReference(sourceFile, asmxFilePath, out scope))
                    if (scope != null)
                        GetWebServiceRangesFromScripts(scope, webServiceClass.Name, ranges);
            }
        }

        /// <summary>
        /// Runs on each availability query from the provider and only sets the Available flag.
        /// </summary>
        private void spWebService_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea)
        {
            ea.Available = WebServiceSearcherIsAvailable(ea.Element, ea.Caret);
        }

        /// <summary>
        /// Exceptions from the lookup are logged and not rethrown, so a failure leaves the search
        /// with no results. A null or empty collection adds nothing.
        /// </summary>
        private void spWebService_SearchReferences(object sender, SearchEventArgs ea)
        {
            #region Try/Catch
            try
            {
                FileSourceRangeCollection webServiceRanges = GetWebServiceRanges(ea.Element, ea.Caret);
                if (webServiceRanges == null || webServiceRanges.Count == 0)
                    return;
                ea.AddRanges(webServiceRanges);
            }
            catch (Exception x)
            {
                DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(x);
            }
            #endregion
        }
        #region Construction
        public ASPSearcherPlugin()
        {
            // Required by designer
            InitializeComponent();
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Releases the designer container only on an explicit dispose, then defers to the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Not assigned in InitializeComponent, so the dispose path checks it for null.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Provider whose CheckAvailability and SearchReferences events are wired to the two
        /// handlers in InitializeComponent. It is not limited to the active file, and its results
        /// serve both navigation and renaming.
        /// </summary>
        private SearchProvider spWebService;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.spWebService = new DevExpress.CodeRush.Core.SearchProvider();
            ((System.ComponentModel.ISupportInitialize)(this.spWebService)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // spWebService
            // 
            this.spWebService.ActiveFileOnly = false;
            this.spWebService.AffectProjectItems = false;
            this.spWebService.Description = "";
            this.spWebService.ProviderName = "Web Service References Searcher";
            this.spWebService.Register = true;
            this.spWebService.UseForNavigation = true;
            this.spWebService.UseForRenaming = true;
            this.spWebService.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spWebService_CheckAvailability);
            this.spWebService.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spWebService_SearchReferences);
            ((System.ComponentModel.ISupportInitialize)(this.spWebService)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
