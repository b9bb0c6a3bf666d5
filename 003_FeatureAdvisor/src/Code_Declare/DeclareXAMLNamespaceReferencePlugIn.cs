/*
 * Provides two XAML refactorings: one adds an xmlns declaration for the undeclared type reference
 * under the caret, and the other adds declarations for every group of undeclared references in the
 * file. Each starts by reading the xmlns attributes of the file's top-level tags into
 * XamlNamespacesTable. It turns elements, attributes and markup-extension names into Reference
 * objects through GetReferenceData and checks whether the alias they use already resolves the
 * name. For undeclared names, FindDefinitons searches the project and its references for
 * namespaces holding a matching type. ElementDefinition turns those namespaces into candidate
 * xmlns values and picks the one closest to the existing declarations. The Apply methods then
 * insert new xmlns attributes after the last existing one, and prefix unqualified references with
 * the chosen alias.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Collections;
using DevExpress.Refactor.Core;
using System.Collections;
using System.Collections.Generic;

namespace Code_Declare
{
	public partial class DeclareXAMLNamespaceReferencePlugIn : StandardPlugIn
	{
		#region InitializePlugIn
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

        #region REF-012: Declare XAML namespace reference
        /// <summary>
        /// Markup extension names that GetReferenceData never reports as undeclared references,
        /// because StandardMarkupExtensions holds exactly these five.
        /// </summary>
        private const string STR_Binding = "Binding";
        private const string STR_DynamicResource = "DynamicResource";
        private const string STR_MultiBinding = "MultiBinding";
        private const string STR_PriorityBinding = "PriorityBinding";
        private const string STR_StaticResource = "StaticResource";

        /// <summary>
        /// Start of the generated CLR namespace value. ClrNamespacePrefix switches to STR_Using
        /// when the active project passes IsWinRTProject.
        /// </summary>
        private const string STR_ClrNamespace = "clr-namespace";
        private const string STR_Using = "using";

        #region Helper classes

        /// <summary>
        /// Pairs one candidate xmlns value with the namespace element it came from. The constructor
        /// seeds the list with that single element and nothing here adds more, so namespaces[0] in
        /// GeneratePrefix is always that element.
        /// </summary>
        class NamespaceDefinition
        {
            #region Private members

            private string xamlNamespace;
            private List<INamespaceElement> namespaces;

            #endregion

            #region Constructors

            public NamespaceDefinition(string xamlNamespace, INamespaceElement namespaceElement)
            {
                this.xamlNamespace = xamlNamespace;
                this.namespaces = new List<INamespaceElement>() { namespaceElement };
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Collects the prefixes XamlNamespaceHelper reports for this xmlns value on each held
            /// namespace element, skipping null results. The list may be empty, and
            /// GetXamlNamespaceReferenceCode then falls back to GeneratePrefix.
            /// </summary>
            public IEnumerable<string> GetXamlPrefixes()
            {
                List<string> xamlPrefixes = new List<string>();
                foreach (INamespaceElement element in namespaces)
                {
                    IEnumerable<string> prefixes = XamlNamespaceHelper.GetXamlPrefixes(element, xamlNamespace);
                    if (prefixes != null)
                        xamlPrefixes.AddRange(prefixes);
                }
                return xamlPrefixes;
            }

            /// <summary>
            /// Lower-cases only the first character of the namespace's Name. For example, Name
            /// "Controls" gives "controls". A null element or an empty name gives an empty string.
            /// </summary>
            public string GeneratePrefix()
            {
                INamespaceElement namespaceElement = namespaces[0];
                if (namespaceElement == null)
                    return string.Empty;
                string name = namespaceElement.Name;
                if (string.IsNullOrEmpty(name))
                    return string.Empty;
                return Char.ToLowerInvariant(name[0]) + name.Substring(1);
            }

            /// <summary>
            /// Uses List.Contains, so a match depends on how the namespace element implements
            /// Equals.
            /// </summary>
            public bool ContainsNamespace(INamespaceElement namespaceElement)
            {
                if (namespaces.Contains(namespaceElement))
                    return true;
                return false;
            }

            #endregion

            #region Public properties

            public string XamlNamespace { get { return xamlNamespace; } }

            #endregion
        }

        /// <summary>
        /// Caches, for each referenced type name, the namespace elements that FindDefinitons finds
        /// for one project, so a name used by many references is searched only once.
        /// </summary>
        class DefinitionsTable
        {
            #region Private members

            private Dictionary<string, List<INamespaceElement>> table;
            private ProjectElement project;

            #endregion

            #region Constructors

            public DefinitionsTable(ProjectElement project)
            {
                this.table = new Dictionary<string, List<INamespaceElement>>();
                this.project = project;
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Names already present are skipped.
            /// </summary>
            public void Build(IEnumerable<string> elements)
            {
                foreach (string element in elements)
                {
                    if (!table.ContainsKey(element))
                    {
                        // A name with no definitions still gets an entry holding an empty list.
                        // GetCommonDefinition depends on this, because it indexes
                        // table[element.Name] directly.
                        List<INamespaceElement> definitions = FindDefinitons(project, element);
                        table.Add(element, definitions);
                    }
                }
            }

            /// <summary>
            /// Builds an ElementDefinition from the first reference's definitions, then narrows it
            /// with Merge for each further reference, so only candidates whose namespace hosts
            /// every name survive. For example, if A is found in N1 and N2 and B only in N2, the
            /// result keeps N2's candidates. Empty input returns null. Every name must already be
            /// in the table through Build.
            /// </summary>
            public ElementDefinition GetCommonDefinition(IEnumerable<Reference> elements)
            {
                ElementDefinition definition = null;
                foreach (Reference element in elements)
                {
                    List<INamespaceElement> definitions = table[element.Name];
                    if (definition == null)
                        definition = new ElementDefinition(project, definitions);
                    else
                        definition.Merge(definitions);
                }
                return definition;
            }

            #endregion
        }

        /// <summary>
        /// Holds the candidate xmlns values for a set of namespace elements, as seen from the
        /// active project. Namespaces outside that project contribute the values
        /// XamlNamespaceHelper reports, and every accepted namespace also contributes a
        /// CLR-namespace form.
        /// </summary>
        class ElementDefinition
        {
            #region Private members

            private List<NamespaceDefinition> xamlNamespaces;
            private ProjectElement activeProject;
            private bool activeProjectIsWinRT;

            #endregion

            #region Constructors

            public ElementDefinition(ProjectElement activeProject, List<INamespaceElement> namespaces)
            {
                this.activeProject = activeProject;
                // This flag has to be set before the loop below, because AddClrNamespace reads
                // ClrNamespacePrefix, which depends on it.
                this.activeProjectIsWinRT = IsWinRTProject(activeProject);
                foreach (INamespaceElement namespaceElement in namespaces)
                    AddXamlNamespaces(namespaceElement);
            }

            #endregion

            #region Private methods

            /// <summary>
            /// Checks the project for one fixed project type GUID. A null project counts as not
            /// matching.
            /// </summary>
            private bool IsWinRTProject(ProjectElement project)
            {
                if (project == null)
                    return false;
                bool isWinRTProject = project.ContainsProjectTypeGuid("{BC8A1FFA-BEE3-4634-8014-F334798102B3}");
                return isWinRTProject;
            }

            private void AddXamlNamespaces(INamespaceElement namespaceElement)
            {
                if (namespaceElement == null)
                    return;
                // Helper-reported namespaces are looked up only for elements outside the active
                // project, which includes assembly namespaces with no project. Namespaces of the
                // active project get only the CLR form.
                if (namespaceElement.Project != activeProject) // Add Xaml namespaces
                {
                    IEnumerable<string> references = XamlNamespaceHelper.GetXamlNamespaces(namespaceElement);
                    // This early return also skips AddClrNamespace, so a null result leaves no
                    // candidate at all for this namespace.
                    if (references == null)
                        return; // Black box
                    foreach (string reference in references)
                    {
                        NamespaceDefinition xamlNamespace = new NamespaceDefinition(reference, namespaceElement);
                        XamlNamespaces.Add(xamlNamespace);
                    }
                }
                // Add ClrNamespace
                AddClrNamespace(namespaceElement);
            }

            /// <summary>
            /// Chooses the assembly part of the CLR-namespace value. With no ProjectElement, the
            /// name comes from the assembly model's reference; for another project it is that
            /// project's AssemblyName. The active project, or any missing piece, gives an empty
            /// string, and AddClrNamespace then omits the assembly part.
            /// </summary>
            private string GetAssemblyName(INamespaceElement namespaceElement)
            {
                if (namespaceElement == null)
                    return string.Empty;
                ProjectElement project = namespaceElement.Project as ProjectElement;
                if (project == null)
                {
                    IAssemblyModel assemblyModel = namespaceElement.AssemblyModel;
                    if (assemblyModel == null)
                        return string.Empty;
                    IAssemblyReference assembly = assemblyModel.Assembly;
                    if (assembly == null)
                        return string.Empty;
                    return assembly.Name;
                }
                if (project == activeProject)
                    return string.Empty;
                return project.AssemblyName;
            }

            private void AddClrNamespace(INamespaceElement namespaceElement)
            {
                if (namespaceElement == null)
                    return;
                string name = namespaceElement.FullName;
                string assemblyName = GetAssemblyName(namespaceElement);
                string xamlNamespace;
                // Example: namespace "A.B" from assembly "Lib" gives
                // "clr-namespace:A.B;assembly=Lib". In the active project it gives
                // "clr-namespace:A.B", or "using:A.B" when the WinRT flag is set.
                if (string.IsNullOrEmpty(assemblyName))
                    xamlNamespace = ClrNamespacePrefix + ":" + name;
                else
                    xamlNamespace = string.Format("{0}:{1};assembly={2}", ClrNamespacePrefix, name, assemblyName);
                XamlNamespaces.Add(new NamespaceDefinition(xamlNamespace, namespaceElement));
            }

            /// <summary>
            /// Picks a candidate in three passes: first one equal to an existing xmlns value, then
            /// one where either string starts with the other, and otherwise the first candidate.
            /// The order of the candidates therefore breaks ties. Null or empty input gives null.
            /// </summary>
            private NamespaceDefinition GetBestSuggestion(List<NamespaceDefinition> suggestions, List<string> existingNamespaces)
            {
                if (suggestions == null || suggestions.Count == 0)
                    return null;

                // exact match
                foreach (NamespaceDefinition suggestion in suggestions)
                {
                    foreach (string existingNamespace in existingNamespaces)
                    {
                        if (string.Compare(suggestion.XamlNamespace, existingNamespace) == 0)
                            return suggestion;
                    }
                }

                // closest match
                foreach (NamespaceDefinition suggestion in suggestions)
                {
                    foreach (string existingNamespace in existingNamespaces)
                    {
                        string suggestionStr = suggestion.XamlNamespace;
                        // Example: an existing "clr-namespace:A.B;assembly=Lib" starts with the
                        // candidate "clr-namespace:A.B", so that candidate is chosen.
                        if (existingNamespace.StartsWith(suggestionStr) || suggestionStr.StartsWith(existingNamespace))
                            return suggestion;
                    }
                }

                return suggestions[0];
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Walks the list backwards so that removing an entry doesn't shift entries not yet
            /// visited. A candidate stays only if its namespace element is one of the given
            /// namespaces.
            /// </summary>
            public void Merge(List<INamespaceElement> namespaces)
            { // Remove namespaces from XamlNamespaces that are not present in the namespaces
                for (int i = XamlNamespaces.Count - 1; i >= 0; i--)
                {
                    NamespaceDefinition xamlNameSpace = XamlNamespaces[i];

                    bool contains = false;
                    foreach (INamespaceElement namespaceElement in namespaces)
                    {
                        if (xamlNameSpace.ContainsNamespace(namespaceElement))
                        {
                            contains = true;
                            break;
                        }
                    }

                    if (!contains)
                        XamlNamespaces.Remove(xamlNameSpace);
                }
            }

            /// <summary>
            /// Returns either an empty list or a list with exactly one entry, the GetBestSuggestion
            /// result over a copy of the candidates. Callers still check Count != 1.
            /// </summary>
            public List<NamespaceDefinition> GetXamlNamespaces(List<string> existingNamespaces)
            {
                List<NamespaceDefinition> bestSuggestions = new List<NamespaceDefinition>();

                // Copy XamlNamespaces as all the suggestions
                List<NamespaceDefinition> suggestions = new List<NamespaceDefinition>();
                foreach (NamespaceDefinition suggestion in XamlNamespaces)
                    suggestions.Add(suggestion);

                // Get the best suggestion
                bestSuggestions = new List<NamespaceDefinition>();
                NamespaceDefinition bestSuggestion = GetBestSuggestion(suggestions, existingNamespaces);
                if (bestSuggestion != null)
                    bestSuggestions.Add(bestSuggestion);

                return bestSuggestions;
            }

            /// <summary>
            /// Makes the same choice as GetXamlNamespaces but returns the candidate itself, or
            /// null. CheckAvailabilityDeclare calls it once for each defining namespace.
            /// </summary>
            public NamespaceDefinition GetXamlNamespace(List<string> existingNamespaces)
            {
                List<NamespaceDefinition> suggestions = new List<NamespaceDefinition>();
                foreach (NamespaceDefinition suggestion in XamlNamespaces)
                    suggestions.Add(suggestion);
                return GetBestSuggestion(suggestions, existingNamespaces);
            }

            #endregion

            #region Public properties

            private string ClrNamespacePrefix
            {
                get
                {
                    if (!activeProjectIsWinRT)
                        return STR_ClrNamespace;
                    return STR_Using;
                }
            }
            /// <summary>
            /// Created lazily, so an instance to which nothing was added still returns an empty
            /// list and not null.
            /// </summary>
            private List<NamespaceDefinition> XamlNamespaces
            {
                get
                {
                    if (xamlNamespaces == null)
                        xamlNamespaces = new List<NamespaceDefinition>();
                    return xamlNamespaces;
                }
            }

            #endregion
        }

        /// <summary>
        /// Groups the file's references by qualifier, with the empty string for unqualified ones.
        /// For each qualifier it keeps only the references the XamlNamespacesTable can't resolve.
        /// The key is created even when every reference under it is declared, so References can
        /// list qualifiers whose lists are empty.
        /// </summary>
        class ReferencesMap
        {
            #region Private members

            private IDictionary<string, List<Reference>> dictionary;

            #endregion

            #region Constructors

            public ReferencesMap(SourceFile file, XamlNamespacesTable table)
            {
                this.dictionary = DictionaryFactory.CreateAdaptive<string, List<Reference>>();
				// A null file leaves the map empty, so HasUndeclaredReferences returns false.
				if (file == null)
					return;
				// GetReferenceData returns null for any element that is not a candidate reference,
				// and those elements are skipped.
				foreach (LanguageElement element in file)
                {
                    Reference reference = GetReferenceData(element);
                    if (reference == null)
                        continue;
                    List<Reference> items = null;
                    string qualifier = reference.Qualifier;
                    if (dictionary.ContainsKey(qualifier))
                        items = dictionary[qualifier];
                    else
                    {
                        items = new List<Reference>();
                        dictionary.Add(qualifier, items);
                    }
                    if (!table.ElementIsDeclared(reference))
                        items.Add(reference);
                }
            }
            #endregion

            #region Public methods

            /// <summary>
            /// Flattens the names across all qualifiers. The same name can appear several times,
            /// and DefinitionsTable.Build handles that by skipping names it already has.
            /// </summary>
            public IEnumerable<string> GetAllElements()
            {
                foreach (string key in dictionary.Keys)
                {
                    foreach (Reference reference in dictionary[key])
                        yield return reference.Name;
                }
            }

            /// <summary>
            /// Callers pass keys taken from References, so the key is present.
            /// </summary>
            public IEnumerable<Reference> GetElements(string reference)
            {
                return dictionary[reference];
            }

            /// <summary>
            /// True as soon as any qualifier has at least one undeclared reference.
            /// </summary>
            public bool HasUndeclaredReferences()
            {
                foreach (string key in dictionary.Keys)
                {
                    if (dictionary[key].Count > 0)
                        return true;
                }
                return false;
            }

            #endregion

            #region Public properties

            public IEnumerable<string> References { get { return dictionary.Keys; } }

            #endregion
        }

        /// <summary>
        /// Maps each xmlns alias on a top-level tag to its attribute, with an empty alias for a
        /// plain "xmlns". It resolves an alias to namespace elements and caches the results by
        /// xmlns value.
        /// </summary>
        class XamlNamespacesTable
        {
            #region Private members

            private Dictionary<string, IHtmlAttribute> table;
            private Dictionary<string, List<INamespaceElement>> cache;

            #endregion

            #region Constructors

            public XamlNamespacesTable(SourceFile file)
            {
                table = new Dictionary<string, IHtmlAttribute>();
                cache = new Dictionary<string, List<INamespaceElement>>();
                foreach (IElement element in file)
                {
                    IHtmlAttribute attribute = element as IHtmlAttribute;
                    string alias = GetAliasFromAttribute(attribute);
					// The first declaration of an alias wins. An attribute counts only when its
					// enclosing HtmlTag's parent is the SourceFile, so declarations on nested tags
					// are ignored.
					if (alias != null && !table.ContainsKey(alias))
					{
						LanguageElement parent = element.GetParent(LanguageElementType.HtmlTag) as LanguageElement;
						if (parent != null && parent.Parent is SourceFile)
							table.Add(alias, attribute);
					}
                }
            }

            #endregion

            #region Public methods

            public bool ContainsAlias(string alias)
            {
                return table.ContainsKey(alias);
            }

            /// <summary>
            /// Appends the lowest free number from 1 to 999. For example, if "local" is taken it
            /// returns "local1", or "local2" if that is taken as well. When all of them are taken
            /// it returns the alias unchanged.
            /// </summary>
            public string GetUniqueAlias(string alias)
            {
                if (!ContainsAlias(alias))
                    return alias;
                for (int i = 1; i < 1000; i++)
                {
                    string additionalAlias = alias + i;
                    if (!ContainsAlias(additionalAlias))
                        return additionalAlias;
                }
                return alias;
            }

			/// <summary>
			/// The cache is keyed by the attribute's value, so two aliases for the same xmlns share
			/// one lookup. When the helper returns null, an empty list is cached.
			/// </summary>
			List<INamespaceElement> GetNamespacesForAttribute(IHtmlAttribute attribute)
			{
				// Check the cache
				string xmlns = attribute.Value;
				if (cache.ContainsKey(xmlns))
					return cache[xmlns];
				// Compute the namespaces
				IEnumerable<INamespaceElement> namespaces = XamlNamespaceHelper.GetNamespaces(attribute.Project, attribute.Value);
				List<INamespaceElement> namespacesList = namespaces == null ? new List<INamespaceElement>() : new List<INamespaceElement>(namespaces);
				// Add to the cache
				cache.Add(xmlns, namespacesList);
				return namespacesList;
			}

			/// <summary>
			/// Accepts "Type" or "Type.Member". In the two-part form the type counts only if it has
			/// a member with that name, or with that name plus "Property". For example, "Grid.Row"
			/// matches a Grid that has Row or RowProperty. A name with two or more dots gives null.
			/// </summary>
			private ITypeElement FindElement(INamespaceElement namespaceElement, string element)
			{
				if (namespaceElement == null || string.IsNullOrEmpty(element))
					return null;
				string[] parts = element.Split('.');
				int length = parts.Length;
				if (length == 0 || length > 2)
					return null;
				// find type
				ITypeElement type = LiteModelUtils.FindElement(namespaceElement.Types, parts[0], true) as ITypeElement;
				if (type == null)
					return null;
				if (parts.Length == 2)
				{ // If a subelement has the first part, find a member with the second part
					string str = parts[1];
					IMemberElement member = type.FindMember(str);
					if (member == null)
						member = type.FindMember(str + "Property");
					if (member == null)
						return null;
				}
				return type;
			}

			/// <summary>
			/// True when the reference's qualifier is a recorded alias and its xmlns resolves to a
			/// namespace containing the name. An unqualified reference looks up the empty-string
			/// key, which belongs to the default xmlns.
			/// </summary>
			public bool ElementIsDeclared(Reference reference)
            {
                if (reference == null)
                    return false;
                if (!table.ContainsKey(reference.Qualifier))
                    return false;
                IHtmlAttribute attribute = table[reference.Qualifier];
                List<INamespaceElement> xmlnsList = GetNamespacesForAttribute(attribute);
				if (xmlnsList == null || xmlnsList.Count == 0)
					return false;
                foreach (INamespaceElement namespaceElement in xmlnsList)
                {
                    if (FindElement(namespaceElement, reference.Name) != null)
                        return true;
                }
                return false;
            }
            #endregion

            #region Public properties

            /// <summary>
            /// Latest end position among the recorded xmlns attributes. ApplyDeclare and
            /// ApplyDeclareAll insert new declarations here. With nothing recorded it stays
            /// SourcePoint.Empty.
            /// </summary>
            public SourcePoint LastNamespaceEnd
            {
                get
                {
                    SourcePoint end = SourcePoint.Empty;
                    foreach (IHtmlAttribute attribute in table.Values)
                    {
                        if (attribute != null)
                        {
                            SourcePoint currentEnd = attribute.FirstRange.End;
                            if (end < currentEnd)
                                end = currentEnd;
                        }
                    }
                    return end;
                }
            }
            /// <summary>
            /// Distinct non-empty xmlns values of the recorded attributes. GetBestSuggestion
            /// compares candidates against these.
            /// </summary>
            public List<string> Namespaces
            {
                get
                {
                    List<string> list = new List<string>();
                    foreach (IHtmlAttribute attribute in table.Values)
                    {
                        if (attribute != null)
                        {
                            string value = attribute.Value;
                            if (!string.IsNullOrEmpty(value) && !list.Contains(value))
                                list.Add(value);
                        }
                    }
                    return list;
                }
            }
            #endregion
        }

        /// <summary>
        /// A parsed name with its alias (empty when unqualified) and the source element, whose name
        /// range ChangeReferenceIfNeeded may later rewrite.
        /// </summary>
        class Reference
        {
            #region Private members

            private string qualifier;
            private string name;
            private IElement element;

            #endregion

            #region Constructors

            public Reference(string qualifier, string name, IElement element)
            {
                this.qualifier = qualifier;
                this.name = name;
                this.element = element;
            }

            #endregion

            #region Public properties

            public string Qualifier { get { return qualifier; } }
            public string Name { get { return name; } }
            public IElement Element { get { return element; } }

            #endregion

        }

        #endregion


        #region Helper methods

        static Dictionary<string, string> standartMarkupExtensions;
        /// <summary>
        /// Built on first access from the five constants. Keys and values are the same, and only
        /// the keys are read.
        /// </summary>
        static Dictionary<string, string> StandardMarkupExtensions
        {
            get
            {
                if (standartMarkupExtensions == null)
                {
                    standartMarkupExtensions = new Dictionary<string, string>();
                    standartMarkupExtensions.Add(STR_Binding, STR_Binding);
                    standartMarkupExtensions.Add(STR_DynamicResource, STR_DynamicResource);
                    standartMarkupExtensions.Add(STR_MultiBinding, STR_MultiBinding);
                    standartMarkupExtensions.Add(STR_PriorityBinding, STR_PriorityBinding);
                    standartMarkupExtensions.Add(STR_StaticResource, STR_StaticResource);
                }
                return standartMarkupExtensions;
            }
        }

        static bool IsStandardMarkupExtension(string name)
        {
            return StandardMarkupExtensions.ContainsKey(name);
        }

        /// <summary>
        /// True when the element sits directly inside a markup extension that is the value of an
        /// "x:Key" attribute, and that extension has a ResourceKey initializer. GetReferenceData
        /// then appends "Extension" to the name.
        /// </summary>
        static bool IsExtension(LanguageElement element)
        {
            if (element == null)
                return false;
            MarkupExtensionExpression markupExtension = element.Parent as MarkupExtensionExpression;
            if (markupExtension == null)
                return false;
            HtmlAttribute attribute = markupExtension.Parent as HtmlAttribute;
            if (attribute == null || string.Compare(attribute.Name, "x:Key") != 0)
                return false;
            ExpressionCollection expressions = markupExtension.Initializers;
            if (expressions == null)
                return false;
            foreach (Expression expression in expressions)
            {
                AttributeVariableInitializer variableInitializer = expression as AttributeVariableInitializer;
                if (variableInitializer != null)
                {
                    ElementReferenceExpression leftElement = variableInitializer.LeftSide as ElementReferenceExpression;
                    if (leftElement != null && string.Compare(leftElement.Name, "ResourceKey") == 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes a Reference from four element kinds: HTML elements and attributes through their
        /// "alias:name" text, qualified aliases inside markup extensions, and unqualified
        /// markup-extension names. Any other element gives null.
        /// </summary>
        static Reference GetReferenceData(IElement reference)
        {
            if (reference is HtmlElement)
            {
                HtmlElement element = (HtmlElement)reference;
                string qualifier, name;
                GetQualifierAndName(element.Name ?? string.Empty, out qualifier, out name);
                // Without a usable colon the element counts as unqualified. For example, "Button"
                // gives qualifier "" and name "Button".
                if (qualifier == null)
                    return new Reference(string.Empty, name, element);
                // If the element declares its own qualifier through an xmlns attribute on itself,
                // it is treated as resolved and skipped.
                foreach (HtmlAttribute attribute in element.Attributes)
                {
                    string alias = GetAliasFromAttribute(attribute);
                    if (string.Compare(qualifier, alias) == 0)
                        return null;
                }
                    
                return new Reference(qualifier, name, element);
            }

            if (reference is HtmlAttribute)
            {
                HtmlAttribute attribute = (HtmlAttribute)reference;
                string qualifier, name;
                GetQualifierAndName(attribute.Name ?? string.Empty, out qualifier, out name);
                // Attributes count only in "alias:name" form. For example, "Grid.Row" gives no
                // Reference, while "local:Foo.Bar" gives qualifier "local" and name "Foo.Bar".
                if (qualifier == null || string.IsNullOrEmpty(name))
                    return null;
                return new Reference(qualifier, name, attribute);
            }

            if (reference is QualifiedAliasExpression)
            {
                QualifiedAliasExpression element = (QualifiedAliasExpression)reference;
                // The alias expression carries only the alias, and its parent reference carries
                // the type name. For example, {local:MyExt} gives qualifier "local" and name
                // "MyExt", or "MyExtExtension" when IsExtension holds.
                ElementReferenceExpression parent = element.Parent as ElementReferenceExpression;
                string name = parent.Name;
                if (IsExtension(parent))
                    name += "Extension";
                return new Reference(element.Name, name, element);
            }

            // Only unqualified references count here (no qualifier). Built-in extensions such as
            // Binding are skipped.
            if (reference is ElementReferenceExpression)
            {
                ElementReferenceExpression element = (ElementReferenceExpression)reference;
                if (element.Qualifier != null)
                    return null;
                //Exclude standard extensions
                if (IsStandardMarkupExtension(element.Name))
                    return null;
                return new Reference(string.Empty, element.Name, element);
            }
            return null;
        }

        /// <summary>
        /// Splits the text at the first colon. With no colon, or a colon at index 0, the whole text
        /// is the name and the qualifier stays null. "xmlns:..." and "...:Class" (either in any
        /// case) leave both null. Example: "local:MyControl" gives "local" and "MyControl".
        /// </summary>
        static void GetQualifierAndName(string elementName, out string qualifier, out string name)
        {
            qualifier = name = null;
            int index = elementName.IndexOf(':');
            if (index <= 0)
            {
                name = elementName;
                return;
            }
            string alias = elementName.Substring(0, index);
            if (string.Compare(alias, "xmlns", true) == 0)
                return;
            string localName = elementName.Substring(index + 1);
            if (string.Compare(localName, "Class", true) == 0)
                return;
            qualifier = alias;
            name = localName;
        }        

        /// <summary>
        /// "xmlns:local" gives "local", a plain "xmlns" gives the empty string for the default
        /// namespace, and any other name gives null.
        /// </summary>
        private static string GetAliasFromAttribute(IHtmlAttribute attribute)
        {
            if (attribute == null)
                return null;
            string attributeName = attribute.Name;
            if (string.IsNullOrEmpty(attributeName))
                return null;
            if (attributeName.StartsWith("xmlns:"))
                return attributeName.Substring(6);
			if (string.Compare(attributeName, "xmlns") == 0)
				return string.Empty;
            return null;
        }

        /// <summary>
        /// Builds the text of one new xmlns attribute, starting with a newline and the indent. An
        /// empty prefix, as for an unqualified reference, is replaced by the first non-empty known
        /// prefix, or else by GeneratePrefix. GetUniqueAlias then keeps it apart from existing
        /// aliases. The final prefix goes back through ref, so callers rename references with that
        /// same alias.
        /// </summary>
        private static string GetXamlNamespaceReferenceCode(ref string prefix, NamespaceDefinition namespaceDefinition, XamlNamespacesTable table, string indent)
        {
            if (prefix == string.Empty)
            {
                IEnumerable<string> prefixes = namespaceDefinition.GetXamlPrefixes();
                if (prefixes != null)
                {
                    foreach (string pref in prefixes)
                    {
                        if (!string.IsNullOrEmpty(pref))
                        {
                            prefix = pref;
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(prefix))
                    prefix = namespaceDefinition.GeneratePrefix();
            }

            prefix = table.GetUniqueAlias(prefix);
            HtmlAttribute attribute = new HtmlAttribute();
            attribute.Name = "xmlns:" + prefix;
            attribute.Value = string.Format("\"{0}\"", namespaceDefinition.XamlNamespace);

            string s = CodeRush.Language.GenerateElement(attribute);
			// Trimmed so that the caller's indent is the only leading whitespace.
			s = s.Trim();
            return Environment.NewLine + indent + s;
        }

		/// <summary>
		/// Walks the namespace elements in the given symbols recursively. It collects the matching
		/// type from each namespace and from all of its nested namespaces, and skips items that are
		/// not namespaces.
		/// </summary>
		static List<ITypeElement> FindTypes(IEnumerable symbols, string element)
		{
			List <ITypeElement> types = new List<ITypeElement>();
			foreach (object item in symbols)
			{
				INamespaceElement namespaceElement = item as INamespaceElement;
				if (namespaceElement != null)
				{
					ITypeElement type = FindElement(element, name => LiteModelUtils.FindElement(namespaceElement.Types, name, true) as ITypeElement);
					if (type != null)
						types.Add(type);
					List<ITypeElement> namespaceTypes = FindTypes(namespaceElement.Namespaces, element);
					if (namespaceTypes != null)
						types.AddRange(namespaceTypes);
				}
			}
			return types;
		}

		/// <summary>
		/// Same "Type" or "Type.Member" rule as the nested FindElement, but the type lookup is
		/// passed in as a function.
		/// </summary>
		static ITypeElement FindElement(string element, Func<string, ITypeElement> typeSearch)
		{
			if (string.IsNullOrEmpty(element))
				return null;

			string[] parts = element.Split('.');
			int length = parts.Length;
			if (length == 0 || length > 2)
				return null;

			// find type
			ITypeElement type = typeSearch(parts[0]);
			if (type == null)
				return null;

			if (parts.Length == 2)
			{ // If a subelement has the first part, find a member with the second part
				string str = parts[1];
				IMemberElement member = type.FindMember(str);
				if (member == null)
					member = type.FindMember(str + "Property");
				if (member == null)
					return null;
			}

			return type;
		}

		/// <summary>
		/// Yields the parent namespace of each matching type and drops types that have none.
		/// </summary>
		private static IEnumerable<INamespaceElement> FindDefinitionsInRootElements(IElementCollection rootElements, string element)
		{
			List<ITypeElement> types = FindTypes(rootElements, element);
			if (types == null)
				yield break;
			foreach (var item in types)
			{
				INamespaceElement definition = item.ParentNamespace;
				if (definition != null)
					yield return definition;
			}
		}

		/// <summary>
		/// For each reference, searches the source symbols of a referenced project or the assembly
		/// model of a binary reference. Null references and missing models are skipped.
		/// </summary>
		private static IEnumerable<INamespaceElement> FindDefinitionsInAssemblyReferences(ProjectElement project, string element)
		{
			List<INamespaceElement> list = new List<INamespaceElement>();
			foreach (AssemblyReference reference in project.AssemblyReferences)
			{
				if (reference == null)
					continue;
				IElementCollection rootElements = null;
				if (reference.IsProjectReference)
				{ // Search in Project reference
					if (reference.SourceProject != null && reference.SourceProject.SourceModel != null)
						rootElements = reference.SourceProject.SourceModel.RootProjectSymbols;
				}
				else
				{ // Search in Assembly reference
					if (reference.AssemblyModel != null)
						rootElements = reference.AssemblyModel.RootElements;
				}
				if (rootElements != null)
				{
					IEnumerable<INamespaceElement> definitions = FindDefinitionsInRootElements(rootElements, element);
					if (definitions != null)
						list.AddRange(definitions);
				}
			}
			return list;
		}

		/// <summary>
		/// A project without a source model yields an empty list. The project is assumed non-null,
		/// which FindDefinitons checks before calling.
		/// </summary>
		static IEnumerable<INamespaceElement> FindDefinitionsInProject(ProjectElement project, string element)
        {
            ProjectSourceModelCache sourceModel = project.SourceModel;
            if (sourceModel == null)
                return new List<INamespaceElement>();
            return FindDefinitionsInRootElements(sourceModel.RootProjectSymbols, element);
        }

		/// <summary>
		/// Returns an empty list for an empty name or a null project. The project's own
		/// namespaces come before those of its references, and that order carries into the
		/// suggestion order. Duplicates are kept.
		/// </summary>
		private static List<INamespaceElement> FindDefinitons(ProjectElement project, string element)
		{
			if (string.IsNullOrEmpty(element) || project == null)
				return new List<INamespaceElement>();

			List<INamespaceElement> list = new List<INamespaceElement>();
			foreach (INamespaceElement definition in FindDefinitionsInProject(project, element))
				list.Add(definition);

			foreach (INamespaceElement definition in FindDefinitionsInAssemblyReferences(project, element))
				list.Add(definition);

			return list;
        }

        private void InsertCode(TextDocument textDocument, SourcePoint insertionPosition, string code)
        {
            textDocument.InsertText(insertionPosition, code);
        }

        private void ChangeReferences(TextDocument textDocument, IEnumerable<Reference> references, string qualifier)
        {
            foreach (Reference reference in references)
                ChangeReferenceIfNeeded(textDocument, reference, qualifier);
        }

        /// <summary>
        /// Renames only unqualified references: the name range becomes "prefix:Name", so
        /// "MyControl" becomes "controls:MyControl". On Visual Studio 2010 or earlier, an element's
        /// closing tag name is replaced as well.
        /// </summary>
        private void ChangeReferenceIfNeeded(TextDocument textDocument, Reference reference, string qualifier)
        {
            if (reference.Qualifier != string.Empty)
                return;
            IElement element = reference.Element;
            if (element == null)
                return;
			string newName = string.Format("{0}:{1}", qualifier, element.Name);
			textDocument.Replace(element.FirstNameRange, newName, string.Empty);
			if (CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2010))
			{ //XamlCompletionHandler does't work well in VS2010 (See T216213 & T215872) - we change both tags in this case
				HtmlElement element2 = element as HtmlElement;
				if (element2 != null && element2.HasCloseTag)
					textDocument.Replace(element2.CloseTagNameRange, newName, string.Empty);
			}
        }

        /// <summary>
        /// Returns the line's leading whitespace. For example, "    &lt;Window" gives four spaces,
        /// so the new xmlns lines line up with that line.
        /// </summary>
        string GetIndent(TextDocument doc, int line)
        {
            string s = doc.GetText(line);
            string restored = s.TrimStart();
            int length = s.Length - restored.Length;
            return s.Substring(0, length);
        }

        /// <summary>
        /// Searches the definitions of every undeclared name in the map in one pass, before the
        /// qualifiers are examined.
        /// </summary>
        DefinitionsTable CreateDefinitionsTable(ReferencesMap map, ProjectElement project)
        {
            IEnumerable<string> elements = map.GetAllElements();
            if (elements == null)
                return null;
            DefinitionsTable table = new DefinitionsTable(project);
            table.Build(elements);
            return table;
        }

        /// <summary>
        /// Offers the single declare when the caret element is an undeclared reference in a XAML
        /// file and at least one namespace defines it. Each defining namespace gives one suggestion
        /// through its own ElementDefinition. With several suggestions, each one becomes a submenu
        /// item tagged with its NamespaceDefinition, and ApplyDeclare reads that tag back.
        /// </summary>
        void CheckAvailabilityDeclare(CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement reference = ea.Element;
            if (reference == null)
                return;
            SourceFile file = reference.FileNode;
            if (!SourceModelUtils.IsXamlFile(file))
                return;
            Reference reference2 = GetReferenceData(reference);
            if (reference2 == null)
                return;
            XamlNamespacesTable table = new XamlNamespacesTable(file);
            if (table.ElementIsDeclared(reference2))
                return;
            ProjectElement activeProject = reference.Project as ProjectElement;
            List<INamespaceElement> definitions = FindDefinitons(activeProject, reference2.Name);
            List<NamespaceDefinition> suggestions = new List<NamespaceDefinition>();
            foreach (INamespaceElement namespaceElement in definitions)
            {
                ElementDefinition definition = new ElementDefinition(activeProject, new List<INamespaceElement>() { namespaceElement });
                NamespaceDefinition xamlNamespace = definition.GetXamlNamespace(table.Namespaces);
                if (xamlNamespace != null)
                    suggestions.Add(xamlNamespace);
            }
            if (suggestions.Count == 0)
                return;
            // With exactly one suggestion no submenu is built, and ApplyDeclare receives a null
            // menu item and works out the choice again.
            if (suggestions.Count != 1)
            {
                foreach (NamespaceDefinition suggestion in suggestions)
                    ea.AddSubMenuItem(suggestion.XamlNamespace).Tag = suggestion;
            }
            ea.Available = true;
        }

        /// <summary>
        /// Offers declare-all when at least one qualifier group of undeclared references in the
        /// XAML file maps to exactly one xmlns value that is not yet declared.
        /// </summary>
        void CheckAvailabilityDeclareAll(CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement reference = ea.Element;
            if (reference == null)
                return;
            SourceFile file = reference.FileNode;
            if (!SourceModelUtils.IsXamlFile(file))
                return;
            XamlNamespacesTable table = new XamlNamespacesTable(file);
            ReferencesMap map = new ReferencesMap(file, table);
            if (!map.HasUndeclaredReferences())
                return;
            IEnumerable<string> references = map.References;
            DefinitionsTable definitionsTable = CreateDefinitionsTable(map, reference.Project as ProjectElement);
            if (definitionsTable == null)
                return;
            List<string> qualifiers = new List<string>();
            foreach (string qualifier in references)
            {
                // Qualifiers that are already declared aliases are skipped. Their names don't
                // resolve in the declared namespace, and no second declaration for that alias is
                // made.
                if (qualifier != string.Empty && table.ContainsAlias(qualifier))
                    continue;
                IEnumerable<Reference> elements = map.GetElements(qualifier);
                ElementDefinition definition = definitionsTable.GetCommonDefinition(elements);
                if (definition == null)
                    continue;
                List<NamespaceDefinition> suggestions = definition.GetXamlNamespaces(table.Namespaces);
                if (suggestions == null || suggestions.Count == 0)
                    continue;
                // More than one suggestion for any qualifier makes the action unavailable for the
                // whole file.
                if (suggestions.Count != 1)
                    return;
                qualifiers.Add(qualifier);
            }
            if (qualifiers.Count == 0)
                return;
            // If the only declarable qualifier is the one used by the reference under the caret,
            // the action stays unavailable.
            if (qualifiers.Count == 1)
            {
                Reference d = GetReferenceData(reference);
                if (d != null)
                {
                    string qualifier = d.Qualifier;
                    if( qualifiers.Contains(qualifier))
                        return;
                }
            }
            ea.Available = true;
        }

        /// <summary>
        /// Declares the namespace for the reference under the caret. It takes the prefix from the
        /// reference or generates one, inserts the xmlns line after the last existing declaration,
        /// and prefixes the reference if it was unqualified.
        /// </summary>
        void ApplyDeclare(LanguageElement active, TextDocument textDocument, SubMenuItem menuItem)
        {
            Reference reference = GetReferenceData(active);
            if (reference == null)
                return;
            XamlNamespacesTable table = new XamlNamespacesTable(active.FileNode);
            if (table.ElementIsDeclared(reference))
                return;
            SourcePoint insertionPosition = table.LastNamespaceEnd;
            string indent = GetIndent(textDocument, insertionPosition.Line);
            string code = string.Empty;
            string prefix = reference.Qualifier;
            // A null menu item means there was one suggestion. It is recomputed from all
            // definitions of the name together, with the best match chosen against the existing
            // xmlns values.
            if (menuItem == null)
            {
                ProjectElement project = active.Project as ProjectElement;
                List<INamespaceElement> namespaces = FindDefinitons(project, reference.Name);
                ElementDefinition elementDefinition = new ElementDefinition(project, namespaces);
                List<NamespaceDefinition> suggestions = elementDefinition.GetXamlNamespaces(table.Namespaces);
                if (suggestions == null || suggestions.Count == 0)
                    return;                
                code += GetXamlNamespaceReferenceCode(ref prefix, suggestions[0], table, indent);
            }
            else
            {
                // The tag was set to a NamespaceDefinition in CheckAvailabilityDeclare.
                NamespaceDefinition suggestion = menuItem.Tag as NamespaceDefinition;
                code = GetXamlNamespaceReferenceCode(ref prefix, suggestion, table, indent);
            }
            // The later of the two edits goes first, so that the earlier one's position still holds.
            bool renameFirst = reference.Element != null && insertionPosition < reference.Element.FirstNameRange.Start;
            if (renameFirst)
                ChangeReferenceIfNeeded(textDocument, reference, prefix);
            InsertCode(textDocument, insertionPosition, code);
            if (!renameFirst)
                ChangeReferenceIfNeeded(textDocument, reference, prefix);
        }

        /// <summary>
        /// Runs the same per-qualifier loop as CheckAvailabilityDeclareAll. It collects one xmlns
        /// line for each declarable qualifier and renames unqualified references along the way,
        /// then inserts all the lines in one go after the last existing declaration.
        /// </summary>
        void ApplyDeclareAll(LanguageElement active, TextDocument textDocument)
        {
            SourceFile file = active.FileNode;
            XamlNamespacesTable table = new XamlNamespacesTable(file);
            ReferencesMap map = new ReferencesMap(file, table);
            if (!map.HasUndeclaredReferences())
                return;
            SourcePoint insertionPosition = table.LastNamespaceEnd;
            string indent = GetIndent(textDocument, insertionPosition.Line);
            string code = string.Empty;
            IEnumerable<string> references = map.References;
            DefinitionsTable backgroundDefinitionsTable = CreateDefinitionsTable(map, active.Project as ProjectElement);
            foreach (string qualifier in references)
            {
                if (qualifier != string.Empty && table.ContainsAlias(qualifier))
                    continue;
                IEnumerable<Reference> elements = map.GetElements(qualifier);
                ElementDefinition definition = backgroundDefinitionsTable.GetCommonDefinition(elements);
                if (definition == null)
                    continue;
                List<NamespaceDefinition> suggestions = definition.GetXamlNamespaces(table.Namespaces);
                if (suggestions == null || suggestions.Count == 0)
                    continue;
                if (suggestions.Count != 1)
                    return;
                string prefix = qualifier;
                code += GetXamlNamespaceReferenceCode(ref prefix, suggestions[0], table, indent);
                // Only the unqualified group needs renaming. A qualified group's alias is not in
                // the table, so GetUniqueAlias returns it unchanged and its references already
                // match.
                if (qualifier == string.Empty)
                    ChangeReferences(textDocument, elements, prefix);
            }
            InsertCode(textDocument, insertionPosition, code);
        }

		/// <summary>
		/// Event handlers wired in InitializeComponent. Each one passes the event data on to the
		/// matching method above.
		/// </summary>
		private void cpDeclareXAMLNamespaceReference_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
				CheckAvailabilityDeclare(ea);
		}

		private void cpDeclareXAMLNamespaceReference_Apply(object sender, ApplyContentEventArgs ea)
		{
				ApplyDeclare(ea.Element, ea.TextDocument, ea.SelectedSubMenuItem);
		}

		private void cpDeclareAllXAMLNamespaceReferences_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
				CheckAvailabilityDeclareAll(ea);
		}

		private void cpDeclareAllXAMLNamespaceReferences_Apply(object sender, ApplyContentEventArgs ea)
		{
				ApplyDeclareAll(ea.Element, ea.TextDocument);
		}
        #endregion
        #endregion
    }
}
