/*
 * A CodeRush refactoring that moves a type declaration out of its current source file into a new
 * file named after the type. CheckAvailability offers it only for a type element under a valid
 * selection or caret. Apply picks a unique base file name relative to the project folder, with an
 * App_Code adjustment for web sites. It then builds the new file's text: option statements,
 * include directives, namespace references, and the type text re-wrapped in its enclosing
 * namespaces. The file is written to disk, and one compound undo action deletes the copied ranges
 * from the original document, adds the file to projects and sets its text, after which Optimize
 * References runs. The field _TypeRanges is filled while the type code is generated and consumed
 * when the type is removed, so generation must come first; each availability check clears it.
 */
using System;
using System.ComponentModel;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Files;

/// <summary>
/// Adds no lifecycle logic of its own; all work starts from the two provider events wired in
/// InitializeComponent.
/// </summary>
public class MoveTypeToFilePlugIn : StandardPlugIn
{
    /// <summary>
    /// The single refactoring provider registered with CodeRush; its CheckAvailability and Apply
    /// events drive every other method here.
    /// </summary>
    private RefactoringProvider rpMoveType;

    private IContainer components;

    /// <summary>
    /// Source ranges whose text was copied into the new file. GenerateTypeCode replaces and fills
    /// it, and RemoveTypeFromDocument deletes exactly these ranges, so both must run within the
    /// same apply.
    /// </summary>
    private SourceRangeCollection _TypeRanges;

