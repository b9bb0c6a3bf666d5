/*
 * Builds the elements that represent one source file's symbols, choosing the strategy by file kind
 * in GetSymbols and reporting through addToRoot whether the result belongs at the project root.
 * ASPX-style pages yield directive type references, CSS rules, copies of HTML elements with class
 * or id attributes, script blocks, control fields and a synthesized page class that receives
 * server members. XAML files yield xmlns namespace references plus a fake partial class in a
 * namespace, holding named-element fields and an InitializeComponent method whose assignments
 * mirror the markup. XSD, ResX and WSDL files are turned into generated code text, parsed and
 * reparented to the file, and plain code files contribute their own top-level nodes. The only
 * state is the project and cache captured by the constructor; no shown method reassigns either
 * field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    public partial class FileSymbolsBuilder
    {
        /// <summary>
        /// Splits dotted names such as x:Class values into pieces and joins a namespace name to a
        /// class name.
        /// </summary>
        private const string STR_NameSeparator = ".";
        /// <summary>
        /// Joins an XAML alias to a member name, so alias "x" and "Class" give the attribute name
        /// "x:Class".
        /// </summary>
        private const string STR_AliasSeparator = ":";
        /// <summary>
        /// Passed to Path.ChangeExtension, so "Data.xsd" becomes "Data.Designer", which is then
        /// matched as a prefix of other project file paths.
        /// </summary>
        private const string STR_Designer = "Designer";
        /// <summary>
        /// Suffix of a resources property element, for example "Window.Resources"; IsResourcesNode
        /// also requires the text before it to equal the parent tag name.
        /// </summary>
        private const string STR_Resources = ".Resources";
        /// <summary>
        /// Tag name that marks a data template; named elements inside one that sits under a
        /// resources element get no field.
        /// </summary>
        private const string STR_DataTemplate = "DataTemplate";
        /// <summary>
        /// A leading property name equal to this, with no type part, makes an attribute create a
        /// field on the control class.
        /// </summary>
        private const string STR_Name = "Name";
        /// <summary>
        /// Combined with the x alias into "x:Reference"; elements with that tag never create a
        /// field from their Name attribute.
        /// </summary>
        private const string STR_Reference = "Reference";
        private const string STR_Class = "Class";
        private const string STR_Subclass = "Subclass";
        /// <summary>
        /// Qualified with the x alias to find the attribute whose value sets the generated class's
        /// visibility.
        /// </summary>
        private const string STR_ClassModifier = "ClassModifier";
        private const string STR_InitializeComponent = "InitializeComponent";
        /// <summary>
        /// Property name under which the creation expressions of child controls are assigned.
        /// </summary>
        private const string STR_Children = "Children";
        /// <summary>
        /// Prefix of namespace declaration attributes: bare "xmlns" declares the default namespace,
        /// "xmlns:p" declares alias p; these attributes never become property assignments.
        /// </summary>
        private const string STR_Xmlns = "xmlns";
        /// <summary>
        /// The xmlns attribute whose value equals this or the next URI supplies the x alias used
        /// for x:Class, x:Name and x:Reference.
        /// </summary>
        private const string STR_nsXaml_2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string STR_nsXaml_2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        /// <summary>
        /// Project whose language, website flag and file list steer several decisions; it is
        /// checked for null only in NeedToGetResXFileSymbols, NeedToGetWsdlFileSymbols and
        /// GetControlDeclarationFromHtmlElement, so the other users need it set.
        /// </summary>
        private IProjectElement _Project;
        private ProjectSourceModelCache _SourceModel;
        /// <summary>
        /// sourceModel must not be null; its Project is read once here, so the builder keeps that
        /// project even if the cache later reports another one.
        /// </summary>
        public FileSymbolsBuilder(ProjectSourceModelCache sourceModel)
        {
            _SourceModel = sourceModel; 
            _Project = sourceModel.Project;
        }
        /// <summary>
        /// ResX files produce generated symbols only inside website projects; with no project the
        /// answer is false.
        /// </summary>
        bool NeedToGetResXFileSymbols(SourceFile file)
        {
            if (!SourceModelUtils.IsResXFile(file))
                return false;
            return _Project != null && _Project.IsWebSite;
        }
        /// <summary>
        /// WSDL files follow the same rule as ResX files: only website projects, and false when
        /// there is no project.
        /// </summary>
        bool NeedToGetWsdlFileSymbols(SourceFile file)
        {
            if (!SourceModelUtils.IsWsdlFile(file))
                return false;
            return _Project != null && _Project.IsWebSite;
        }
        /// <summary>
        /// Parses the named attribute's value as an expression in the page's language, passing the
        /// value's start line and offset so the parsed nodes carry document positions; returns null
        /// when the element, the attribute or the parse result is missing, and parents the result
        /// to the file.
        /// </summary>
        Expression GetAspxAttributeExpression(SourceFile file, HtmlElement node, string attributeName)
        {
            if (node == null)
                return null;
            HtmlAttribute htmlAttr = node.Attributes[attributeName];
            if (htmlAttr == null)
                return null;
            string txt = htmlAttr.Value;
            SourceRange range = htmlAttr.ValueRange;
            string language = ParserServices.LanguageService.GetLanguageID(file.AspPageLanguage);
            Expression ex = ParserServices.LanguageService.ParseExpression(txt, range.Start.Line, range.Start.Offset, language);
            if (ex == null)
                return null;
            ex.SetParent(file);
            return ex;
        }
        /// <summary>
        /// Same lookup as GetAspxAttributeExpression, but the value is parsed as a type reference,
        /// which suits attributes such as inherits or TypeName whose value names a type.
        /// </summary>
        Expression GetAspxAttributeTypeReferenceExpression(SourceFile file, HtmlElement node, string attributeName)
        {
            if (node == null)
                return null;
            HtmlAttribute htmlAttr = node.Attributes[attributeName];
            if (htmlAttr == null)
                return null;
            string txt = htmlAttr.Value;
            SourceRange range = htmlAttr.ValueRange;
            string language = ParserServices.LanguageService.GetLanguageID(file.AspPageLanguage);
            Expression ex = ParserServices.LanguageService.ParseTypeReferenceExpression(txt, range.Start.Line, range.Start.Offset, language);
            if (ex == null)
                return null;
            ex.SetParent(file);
            return ex;
        }

        /// <summary>
        /// For one directive, gathers the inherits attribute as a type reference and the namespace
        /// attribute as a plain expression; missing or unparsable attributes are skipped, so a
        /// non-null element can still give an empty collection.
        /// </summary>
        LanguageElementCollection GetAspxNodeAttributeSymbols(SourceFile file, HtmlElement page)
        {
            if (page == null)
                return null;
            LanguageElementCollection references = new LanguageElementCollection();

            Expression expr = GetAspxAttributeTypeReferenceExpression(file, page, "inherits");
            if (expr != null)
                references.Add(expr);
            expr = GetAspxAttributeExpression(file, page, "namespace");
            if (expr != null)
                references.Add(expr);
            return references;
        }

        /// <summary>
        /// Walks the file for Application, Control, Page and Master directives and merges the
        /// references of each; the result is empty rather than null when the file has none.
        /// </summary>
        LanguageElementCollection GetAspxDirectiveReferences(SourceFile file)
        {
            if (file == null)
                return null;
            LanguageElementCollection references = new LanguageElementCollection();
            LanguageElementType[] types = { LanguageElementType.ApplicationDeclaration,
					          LanguageElementType.ControlDeclaration,
					            LanguageElementType.PageDeclaration,
					              LanguageElementType.MasterDeclaration };
            ElementEnumerable enumerable = new ElementEnumerable(file, types, true);
            // Each enumerated element is cast to HtmlElement by the foreach, so the enumeration
            // must yield only such elements.
            foreach (HtmlElement node in enumerable)
            {
                LanguageElementCollection nodeReferences = GetAspxNodeAttributeSymbols(file, node);
                if (nodeReferences != null)
                    references.Add(nodeReferences);
            }
            return references;
        }
        /// <summary>
        /// Collects childless copies of elements that carry a CSS class or id attribute, one copy
        /// per element, each reparented to the file; returns an empty collection when none match.
        /// </summary>
        IElementCollection GetHtmlElementsWithCssClassOrIdAttribute(SourceFile file)
        {
            if (file == null)
                return null;
            ElementEnumerable elements = new ElementEnumerable(file, new ElementTypeFilter(LanguageElementType.HtmlAttribute), true);
            if (elements == null)
                return null;
            // Keyed by the parent element: an element with both a class and an id attribute is
            // reached twice, once per attribute, and the table makes the second visit add nothing.
            Hashtable processedElements = new Hashtable();
            IElementCollection htmlElements = new IElementCollection();
            foreach (LanguageElement element in elements)
            {
                if (LiteModelUtils.IsCssClassHtmlAttribute(element) || LiteModelUtils.IsIdHtmlAttribute(element))
                {
                    HtmlElement parentElement = element.Parent as HtmlElement; // element with css class html attribute
                    if (parentElement != null && !processedElements.ContainsKey(parentElement))
                    {
                        processedElements.Add(parentElement, parentElement);
                        ElementCloneOptions options = new ElementCloneOptions();
                        options.CloneNodes = false;// we need to clone html element without children nodes.
                        LanguageElement clonedElement = parentElement.Clone(options) as LanguageElement;
                        clonedElement.SetParent(file);
                        if (clonedElement != null)
                            htmlElements.Add(clonedElement);
                    }
                }
            }
            return htmlElements;
        }
        /// <summary>
        /// Adds, in order, CSS rules, class/id element copies, optionally JavaScript script blocks,
        /// and then HTML elements with script handlers; ASPX pages pass false because
        /// GetAspxSymbols adds scripts itself with a duplicate check.
        /// </summary>
        IElementCollection GetHtmlSymbols(SourceFile file, bool collectScripts)
        {
            if (file == null)
                return null;
            IElementCollection htmlElements = new IElementCollection();
            IElementCollection cssElements = GetCssSymbols(file);
            if (cssElements != null)
                htmlElements.AddRange(cssElements);
            IElementCollection cloneHtmlElements = GetHtmlElementsWithCssClassOrIdAttribute(file);
            if (cloneHtmlElements != null)
                htmlElements.AddRange(cloneHtmlElements);
            if (collectScripts)
            {
                LanguageElementCollection scripts = GetJavaScripts(file);
                if (scripts != null)
                    htmlElements.AddRange(scripts);
            }
            LanguageElementCollection htmlControls = GetHtmlControls(file);
            if (htmlControls != null && htmlControls.Count > 0)
            {
                htmlElements.AddRange(htmlControls);
            }
            return htmlElements;
        }
        /// <summary>
        /// Looks only among the file's top-level nodes for a method named "FictiveMethod"; when
        /// found it is stored into file.Code and returned, otherwise the existing file.Code is
        /// returned, which may be null.
        /// </summary>
        LanguageElement GetAspNuggetsTree(SourceFile file)
        {
            if (file == null)
                return null;
            foreach (object node in file.Nodes)
            {
                LanguageElement item = node as LanguageElement;
                if (item != null && item.ElementType == LanguageElementType.Method && item.Name == "FictiveMethod")
                {
                    file.Code = item;
                    return item;
                }
            }
            return file.Code;
        }
        /// <summary>
        /// Callback that receives the shared result list and one script block and decides what, if
        /// anything, goes into the list.
        /// </summary>
        private delegate void CheckScriptFunction(LanguageElementCollection result, HtmlScriptDefinition script);
        /// <summary>
        /// Enumerates script definitions under scope and lets the callback fill the list; a null
        /// scope gives an empty list, never null.
        /// </summary>
        LanguageElementCollection GetScripts(LanguageElement scope, CheckScriptFunction checkFunction)
        {
            LanguageElementCollection list = new LanguageElementCollection();
            if (scope == null)
                return list;
            ElementEnumerable elements = new ElementEnumerable(scope, new ElementTypeFilter(typeof(HtmlScriptDefinition)), true);
            foreach (HtmlScriptDefinition script in elements)
            {
                if (script != null)
                    checkFunction(list, script);
            }
            return list;
        }
		/// <summary>
		/// Keeps whole script blocks that carry a JavaScript attribute; server-side blocks are
		/// handled by GetServerScripts instead.
		/// </summary>
		LanguageElementCollection GetJavaScripts(LanguageElement scope)
		{
			return GetScripts(scope, (LanguageElementCollection list, HtmlScriptDefinition script) =>
			{
				bool containsJSAttr = LiteModelUtils.ContainsJavaScriptAttribute(script);
				if (containsJSAttr)
					list.Add(script);
			});
		}
        /// <summary>
        /// Gathers JavaScript blocks under every element of scopes; an element that is not a
        /// LanguageElement becomes a null scope and contributes an empty list.
        /// </summary>
        LanguageElementCollection GetJavaScripts(IElementCollection scopes)
        {
            LanguageElementCollection list = new LanguageElementCollection();
            if (scopes == null)
                return list;
            foreach (IElement scope in scopes)
            {
                LanguageElementCollection scripts = GetJavaScripts(scope as LanguageElement);
                if (scripts != null)
                    list.AddRange(scripts);
            }
            return list;
        }
        /// <summary>
        /// funcScripts is computed once before the loop, so a script is skipped only when it
        /// already sits under one of the elements collected earlier; duplicates inside scripts
        /// itself are not checked against each other.
        /// </summary>
        void AddUniqeScripts(IElementCollection list, LanguageElementCollection scripts)
        {
            if (list == null || scripts == null)
                return;
            LanguageElementCollection funcScripts = GetJavaScripts(list);
            foreach (LanguageElement script in scripts)
            {
                if (!funcScripts.Contains(script))
                    list.Add(script);
            }
        }

        /// <summary>
        /// For script blocks without a JavaScript attribute, adds the block's child nodes rather
        /// than the block, so server code members can be moved into the page class.
        /// </summary>
        LanguageElementCollection GetServerScripts(SourceFile file)
        {
			return GetScripts(file, (LanguageElementCollection list, HtmlScriptDefinition script) =>
			{
				bool containsJSAttr = LiteModelUtils.ContainsJavaScriptAttribute(script);
				if (!containsJSAttr)
					list.AddRange(script.Nodes);
			});
		}

        /// <summary>
        /// Resolves the master page reference relative to fileNode through the project; null when
        /// the file, the path or a ProjectElement project is missing.
        /// </summary>
        string GetMasterPagePath(string masterPagePath, SourceFile fileNode)
        {
            if (fileNode == null || string.IsNullOrEmpty(masterPagePath))
                return null;
            var project = fileNode.Project as ProjectElement;
            if (project == null)
                return null;
            return project.GetFullPath(fileNode, masterPagePath);
        }
        /// <summary>
        /// Resolves VirtualPath to a file on disk, parses that master page, finds its Master
        /// directive and returns its Inherits value as a type reference; any missing step,
        /// including a nonexistent file or no language service, gives null.
        /// </summary>
        TypeReferenceExpression GetMasterPageTypeFromVirtualPath(XmlAttribute virtualPath)
        {
            if (virtualPath == null)
                return null;
            string masterPagePath = GetMasterPagePath(virtualPath.Value, virtualPath.FileNode);
            if (string.IsNullOrEmpty(masterPagePath) || !File.Exists(masterPagePath))
                return null;

            if (ParserServices.LanguageService == null)
                return null;
            LanguageElement parseResult = ParserServices.LanguageService.Parse(masterPagePath);
            if (parseResult == null)
                return null;
            MasterDirective masterDirective = parseResult.FindChildByElementType(LanguageElementType.MasterDeclaration) as MasterDirective;
            if (masterDirective == null)
                return null;
            XmlAttribute inheritsAttribute = masterDirective.GetAttribute("Inherits");
            if (inheritsAttribute == null)
                return null;
            // The expression is parsed and parented in the master page's own file, so its
            // positions refer to that file, not the page that names it.
            return GetAspxAttributeTypeReferenceExpression(masterDirective.FileNode, masterDirective, "Inherits") as TypeReferenceExpression;
        }

        /// <summary>
        /// Parses the TypeName attribute as a type reference within its own file; when the
        /// attribute's parent is not an HtmlElement the result is null.
        /// </summary>
        TypeReferenceExpression GetMasterPageTypeFromTypeName(XmlAttribute typeNameAttribute)
        {
            if (typeNameAttribute == null)
                return null;
            return GetAspxAttributeTypeReferenceExpression(typeNameAttribute.FileNode, typeNameAttribute.Parent as HtmlElement, "TypeName") as TypeReferenceExpression;
        }
        /// <summary>
        /// VirtualPath wins over TypeName; when neither attribute exists the TypeName branch
        /// receives null and returns null.
        /// </summary>
        TypeReferenceExpression GetMasterPageType(AspDirective masterTypeDirective)
        {
            if (masterTypeDirective == null)
                return null;
            XmlAttribute virtualPathAttribute = masterTypeDirective.GetAttribute("VirtualPath");
            if (virtualPathAttribute != null)
                return GetMasterPageTypeFromVirtualPath(virtualPathAttribute);
            else
                return GetMasterPageTypeFromTypeName(masterTypeDirective.GetAttribute("TypeName"));
        }
        /// <summary>
        /// Takes the first MasterType directive, matched case-insensitively so "mastertype" also
        /// counts, and synthesizes a public read-only fake property named Master typed to the
        /// master page type; null when no directive or no type is found.
        /// </summary>
        LanguageElement GetShadowsMasterPageDeclaration(SourceFile file)
        {
            if (file == null)
                return null;
            ElementEnumerable elements = new ElementEnumerable(file, LanguageElementType.Master, false);
            AspDirective masterTypeDirective = null;
            foreach (HtmlElement node in elements)
            {
                if (node is AspDirective && string.Compare(node.Name, "MasterType", true) == 0)
                {
                    masterTypeDirective = (AspDirective)node;
                    break;
                }
            }
            if (masterTypeDirective == null)
                return null;
            TypeReferenceExpression typeRef = GetMasterPageType(masterTypeDirective);
            if (typeRef == null)
                return null;

            Property property = new Property("Master");
            property.SetMemberTypeReference(typeRef);
            property.SetFakeFlag(true);
            // IsNew gives the property the new modifier, marking it as hiding a base member with
            // the same name.
            property.IsNew = true;
            property.Visibility = MemberVisibility.Public;
            property.IsReadOnly = true;
            return property;
        }
        /// <summary>
        /// Order matters: directive references and HTML symbols come first so AddUniqeScripts can
        /// skip scripts already found under them, and the page class must exist before the Master
        /// property and server scripts are added into it.
        /// </summary>
        IElementCollection GetAspxSymbols(SourceFile file)
        {
            if (file == null)
                return null;
            IElementCollection scopes = new IElementCollection();

            LanguageElementCollection directives = GetAspxDirectiveReferences(file);
            if (directives != null)
                scopes.AddRange(directives);
            IElementCollection htmlScopes = GetHtmlSymbols(file, false);
            if (htmlScopes != null)
                scopes.AddRange(htmlScopes);
            LanguageElementCollection scripts = GetJavaScripts(file);
            if (scripts != null)
                AddUniqeScripts(scopes, scripts);

            Class aspxBaseClass;
            // This one flag decides both how the page class is built and whether server script
            // becomes members of that class.
            bool hasNoCodeFile = SourceModelUtils.AspxHasNoCodeFile(file);
            LanguageElementCollection aspxSymbols = GetServerControls(file, hasNoCodeFile, out aspxBaseClass);
            if (aspxSymbols != null && aspxSymbols.Count > 0)
                scopes.AddRange(aspxSymbols);

            LanguageElement masterPageDecl = GetShadowsMasterPageDeclaration(file);
            // The Master property is attached only to a page class; when no class could be created
            // it is dropped.
            if (masterPageDecl != null && aspxBaseClass != null)
                aspxBaseClass.AddNode(masterPageDecl);

            LanguageElementCollection aspxCodeBehindScripts = GetServerScripts(file);
            if (aspxCodeBehindScripts != null)
            {
                // Server script becomes members of the page class only when the page has no code
                // file, each staying in its script in the page's tree. Otherwise it is listed at the root.
                if (hasNoCodeFile && aspxBaseClass != null)
                    foreach (LanguageElement member in aspxCodeBehindScripts)
                    {
                        // Parent is read before AddNode and written back after it, so the member
                        // is listed in the page class while its Parent remains the script block;
                        // changing the order of these three lines breaks that.
                        LanguageElement script = member.Parent;
                        aspxBaseClass.AddNode(member);
                        member.SetParent(script);
                    }
                else
                    scopes.AddRange(aspxCodeBehindScripts);
            }

            return scopes;
        }
        /// <summary>
        /// Follows the ChildSelector chain recursively and returns true as soon as any link has the
        /// requested type; a null link ends the chain with false.
        /// </summary>
        bool ContainsSelectorWithSpecificType(ICssSelector selector, CssSelectorType selectorType)
        {
            if (selector == null)
                return false;
            if (selector.SelectorType == selectorType)
                return true;
            return ContainsSelectorWithSpecificType(selector.ChildSelector, selectorType);
        }

        /// <summary>
        /// Hash selectors are id selectors, so this tells whether the rule targets an element id.
        /// </summary>
        bool ContainsHashSelector(ICssStyleRule styleRule)
        {
            return ContainsSelectorWithSpecificType(styleRule, CssSelectorType.Hash);
        }

        /// <summary>
        /// A rule counts as a class rule when any selector chain contains either the Class or the
        /// TagAndClass selector type.
        /// </summary>
        bool ContainsClassSelector(ICssStyleRule styleRule)
        {
            return ContainsSelectorWithSpecificType(styleRule, CssSelectorType.Class) || ContainsSelectorWithSpecificType(styleRule, CssSelectorType.TagAndClass);
        }

        /// <summary>
        /// Checks every selector of the rule's list; a null rule or a null list gives false.
        /// </summary>
        bool ContainsSelectorWithSpecificType(ICssStyleRule styleRule, CssSelectorType selectorType)
        {
            if (styleRule == null)
                return false;
            ICssSelectorCollection selectors = styleRule.Selectors;
            if (selectors == null)
                return false;
            foreach (ICssSelector selector in selectors)
            {
                if (ContainsSelectorWithSpecificType(selector, selectorType))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Keeps only CSS rules with a class or id selector, so rules using only other selector
        /// types produce no symbol; returns an empty collection, not null, when nothing matches.
        /// </summary>
        private IElementCollection GetCssSymbols(SourceFile file)
        {
            if (file == null)
                return null;
            IElementCollection list = new IElementCollection();
            ElementEnumerable elements = new ElementEnumerable(file, LanguageElementType.CssStyleRule, true);
            if (elements == null)
                return list;
            foreach (IElement element in elements)
            {
                ICssStyleRule styleRule = element as ICssStyleRule;
                if (styleRule != null)
                {
                    if (ContainsClassSelector(styleRule) || ContainsHashSelector(styleRule))
                        list.Add(styleRule);
                }
            }
            return list;
        }
        /// <summary>
        /// Builds a new script element spanning parent's range, marked with language="javascript",
        /// that holds clones of the given nodes so the originals stay in their tree; it is parented
        /// to parent but not added to it, which callers do.
        /// </summary>
        static LanguageElement WrapJavaScriptSymbols(NodeList elements, LanguageElement parent)
        {
            if (parent == null || elements == null)
                return null;
            HtmlScriptDefinition script = new HtmlScriptDefinition();
            script.SetRange(parent.Range);
            script.CodeRange = parent.Range;
            script.SetParent(parent);
            script.AddAttribute("language", "javascript");
            foreach (object element in elements)
            {
                LanguageElement langElement = element as LanguageElement;
                if (langElement == null)
                    continue;
                LanguageElement clonedElement = langElement.Clone() as LanguageElement;
                if (clonedElement != null)
                    script.AddNode(clonedElement);
            }
            return script;
        }
		/// <summary>
		/// Wraps all top-level nodes of a JavaScript file into one script element and returns it as
		/// the only entry; file must not be null because its Nodes are read directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IElementCollection GetJavaScriptSymbols(SourceFile file)
        {
            IElementCollection list = new IElementCollection();
            IElement script = WrapJavaScriptSymbols(file.Nodes, file);
            if (script != null)
                list.Add(script);
            return list;
        }
        /// <summary>
        /// Returns the namespace references from the root's xmlns attributes followed by the
        /// synthesized namespace; null when there is no root element or no class could be built.
        /// </summary>
        IElementCollection GetXamlSymbols(SourceFile file)
        {
            if (file == null)
                return null;
            IElementCollection list = new IElementCollection();
            LanguageElementCollection namespaceRefs;
            Namespace nameSpace = GetXamlRootControlDeclaration(file, out namespaceRefs);
            if (nameSpace == null)
                return null;
            list.AddRange(namespaceRefs);
            list.Add(nameSpace);
            return list;
        }
        /// <summary>
        /// Builds the namespace and class from the root element, parents them and the namespace
        /// references to the file, adds InitializeComponent and _contentLoaded, and only then fills
        /// InitializeComponent, because that pass also adds named-element fields to the same class.
        /// </summary>
        Namespace GetXamlRootControlDeclaration(SourceFile file, out LanguageElementCollection namespaceRefs)
        {
            HtmlElement element;
            Class controlClass;
            string xAlias;
            Namespace nameSpace = GetXamlRootElement(file, out element, out namespaceRefs, out controlClass, out xAlias);
            if (nameSpace != null)
                nameSpace.SetParent(file);
            if (namespaceRefs != null)
            {
                foreach (LanguageElement namespaceRef in namespaceRefs)
                    namespaceRef.SetParent(file);
            }
            Method intializeComponentMethod;
            AddXamlDefaultSymbols(controlClass, out intializeComponentMethod);
            if (intializeComponentMethod == null)
                return null;
            BuildInitializeComponentMethodWithXaml(element, controlClass, intializeComponentMethod, xAlias);
            return nameSpace;
        }
        /// <summary>
        /// Cuts piece off the end of range and returns the cut part; range ends at offset 20 and
        /// piece "Main" give a result of 16 to 20, and range shrinks to end at 15, one more to skip
        /// the dot.
        /// </summary>
        SourceRange ExtractLastPieceRange(string piece, ref SourceRange range)
        {
            SourceRange result = new SourceRange(range.End.Line, range.End.Offset - piece.Length, range.End.Line, range.End.Offset);
            range = new SourceRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset - piece.Length - 1);
            return result;
        }
        /// <summary>
        /// Turns dotted text into a qualifier chain built from right to left: "A.B.C" gives a
        /// qualified type reference C, qualified by an element reference B, qualified by a plain
        /// reference A, each name range taken from the end of the shrinking range; a single piece
        /// gives a simple type reference.
        /// </summary>
        Expression ConvertToXamlTypeReference(Expression rightSide)
        {
            if (rightSide == null)
                return null;
            string rightSideText = rightSide.ToString();
            string[] pieces = rightSideText.Split(new string[] { STR_NameSeparator }, StringSplitOptions.None);
            if (pieces.Length == 0)
                return rightSide;
            if (pieces.Length == 1)
                return new TypeReferenceExpression(rightSideText, rightSide.Range);
            string piece = pieces[pieces.Length - 1];
            SourceRange range = rightSide.Range;
            QualifiedTypeReferenceExpression result = new QualifiedTypeReferenceExpression(piece);
            result.NameRange = ExtractLastPieceRange(piece, ref range);
            // The outer reference keeps the whole original range, while range has already been
            // shrunk for the inner pieces.
            result.SetRange(rightSide.Range);
            IHasQualifier parent = result;
            for (int i = pieces.Length - 2; i >= 0; i--)
            {
                piece = pieces[i];
                // The leftmost piece becomes a plain element reference and ends the chain.
                if (i == 0)
                {
                    ElementReferenceExpression first = new ElementReferenceExpression(piece);
                    first.SetRange(range);
                    first.NameRange = ExtractLastPieceRange(piece, ref range);
                    parent.Qualifier = first;
                    ((LanguageElement)parent).AddDetailNode(first);
                    break;
                }
                QualifiedElementReference qualifiedReference = new QualifiedElementReference(piece);
                qualifiedReference.SetRange(range);
                qualifiedReference.NameRange = ExtractLastPieceRange(piece, ref range);
                parent.Qualifier = qualifiedReference;
                ((LanguageElement)parent).AddDetailNode(qualifiedReference);
                parent = qualifiedReference;
            }
            return result;
        }
        /// <summary>
        /// Iterator that yields one assignment per attribute other than xmlns; x:Class and
        /// x:Subclass values become type references, and qualifying Name attributes add a field to
        /// controlClass. Because it is lazy, fields are added only as the sequence is enumerated.
        /// </summary>
        IEnumerable<AssignmentExpression> GetPropertyInitializationFromXamlAttributes(HtmlElement htmlElement, TypeReferenceExpression parentTypeRef, string xAlias, Class controlClass)
        {
            foreach (HtmlAttribute htmlAttribute in htmlElement.Attributes)
            {
                if (htmlAttribute.Name.StartsWith(STR_Xmlns))//skip namespace aliases
                    continue;
                PrepareXamlNameArgs args;
                Expression rightSide;
                PrepareXamlAttribute(htmlAttribute, out args, out rightSide);
                ReferenceExpressionBase left = XamlNamespaceHelper.CreateXamlReference(args);
                // Only attributes whose alias equals the XAML language alias get their Class or
                // Subclass value converted.
                if (args.Alias == xAlias)
                {
                    if (args.FirstPropertyNameIs(STR_Class) || args.FirstPropertyNameIs(STR_Subclass))
                        rightSide = ConvertToXamlTypeReference(rightSide);
                }
                AssignmentExpression result = CreateXamlPropertyInitializer(left, htmlAttribute.Range, rightSide);
                // The alias is not part of the Name test; a field is made only when the attribute
                // has no type part, the value parsed, the element is not x:Reference and it is not
                // inside a resources data template.
                if (!IsXReference(htmlElement, xAlias)
                    && args.FirstPropertyNameIs(STR_Name) && string.IsNullOrEmpty(args.TypeName)
                    && rightSide != null && !IsInsideResourcesDataTemplate(htmlElement))
                {
                    // The field is typed by a clone of the element's type reference because
                    // GetXamlField makes the type reference a child of the field.
                    Variable xamlField = GetXamlField(rightSide.Name, parentTypeRef.Clone() as TypeReferenceExpression, rightSide.Range, rightSide.NameRange);
                    controlClass.AddNode(xamlField);
                }
                yield return result;
            }
        }
        /// <summary>
        /// True when the tag is exactly "&lt;alias&gt;:Reference"; with an empty alias only the tag
        /// ":Reference" matches.
        /// </summary>
        bool IsXReference(HtmlElement htmlElement, string xAlias)
        {
            string s = string.Format("{0}:{1}", xAlias, STR_Reference);
            return htmlElement.Name == s;
        }
        /// <summary>
        /// Iterator over child elements: a tag with no property names after PrepareXamlTagName is a
        /// child control and goes to childrenControls; any other is a property element whose
        /// content becomes the assignment's right side. Both lists fill only as the sequence is
        /// enumerated, so callers must finish it before reading them.
        /// </summary>
        IEnumerable<AssignmentExpression> GetPropertyInitializationFromXamlNodes(HtmlElement htmlElement, LanguageElementCollection childrenControls, LanguageElementCollection propertyInitializers, string xAlias, Class controlClass)
        {
            foreach (LanguageElement element in htmlElement.Nodes)
            {
                HtmlElement subElement = element as HtmlElement;
                if (subElement == null)
                    continue;
                PrepareXamlNameArgs args;
                PrepareXamlTagName(subElement, out args);
                if (args != null && args.PropertyNames.Count == 0)
                {
                    childrenControls.Add(subElement);
                    continue;//it's the child control definition
                }
                propertyInitializers.Add(subElement);
                ReferenceExpressionBase left = XamlNamespaceHelper.CreateXamlReference(args);
                Expression rightSide = GetExpressionFromXamlNodes(subElement.Nodes, xAlias, controlClass);
                AssignmentExpression result = CreateXamlPropertyInitializer(left, subElement.Range, rightSide);
                yield return result;
            }
        }
        /// <summary>
        /// Keeps only HtmlElement nodes; null input gives null, and an empty list is returned as
        /// the same instance.
        /// </summary>
        NodeList FilterHtmlElements(NodeList nodes)
        {
            if (nodes == null)
                return null;
            if (nodes.Count == 0)
                return nodes;
            NodeList result = new NodeList();
            foreach (IElement node in nodes)
            {
                if (node is HtmlElement)
                    result.Add(node);
            }
            return result;
        }
        /// <summary>
        /// No elements give null; a single element, when not building children, gives its creation
        /// expression directly; otherwise each element becomes an initializer entry of a typeless
        /// creation expression, so a Children value is wrapped even for one child.
        /// </summary>
        Expression GetExpressionFromXamlNodes(NodeList nodes, string xAlias, Class controlClass, bool isChildrenExpression = false)
        {
            nodes = FilterHtmlElements(nodes);
            if (nodes.Count == 0)
                return null;
            if (!isChildrenExpression && nodes.Count == 1)
                return GetXamlTypeCreationExpression(nodes[0] as HtmlElement, xAlias, controlClass);
            ObjectCreationExpression result = new ObjectCreationExpression(null);
            result.ObjectInitializer = new ObjectInitializerExpression();
            foreach (LanguageElement item in nodes)
            {
                HtmlElement htmlElement = item as HtmlElement;
                if (htmlElement != null)
                {
                    Expression expression = GetXamlTypeCreationExpression(htmlElement, xAlias, controlClass);
                    result.ObjectInitializer.AddInitializer(expression);
                    result.ObjectInitializer.SetRange(SourceRange.Union(result.ObjectInitializer.Range, expression.Range));
                }
            }
            result.SetRange(result.ObjectInitializer.Range);
            result.NameRange = result.Range;
            return result;
        }
        /// <summary>
        /// Builds a creation expression for one element whose initializer holds, in order,
        /// attribute assignments, property-element assignments and a Children assignment spanning
        /// the element's inner range; the finally block also runs on the early return when there
        /// are no children, so every result's range and NameRange cover the element.
        /// </summary>
        Expression GetXamlTypeCreationExpression(HtmlElement node, string xAlias, Class controlClass)
        {
            PrepareXamlNameArgs args;
            PrepareXamlTagName(node, out args);
            TypeReferenceExpression typeRef = XamlNamespaceHelper.CreateXamlReference(args) as TypeReferenceExpression;
            ObjectCreationExpression result = new ObjectCreationExpression(typeRef);
            ObjectInitializerExpression objInitializerList = new ObjectInitializerExpression();
            result.ObjectInitializer = objInitializerList;
            try
            {
                foreach (AssignmentExpression p in GetPropertyInitializationFromXamlAttributes(node, typeRef, xAlias, controlClass))
                {
                    objInitializerList.AddInitializer(p);
                    objInitializerList.SetRange(SourceRange.Union(objInitializerList.Range, p.Range));
                }

                LanguageElementCollection childrenControls = new LanguageElementCollection();
                LanguageElementCollection propertyInitializers = new LanguageElementCollection();
                // Enumerating this loop to the end is what fills childrenControls, which is read
                // right after it.
                foreach (AssignmentExpression p in GetPropertyInitializationFromXamlNodes(node, childrenControls, propertyInitializers, xAlias, controlClass))
                {
                    objInitializerList.AddInitializer(p);
                    objInitializerList.SetRange(SourceRange.Union(objInitializerList.Range, p.Range));
                }
                Expression childrenExpression = GetExpressionFromXamlNodes(childrenControls, xAlias, controlClass, true);
                if (childrenExpression == null)
                    return result;

                var innerRange = new SourceRange(node.InnerRange);

                ReferenceExpressionBase xamlChildrenReference = XamlNamespaceHelper.CreateXamlReference(new PrepareXamlNameArgs(STR_Children));
                var childrenAssignment = CreateXamlPropertyInitializer(xamlChildrenReference, innerRange, childrenExpression);
                objInitializerList.AddInitializer(childrenAssignment);
                objInitializerList.SetRange(SourceRange.Union(objInitializerList.Range, childrenAssignment.Range));
            }
            catch
            {
                throw;
            }
            finally
            {
                result.SetRange(SourceRange.Union(result.Range, node.Range));
                result.NameRange = result.Range;
            }
            return result;
        }
        /// <summary>
        /// A non-empty element range becomes the assignment's range; otherwise the union of both
        /// sides is used, which needs a non-null right side.
        /// </summary>
        AssignmentExpression CreateXamlPropertyInitializer(ReferenceExpressionBase propertyRef, SourceRange elementRange, Expression expression)
        {
            AssignmentExpression result = new AssignmentExpression(propertyRef, "=", expression);
            if (!elementRange.IsEmpty)
            {
                result.SetRange(elementRange);
                return result;
            }
            result.SetRange(SourceRange.Union(propertyRef.Range, expression.Range));
            return result;
        }
        /// <summary>
        /// Copies both sides into an assignment statement and applies the same empty-range fallback
        /// to the sides' union.
        /// </summary>
        Assignment ConvertToXamlPropertyAssignment(AssignmentExpression propInitializer)
        {
            Assignment result = new Assignment();
            result.AssignmentOperator = AssignmentOperatorType.Assign;
            result.LeftSide = propInitializer.LeftSide;
            result.Expression = propInitializer.RightSide;

            if (propInitializer.Range.IsEmpty)
                result.SetRange(SourceRange.Union(result.LeftSide.Range, result.Expression.Range));
            else
                result.SetRange(propInitializer.Range);
            return result;
        }
        /// <summary>
        /// Joins the class name with its parent namespace name and their name ranges, then reuses
        /// ConvertToXamlTypeReference to split it back into a chain; namespace "App" and class
        /// "Main" give "App.Main", a reference Main qualified by App.
        /// </summary>
        TypeReferenceExpression GetXamlParentTypeReference(Class controlClass)
        {
            string controlClassFullName = controlClass.Name;
            SourceRange controlClassFullNameRange = controlClass.NameRange;

            Namespace ns = controlClass.GetParentNamespace();
            if (ns != null)
            {
                controlClassFullName = ns.Name + STR_NameSeparator + controlClassFullName;
                controlClassFullNameRange = SourceRange.Union(ns.NameRange, controlClassFullNameRange);
            }
            return ConvertToXamlTypeReference(new TypeReferenceExpression(controlClassFullName, controlClassFullNameRange)) as TypeReferenceExpression;
        }
        /// <summary>
        /// Runs the same three passes as GetXamlTypeCreationExpression but emits assignment
        /// statements into InitializeComponent, widening the method's range after each one.
        /// </summary>
        void BuildInitializeComponentMethodWithXaml(HtmlElement rootHtmlElement, Class controlClass, Method initializeComponentMethod, string xAlias)
        {
            TypeReferenceExpression parentTypeRef = GetXamlParentTypeReference(controlClass);

            foreach (AssignmentExpression p in GetPropertyInitializationFromXamlAttributes(rootHtmlElement, parentTypeRef, xAlias, controlClass))
            {
                Assignment assignmentStatement = ConvertToXamlPropertyAssignment(p);
                initializeComponentMethod.AddNode(assignmentStatement);
                initializeComponentMethod.SetRange(SourceRange.Union(initializeComponentMethod.Range, assignmentStatement.Range));
            }

            LanguageElementCollection childrenControls = new LanguageElementCollection();
            LanguageElementCollection propertyInitializers = new LanguageElementCollection();
            // As in GetXamlTypeCreationExpression, this loop must complete before childrenControls
            // is used below.
            foreach (AssignmentExpression p in GetPropertyInitializationFromXamlNodes(rootHtmlElement, childrenControls, propertyInitializers, xAlias, controlClass))
            {
                Assignment assignmentStatement = ConvertToXamlPropertyAssignment(p);
                initializeComponentMethod.AddNode(assignmentStatement);
                initializeComponentMethod.SetRange(SourceRange.Union(initializeComponentMethod.Range, assignmentStatement.Range));
            }
            Expression childrenExpression = GetExpressionFromXamlNodes(childrenControls, xAlias, controlClass, true);
            if (childrenExpression == null)
                return;

            var innerRange = new SourceRange(rootHtmlElement.InnerRange);
            if (propertyInitializers.Count > 0)
                innerRange.Start = propertyInitializers[propertyInitializers.Count - 1].Range.End;

            ReferenceExpressionBase xamlContentReference = XamlNamespaceHelper.CreateXamlReference(new PrepareXamlNameArgs(STR_Children));
            // The Children statement is given an empty range, so its range falls back to the union
            // of its left and right sides.
            Assignment childrenAssignment = ConvertToXamlPropertyAssignment(CreateXamlPropertyInitializer(xamlContentReference, SourceRange.Empty, childrenExpression));
            initializeComponentMethod.AddNode(childrenAssignment);
            initializeComponentMethod.SetRange(SourceRange.Union(initializeComponentMethod.Range, childrenAssignment.Range));
        }
        /// <summary>
        /// Splits the tag name with the helper; when no type part is found, the first property name
        /// is moved into TypeName, so property names ["Grid", "RowDefinitions"] become type "Grid"
        /// with property ["RowDefinitions"], and ["Button"] becomes type "Button" with no
        /// properties, which marks a child control.
        /// </summary>
        void PrepareXamlTagName(HtmlElement htmlElement, out PrepareXamlNameArgs args)
        {
            string name = htmlElement.Name;
            SourceRange nameRange = htmlElement.NameRange;
            XamlNamespaceHelper.PrepareXamlName(name, nameRange, out args);
            //check the default namespace. It is described in a separate xmlns attribute
            if (string.IsNullOrEmpty(args.TypeName) && args.PropertyNames.Count > 0)
            {
                args.TypeName = args.PropertyNames[0];
                args.TypeNameRange = args.PropertyNameRanges[0];
                args.PropertyNames.RemoveAt(0);
                args.PropertyNameRanges.RemoveAt(0);
            }
        }
        /// <summary>
        /// The right side is a clone of the attribute's inline expression when there is one,
        /// leaving the attribute's own node in place; otherwise it is a reference to the raw value
        /// ranged over the value, passed through the helper.
        /// </summary>
        void PrepareXamlAttribute(HtmlAttribute attribute, out PrepareXamlNameArgs args, out Expression rightSide)
        {
            XamlNamespaceHelper.PrepareXamlName(attribute.Name, attribute.NameRange, out args);
            if (attribute.InlineExpression != null)
            {
                rightSide = attribute.InlineExpression.Clone() as Expression;
            }
            else
            {
                rightSide = new ElementReferenceExpression(attribute.Value);
                rightSide.SetRange(attribute.ValueRange);
                rightSide.NameRange = attribute.ValueRange;
                rightSide = XamlNamespaceHelper.PrepareXamlReferenceIfNeed(rightSide as IReferenceExpression) as Expression;
            }
        }
        /// <summary>
        /// Steps through siblings to the first HtmlElement; when none exists the starting element
        /// is returned, so the caller's cast to HtmlElement can give null.
        /// </summary>
        LanguageElement GetFirstHtmlElement(LanguageElement element)
        {
            LanguageElement result = element;
            while (result != null && !(result is HtmlElement))
                result = result.NextSibling;
            if (result == null)
                return element;
            return result;
        }
        /// <summary>
        /// The namespace falls back to the project name, so file.Project must be set when x:Class
        /// has no namespace; without a class name the class is named after the tag plus the file
        /// name's hash code and gets a FakeNameAttribute, so "Window" with a negative hash gives a
        /// name like "Window-123".
        /// </summary>
        Namespace GetXamlRootElement(SourceFile file, out HtmlElement element, out LanguageElementCollection namespaceRefs, out Class controlClass, out string xAlias)
        {
            namespaceRefs = null;
            controlClass = null;
            xAlias = string.Empty;
            element = GetFirstHtmlElement(file.FirstChild) as HtmlElement;
            if (element == null)
                return null;
            // Must run before PrepareClassAttributeValue, which needs the x alias it finds.
            namespaceRefs = ExtractXamlNamespaces(element, out xAlias);
            PrepareXamlNameArgs args;
            PrepareXamlTagName(element, out args);
            TypeReferenceExpression controlBaseTypeRef = XamlNamespaceHelper.CreateXamlReference(args) as TypeReferenceExpression;

            string namespaceName;
            string className;
            SourceRange namespaceRange;
            SourceRange classRange;
            HtmlAttribute classAttribute = PrepareClassAttributeValue(element, xAlias, out namespaceName, out className, out namespaceRange, out classRange);

            Namespace nameSpace = new Namespace(!string.IsNullOrEmpty(namespaceName) ? namespaceName : file.Project.Name);
            nameSpace.NameRange = namespaceRange;

            bool emptyClassName = string.IsNullOrEmpty(className);
            controlClass = new Class(!emptyClassName ? className : element.Name + file.Name.GetHashCode());
            controlClass.NameRange = classRange;
            controlClass.SetRange(element.Range);
            controlClass.SetFakeFlag(true);
            // The base type taken from the root tag is both a detail node of the class and a
            // secondary ancestor.
            controlClass.AddDetailNode(controlBaseTypeRef);
            controlClass.SecondaryAncestorTypes.Add(controlBaseTypeRef);
            // The class is partial only when x:Class was present.
            if (classAttribute != null)
                controlClass.IsPartial = true;

            MemberVisibility classVisibility;
            HtmlAttribute classModifierAttribute = PrepareClassModifierAttributeValue(element, xAlias, out classVisibility);
            if (classModifierAttribute != null)
                controlClass.Visibility = classVisibility;
            if(emptyClassName)
                ((IHasAttributesModifier)controlClass).AddAttribute(new Attribute() { Name = "FakeNameAttribute" });


            nameSpace.SetRange(controlClass.Range);
            nameSpace.AddNode(controlClass);
            return nameSpace;
        }
        /// <summary>
        /// Splits the x:Class value at its last dot: "App.Views.Main" starting at offset 10 gives k
        /// = 9, namespace "App.Views" ending at offset 18 and class "Main" starting at 20; without
        /// a dot the namespace stays empty. An empty alias or a missing or empty attribute returns
        /// null with empty outputs.
        /// </summary>
        HtmlAttribute PrepareClassAttributeValue(HtmlElement element, string alias, out string namespaceName, out string className, out SourceRange namespaceNameRange, out SourceRange classNameRange)
        {
            namespaceNameRange = classNameRange = SourceRange.Empty;
            namespaceName = className = string.Empty;
            if (string.IsNullOrEmpty(alias))
                return null;
            HtmlAttribute result = element.GetAttribute(alias + STR_AliasSeparator + STR_Class) as HtmlAttribute;
            if (result == null)
                return null;
            string classValue = result.Value;
            SourceRange range = result.ValueRange;
            if (string.IsNullOrEmpty(classValue))
                return null;
            int k = classValue.LastIndexOf(STR_NameSeparator);
            if (k >= 0)
                namespaceName = classValue.Substring(0, k);
            className = classValue.Substring(k + 1);
            namespaceNameRange = new SourceRange(range.Start.Line, range.Start.Offset, range.End.Line, range.Start.Offset + k - 1);
            classNameRange = new SourceRange(range.Start.Line, range.Start.Offset + k + 1, range.End.Line, range.End.Offset);
            return result;
        }
        /// <summary>
        /// Leaves args null for attributes that are not xmlns, returns empty args for bare "xmlns",
        /// and otherwise takes the alias after "xmlns:", so "xmlns:local" gives "local" with a
        /// range starting six characters after the name start.
        /// </summary>
        void PrepareXmlnsAlias(HtmlAttribute htmlAttribute, out PrepareXamlNameArgs args)
        {
            args = null;
            string name = htmlAttribute.Name;
            if (!name.StartsWith(STR_Xmlns))
                return;
            args = new PrepareXamlNameArgs();
            if (name.Length == STR_Xmlns.Length)
                return;
            string alias = name.Substring(STR_Xmlns.Length + 1);
            args.Alias = alias;
            args.AliasRange = new SourceRange(htmlAttribute.NameRange.Start.Line,
                                                htmlAttribute.NameRange.Start.Offset + STR_Xmlns.Length + 1,
                                                htmlAttribute.NameRange.End.Line,
                                                htmlAttribute.NameRange.End.Offset);
        }
        /// <summary>
        /// Builds a namespace reference for each xmlns attribute, aliased or not, and records the x
        /// alias from whichever one maps to a XAML language URI, the last such one winning; xAlias
        /// stays empty when none does, and no x:Class is read then.
        /// </summary>
        LanguageElementCollection ExtractXamlNamespaces(HtmlElement element, out string xAlias)
        {
            xAlias = string.Empty;
            LanguageElementCollection namespaceRefs = new LanguageElementCollection();
            foreach (HtmlAttribute attribute in element.Attributes)
            {
                PrepareXamlNameArgs args;
                PrepareXmlnsAlias(attribute, out args);
                if (args == null)
                    continue;

                string s = attribute.Value;
                if (s == STR_nsXaml_2006 || s == STR_nsXaml_2009)
                    xAlias = args.Alias;
                NamespaceReference nsRef = null;
                if (string.IsNullOrEmpty(args.Alias))
                {
                    nsRef = new NamespaceReference(s);
                }
                else
                {
                    nsRef = new NamespaceReference(args.Alias, s);
                    Expression aliasRef = new ElementReferenceExpression(args.Alias, args.AliasRange);
                    nsRef.AddDetailNode(aliasRef);
                    nsRef.AliasNameRange = aliasRef.NameRange;
                }
                string prefix, localName;
                XamlNamespaceHelper.PrepareNsReference(s, out prefix, out localName);
                SourceRange nameRange = attribute.ValueRange.Clone();
                ReferenceExpressionBase reference = new ElementReferenceExpression(s, nameRange);
                // When the helper finds a prefix, the value reference is replaced by one covering
                // only that prefix, located with IndexOf in the original value.
                if (!string.IsNullOrEmpty(prefix))
                {
                    int pos = s.IndexOf(prefix);
                    s = prefix;
                    int start = nameRange.Start.Offset + pos;
                    nameRange = new SourceRange(nameRange.Start.Line, start, nameRange.End.Line, start + prefix.Length);
                    reference = new ElementReferenceExpression(s, nameRange);
                    reference = XamlNamespaceHelper.PrepareXamlReferenceIfNeed(reference) as ReferenceExpressionBase;
                }
                nsRef.AddDetailNode(reference);
                nsRef.SetRange(attribute.Range);
                nsRef.NameRange = attribute.ValueRange;
                namespaceRefs.Add(nsRef);
            }
            return namespaceRefs;
        }
        /// <summary>
        /// Adds an InitializeComponent action method and a System.Boolean field _contentLoaded to
        /// the class; a null class leaves the method null, which makes
        /// GetXamlRootControlDeclaration return null.
        /// </summary>
        void AddXamlDefaultSymbols(Class type, out Method initializeComponentMethod)
        {
            initializeComponentMethod = null;
            if (type == null)
                return;
            initializeComponentMethod = new Method(string.Empty, STR_InitializeComponent);
            initializeComponentMethod.MethodType = MethodTypeEnum.Action;
            type.AddNode(initializeComponentMethod);
            Variable contentLoadedField = new Variable("System.Boolean", "_contentLoaded");
            type.AddNode(contentLoadedField);
        }
        /// <summary>
        /// C# compares "internal" case-sensitively and Visual Basic compares "Friend" ignoring
        /// case; other languages and empty input give false. _Project must be set.
        /// </summary>
        bool IsNotPublicClassModifier(string classModifier)
        {
            if (string.IsNullOrEmpty(classModifier))
                return false;
            ParserLanguageID languageId = ParserLanguage.FromString(_Project.Language);
            if (languageId == ParserLanguageID.CSharp)
                return classModifier == "internal";
            if (languageId == ParserLanguageID.VisualBasic)
                return string.Compare("Friend", classModifier, true) == 0;
            return false;
        }
        /// <summary>
        /// Uses the first attribute named the qualified ClassModifier; each enumerated element is
        /// cast to HtmlAttribute, and no match gives an empty modifier and so false.
        /// </summary>
        bool HasNotPublicClassModifier(ElementEnumerable e, string nameQualifier)
        {
            if (e == null)
                return false;
            string s = SourceModelUtils.GetXamlQualifiedName(STR_ClassModifier, nameQualifier);
            string classModifier = string.Empty;
            foreach (HtmlAttribute attr in e)
            {
                if (attr.Name == s)
                {
                    classModifier = attr.Value;
                    break;
                }
            }
            return IsNotPublicClassModifier(classModifier);
        }
        /// <summary>
        /// The type reference becomes the field's type, a detail node and a child of the field, so
        /// callers pass one that no other node uses.
        /// </summary>
        Variable GetXamlField(string name, TypeReferenceExpression typeRef, SourceRange range, SourceRange nameRange)
        {
            Variable field = new Variable(typeRef.Name, name);
            field.IsAspxTag = true;
            field.IsRunAtServer = true;
            field.SetRange(range);
            field.NameRange = nameRange;
            field.Visibility = MemberVisibility.Public;
            field.MemberTypeReference = typeRef;
            field.AddDetailNode(typeRef);
            typeRef.SetParent(field);
            return field;
        }
        /// <summary>
        /// Expects a lowercased name; any name starting with "on", such as an event handler
        /// attribute, plus the listed names have values that are treated as references.
        /// </summary>
        bool IsAspxFieldExpression(string name)
        {
            if (name == null || name.Length == 0)
                return false;
            if (name.StartsWith("on"))
                return true;
            if (name == "defaultbutton")
                return true;
            if (name == "controltovalidate")
                return true;
            if (name == "associatedcontrolid")
                return true;
            if (name == "contentplaceholderid")
                return true;
            if (name == "inherits")
                return true;
            return false;
        }
        /// <summary>
        /// Names excluded from field references; "class" is compared in its qualified form built
        /// from the lowercased qualifier.
        /// </summary>
        bool IsXamlFieldExpression(string name, string nameQualifier)
        {
            if (name == null || name.Length == 0)
                return false;
            if (name == "title"
                || name == STR_Xmlns
                || name == SourceModelUtils.GetXamlQualifiedName("class", nameQualifier)
                || name == "content"
                )
                return true;
            return false;
        }
        /// <summary>
        /// Adds a reference to the value of every attribute not excluded by IsXamlFieldExpression;
        /// nameQualifier must not be null because it is lowercased.
        /// </summary>
        void AddXamlFieldExpresions(Variable field, HtmlElement control, string nameQualifier)
        {
            if (field == null || control == null)
                return;
            HtmlAttributeCollection attributes = control.Attributes;
            if (attributes == null || attributes.Count == 0)
                return;
            foreach (HtmlAttribute htmlAttribute in attributes)
            {
                string attrName = htmlAttribute.Name.ToLower();
                if (attrName != null && attrName.Length > 0 && !IsXamlFieldExpression(attrName, nameQualifier.ToLower()))
                {
                    ElementReferenceExpression expr = new ElementReferenceExpression(htmlAttribute.Value);
                    expr.SetRange(htmlAttribute.ValueRange);
                    expr.NameRange = htmlAttribute.ValueRange;
                    field.AddNode(expr);
                }
            }
        }
        /// <summary>
        /// Walks up to the first ancestor-or-self whose name ends with ".Resources" and returns
        /// whether the text before it equals its parent's name, so "Window.Resources" under
        /// "Window" is true; a mismatch there returns false without looking further up.
        /// </summary>
        bool IsResourcesNode(HtmlElement node)
        {
            if ((node == null) || (node.Parent == null) || string.IsNullOrEmpty(node.Name))
                return false;
            if (!node.Name.EndsWith(STR_Resources))
                return IsResourcesNode(node.Parent as HtmlElement);
            // IndexOf finds the first ".Resources", so the prefix is what precedes that first
            // occurrence.
            string nodeName = node.Name.Substring(0, node.Name.IndexOf(STR_Resources));
            if (node.Parent.Name != nodeName)
                return false;
            return true;
        }
        /// <summary>
        /// Finds the nearest ancestor-or-self named DataTemplate and returns whether it lies within
        /// a resources element; nodes without a parent give false.
        /// </summary>
        bool IsInsideResourcesDataTemplate(HtmlElement node)
        {
            if ((node == null) || (node.Parent == null) || string.IsNullOrEmpty(node.Name))
                return false;
            if (node.Name == STR_DataTemplate)
                return IsResourcesNode(node.Parent as HtmlElement);
            return IsInsideResourcesDataTemplate(node.Parent as HtmlElement);
        }
        /// <summary>
        /// Builds a public variable initialized with ((qualifierName)name).propertyName and empty
        /// ranges; an empty property name gives null.
        /// </summary>
        InitializedVariable GetInitializedVariable(string name, string propertyName, SourceRange propertyRange, string qualifierName, SourceRange qualifierRange)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;
            ElementReferenceExpression variableExpression = new ElementReferenceExpression(name);
            TypeReferenceExpression typeExpression = new TypeReferenceExpression(qualifierName, qualifierRange);
            typeExpression.NameRange = qualifierRange;
            TypeCastExpression cast = new TypeCastExpression(typeExpression, variableExpression);
            ParenthesizedExpression parentheses = new ParenthesizedExpression(cast);
            QualifiedElementReference reference = new QualifiedElementReference(parentheses, propertyName, propertyRange);
            InitializedVariable variable = new InitializedVariable(string.Empty, name, reference);
            variable.IsAspxTag = true;
            variable.IsRunAtServer = true;
            variable.SetRange(SourceRange.Empty);
            variable.NameRange = SourceRange.Empty;
            variable.Visibility = MemberVisibility.Public;
            return variable;
        }
        /// <summary>
        /// Returns true when a file named the page name plus ".designer" plus one of the language's
        /// ';'-separated extensions exists on disk and is also in the project; a missing name,
        /// language or extension list gives false.
        /// </summary>
        bool IsWebApplicationFile(SourceFile fileNode)
        {
            if (string.IsNullOrEmpty(fileNode.Name))
                return false;
            string language = ParserServices.LanguageService.GetLanguageID(fileNode.AspPageLanguage);
            if (string.IsNullOrEmpty(language))
                return false;
            string supportedExtensions = ParserServices.LanguageService.GetSupportedFileExtensions(language);
            if (string.IsNullOrEmpty(supportedExtensions))
                return false;

            string baseCodeFileName = fileNode.Name + ".designer";
            string[] extensions = supportedExtensions.Split(new char[] { ';' });
            if (extensions == null || extensions.Length == 0)
                return false;
            for (int i = 0; i < extensions.Length; i++)
            {
                string codeFileName = baseCodeFileName + extensions[i];
                if (File.Exists(codeFileName) && _Project.FindDiskFile(codeFileName) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Climbs while the parent is a Namespace and stops at one with no parent; a parent that is
        /// not a Namespace makes the cast, and so the result, null.
        /// </summary>
        Namespace GetTopNamespace(Namespace nameSpace)
        {
            while (nameSpace != null && nameSpace.Parent != null)
                nameSpace = nameSpace.Parent as Namespace;
            return nameSpace;
        }

        /// <summary>
        /// Reads the Razor page base class from the project's web configuration; empty for a null
        /// project.
        /// </summary>
        string GetBaseRazorPageClassName(IProjectElement project)
        {
            if (project == null)
                return string.Empty;
            return WebConfigHelper.GetRazorPageBaseClass(project);
        }
        /// <summary>
        /// An empty configured base class gives null before any directive is read. Otherwise a
        /// model directive's model becomes the type argument; without one, an inherits directive's
        /// model is returned as the whole type; with neither, a configured "Base" becomes
        /// Base&lt;TModel&gt;.
        /// </summary>
        TypeReferenceExpression GetRazorPageBaseClass(SourceFile fileNode)
        {
            string baseType = GetBaseRazorPageClassName(fileNode.Project);
            if (string.IsNullOrEmpty(baseType))
                return null;

            string model = string.Empty;
            RazorInheritsDirective inheritsDirective = null;
            RazorModelDirective modelDirective = fileNode.FindChildByElementType(LanguageElementType.RazorModelDirective) as RazorModelDirective;
            TypeReferenceExpression expr = null;
            string language = SourceModelUtils.GetRazorLanguage(fileNode);
            SourcePoint modelPosition = new SourcePoint(1, 1);
            if (modelDirective != null)
                model = modelDirective.Model;
            else
            {
                inheritsDirective = fileNode.FindChildByElementType(LanguageElementType.RazorInheritsDirective) as RazorInheritsDirective;
                if (inheritsDirective != null)
                {
                    model = inheritsDirective.Model;
                    modelPosition = inheritsDirective.ModelRange.Start;
                    return ParserServices.LanguageService.ParseTypeReferenceExpression(model, modelPosition.Line, modelPosition.Offset, language) as TypeReferenceExpression;
                }
            }
            expr = ParserServices.LanguageService.ParseTypeReferenceExpression(baseType, 1, 1, language) as TypeReferenceExpression;

            if (string.IsNullOrEmpty(model))
                model = "TModel";

            if (modelDirective != null)
                modelPosition = modelDirective.ModelRange.Start;
            var modelExpression = ParserServices.LanguageService.ParseTypeReferenceExpression(model, modelPosition.Line, modelPosition.Offset, language) as TypeReferenceExpression;
            if (modelExpression != null)
                expr.AddTypeArgument(modelExpression);

            return expr;
        }

        /// <summary>
        /// The first directive with a parsable inherits attribute wins; a Control directive without
        /// one yields System.Web.UI.UserControl parented to the directive, other directives without
        /// one are skipped, and null means none qualified.
        /// </summary>
        Expression GetAspInheritsTypeReferenceExpression(SourceFile file)
        {
            if (file == null)
                return null;
            LanguageElementType[] types = { LanguageElementType.PageDeclaration,
					            LanguageElementType.ControlDeclaration,
					              LanguageElementType.ApplicationDeclaration,
					                  LanguageElementType.MasterDeclaration };
            ElementEnumerable elements = new ElementEnumerable(file, types, true);
            Expression reference;
            foreach (HtmlElement e in elements)
            {
                reference = GetAspxAttributeTypeReferenceExpression(file, e, "inherits");
                if (reference != null)
                    return reference;
                else if (e.ElementType == LanguageElementType.ControlDeclaration)
                {
                    TypeReferenceExpression expr = new TypeReferenceExpression("System.Web.UI.UserControl");
                    expr.SetParent(e);
                    return expr;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the page class unless there is no language service, no partial class support or
        /// a designer file exists. With a code file, "MySite.Pages.Default" becomes class "Default"
        /// inside fake namespaces "MySite.Pages" whose top is parented to the file; without a code
        /// file the full dotted name stays the class name.
        /// </summary>
        Class GetAspxPageBaseClass(SourceFile fileNode, bool hasNoCodeFile, out Namespace topNamespace)
        {
            topNamespace = null;
            if (fileNode == null)
                return null;
            if (!ParserServices.HasLanguageService || !ParserServices.SupportsPartialClasses())
                return null;
            if (IsWebApplicationFile(fileNode))
                return null;
            string typeName = SourceModelUtils.GetAspxPageClassName(fileNode);
            if (typeName == null)
                typeName = string.Empty;
            Namespace parentNamespace = null;
            int nameDotPos = typeName.LastIndexOf('.');
            if (nameDotPos >= 0 && !hasNoCodeFile)
            {
                string namespaceName = typeName.Substring(0, nameDotPos);
                typeName = typeName.Substring(nameDotPos + 1);
                LanguageElementCollection namespaceCollection = new LanguageElementCollection();
                parentNamespace = SourceModelUtils.RequestNamespace(namespaceCollection, namespaceName);
                parentNamespace.SetFakeFlag(true);
                topNamespace = GetTopNamespace(parentNamespace);
                if (topNamespace != null)
                {
                    topNamespace.SetFakeFlag(true);
                    topNamespace.SetParent(fileNode);
                }
            }
            Class aspxBaseClass = new Class(typeName);
            // Pages without a code file get a fake class whose base type comes from the Razor
            // configuration or the inherits directive.
            if (hasNoCodeFile)
            {
                aspxBaseClass.SetFakeFlag(true);
                TypeReferenceExpression typeRef = null;
                if (SourceModelUtils.IsRazorFile(fileNode))
                    typeRef = GetRazorPageBaseClass(fileNode);
                else
                    typeRef = GetAspInheritsTypeReferenceExpression(fileNode) as TypeReferenceExpression;
                aspxBaseClass.PrimaryAncestorType = typeRef;
            }

            if (parentNamespace != null)
                parentNamespace.AddNode(aspxBaseClass);
            else
                aspxBaseClass.SetParent(fileNode);
            aspxBaseClass.SetRange(fileNode.Range);
            string s = aspxBaseClass.FullName;
            return aspxBaseClass;
        }
        /// <summary>
        /// Synthesizes a protected Profile property typed ProfileCommon, parented to the file.
        /// </summary>
        LanguageElement GetAspxProfileProperty(SourceFile fileNode)
        {
            Property result = new Property("Profile");
            result.SetMemberTypeReference(new TypeReferenceExpression("ProfileCommon"));
            result.Visibility = MemberVisibility.Protected;
            result.SetParent(fileNode);
            return result;
        }
        /// <summary>
        /// Builds a fake field with no type or name holding one fake reference to referenceName,
        /// whose name range is a zero-width point at the file start.
        /// </summary>
        LanguageElement GetAspxFieldWithReference(SourceFile fileNode, string referenceName)
        {
            ElementReferenceExpression reference = new ElementReferenceExpression(referenceName);
            reference.SetFakeFlag(true);
            reference.NameRange = new TextRange(fileNode.Range.Start, fileNode.Range.Start);
            Variable activeField = new Variable();
            activeField.IsAspxTag = true;
            activeField.IsRunAtServer = true;
            activeField.AddNode(reference);
            activeField.SetParent(fileNode);
            activeField.SetFakeFlag(true);
            return activeField;
        }

        HtmlAttribute GetControlId(HtmlElement control)
        {
            if (control == null)
                return null;
            return control.Attributes["id"];
        }
        /// <summary>
        /// A tag containing a colon after its first character, such as "asp:Button", is itself the
        /// type name; other tags map, together with their type attribute, to a name in
        /// System.Web.UI.HtmlControls.
        /// </summary>
        string GetControlType(HtmlElement control)
        {
            if (control == null)
                return null;
            string tagName = control.Name;
            string type = null;
            HtmlAttribute typeAttribute = control.Attributes["type"];
            if (typeAttribute != null)
                type = typeAttribute.Value;

            int pos = tagName.IndexOf(":");
            if (pos > 0)
                return tagName;
            return GetHtmlControlType(tagName, type);
        }
        string GetHtmlControlType(string tagName, string type)
        {
            string typeName = HtmlControlHelper.GetSimpleTypeName(tagName, type);
            return SourceModelUtils.GetFullName("System.Web.UI.HtmlControls", typeName);
        }
        /// <summary>
        /// For server controls, clones of the attribute's script nodes go straight into the field;
        /// otherwise they are wrapped in a JavaScript script element added to the field. A missing
        /// field, attribute or script code adds nothing.
        /// </summary>
        void AddScriptCode(Variable field, HtmlAttribute attr, bool addToJScript)
        {
            if (field == null || attr == null || attr.ScriptCode == null)
                return;
            if (!addToJScript)
            {
                for (int n = attr.ScriptCode.Count, i = 0; i < n; i++)
                {
                    LanguageElement item = attr.ScriptCode[i];
                    if (item == null)
                        continue;
                    LanguageElement clonedElement = item.Clone() as LanguageElement;
                    if (clonedElement != null)
                        field.AddNode(clonedElement);
                }
            }
            else
            {
                LanguageElement containerScript = WrapJavaScriptSymbols(attr.ScriptCode, field);
                if (containerScript != null)
                    field.AddNode(containerScript);
            }
        }
        /// <summary>
        /// Attributes with script code are routed to AddScriptCode and skip the name check; others
        /// add a reference to their value when the lowercased name passes IsAspxFieldExpression, so
        /// onclick="Save" adds a reference named Save.
        /// </summary>
        void AddAspxFieldExpresionsOrScriptCode(Variable field, HtmlElement control)
        {
            if (field == null || control == null)
                return;
            HtmlAttributeCollection attributes = control.Attributes;
            if (attributes == null || attributes.Count == 0)
                return;
            bool addToJScript = !(control is ServerControlElement);
            foreach (HtmlAttribute htmlAttribute in attributes)
            {
                if (htmlAttribute.ScriptCode != null && htmlAttribute.ScriptCode.Count > 0)
                {
                    AddScriptCode(field, htmlAttribute, addToJScript);
                    continue;
                }
                string attrName = htmlAttribute.Name;
                if (attrName != null && attrName.Length > 0)
                {
                    attrName = attrName.ToLower();
                    if (IsAspxFieldExpression(attrName))
                    {
                        ElementReferenceExpression expr = new ElementReferenceExpression(htmlAttribute.Value);
                        expr.SetRange(htmlAttribute.ValueRange);
                        expr.NameRange = htmlAttribute.ValueRange;
                        field.AddNode(expr);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when no type can be derived. isWebSite, as computed, is true when the
        /// project is set and its IsWebSite is false; then the field is unnamed and the id value
        /// becomes a child reference, otherwise the field is named by the id.
        /// </summary>
        LanguageElement GetControlDeclarationFromHtmlElement(HtmlElement control)
        {
            if (control == null)
                return null;
            HtmlAttribute controlId = GetControlId(control);
            string controlIdValue = string.Empty;
            if (controlId != null)
                controlIdValue = controlId.Value;
            SourceRange controlIdNameRange = control.NameRange;
            if (controlId != null)
                controlIdNameRange = controlId.ValueRange;

            string controlType = GetControlType(control);
            if (controlType == null || controlType.Length == 0)
                return null;
            bool isWebSite = _Project != null && !(_Project as ProjectElement).IsWebSite;
            SourceFile file = control.FileNode;

            string fieldName = (isWebSite ? "" : controlIdValue);

            Variable control_current = new Variable(controlType, fieldName);
            if (file != null)
                control_current.SetParent(file);
            control_current.SetRange(control.Range);
            control_current.NameRange = controlIdNameRange;
            AddAspxFieldExpresionsOrScriptCode(control_current, control);

            if (isWebSite)
            {
                ElementReferenceExpression expr = new ElementReferenceExpression(controlIdValue);
                expr.SetRange(controlIdNameRange);
                expr.NameRange = controlIdNameRange;
                control_current.AddNode(expr);
                control_current.NameRange = SourceRange.Empty;//To disallow recognizor.
            }
            control_current.IsAspxTag = true;
            // Only controls with a runat attribute are run-at-server; elements chosen for their
            // script handlers have none.
            control_current.IsRunAtServer = control.Attributes["runat"] != null;
            TypeReferenceExpression control_current_TypeName = new TypeReferenceExpression(controlType);
            control_current.MemberTypeReference = control_current_TypeName;
            control_current.AddDetailNode(control_current_TypeName);
            return control_current;
        }
        /// <summary>
        /// With a page class the nugget tree is cloned into it; without one the original tree is
        /// added to the list.
        /// </summary>
        void AddAspNuggets(SourceFile file, LanguageElementCollection list, Class parentType)
        {
            LanguageElement tree = GetAspNuggetsTree(file);
            if (tree == null)
                return;
            if (parentType != null)
            {
                // The clone, not the original tree, is the node added to the type.
                LanguageElement treeClone = tree.Clone() as LanguageElement;
                if (treeClone != null)
                    parentType.AddNode(treeClone);
            }
            else
                list.Add(tree);
        }
        /// <summary>
        /// Adds the Profile property only in website projects, into the page class when there is
        /// one and into the list otherwise; _Project must be set.
        /// </summary>
        void AddProfileProperty(SourceFile file, LanguageElementCollection list, Class parentType)
        {
            if (!_Project.IsWebSite)
                return;
            LanguageElement jsStub = GetAspxProfileProperty(file);
            if (parentType != null)
                parentType.AddNode(jsStub);
            else
                list.Add(jsStub);
        }
        void AddField(SourceFile file, LanguageElementCollection list, Class parentType, string fieldName)
        {
            LanguageElement field = GetAspxFieldWithReference(file, fieldName);
            if (parentType != null)
                parentType.AddNode(field);
            else
                list.Add(field);
        }
        void AddAspxServerControlDeclarations(SourceFile file, LanguageElementCollection list, Class parentType)
        {
            // The ServerControls filter accepts only HTML elements with a run-at-server attribute.
            ElementEnumerable enumerable = new ElementEnumerable(file, new HtmlElementFilter(HtmlElementFilterOptions.ServerControls), true);
            foreach (object node in enumerable)
            {
                HtmlElement htmlNode = node as HtmlElement;
                if (htmlNode != null)
                {
                    LanguageElement control = GetControlDeclarationFromHtmlElement(htmlNode);
                    if (control != null)
                    {
                        if (parentType != null)
                            parentType.AddNode(control);
                        else
                            list.Add(control);
                    }
                }
            }
        }
        /// <summary>
        /// Controls found here always go to the list, never into the page class.
        /// </summary>
        void AddHtmlControlDeclarations(SourceFile file, LanguageElementCollection list)
        {
            ElementEnumerable enumerable = new ElementEnumerable(file, new HtmlElementFilter(HtmlElementFilterOptions.WithJScripts), true);
            foreach (object node in enumerable)
            {
                HtmlElement htmlNode = node as HtmlElement;
                if (htmlNode != null)
                {
                    LanguageElement control = GetControlDeclarationFromHtmlElement(htmlNode);
                    if (control != null)
                        list.Add(control);
                }
            }
        }
        /// <summary>
        /// The page class is created first because every helper adds into it when it exists; at the
        /// end the list receives the top namespace, which holds the class, or else the class
        /// itself, so the class is listed once.
        /// </summary>
        LanguageElementCollection GetServerControls(SourceFile file, bool hasNoCodeFile, out Class aspxBaseClass)
        {
            aspxBaseClass = null;
            if (file == null)
                return null;
            LanguageElementCollection list = new LanguageElementCollection();
            Namespace topNamespace;
            aspxBaseClass = GetAspxPageBaseClass(file, hasNoCodeFile, out topNamespace);
            AddAspNuggets(file, list, aspxBaseClass);
            AddField(file, list, aspxBaseClass, "Page_Load");
            AddField(file, list, aspxBaseClass, "Application_Start");
            AddProfileProperty(file, list, aspxBaseClass);
            //parsing ASPX server controls
            AddAspxServerControlDeclarations(file, list, aspxBaseClass);
            AddRazorFunctions(file, list, aspxBaseClass);
            if (topNamespace != null)
                list.Add(topNamespace);
            else if (aspxBaseClass != null)
                list.Add(aspxBaseClass);
            return list;
        }
		/// <summary>
		/// Matches code embeddings whose IsFunctionsEmbedding flag is set.
		/// </summary>
		private bool RazorFunctionsPredicate(IElement obj)
		{
			AspCodeEmbedding embedding = obj as AspCodeEmbedding;
			return embedding != null && embedding.IsFunctionsEmbedding;
		}
        /// <summary>
        /// Moves every detail node of each functions block into the page class, or into the result
        /// list when there is no class; matches that are not RazorFunctions are ignored.
        /// </summary>
        private void AddRazorFunctions(SourceFile file, LanguageElementCollection result, Class aspxBaseClass)
        {
            SourceTreeEnumerator functions = new SourceTreeEnumerator(file, new PredicateElementFilter(RazorFunctionsPredicate));
            while (functions.MoveNext())
            {
                RazorFunctions razorFunctions = functions.Current as RazorFunctions;
                if (razorFunctions != null && razorFunctions.DetailNodeCount != 0)
                {
                    for (int i = 0; i < razorFunctions.DetailNodeCount; i++)
                    {
                        LanguageElement elem = razorFunctions.DetailNodes[i] as LanguageElement;
                        if (elem != null)
                        {
                            if (aspxBaseClass != null)
                                aspxBaseClass.AddNode(elem);
                            else
                                result.Add(elem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ServerControls mode accepts elements with a run-at-server attribute; WithJScripts mode
        /// accepts elements without one that have an attribute containing script; non-HTML elements
        /// are rejected.
        /// </summary>
        private class HtmlElementFilter : IElementFilter
        {
            HtmlElementFilterOptions _Options;
            public HtmlElementFilter(HtmlElementFilterOptions options)
            {
                _Options = options;
            }
            /// <summary>
            /// True when any attribute passes check; a null element gives false.
            /// </summary>
            bool HasAttributes(HtmlElement element, System.Predicate<HtmlAttribute> check)
            {
                if (element == null)
                    return false;
                for (int i = 0; i < element.Attributes.Count; i++)
                {
                    HtmlAttribute htmlAttribute = element.Attributes[i];
                    if (check(htmlAttribute))
                        return true;
                }
                return false;
            }
            bool ContainsJScript(HtmlElement element)
            {
                if (element != null)
                    return HasAttributes(element, delegate(HtmlAttribute attr)
                    {
                        return SourceModelUtils.ContainsJScript(attr);
                    });
                return false;
            }
            bool HasRunAtServer(HtmlElement element)
            {
                if (element != null)
                    return HasAttributes(element, delegate(HtmlAttribute attr)
                    {
                        return SourceModelUtils.IsRunAtServerAttribute(attr);
                    });
                return false;
            }
            #region IElementFilter Members

            public bool Apply(IElement element)
            {
                HtmlElement htmlElement = element as HtmlElement;
                if (htmlElement == null)
                    return false;
                bool hasRunAtServer = HasRunAtServer(htmlElement);
                if (_Options == HtmlElementFilterOptions.ServerControls && hasRunAtServer)
                    return true;
                if (_Options == HtmlElementFilterOptions.WithJScripts && !hasRunAtServer)
                {
                    if (ContainsJScript(htmlElement))
                        return true;
                }
                return false;
            }

            public bool SkipChildren(IElement element)
            {
                return true;
            }

            #endregion
        }
        /// <summary>
        /// Selects which test HtmlElementFilter.Apply performs.
        /// </summary>
        private enum HtmlElementFilterOptions
        {
            ServerControls,
            WithJScripts
        }
        LanguageElementCollection GetHtmlControls(SourceFile file)
        {
            if (file == null)
                return null;
            LanguageElementCollection list = new LanguageElementCollection();
            AddHtmlControlDeclarations(file, list);
            return list;
        }
        /// <summary>
        /// Parses generated code in the given language and reparents each top-level node to the
        /// original file, so the symbols appear to come from it; empty content or a failed parse
        /// gives null.
        /// </summary>
        IElementCollection GetSymbolsFromContent(SourceFile file, string content, string language)
        {
            if (string.IsNullOrEmpty(content))
                return null;
            SourceFile generatedDataSetFile = SourceFile.Parse(content, language);
            if (generatedDataSetFile == null)
                return null;
            IElementCollection result = new IElementCollection();
            foreach (LanguageElement element in generatedDataSetFile.Nodes)
            {
                result.Add(element);
                element.SetParent(file);
            }
            return result;
        }
		/// <summary>
		/// Generates DataSet code from the file, in Visual Basic for Visual Basic projects and C#
		/// otherwise, then parses it; any exception thrown inside the try, including from a missing
		/// project, yields null.
		/// </summary>
		IElementCollection GetXsdFileSymbols(SourceFile file)
		{
			string fileName = file.Name;
			if (string.IsNullOrEmpty(fileName))
				return null;
			try
			{
				SchemaGenerator generator = new SchemaGenerator();
				ParserLanguageID languageId = ParserLanguage.FromString(_Project.Language);
				string language = languageId == ParserLanguageID.VisualBasic ? "Basic" : "CSharp";
				string content = generator.GenerateDataSetFromFile(fileName, language);
				return GetSymbolsFromContent(file, content, language);
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// ResX code is always generated and parsed as C#, whatever the project language; any
		/// exception yields null.
		/// </summary>
		IElementCollection GetResXFileSymbols(SourceFile file)
		{
			try
			{
				string fileName = file.Name;
				if (string.IsNullOrEmpty(fileName))
					return null;
				ResXCodeGenerator generator = new ResXCodeGenerator();
				string language = "CSharp";
				string content = generator.GenerateFromFile(fileName, language);
				return GetSymbolsFromContent(file, content, language);
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// WSDL proxy code is always generated and parsed as C#; any exception yields null.
		/// </summary>
		IElementCollection GetWsdlFileSymbols(SourceFile file)
		{
			string fileName = file.Name;
			if (string.IsNullOrEmpty(fileName))
				return null;
			try
			{
				WsdlCodeGenerator generator = new WsdlCodeGenerator();
				string language = "CSharp";
				string content = generator.GenerateCodeFromFile(fileName, language);
				return GetSymbolsFromContent(file, content, language);
			}
			catch (Exception)
			{
				return null;
			}
		}
        /// <summary>
        /// Returns the file's own top-level nodes that are LanguageElements, without copying them.
        /// </summary>
        IElementCollection GetCodeFileSymbols(SourceFile file)
        {
            IElementCollection list = new IElementCollection();
            for (int n = file.NodeCount, i = 0; i < n; i++)
            {
                LanguageElement element = file.Nodes[i] as LanguageElement;
                if (element != null)
                    list.Add(element);
            }
            return list;
        }
        /// <summary>
        /// Resolves the custom tool output name against the file's directory and checks that the
        /// project contains it; an empty name or any exception gives false.
        /// </summary>
        bool CustomToolOutputIsPresent(SourceFile file)
        {
            try
            {
                string customToolOutput = ParserServices.SourceModelService.GetCustomToolOutput(file);
                if (string.IsNullOrEmpty(customToolOutput))
                    return false;

                string path = Path.GetDirectoryName(file.FilePath);
                string filePath = Path.Combine(path, customToolOutput);
                return _Project.FindDiskFile(filePath) != null;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Besides custom tool output, any project file whose path starts, case-sensitively, with
        /// the designer name counts, so "Data.xsd" is matched by "Data.Designer.cs" in the same
        /// folder.
        /// </summary>
        bool DesignerFileIsPresent(SourceFile file)
        {
            if(CustomToolOutputIsPresent(file))
                return true;
            string fileName = file.FilePath;
            ISourceFileCollection files = _Project.GetAllFiles();
            string designerFileName = Path.ChangeExtension(fileName, STR_Designer);
            for (int i = 0; i < files.Count; i++)
            {
                SourceFile storedFile = files[i] as SourceFile;
                if (storedFile != null && !string.IsNullOrEmpty(storedFile.FilePath) && storedFile.FilePath.StartsWith(designerFileName))
                    return true;
            }
            return false;
        }
        public IElementCollection GetSymbols(SourceFile file)
        {
            bool addToRoot;
            return GetSymbols(file, out addToRoot);
        }
        /// <summary>
        /// The first matching kind wins, in order ASPX, JavaScript, CSS, HTML, XAML, XSD without a
        /// designer file, then ResX and WSDL in websites; addToRoot is true for those and false for
        /// plain code files or a null file. An XSD with a designer file falls through to plain code
        /// handling.
        /// </summary>
        public IElementCollection GetSymbols(SourceFile file, out bool addToRoot)
        {
            addToRoot = false;
            if (file == null)
                return null;
            if (SourceModelUtils.IsAspxFile(file))
            {
                addToRoot = true;
                return GetAspxSymbols(file);
            }
            if (SourceModelUtils.IsJavaScriptFile(file))
            {
                addToRoot = true;
                return GetJavaScriptSymbols(file);
            }
            if (SourceModelUtils.IsCssFile(file))
            {
                addToRoot = true;
                return GetCssSymbols(file);
            }
            if (SourceModelUtils.IsHtmlFile(file))
            {
                addToRoot = true;
                return GetHtmlSymbols(file, true);
            }
            if (SourceModelUtils.IsXamlFile(file))
            {
                addToRoot = true;
                return GetXamlSymbols(file);
            }
            if (SourceModelUtils.IsXsdFile(file) && !DesignerFileIsPresent(file))
            {
                addToRoot = true;
                return GetXsdFileSymbols(file);
            }
            if (NeedToGetResXFileSymbols(file))
            {
                addToRoot = true;
                return GetResXFileSymbols(file);
            }
            if (NeedToGetWsdlFileSymbols(file))
            {
                addToRoot = true;
                return GetWsdlFileSymbols(file);
            }
            return GetCodeFileSymbols(file);
        }
    }
}
