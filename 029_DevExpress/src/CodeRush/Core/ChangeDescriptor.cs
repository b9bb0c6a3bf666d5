/*
 * Works out which files of the open solution a pending symbol change would affect, and keeps them
 * as a list of items that can be checked or unchecked. The constructor copies the changed element
 * and its ancestors into a detached chain. When the items are first read, that chain is either
 * matched to the element already parsed in the project, or put into a temporary fake source file,
 * so that reference searches can find it. The files of the references found become the items.
 * Excludes, AddNewItems and RemoveIdenticalItems let callers compare descriptors and merge or
 * prune their item lists.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class ChangeDescriptor
    {
        /// <summary>
        /// Path of the real file; GetFile uses it to find the parsed file, and Excludes compares it
        /// ignoring case.
        /// </summary>
        private string _Path;
        /// <summary>
        /// Detached clone of the element given to the constructor, the innermost link of the
        /// ancestor chain.
        /// </summary>
        private LanguageElement _Element;
        /// <summary>
        /// Outermost clone of the chain, the one attached to the fake source file by Inject; null
        /// when the constructor got null.
        /// </summary>
        private LanguageElement _Root;
        /// <summary>
        /// Chooses between the delete and add paths in GetAffectedFiles, so set it before the items
        /// are first read, because the result is cached.
        /// </summary>
        private ChangeDescriptorType _ChangeType;
        /// <summary>
        /// Null until one of the item properties is first read; AddNewItems, RemoveIdenticalItems
        /// and RemoveItem do nothing while it is null.
        /// </summary>
        private List<ChangeDescriptorItem> _Items;

        public ChangeDescriptor(string path, IElement element)
        {
            _Path = path;
            // _Element receives the clone of element itself, and _Root the clone of its highest
            // ancestor below the SourceFile.
            _Element = BuildElementWithParents(element, out _Root);
        }

        private LanguageElement CreateElementForInject(IElement element)
        {
            if (element == null)
                return null;

            LanguageElement fake = null;
            if (element is LanguageElement)
            {
                ElementCloneOptions options = new ElementCloneOptions();
                // A namespace keeps its members so that GetEffectiveElements can enumerate them.
                // Any other element is copied without child nodes, so a parent clone holds only
                // the next link of the chain.
                if (element is Namespace)
                    options.CloneUpToMembers = true;
                else
                    options.CloneNodes = false;

                fake = ((LanguageElement)element).Clone(options) as LanguageElement;
            }
            else
            {
                // Elements that are not LanguageElement instances are rebuilt as a LanguageElement
                // by the converter.
                fake = ElementConverter.Build(element, false);
            }

            if (fake != null)
            {
                // Both the range and the name range are set to the fixed SourceRange(1, 1), so no
                // copy keeps positions from its source file.
                fake.SetRange(new SourceRange(1, 1));
                fake.NameRange = new SourceRange(1, 1);
            }

            return fake;
        }

        /// <summary>
        /// Walks from origin up through Parent until it reaches null or a SourceFile, cloning each
        /// level and making each new clone the parent of the one before. Example: for method M in
        /// class C in namespace N, it returns the clone of M and sets root to the clone of N, with
        /// the chain linked N, then C, then M by AddNode.
        /// </summary>
        private LanguageElement BuildElementWithParents(IElement origin, out LanguageElement root)
        {
            root = null;

            if (origin == null)
                return null;

            LanguageElement first = null;

            for(IElement element = origin; element != null && !(element is SourceFile); element = element.Parent)
            {
                LanguageElement fakeElement = CreateElementForInject(element);
                if (first == null)
                {
                    first = fakeElement;
                }
                if (root != null)
                {
                    fakeElement.AddNode(root);
                }
                root = fakeElement;
            }

            return first;
        }

        /// <summary>
        /// Resolves _Path to the parsed file in the active solution; returns null when the path is
        /// empty or no solution is open.
        /// </summary>
        private SourceFile GetFile()
        {
            if (string.IsNullOrEmpty(_Path))
                return null;

            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return null;
            return solution.FindSourceFile(_Path);
        }

        /// <summary>
        /// Places the clone chain in a new fake SourceFile named by a fresh GUID in braces and
        /// synchronized with the real file. It then builds project symbols for that file so
        /// reference searches can resolve the new element. Returns false and changes nothing when
        /// there is no chain or the real file can't be found; Clear undoes the symbol build.
        /// </summary>
        private bool Inject()
        {
            if (_Root == null)
                return false;

            SourceFile sourceFile = GetFile();
            if (sourceFile == null)
                return false;

            // The changed element is flagged as fake, just as the file is below.
            _Element.SetFakeFlag(true);

            SourceFile fakeSourceFile = new SourceFile(Guid.NewGuid().ToString("B"));
            fakeSourceFile.Synchronize(sourceFile);
            fakeSourceFile.SetFakeFlag(true);
            fakeSourceFile.AddNode(_Root);

            ProjectElement project = sourceFile.Project as ProjectElement;
            if (project != null)
            {
                fakeSourceFile.AssignProject(project);
                project.SourceModel.ForceBuildProjectSymbols(fakeSourceFile);
            }

            return true;
        }

        /// <summary>
        /// Removes the symbols built for the fake file from the project. The fake file is reached
        /// through _Root.FileNode after Inject attached the chain. The method returns without
        /// action when any link is missing.
        /// </summary>
        private void Clear()
        {
            if (_Root == null)
                return;

            SourceFile sourceFile = GetFile();
            if (sourceFile == null)
                return;

            SourceFile fakeSourceFile = _Root.FileNode;
            if (fakeSourceFile == null)
                return;

            ProjectElement project = sourceFile.Project as ProjectElement;
            if (project != null)
            {
                project.SourceModel.ClearProjectSymbols(fakeSourceFile);
            }
        }

        /// <summary>
        /// Collects each file of each project in the active solution whose cached code issues
        /// include at least one of type Error; returns null when no solution is open.
        /// </summary>
        private IElementCollection GetFilesWithSolutionIssues()
        {
            ISourceModelService svc = ParserServices.SourceModelService;
            SolutionElement solution = svc.ActiveSolution;
            if (solution == null)
                return null;

            IElementCollection scopes = new IElementCollection();
            foreach (ProjectElement element in solution.ProjectElements)
            {
                GetFilesWithSolutionIssues(scopes, element);
            }
            return scopes;
        }

        private void GetFilesWithSolutionIssues(IElementCollection scopes, ProjectElement project)
        {
            if (scopes == null || project == null)
                return;

            foreach (SourceFile file in project.AllFiles)
            {
                if (HasSolutionIssues(file))
                {
                    scopes.Add(file);
                }
            }
        }

        private bool IsSolutionIssue(CodeIssue issue)
        {
            return issue != null && issue.Type == CodeIssueType.Error;
        }

        private bool HasSolutionIssues(SourceFile fileNode)
        {
            // Only cached issues are read, so a file with no cached issues counts as having none.
            IEnumerable<CodeIssue> issues = CodeRush.Issues.GetCachedCodeIssues(fileNode);
            if (issues == null)
                return false;

            foreach (CodeIssue item in issues)
            {
                if (IsSolutionIssue(item))
                    return true;
            }
            return false;
        }

        private IElementCollection FindCascadeReferences(IElement element)
        {
            if (element == null)
                return null;
         
            // The search covers the whole active solution, using CascadeReferenceSearcher.
            IElement solution = ParserServices.SourceModelService.ActiveSolution as IElement;
            CascadeReferenceSearcher searcher = new CascadeReferenceSearcher();
            return searcher.FindCascadeReferences(solution, element);
        }

        /// <summary>
        /// Returns the list of files where the specified member's references can be used.
        /// </summary>
        private IEnumerable<SourceFile> GetDeletedMemberAffectedFiles()
        {
            // A deleted symbol is searched from its injected copy, just like a new symbol that has
            // no parsed counterpart.
            return GetElementAffectedFiles();
        }

        /// <summary>
        /// Gets the element from cache.
        /// </summary>
        /// <param name="target">The target.</param>
        private IElement GetElementFromCache(IElement target)
        {
            if (target == null)
                return null;

            SourceFile sourceFile = GetFile();
            if (sourceFile == null)
                return null;

            ProjectElement project = sourceFile.Project as ProjectElement;
            if (project == null)
                return null;

            // Types are found directly by full name. A member is found by looking up its parent
            // type by full name and taking that type's members of the same name. The resolver then
            // picks the one whose signature matches target, which tells overloads apart. Any other
            // element kind, or a missing type, member or resolver, gives null.
            if (target is ITypeElement)
            {
                return project.FindElementByFullName(target.FullName);
            }
            else if (target is IMemberElement)
            {
                IElement parent = target.Parent;
                if (parent == null)
                    return null;

                ITypeElement found = project.FindElementByFullName(parent.FullName) as ITypeElement;
                if (found == null)
                    return null;

                IMemberElementCollection members = found.FindMembers(target.Name);
                if (members != null && members.Count > 0 && ParserServices.SourceTreeResolver != null)
                {
                    IElementCollection tmp = new IElementCollection();
                    tmp.AddRange(members);
                    return ParserServices.SourceTreeResolver.FindMatchingMember(tmp, (IMemberElement)target);
                }
            }
            return null;
        }

        private IEnumerable<SourceFile> GetNewMemberAffectedFiles()
        {
            // If the changed element already exists in the parsed project, its references are
            // searched there with no injection; otherwise the clone is injected and searched.
            IElement oldElement = GetElementFromCache(_Element);
            if (oldElement != null)
            {
                Dictionary<ISourceFile, SourceFile> checkedFiles = new Dictionary<ISourceFile, SourceFile>();

                FindAffectedFiles(checkedFiles, oldElement);

                return checkedFiles.Values;
            }
            else
            {
                return GetElementAffectedFiles();
            }
        }

        /// <summary>
        /// Adds the file of each cascade reference to checkedFiles. For a partial member, it also
        /// adds each file of the parsed member found in the cache.
        /// </summary>
        private void FindAffectedFiles(Dictionary<ISourceFile, SourceFile> checkedFiles, IElement element)
        {
            IElementCollection references = FindCascadeReferences(element);
            AddReferenceFiles(checkedFiles, references);
            
            IMemberElement member = element as IMemberElement;
            if (member != null && member.IsPartial)
            {
                IElement found = GetElementFromCache(element);
                if (found != null)
                    foreach (ISourceFile file in found.Files)
                    {
                        AddFile(checkedFiles, file);
                    }
            }
            
        }

        private IEnumerable<SourceFile> GetElementAffectedFiles()
        {
            // Clear in the finally block removes the symbols built here even when the search
            // throws.
            Inject();
            try
            {
                // GetEffectiveElements is lazy, so it is enumerated in the loop below while the
                // fake file is still injected.
                IEnumerable<LanguageElement> effectiveElements = GetEffectiveElements(_Element);
                Dictionary<ISourceFile, SourceFile> checkedFiles = new Dictionary<ISourceFile, SourceFile>();
                foreach (IElement element in effectiveElements)
                {
                    FindAffectedFiles(checkedFiles, element);
                }

                return checkedFiles.Values;
            }
            finally
            {
                Clear();
            }
        }

        private void AddReferenceFiles(Dictionary<ISourceFile, SourceFile> checkedFiles, IElementCollection references)
        {
            if (references == null || references.Count == 0)
                return;

            foreach (IElement reference in references)
            {
                // Only the first file of each reference is recorded.
                AddFile(checkedFiles, reference.FirstFile);
            }
        }

        /// <summary>
        /// The keys remove duplicate files; the stored value is the same file cast to SourceFile,
        /// which is null when it is some other ISourceFile.
        /// </summary>
        private void AddFile(Dictionary<ISourceFile, SourceFile> checkedFiles, ISourceFile file)
        {
            if (file != null && !checkedFiles.ContainsKey(file))
                checkedFiles.Add(file, file as SourceFile);
        }

        /// <summary>
        /// Yields the element itself and, for a namespace, also each member that
        /// SourceModelUtils.GetMembers returns with false passed, so each of those is searched too.
        /// </summary>
        private IEnumerable<LanguageElement> GetEffectiveElements(LanguageElement element)
        {
            yield return element;

            Namespace ns = element as Namespace;
            if (ns == null)
                yield break;

            foreach (LanguageElement item in SourceModelUtils.GetMembers(ns, false))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Any ChangeType other than DeleteSymbol is handled as adding a symbol.
        /// </summary>
        private IEnumerable<SourceFile> GetAffectedFiles()
        {
            if (this.ChangeType == ChangeDescriptorType.DeleteSymbol)
                return GetDeletedMemberAffectedFiles();
            else
                return GetNewMemberAffectedFiles();
        }

        /// <summary>
        /// Builds one item per affected file, each starting unchecked because IsChecked defaults to
        /// false; returns an empty list when no files came back.
        /// </summary>
        private List<ChangeDescriptorItem> GetAffectedItems()
        {
            IEnumerable<SourceFile> files = GetAffectedFiles();
            List<ChangeDescriptorItem> items = new List<ChangeDescriptorItem>();
            if (files == null)
                return items;

            foreach (SourceFile file in files)
            {
                items.Add(new ChangeDescriptorItem(this, file));
            }
            
            return items;
        }

        /// <summary>
        /// Full names are compared ignoring case; the result is false if either element is null.
        /// </summary>
        private bool CheckExcludesTypeOrNamespace(IElement first, IElement second)
        {
            if (first == null || second == null)
            {
                return false;
            }

            return (string.Compare(first.FullName, second.FullName, true) == 0);
        }

        /// <summary>
        /// Members match when their parents have the same full name, their names are equal ignoring
        /// case, and SignatureHelper finds that their parameters match.
        /// </summary>
        private bool CheckExcludesMember(IMemberElement first, IMemberElement second)
        {
            if ( first == null || second == null)
            {
                return false;
            }

            IElement parent1 = first.Parent;
            IElement parent2 = second.Parent;
            if (!CheckExcludesTypeOrNamespace(parent1, parent2))
            {
                return false;
            }

            if (string.Compare(first.Name, second.Name, true) != 0)
            {
                return false;
            }

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            if (!SignatureHelper.SignaturesMatch(resolver, first as IWithParameters, second as IWithParameters))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when both descriptors name the same element in the same file. Paths and names are
        /// compared ignoring case; types and namespaces match on full name, and members also on
        /// signature. Example: method Run(int) in App.Main in A.cs excludes run(int) in app.main in
        /// a.cs. Any other element kind gives false.
        /// </summary>
        public bool Excludes(ChangeDescriptor change)
        {
            if (change == null)
                return false;

            if (string.Compare(_Path, change._Path, true) != 0)
                return false;

            if (_Element == null || change._Element == null)
                return false;

            if (ElementFilters.IsTypeOrNamespace(_Element))
            {
                return CheckExcludesTypeOrNamespace(_Element, change._Element);
            }
            else if (ElementFilters.IsMember(_Element))
            {
                return CheckExcludesMember(_Element as IMemberElement, change._Element as IMemberElement);
            }

            return false;
        }

        /// <summary>
        /// Merges in items whose file path is not yet listed, setting their owner to this
        /// descriptor and clearing their check mark. Because each added item joins _Items at once,
        /// a later input with the same path is skipped as well.
        /// </summary>
        public void AddNewItems(IEnumerable<ChangeDescriptorItem> items)
        {
            if (items == null)
                return;

            if (_Items == null)
                return;

            foreach (var item in items)
            {
                Predicate<ChangeDescriptorItem> pr = delegate(ChangeDescriptorItem check) { return check != null && check.IsEqualTo(item); };
                ChangeDescriptorItem found = _Items.Find(pr);
                if (found == null)
                {
                    _Items.Add(item);
                    item.SetChange(this);
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// For each input item, removes the first listed item whose file path matches, ignoring
        /// case.
        /// </summary>
        public void RemoveIdenticalItems(IEnumerable<ChangeDescriptorItem> items)
        {
            if (items == null)
                return;

            if (_Items == null)
                return;

            foreach (var item in items)
            {
                Predicate<ChangeDescriptorItem> pr = delegate(ChangeDescriptorItem check) { return check != null && check.IsEqualTo(item); };
                ChangeDescriptorItem found = _Items.Find(pr);
                if (found != null)
                {
                    // The equal item found in the list is removed.
                    RemoveItem(found);
                }
            }
        }

        public void RemoveItem(ChangeDescriptorItem item)
        {
            if (item == null)
                return;

            if (_Items == null)
                return;

            // ChangeDescriptorItem does not override Equals, so List.Remove drops only this same
            // instance.
            _Items.Remove(item);
        }

        public ChangeDescriptorType ChangeType
        {
            get { return _ChangeType; }
            set { _ChangeType = value; }
        }

        /// <summary>
        /// Computed on first read and cached; later changes to ChangeType don't recompute it. The
        /// internal list itself is returned.
        /// </summary>
        public IEnumerable<ChangeDescriptorItem> AffectedItems
        {
            get 
            { 
                if (_Items == null) 
                    _Items = GetAffectedItems(); 
                return _Items; 
            }
        }

        /// <summary>
        /// Returns a copy, so changing the item list afterwards doesn't affect an array already
        /// taken.
        /// </summary>
        public ChangeDescriptorItem[] AffectedItemsArray
        {
            get
            {
                if (_Items == null)
                    _Items = GetAffectedItems();
                return _Items.ToArray();
            }
        }

        /// <summary>
        /// Filters lazily, reading IsChecked at enumeration time; enumerating builds the item list
        /// if it doesn't exist yet.
        /// </summary>
        public IEnumerable<ChangeDescriptorItem> CheckedItems
        {
            get
            {
                foreach (ChangeDescriptorItem item in AffectedItems)
                {
                    if (item.IsChecked)
                        yield return item;
                }
            }
        }

        public IEnumerable<ChangeDescriptorItem> UnCheckedItems
        {
            get
            {
                foreach (ChangeDescriptorItem item in AffectedItems)
                {
                    if (!item.IsChecked)
                        yield return item;
                }
            }
        }
    }
}