    public MoveTypeToFilePlugIn()
    {
        InitializeComponent();
        // Runs after InitializeComponent so the UI resource texts overwrite the placeholder
        // strings the designer code assigns.
        LoadUserInterfaceText();
    }
    public void LoadUserInterfaceText()
    {
        rpMoveType.DisplayName = UI.MoveTypeToFile.Name;
        rpMoveType.Description = UI.MoveTypeToFile.Description;
        rpMoveType.ActionHintText = UI.MoveTypeToFile.ActionHintText;
        rpMoveType.CodeIssueMessage = "Type can be moved to separate file";
    }
    public override void InitializePlugIn()
    {
        base.InitializePlugIn();
    }
    public override void FinalizePlugIn()
    {
        base.FinalizePlugIn();
    }
    /// <summary>
    /// Designer-style setup: the provider is owned by the components container, configured between
    /// BeginInit and EndInit, and has its two event handlers attached here.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MoveTypeToFilePlugIn));
        rpMoveType = new RefactoringProvider(components);
        ((ISupportInitialize)(object)rpMoveType).BeginInit();
        ((ISupportInitialize)(object)this).BeginInit();
        rpMoveType.ActionHintText = "$Move Type to File";
        rpMoveType.ApplicationSphere.CodeMoving = true;
        rpMoveType.ApplicationSphere.CodeSimplification = false;
        rpMoveType.ApplicationSphere.MemberSignature = false;
        rpMoveType.AutoActivate = true;
        rpMoveType.AutoUndo = false;
        rpMoveType.CodeIssueMessage = null;
        rpMoveType.Description = "$Moves this type declaration to a separate file with the same \r\nname as the class.";
        rpMoveType.NeedsSelection = false;
        rpMoveType.ParentMenu = null;
        rpMoveType.ProviderName = "Move Type to File";
        rpMoveType.Register = true;
        rpMoveType.RequiresSubMenuChoice = false;
        rpMoveType.SupportsAsyncMode = false;
        rpMoveType.CheckAvailability += rpMoveType_CheckAvailability;
        rpMoveType.Apply += rpMoveType_Apply;
        ((ISupportInitialize)(object)rpMoveType).EndInit();
        ((ISupportInitialize)(object)this).EndInit();
    }
    /// <summary>
    /// Returns NotAvailable at the first failed check. The element must be a type, the selection or
    /// caret must be acceptable to TypeUtils for that declaration, and CodeRush content rules must
    /// allow the provider on it.
    /// </summary>
    private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
    {
        if (ea == null)
        {
            return RefactoringAvailability.NotAvailable;
        }
        ITypeElement typeElement = ea.Element as ITypeElement;
        if (typeElement == null)
        {
            return RefactoringAvailability.NotAvailable;
        }
        if (!TypeUtils.IsValidSelection(typeElement.ToLanguageElement() as AccessSpecifiedElement, ea.SelectionRange, ea.Caret))
        {
            return RefactoringAvailability.NotAvailable;
        }
        if (!CodeRush.Content.IsAvailable(rpMoveType, typeElement))
        {
            return RefactoringAvailability.NotAvailable;
        }
        return RefactoringAvailability.Available;
    }
    /// <summary>
    /// Logs and does nothing when the project is null; otherwise adds by project name without
    /// recording an undo unit.
    /// </summary>
    private void AddFileToProject(ProjectElement project, string filePath)
    {
        if (project == null)
        {
            Log.SendErrorWithStackTrace("Cannot add file because \"project\" is null.");
        }
        else
        {
            CodeRush.Solution.AddFileToProject(project.Name, filePath);
        }
    }
    /// <summary>
    /// Empty string signals failure to callers; only when project, its file path and the base name
    /// are all present does the project itself build the full path.
    /// </summary>
    private string BuildFilePath(ProjectElement project, string baseFileName)
    {
        if (project == null)
        {
            Log.SendErrorWithStackTrace("Could not get file path because \"project\" is null.");
            return string.Empty;
        }
        if (CodeRush.StrUtil.IsNullOrEmpty(project.FilePath))
        {
            Log.SendErrorWithStackTrace("Could not get file path because \"project.FilePath\" is null or empty.");
            return string.Empty;
        }
        if (CodeRush.StrUtil.IsNullOrEmpty(baseFileName))
        {
            Log.SendErrorWithStackTrace("Could not get file path because \"baseFileName\" is null or empty.");
            return string.Empty;
        }
        return project.BuildFilePath(baseFileName);
    }
    /// <summary>
    /// Builds the type's folder relative to the project plus the type name. Example: file
    /// C:\Src\App\Models\Foo.cs and project C:\Src\App\App.csproj give directories
    /// C:\Src\App\Models and C:\Src\App; removing "C:\Src\App\" leaves "Models", so type Customer
    /// yields "Models\Customer". The separator is a literal backslash.
    /// </summary>
    private string GetFilePathInProject(AccessSpecifiedElement type)
    {
        if (type == null || type.FileNode == null || type.Project == null)
        {
            return string.Empty;
        }
        // Returns empty for a null type, file node or project instead of logging.
        string directoryName = System.IO.Path.GetDirectoryName(type.FileNode.FilePath);
        string directoryName2 = System.IO.Path.GetDirectoryName(type.Project.FilePath);
        string path = directoryName.Replace(directoryName2 + "\\", string.Empty);
        return System.IO.Path.Combine(path, type.Name);
    }
    /// <summary>
    /// Chooses the new file's base name (no extension): just the type name when the source file
    /// sits in the project folder, otherwise the relative folder plus name. It then applies the
    /// web-site App_Code rule and asks the project for a unique variant. Any missing input gives an
    /// empty string, which the caller treats as "do not move".
    /// </summary>
    private string CreateNewBaseNameForType(AccessSpecifiedElement type)
    {
        if (type == null)
        {
            Log.SendErrorWithStackTrace("Could not get a new base file name because \"type\" is null.");
            return string.Empty;
        }
        ProjectElement projectElement = type.Project as ProjectElement;
        if (projectElement == null)
        {
            Log.SendErrorWithStackTrace("Could not get a new base file name because \"type.Project\" is null.");
            return string.Empty;
        }
        if (type.FileNode == null)
        {
            Log.SendErrorWithStackTrace("Could not get a new base file name because \"type.FileNode\" is null.");
            return string.Empty;
        }
        string directoryName = System.IO.Path.GetDirectoryName(type.FileNode.FilePath);
        string directoryName2 = System.IO.Path.GetDirectoryName(projectElement.FilePath);
        string text;
        // Plain string comparison of directory paths, so differently cased but equivalent paths
        // take the relative-path branch.
        if (directoryName == directoryName2)
        {
            text = type.Name;
        }
        else
        {
            text = GetFilePathInProject(type);
        }
        // directoryName2 is the project directory, passed as the root under which any App_Code
        // folder is created.
        text = ValidateAppCodeFolderForWebSites(type, projectElement, directoryName2, text);
        return GenerateUniqueBaseFileName(projectElement, text);
    }
    /// <summary>
    /// Thin guard around the project's own uniqueness logic; null project or empty name returns
    /// empty after logging.
    /// </summary>
    private string GenerateUniqueBaseFileName(ProjectElement project, string baseFileName)
    {
        if (project == null)
        {
            Log.SendErrorWithStackTrace("Could not get unique base file name because \"project\" is null.");
            return string.Empty;
        }
        if (CodeRush.StrUtil.IsNullOrEmpty(baseFileName))
        {
            Log.SendErrorWithStackTrace("Could not get a unique base file name because \"baseFileName\" is null or empty.");
            return string.Empty;
        }
        return project.GenerateUniqueBaseFileName(baseFileName);
    }
    /// <summary>
    /// Maps the project's boolean search onto SearchResult, returning NotFound whenever an input is
    /// missing.
    /// </summary>
    private SearchResult SearchProjectForBaseFileName(ProjectElement project, string baseFileName)
    {
        if (project == null)
        {
            Log.SendErrorWithStackTrace("Could not search project disk files because \"project\" is null.");
            return SearchResult.NotFound;
        }
        if (project.AllFiles == null)
        {
            Log.SendErrorWithStackTrace("Could not search project disk files because \"project.DiskFiles\" is null.");
            return SearchResult.NotFound;
        }
        if (CodeRush.StrUtil.IsNullOrEmpty(baseFileName))
        {
            Log.SendErrorWithStackTrace("Could not search project disk files because \"baseFileName\" is null or empty.");
            return SearchResult.NotFound;
        }
        return project.SearchProjectForBaseFileName(baseFileName) ? SearchResult.Found : SearchResult.NotFound;
    }
    /// <summary>
    /// For web-site projects only, redirects a base name that has no App_Code segment into an
    /// App_Code folder beside it. Example: "Customer" becomes "" then "App_Code", the folder
    /// projectDir\App_Code is created if absent, and the result is "App_Code\Customer";
    /// "Models\Customer" becomes "Models\App_Code\Customer". Names not ending with the type name
    /// are returned unchanged.
    /// </summary>
    private static string ValidateAppCodeFolderForWebSites(AccessSpecifiedElement type, ProjectElement typeProject, string projectFilePath, string baseFileName)
    {
        if (!typeProject.IsWebSite)
        {
            return baseFileName;
        }
        string[] array = baseFileName.Split(System.IO.Path.DirectorySeparatorChar);
        bool flag = false;
        string[] array2 = array;
        foreach (string text in array2)
        {
            if (text == "App_Code")
            {
                flag = true;
                break;
            }
        }
        if (!flag)
        {
            string name = type.Name;
            if (baseFileName.EndsWith(name))
            {
                baseFileName = baseFileName.Substring(0, baseFileName.Length - name.Length);
                baseFileName = System.IO.Path.Combine(baseFileName, "App_Code");
                string text2 = System.IO.Path.Combine(projectFilePath, baseFileName);
                // The directory is created on disk during name calculation, before the compound
                // undo action, so a separate undo unit is pushed to allow removing it.
                if (!System.IO.Directory.Exists(text2))
                {
                    System.IO.Directory.CreateDirectory(text2);
                    CreatedDirectoryUndoUnit value = new CreatedDirectoryUndoUnit(text2);
                    CodeRush.UndoStack.Add(value);
                }
                baseFileName = System.IO.Path.Combine(baseFileName, name);
            }
        }
        return baseFileName;
    }
    /// <summary>
    /// Concatenates the new file in a fixed order: option statements, include directives, namespace
    /// references, type code. A non-empty include or reference block gets an extra CRLF so a blank
    /// line separates it from what follows; any block may be empty.
    /// </summary>
    private string GenerateNewFileCode(AccessSpecifiedElement type, TextDocument document)
    {
        string str = GenerateVBOptionStatements(type);
        string text = GenerateIncludeDirectivesCode(document);
        if (!CodeRush.StrUtil.IsNullOrEmpty(text))
        {
            text += "\r\n";
        }
        Namespace typeNamespace = type.GetNamespace();
        string text2 = GenerateNamespaceReferencesCode(document, typeNamespace);
        if (!CodeRush.StrUtil.IsNullOrEmpty(text2))
        {
            text2 += "\r\n";
        }
        string str2 = GenerateTypeCode(document, type);
        return str + text + text2 + str2;
    }
    /// <summary>
    /// Scans only the direct children of the source file's compiler-directive root and regenerates
    /// each include directive through the active language; other directive kinds are ignored.
    /// </summary>
    private string GenerateIncludeDirectivesCode(TextDocument document)
    {
        string result = string.Empty;
        if (document == null)
        {
            return result;
        }
        SourceFile sourceFile = document.FileNode as SourceFile;
        if (sourceFile == null)
        {
            return result;
        }
        CompilerDirective compilerDirectiveRootNode = sourceFile.CompilerDirectiveRootNode;
        if (compilerDirectiveRootNode != null)
        {
            foreach (object node in compilerDirectiveRootNode.Nodes)
            {
                IncludeDirective includeDirective = node as IncludeDirective;
                if (includeDirective != null)
                {
                    result += CodeRush.Language.GenerateElement(includeDirective);
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Copies file-level namespace references by their original source text, one per line, so
    /// formatting matches the old file. A reference whose name equals the type's own namespace is
    /// skipped; with no namespace, all are kept.
    /// </summary>
    private string GenerateNamespaceReferencesCode(TextDocument document, Namespace typeNamespace)
    {
        if (document == null)
        {
            Log.SendErrorWithStackTrace("Could not generate namespace references code because \"document\" is null.");
            return string.Empty;
        }
        SourceFile sourceFile = document.FileNode as SourceFile;
        if (sourceFile == null)
        {
            Log.SendErrorWithStackTrace("Could not generate namespace references code because \"document.FileNode\" is null.");
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < sourceFile.NodeCount; i++)
        {
            NamespaceReference namespaceReference = sourceFile.Nodes[i] as NamespaceReference;
            if (namespaceReference != null && (typeNamespace == null || typeNamespace.Name != namespaceReference.Name))
            {
                stringBuilder.Append(document.GetText(namespaceReference.Range) + "\r\n");
            }
        }
        return stringBuilder.ToString();
    }
    /// <summary>
    /// Clones each top-level option statement of the type's file and regenerates it, so settings
    /// apply in the new file too; returns empty when there are none.
    /// </summary>
    private string GenerateVBOptionStatements(AccessSpecifiedElement type)
    {
        string text = string.Empty;
        if (type == null)
        {
            return text;
        }
        SourceFile fileNode = type.FileNode;
        if (fileNode == null)
        {
            return text;
        }
        foreach (LanguageElement node in fileNode.Nodes)
        {
            if (node is OptionStatement)
            {
                OptionStatement optionStatement = node.Clone() as OptionStatement;
                text += CodeRush.Language.GenerateElement(optionStatement);
            }
        }
        return text;
    }
    /// <summary>
    /// Copies the namespace-level references from the original namespace node into its replacement,
    /// then points the replacement's parent at the original's parent. Null on either side does
    /// nothing.
    /// </summary>
    private void AddNamespaceReferences(Namespace newNamespace, Namespace parentNamespace)
    {
        if (newNamespace == null || parentNamespace == null)
        {
            return;
        }
        for (int i = 0; i < parentNamespace.NodeCount; i++)
        {
            if (parentNamespace.Nodes[i] is NamespaceReference element)
            {
                newNamespace.AddNode(element);
            }
        }
        newNamespace.SetParent(parentNamespace.Parent);
    }
    /// <summary>
    /// Collects, in enumeration order and recursively, every primitive expression whose
    /// IsVerbatimStringLiteral is not false; a null scope gives an empty collection.
    /// </summary>
    private LanguageElementCollection GetStringLiterals(LanguageElement scope)
    {
        LanguageElementCollection languageElementCollection = new LanguageElementCollection();
        if (scope == null)
        {
            return languageElementCollection;
        }
        {
            foreach (IElement item in new ElementEnumerable(scope, new PredicateElementFilter((IElement element) => element is PrimitiveExpression { IsVerbatimStringLiteral: not false }), recursive: true))
            {
                languageElementCollection.Add(item as PrimitiveExpression);
            }
            return languageElementCollection;
        }
    }
    /// <summary>
    /// Pairs literals by index and only acts when both lists are non-empty and equal in length. For
    /// each pair with non-empty string values, every occurrence of the regenerated value in the
    /// whole code string is replaced by the value parsed from the original text. Example: pairs
    /// (a,x) and (b,y) replace x with a, then y with b.
    /// </summary>
    private void CorrectVerbatimStringsIfNeeded(LanguageElementCollection originalLiterals, LanguageElementCollection newLiterals, ref string code)
    {
        if (originalLiterals == null || newLiterals == null || originalLiterals.Count != newLiterals.Count || originalLiterals.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < newLiterals.Count; i++)
        {
            PrimitiveExpression primitiveExpression = newLiterals[i] as PrimitiveExpression;
            string value = string.Empty;
            if (primitiveExpression.PrimitiveType == PrimitiveType.String)
            {
                value = primitiveExpression.PrimitiveValue as string;
            }
            PrimitiveExpression primitiveExpression2 = originalLiterals[i] as PrimitiveExpression;
            string value2 = string.Empty;
            if (primitiveExpression2.PrimitiveType == PrimitiveType.String)
            {
                value2 = primitiveExpression2.PrimitiveValue as string;
            }
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(value2))
            {
                code = code.Replace(value, value2);
            }
        }
    }
    /// <summary>
    /// Parses the original type text to record its verbatim literals, wraps a snippet of the text
    /// (leading whitespace trimmed) in the namespace chain, reparses the result, and reconciles
    /// literals between the two parses before returning.
    /// </summary>
    private string AddParentNamespacesToTypeCode(string typeCode, Namespace parentNamespace)
    {
        if (CodeRush.StrUtil.IsNullOrEmpty(typeCode))
        {
            Log.SendErrorWithStackTrace("Cannot add namespaces to type code because \"typeCode\" is null or empty.");
            return string.Empty;
        }
        string active = CodeRush.Language.Active;
        LanguageElement languageElement = CodeRush.Language.ParseString(typeCode, active);
        LanguageElementCollection stringLiterals = GetStringLiterals(languageElement);
        string text = AddParentNamespacesToTypeCode(new SnippetCodeElement(typeCode.TrimStart()), parentNamespace);
        LanguageElement languageElement2 = CodeRush.Language.ParseString(text, active);
        LanguageElementCollection stringLiterals2 = GetStringLiterals(languageElement2);
        CorrectVerbatimStringsIfNeeded(stringLiterals, stringLiterals2, ref text);
        return text;
    }
    /// <summary>
    /// Builds the namespace nesting from the inside out. The innermost copy takes the parent
    /// namespace's references, a cloned doc comment and the type; each outer namespace then wraps a
    /// clone of what was built so far. Example: a type in B nested in A generates "namespace A {
    /// namespace B { type } }", each level keeping its own references. parentNamespace must not be
    /// null.
    /// </summary>
    private string AddParentNamespacesToTypeCode(LanguageElement typeElement, Namespace parentNamespace)
    {
        Namespace @namespace = parentNamespace.Parent as Namespace;
        Namespace namespace2 = new Namespace(parentNamespace.Name);
        AddNamespaceReferences(namespace2, parentNamespace);
        // Throws if typeElement is not a CodeElement; both callers pass code elements.
        XmlDocComment xmlDocComment = (typeElement as CodeElement).DocComment;
        if (xmlDocComment != null)
        {
            namespace2.AddNode(xmlDocComment.Clone() as XmlDocComment);
        }
        namespace2.AddNode(typeElement);
        while (@namespace != null)
        {
            Namespace wrappedNamespace = (Namespace)namespace2.Clone();
            namespace2 = new Namespace(@namespace.Name);
            AddNamespaceReferences(namespace2, @namespace);
            namespace2.AddNode(wrappedNamespace);
            @namespace = @namespace.Parent as Namespace;
        }
        return CodeRush.Language.GenerateElement(namespace2);
    }
    /// <summary>
    /// Returns the type's text for the new file and records in _TypeRanges every range that must
    /// later be deleted. The collection is recreated on each call, discarding earlier ranges.
    /// </summary>
    private string GenerateTypeCode(TextDocument document, AccessSpecifiedElement type)
    {
        if (document == null)
        {
            Log.SendErrorWithStackTrace("Cannot generate type code because \"document\" is null.");
            return string.Empty;
        }
        if (type == null)
        {
            Log.SendErrorWithStackTrace("Cannot generate type code because \"type\" is null.");
            return string.Empty;
        }
        _TypeRanges = new SourceRangeCollection();
        TemplateModifier templateModifier = type.Parent as TemplateModifier;
        string text = string.Empty;
        Namespace @namespace = type.GetNamespace();
        // Generic or template declaration: the cut range of the template modifier is taken so the
        // template header moves with the type.
        if (templateModifier != null)
        {
            SourceRange fullBlockCutRange = templateModifier.GetFullBlockCutRange();
            _TypeRanges.Add(fullBlockCutRange);
            text = document.GetText(fullBlockCutRange);
            ReferenceSearcher referenceSearcher = new ReferenceSearcher();
            // Looks through the solution for references to the type to pick up out-of-body method
            // definitions that belong to it.
            LanguageElementCollection languageElementCollection = referenceSearcher.FindReferences(type.Solution as LanguageElement, type);
            if (languageElementCollection != null && languageElementCollection.Count > 0)
            {
                foreach (LanguageElement item in languageElementCollection)
                {
                    Method method = item as Method;
                    if (method == null)
                    {
                        method = item.GetParent(LanguageElementType.Method) as Method;
                    }
                    if (method == null)
                    {
                        continue;
                    }
                    TemplateModifier templateModifier2 = method.Parent as TemplateModifier;
                    if (templateModifier2 == null)
                    {
                        continue;
                    }
                    int count = templateModifier.Parameters.Count;
                    // A method qualifies only when both templates have exactly one parameter and
                    // the names match; its text is appended and its range recorded so it moves
                    // too.
                    if (count == templateModifier2.Parameters.Count && count == 1)
                    {
                        LanguageElement parameter = templateModifier2.Parameters[0];
                        if (parameter.Name == templateModifier.Parameters[0].Name)
                        {
                            SourceRange fullBlockCutRange2 = templateModifier2.GetFullBlockCutRange();
                            _TypeRanges.Add(fullBlockCutRange2);
                            text += document.GetText(fullBlockCutRange2);
                        }
                    }
                }
            }
            if (@namespace != null)
            {
                text = AddParentNamespacesToTypeCode(text, @namespace);
            }
        }
        else
        {
            SourceRange fullBlockCutRange3 = type.GetFullBlockCutRange();
            _TypeRanges.Add(fullBlockCutRange3);
            text = document.GetText(fullBlockCutRange3);
            if (@namespace != null)
            {
                text = AddParentNamespacesToTypeCode(text, @namespace);
            }
            else
            {
                // With no enclosing namespace, text is taken verbatim from the document, so a doc
                // comment lying outside the cut range would be lost; it is regenerated and
                // prefixed, with a line terminator added if missing.
                string text2 = string.Empty;
                XmlDocComment docComment = ((CodeElement)type).DocComment;
                if (docComment != null && !fullBlockCutRange3.Contains(docComment.Range))
                {
                    text2 = CodeRush.Language.GenerateElement(docComment.Clone() as XmlDocComment);
                }
                if (!string.IsNullOrEmpty(text2))
                {
                    if (!CodeRush.StrUtil.EndsWithLineTerminator(text2))
                    {
                        text2 = text2 + "\r\n";
                    }
                    text = text2 + text;
                }
            }
        }
        return text;
    }
    /// <summary>
    /// Generates the new file's code as a side effect through the out parameter and returns its
    /// full path. On invalid input both are empty and nothing has yet touched _TypeRanges.
    /// </summary>
    private string CreateNewFile(TextDocument document, AccessSpecifiedElement type, string baseFileName, out string code)
    {
        code = string.Empty;
        if (document == null)
        {
            Log.SendErrorWithStackTrace("Cannot create new file because \"document\" is null.");
            return string.Empty;
        }
        if (type == null)
        {
            Log.SendErrorWithStackTrace("Cannot create new file because \"type\" is null.");
            return string.Empty;
        }
        if (CodeRush.StrUtil.IsNullOrEmpty(baseFileName))
        {
            Log.SendErrorWithStackTrace("Cannot create new file because \"baseFileName\" is null or empty.");
            return string.Empty;
        }
        code = GenerateNewFileCode(type, document);
        return BuildFilePath(type.Project as ProjectElement, baseFileName);
    }
    /// <summary>
    /// Deletes the ranges recorded by GenerateTypeCode and drops a line marker where the type was.
    /// The range and marker point are bound to the document so they track edits, and the bindings
    /// are always removed in the finally block.
    /// </summary>
    private void RemoveTypeFromDocument(AccessSpecifiedElement type, TextDocument document)
    {
        if (type == null)
        {
            Log.SendErrorWithStackTrace("Cannot remove old type because \"type\" is null.");
            return;
        }
        if (document == null)
        {
            Log.SendErrorWithStackTrace("Cannot remove old type because \"document\" is null.");
            return;
        }
        LanguageElement parent = type.Parent;
        SourceRange sourceRange = ((!(parent is TemplateModifier)) ? type.GetFullBlockCutRange() : parent.GetFullBlockCutRange());
        sourceRange.BindToCode(document);
        SourcePoint markerPoint = GetMarkerPoint(type, sourceRange);
        markerPoint.BindToCode(document);
        try
        {
            _TypeRanges.SortReverse();
            foreach (SourceRange typeRange in _TypeRanges)
            {
                document.DeleteText(typeRange);
            }
            CodeRush.Markers.Drop(document, markerPoint, MarkerStyle.Line, 0, false, true);
        }
        finally
        {
            sourceRange.RemoveBinding();
            markerPoint.RemoveBinding();
        }
    }
    /// <summary>
    /// Chooses the caret marker position: start of the next sibling, else end of the previous
    /// sibling, else start of the removed range.
    /// </summary>
    private SourcePoint GetMarkerPoint(AccessSpecifiedElement type, SourceRange sourceTypeRange)
    {
        SourcePoint result = sourceTypeRange.Start;
        if (type.NextSibling != null)
        {
            result = type.NextSibling.Range.Start;
        }
        else if (type.PreviousSibling != null)
        {
            result = type.PreviousSibling.Range.End;
        }
        return result;
    }
    /// <summary>
    /// Opens, formats and saves the file; returns null for an empty path or a file that does not
    /// open as a text document.
    /// </summary>
    private TextDocument ActivateFile(string filePath)
    {
        if (CodeRush.StrUtil.IsNullOrEmpty(filePath))
        {
            Log.SendErrorWithStackTrace("Cannot activate file because \"filePath\" is null or empty.");
            return null;
        }
        TextDocument textDocument = CodeRush.File.Activate(filePath) as TextDocument;
        if (textDocument == null)
        {
            return null;
        }
        textDocument.Format();
        textDocument.Save();
        return textDocument;
    }
    /// <summary>
    /// Clears the code-issue cache for the edited document only when the issues service exists and
    /// can check that document, so issues are recomputed.
    /// </summary>
    private void UpdateCodeIssuesIfNeeded(TextDocument document)
    {
        if (document != null && CodeRush.Issues != null && CodeRush.Issues.CanCheckCodeIssues(document))
        {
            CodeRush.Issues.InvalidateCache(document);
        }
    }
    /// <summary>
    /// Queries availability while marked as nested and restores the flag in finally even if the
    /// query throws.
    /// </summary>
    private bool OptimizeReferenceIsAvailable(RefactoringProviderBase refactoring)
    {
        bool result = false;
        refactoring.IsNestedProvider = true;
        try
        {
            result = refactoring.IsAvailable;
        }
        finally
        {
            refactoring.IsNestedProvider = false;
        }
        return result;
    }
    /// <summary>
    /// Runs the Optimize References refactoring after the move, if it is registered. Reparsing and
    /// updating the smart-tag context first lets its availability reflect the edited text. It
    /// executes as a nested provider, and the flag is reset whether or not Execute throws.
    /// </summary>
    private void OptimizeReferences()
    {
        RefactoringProviderBase refactoringProviderBase = CodeRush.Refactoring.Get(UI.OptimizeReferences.Name);
        if (refactoringProviderBase == null)
        {
            return;
        }
        CodeRush.Source.ParseIfTextChanged();
        CodeRush.SmartTags.UpdateContext();
        if (!OptimizeReferenceIsAvailable(refactoringProviderBase))
        {
            return;
        }
        refactoringProviderBase.IsNestedProvider = true;
        try
        {
            refactoringProviderBase.Execute();
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally
        {
            refactoringProviderBase.IsNestedProvider = false;
        }
    }
    /// <summary>
    /// Performs the move in a strict order. Code and path are computed first, which also fills
    /// _TypeRanges. The file is written to disk. Then a single compound undo action, titled with
    /// the type name, removes the type, refreshes issues, adds the file to the active project and
    /// any other projects linking the original file, and sets the new file's text. Optimize
    /// References runs after that action.
    /// </summary>
    private void MoveTypeToFile(AccessSpecifiedElement type, TextDocument document, string baseFileName)
    {
        if (document == null)
        {
            Log.SendErrorWithStackTrace("Cannot move type to file because \"document\" is null.");
            return;
        }
        if (type == null)
        {
            Log.SendErrorWithStackTrace("Cannot move type to file because \"type\" is null.");
            return;
        }
        if (type.Project == null)
        {
            Log.SendErrorWithStackTrace("Cannot move type to file because \"type.Project\" is null.");
            return;
        }
        if (CodeRush.StrUtil.IsNullOrEmpty(baseFileName))
        {
            Log.SendErrorWithStackTrace("Cannot move type to file because \"baseFileName\" is null or empty.");
            return;
        }
        string newFileCode;
        string newFilePath = CreateNewFile(document, type, baseFileName, out newFileCode);
        // Captured before the edit because the delegate and the linked-project checks compare
        // against this project's name.
        ProjectElement activeProject = CodeRush.Source.ActiveProject;
        CodeRush.File.WriteTextFile(newFilePath);
        string name = $"Move Type to File: {type.Name}";
        CodeRush.UndoStack.RunInCompoundAction(name, true, delegate
        {
            RemoveTypeFromDocument(type, document);
            UpdateCodeIssuesIfNeeded(document);
            CodeRush.Solution.AddFileToProject(activeProject.Name, newFilePath);
            string projectName;
            // Projects already handled as the active project are skipped, so each project gets the
            // file once; the extra additions record undo units through the string overload.
            string[] assignedProjectNamesForLinkedFile = TypeUtils.GetAssignedProjectNamesForLinkedFile(type, out projectName).ToArray();
            foreach (string text in assignedProjectNamesForLinkedFile)
            {
                if (text != activeProject.Name)
                {
                    AddFileToProject(text, newFilePath);
                }
            }
            if (projectName != activeProject.Name)
            {
                AddFileToProject(projectName, newFilePath);
            }
            CodeRush.File.ChangeNewFileText(activeProject, document.FullName, newFilePath, newFileCode);
        });
        OptimizeReferences();
    }
    /// <summary>
    /// Adds the file by project name and pushes a matching undo unit so the addition can be
    /// reverted.
    /// </summary>
    private void AddFileToProject(string name, string newFilePath)
    {
        CodeRush.Solution.AddFileToProject(name, newFilePath);
        AddedProjectFileUndoUnit value = new AddedProjectFileUndoUnit(name, newFilePath);
        CodeRush.UndoStack.Add(value);
    }
    /// <summary>
    /// Entry point from Apply: computes the base name and stops silently when it is empty, since
    /// the helpers have already logged the cause.
    /// </summary>
    private void MoveTypeToFile(AccessSpecifiedElement type, TextDocument document)
    {
        if (document == null)
        {
            Log.SendErrorWithStackTrace("Cannot move type to file because \"document\" is null.");
            return;
        }
        if (type == null)
        {
            Log.SendErrorWithStackTrace("Cannot move type to file because \"type\" is null.");
            return;
        }
        string text = CreateNewBaseNameForType(type);
        if (!(text == string.Empty))
        {
            MoveTypeToFile(type, document, text);
        }
    }
    /// <summary>
    /// Clears state left from a previous apply so each availability check starts without stale
    /// ranges.
    /// </summary>
    private void InitializeFields()
    {
        _TypeRanges = null;
    }
    private void rpMoveType_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
        InitializeFields();
        ea.Availability = GetAvailability(ea);
    }
    /// <summary>
    /// A non-type element becomes null here and is rejected with a log entry by MoveTypeToFile.
    /// </summary>
    private void rpMoveType_Apply(object sender, ApplyRefactoringEventArgs ea)
    {
        MoveTypeToFile(ea.Element as AccessSpecifiedElement, ea.TextDocument);
    }
    /// <summary>
    /// Two-valued result used by SearchProjectForBaseFileName in place of a boolean.
    /// </summary>
    private enum SearchResult
    {
        Found,
        NotFound
    }
}
