/*
 * Offers an "Import Namespace" code provider that adds the missing assembly or project reference
 * and a namespace directive for the identifier at the caret. Setup waits for ZenmeRix to load: the
 * plugin then registers itself as the namespace import engine and starts the ImportNamespace
 * service. It stops the service while the debugger is in break or run mode and restarts it from
 * _SavedState on return to design mode. The availability check resolves the caret element, builds
 * candidate names, and passes the matching items through a chain of filters and a sort to build
 * the submenu. Applying a choice adds the reference, then inserts the directive and retypes the
 * name as one text expansion, inside a single undo block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using System.IO;
using System.Collections;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using System.Diagnostics;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using CR_ImportNamespace.UI;
using CR_ImportNamespace.CustomImplementation;
using FrameworkHelper = CR_ImportNamespace.CustomImplementation.FrameworkHelper;
using System.Linq;
using DevExpress.CodeRush.Common;
using WinForms = System.Windows.Forms;

namespace CR_ImportNamespace {
  public partial class ImportNamespacePlugin : StandardPlugIn, INamespaceImportService {

    /// <summary>
    /// Label for an extra submenu entry shown while the service is still scanning; that entry has
    /// no Tag, so choosing it does nothing.
    /// </summary>
    const string STR_ScanningInProgress = "(scanning in progress...)";
    const string STR_ImportNamespace    = "Import Namespace";

    public ImportNamespacePlugin() {
      InitializeComponent();
    }

    #region Debugger handling

    /// <summary>
    /// Service state captured when the debugger leaves design mode and handed back to
    /// InitializeService on return to design mode, then cleared so it is not restored twice.
    /// </summary>
    ImportNamespaceState _SavedState = null;
    public override void InitializePlugIn() {
      base.InitializePlugIn();
      // Setup waits for ZenmeRix to finish loading. Engine registration, service start and debugger
      // hooks all happen in EventNexus_ZenmeRixLoaded.
      EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
    }
    /// <summary>
    /// Unsubscribing with a new delegate instance works because delegates compare equal when they
    /// have the same target and method.
    /// </summary>
    public override void FinalizePlugIn() {
      EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
      ImportNamespace.FinalizeService();
      EventNexus.DebuggerEnterDesignMode -= new DebuggerEnterDesignModeHandler(EventNexus_DebuggerEnterDesignMode);
      EventNexus.DebuggerEnterBreakMode -= new DebuggerEnterBreakModeHandler(EventNexus_DebuggerEnterBreakMode);
      EventNexus.DebuggerEnterRunMode   -= new DebuggerEnterRunModeHandler(EventNexus_DebuggerEnterRunMode);
      CodeRush.Interfaces.UnregisterNamespaceImportEngine();
      base.FinalizePlugIn();
    }
    /// <summary>
    /// Passing null starts the service with no saved state, unlike the restart in design mode.
    /// </summary>
    void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
      CodeRush.Interfaces.RegisterNamespaceImportEngine(this);
      ImportNamespace.InitializeService(null);

      EventNexus.DebuggerEnterDesignMode += new DebuggerEnterDesignModeHandler(EventNexus_DebuggerEnterDesignMode);
      EventNexus.DebuggerEnterBreakMode += new DebuggerEnterBreakModeHandler(EventNexus_DebuggerEnterBreakMode);
      EventNexus.DebuggerEnterRunMode   += new DebuggerEnterRunModeHandler(EventNexus_DebuggerEnterRunMode);
    }

    void EventNexus_DebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea) {
      ImportNamespace.InitializeService(_SavedState);
      _SavedState = null;
    }
    void EventNexus_DebuggerEnterBreakMode(DebuggerEnterModeEventArgs ea) {
      // Break and run mode both capture the state and then call FinalizeService; only design mode
      // restarts the service.
      _SavedState = ImportNamespace.GetState(_SavedState);
      ImportNamespace.FinalizeService();
    }
    void EventNexus_DebuggerEnterRunMode(DebuggerEnterModeEventArgs ea) {
      _SavedState = ImportNamespace.GetState(_SavedState);
      ImportNamespace.FinalizeService();
    }

    #endregion
    
    #region INamespaceImportService Members
    /// <summary>
    /// Reports false while no service instance exists, for example during debugging.
    /// </summary>
    public bool ScanningInProgress {
      get {
        if (ImportNamespace.Instance == null)
          return false;
        return ImportNamespace.Instance.ScanningInProgress;
      }
    }

    /// <summary>
    /// As an iterator, this checks for the service instance when enumeration starts, not when it is
    /// called; with no instance it yields nothing.
    /// </summary>
    public IEnumerable<ImportNamespaceItem> GetImportNamespaceItems(string typeName) {
      if (ImportNamespace.Instance == null)
        yield break;

      foreach (ImportNamespaceItem item in ImportNamespace.Instance.GetImportNamespaceItems(typeName))
        yield return item;
    }
    #endregion

    #region Implementation
    /// <summary>
    /// Queries CodeRush.NamespaceImport once per candidate name and joins the results in the order
    /// of the names.
    /// </summary>
    IEnumerable<ImportNamespaceItem> GetImportNamespaceItems(IEnumerable<string> elementNames) {
      foreach (string name in elementNames)
        foreach (ImportNamespaceItem item in DevExpress.CodeRush.Core.CodeRush.NamespaceImport.GetImportNamespaceItems(name))
          yield return item;
    }
    /// <summary>
    /// Edits items in place. For example, for the attribute "Obsolete", an item with TypeName
    /// "ObsoleteAttribute" becomes "Obsolete", so DeclareUsing later writes the name as the user
    /// typed it.
    /// </summary>
    void CorrectNamesForAttribute(List<ImportNamespaceItem> items, IElement activeElement) {
      string expectedAttributeName = activeElement.Name + "Attribute";
      foreach (ImportNamespaceItem item in items)
        if (item.TypeName == expectedAttributeName)
          item.TypeName = activeElement.Name;
    }
    /// <summary>
    /// When an assembly name appears both under the framework references path and elsewhere, only
    /// the copies under the framework path are kept. Project references, and names with no
    /// framework copy, pass through unchanged. Input order is kept.
    /// </summary>
    List<ImportNamespaceItem> FilterReferencedAssemblies(List<ImportNamespaceItem> items) {
      HashSet<string> frameworkReferencesNames = new HashSet<string>();
      string frameworkPath = FrameworkHelper.GetFrameworkReferencesPathPart();
      foreach (ImportNamespaceItem item in items)
        if (!item.IsProjectReference)
          if (item.ReferencePath.StartsWith(frameworkPath))
            frameworkReferencesNames.Add(item.ReferenceName);

      List<ImportNamespaceItem> result = new List<ImportNamespaceItem>();
      foreach (ImportNamespaceItem item in items)
        if (item.IsProjectReference)
          result.Add(item);
        else 
          if (frameworkReferencesNames.Contains(item.ReferenceName)) {
            if (item.ReferencePath.StartsWith(frameworkPath))
              result.Add(item);
          } else 
            result.Add(item);
      return result;
    }
    /// <summary>
    /// Requires ImportNamespace.Instance; the availability check returns before this when it is
    /// null. Targets of 4.0 or later drop items under GetGacPathPart, and older targets drop those
    /// under GetGac40PathPart.
    /// </summary>
    List<ImportNamespaceItem> FilterGacAssembliesByTargetFW(List<ImportNamespaceItem> items) {
      TargetFrameworkDescription description = TargetFrameworkDescription.Parse(ImportNamespace.Instance.TargetFrameworkMoniker);
      string gacPath = description.VersionGreaterThanOrEqual("4.0") ? FrameworkHelper.GetGacPathPart() : FrameworkHelper.GetGac40PathPart();

      List<ImportNamespaceItem> result = new List<ImportNamespaceItem>();
      foreach (ImportNamespaceItem item in items)
        if (!item.ReferencePath.StartsWith(gacPath))
          result.Add(item);
      return result;
    }
    /// <summary>
    /// Drops project references whose project already references the active project, directly or
    /// through other projects, because adding the reference would create a cycle.
    /// </summary>
    List<ImportNamespaceItem> FilterLoopedProjectReferences(List<ImportNamespaceItem> items) {
      List<ImportNamespaceItem> result = new List<ImportNamespaceItem>();
      string activeProjectName = CodeRush.Project.Active.Name;
      foreach (ImportNamespaceItem item in items) {
        if (item.IsProjectReference && HasReferenceRecursive(item.ReferenceName, activeProjectName))
          continue;
        result.Add(item);
      }
      return result;
    }

    bool ContainsTheSame(List<ImportNamespaceItem> result, ImportNamespaceItem item) {
      foreach (ImportNamespaceItem importNamespaceItem in result)
        if (importNamespaceItem.TheSameAs(item))
          return true;
      return false;
    }
    /// <summary>
    /// Keeps the first item of each group that TheSameAs treats as equal and keeps input order;
    /// each item is checked against every item kept so far.
    /// </summary>
    List<ImportNamespaceItem> FilterDuplicates(List<ImportNamespaceItem> items) {
      List<ImportNamespaceItem> result = new List<ImportNamespaceItem>();
      foreach (ImportNamespaceItem item in items)
        if (!ContainsTheSame(result, item))
          result.Add(item);
      return result;
    }

    /// <summary>
    /// Sorts the given list in place and returns the same instance.
    /// </summary>
    List<ImportNamespaceItem> SortBySymbolsLocation(List<ImportNamespaceItem> items) {
      items.Sort(new ItemByLocationComparer());
      return items;
    }

    /// <summary>
    /// Depth-first search that is true if referenceName appears as a project reference at any
    /// depth. It recurses by name on every reference, assembly ones included; names that do not
    /// resolve to a project return false.
    /// </summary>
    private bool HasReferenceRecursive(ProjectElement project, string referenceName) {
      if (project == null)
        return false;
       
      foreach (AssemblyReference reference in project.AssemblyReferences) {
        if (reference.IsProjectReference && reference.Name == referenceName)
          return true;
        if (HasReferenceRecursive(reference.Name, referenceName))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Resolves the name in the active solution; a missing solution or unknown project name gives
    /// false.
    /// </summary>
    private bool HasReferenceRecursive(string projectName, string referenceName) {
      SolutionElement solution = CodeRush.Source.ActiveSolution;
      ProjectElement project = solution == null ? null : solution.GetProject(projectName);
      return HasReferenceRecursive(project, referenceName);
    }

    /// <summary>
    /// When the element is written with a namespace qualifier, such as Foo.Bar with qualifier
    /// signature "Foo", only items in exactly "Foo" are kept. Elements that are not type
    /// references, are unqualified, or have an empty qualifier signature pass through unchanged.
    /// </summary>
    List<ImportNamespaceItem> FilterOutByNamespaceQualifier(List<ImportNamespaceItem> items, IElement activeElement) {
      ITypeReferenceExpression reference = activeElement as ITypeReferenceExpression;
      if (reference == null)
        return items;

      ITypeReferenceExpression namespaceQualifier = reference.NameQualifier as ITypeReferenceExpression;
      if (namespaceQualifier == null)
        return items;

      string namespaceName = namespaceQualifier.FullSignature;
      if (string.IsNullOrEmpty(namespaceName))
        return items;

      List<ImportNamespaceItem> result = new List<ImportNamespaceItem>();
      foreach (ImportNamespaceItem item in items)
        if (item.Namespace == namespaceName)
          result.Add(item);
      return result;
    }
    /// <summary>
    /// Attribute names are corrected before filtering, then the list is filtered and sorted.
    /// Because this is an iterator, the whole pipeline runs only when the caller enumerates it.
    /// </summary>
    private IEnumerable<SubMenuItem> GetSubMenuItems(IEnumerable<string> elementNames, IElement activeElement, bool isAttribute) {
      List<ImportNamespaceItem> items = new List<ImportNamespaceItem>(GetImportNamespaceItems(elementNames));
      if (isAttribute)
        CorrectNamesForAttribute(items, activeElement);
      items = FilterOutByNamespaceQualifier(items, activeElement);
      items = FilterReferencedAssemblies(items);
      items = FilterGacAssembliesByTargetFW(items);
      items = FilterLoopedProjectReferences(items);
      items = FilterDuplicates(items);
      items = SortBySymbolsLocation(items);

      string prevGroupName = string.Empty;
      foreach (ImportNamespaceItem item in items) {
        string itemLabel = string.Format("{0} ({1})", item.Namespace, item.ReferenceName);
        SubMenuItem menuItem = new SubMenuItem(item.Namespace, itemLabel, item.ReferencePath);
        menuItem.Tag = item;
        // A group starts whenever Location changes. Since the list is sorted by location priority,
        // each table gets its own group, and the first item starts one unless its Location is
        // empty.
        menuItem.BeginGroup = prevGroupName != item.Location;
        prevGroupName = item.Location;
        yield return menuItem;
      }
      // Added after the real items so the user can see that results may still be incomplete.
      if (CodeRush.NamespaceImport.ScanningInProgress) {
        SubMenuItem menuItem = new SubMenuItem(string.Empty, STR_ScanningInProgress);
        yield return menuItem;
      }
    }

    /// <summary>
    /// Every early return inside the try still runs the finally block, so reparse, save and
    /// EndUpdate always pair with BeginUpdate. Exceptions are logged and not rethrown.
    /// </summary>
    void ApplyImportNamespace(ImportNamespaceItem item, LanguageElement activeElement, TextDocument document) {
      if (document == null)
        return;

      try {
        CodeRush.UndoStack.BeginUpdate(STR_ImportNamespace);
        Project currentProject = CodeRush.Project.Active;
        if (currentProject == null)
          return;

        Apply(currentProject, item, activeElement);
      } catch (Exception ex) {
        Log.SendException(ex);
      } finally {
        document.ParseIfTextChanged();
        document.Save();
        CodeRush.UndoStack.EndUpdate();
      }
    }
    /// <summary>
    /// Reference expressions are accepted as they are. Attributes are also flagged so the search
    /// adds the "Attribute" suffix and the found names are corrected back.
    /// </summary>
    bool IsValidElement(IElement activeElement, out bool isAttribute) {
      isAttribute = false;
      if (activeElement == null)
        return false;

      if (activeElement as IReferenceExpression != null)
        return true;

      if (activeElement as IAttributeElement != null) {
        isAttribute = true;
        return true;
      }

      return false;
    }
    /// <summary>
    /// The reference is added before the directive. A project reference is added by name and any
    /// other reference by its path.
    /// </summary>
    void Apply(Project envDteProject, ImportNamespaceItem nsItem, LanguageElement activeElement) {
      if (envDteProject == null)
        return;
      
      if (nsItem.IsProjectReference)
        AddProjectReference(envDteProject, nsItem.ReferenceName);
      else
        AddReference(envDteProject, nsItem.ReferencePath);

      DeclareUsing(nsItem, activeElement);
    }

    /// <summary>
    /// Returns without changes when the reference is empty, when it is the project itself (matched
    /// by file name without extension, so "C:\lib\Foo.dll" gives "Foo"), when the project is not a
    /// VSProject, or when it already has the reference. An undo unit is recorded only when a
    /// reference is actually added.
    /// </summary>
    void AddAssemblyOrProjectReference(Project project, string reference, bool isProjectReference) {
      if (string.IsNullOrEmpty(reference))
        return;

      string referenceShortName = Path.GetFileNameWithoutExtension(reference);

      if (project.Name == referenceShortName)
        return;

      VSProject vsProject = project as VSProject;
      if (vsProject == null)
        return;

      if (vsProject.HasReference(referenceShortName))
        return;

      if (isProjectReference) {
        Reference addedReference = vsProject.AddProjectReference(reference);
        SetCopyLocalIfNeeded(addedReference);
      } else {
        Reference addedReference = project.AddReference(reference);
        SetCopyLocalIfNeeded(addedReference);
      }

      CustomAddedAssemblyReferenceUndoUnit undoUnit = new CustomAddedAssemblyReferenceUndoUnit(project.Name, reference);
      CodeRush.UndoStack.Add(undoUnit);
    }

    /// <summary>
    /// CopyLocal is set only for assemblies not found in the GAC.
    /// </summary>
    void SetCopyLocalIfNeeded(Reference reference) {
      if (!IsAssemblyInGAC(reference.Name))
        reference.CopyLocal = true;
    }
    /// <summary>
    /// A failed GAC lookup counts as not in the GAC, so the reference falls back to CopyLocal.
    /// </summary>
    bool IsAssemblyInGAC(string assemblyName) {
      try {
        return AssemblyCacheUtils.CheckAssemblyInGAC(assemblyName);
      } catch {
        return false;
      }
    }
    string GetShortAssemblyName(string assemblyName) {
      if (string.IsNullOrEmpty(assemblyName))
        return null;

      int commaIndex = assemblyName.IndexOf(",");
      if (commaIndex >= 0)
        return assemblyName.Substring(0, commaIndex);
      return assemblyName;
    }

    void AddReference(Project project, string assemblyName) {
      if (project == null || string.IsNullOrEmpty(assemblyName))
        return;

      AddAssemblyOrProjectReference(project, GetShortAssemblyName(assemblyName), false);
    }
    void AddProjectReference(Project project, string projectName) {
      if (project == null || string.IsNullOrEmpty(projectName))
        return;

      AddAssemblyOrProjectReference(project, projectName, true);
    }
    /// <summary>
    /// With select set, the linked name is wrapped in «Caret» and «BlockAnchor» markers, so the
    /// inserted name ends up selected. The alias directive and the retyped name both use the same
    /// TextCommands.Link text.
    /// </summary>
    string WrapToLinkedID(string name, bool select) {
      return string.Format(@select?"«Caret»{0}«BlockAnchor»" : "{0}", TextCommands.Link(name));
    }
    /// <summary>
    /// Looks only at top-level file nodes and returns the end of the last namespace directive or
    /// option statement. lineStart is true when that range ends at the same column it starts. With
    /// neither present, the point is empty and the caller inserts at (1,1).
    /// </summary>
    SourcePoint GetUsingInsertionPoint(LanguageElement activeElement, out bool lineStart) {
      lineStart = false;
      SourceRange inserterAfterRange = SourceRange.Empty;

      foreach (LanguageElement item in activeElement.FileNode.Nodes) {
        NamespaceReference nsRef = item as NamespaceReference;
        if (nsRef != null)
          inserterAfterRange = nsRef.Range;
        OptionStatement option = item as OptionStatement;
        if (option != null)
          inserterAfterRange = option.Range;

        if (!inserterAfterRange.IsEmpty) {
          lineStart = inserterAfterRange.End.Offset == inserterAfterRange.Start.Offset;
        }
      }
      return new SourcePoint(inserterAfterRange.End.Line, inserterAfterRange.End.Offset);
    }
    /// <summary>
    /// Only directives placed directly in a source file or namespace block count, and the namespace
    /// must match exactly.
    /// </summary>
    bool HasUsingDeclared(ImportNamespaceItem nsItem, LanguageElement parent) {
      if (parent is SourceFile || parent is Namespace)
        foreach (object obj in parent.Nodes) {
          NamespaceReference reference = obj as NamespaceReference;
          if (reference != null && reference.Name == nsItem.Namespace)
            return true;
        }
      return false;
    }
    /// <summary>
    /// No directive is needed when the element is itself inside a namespace directive, or when an
    /// enclosing file or namespace already imports the namespace. It is also skipped when the
    /// outermost type reference is already qualified with that namespace; for example, Foo.Bar with
    /// item namespace "Foo" needs none. Alias items always get a directive.
    /// </summary>
    bool NeedDeclareUsing(ImportNamespaceItem nsItem, LanguageElement activeElement) {
      if (activeElement.GetParent(LanguageElementType.NamespaceReference) != null)
        return false;

      if (nsItem.UseAlias)
        return true;

      foreach (IElement parent in SourceModelUtils.GetParents(activeElement))
        if (HasUsingDeclared(nsItem, (LanguageElement)parent))
          return false;

      ITypeReferenceExpression root = GetRootTypeRef(activeElement as ITypeReferenceExpression);
      if (root != null) {
        ITypeReferenceExpression rootNamespaceQualifier = ((LanguageElement)root).FirstDetail as ITypeReferenceExpression;
        string namespaceName = rootNamespaceQualifier == null ? null : rootNamespaceQualifier.FullSignature;
        if (!string.IsNullOrEmpty(namespaceName)) {
          if (nsItem.Namespace == namespaceName)
            return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The directive and the new name are inserted as one text expansion at two points, and then
    /// the original name is deleted. The name range is bound to the code so it follows the text
    /// shift caused by inserting the directive above it. Without the binding, the delete would
    /// remove the wrong characters.
    /// </summary>
    void DeclareUsing(ImportNamespaceItem nsItem, LanguageElement activeElement) {
      if (!NeedDeclareUsing(nsItem, activeElement))
        return;

      TextDocument document = activeElement.Document as TextDocument;
      NamespaceReference inserter = new NamespaceReference(nsItem.Namespace);
      if (nsItem.UseAlias) {
        inserter = new NamespaceReference(nsItem.TypeName, nsItem.Namespace);
        inserter.AddDetailNode(new ElementReferenceExpression(WrapToLinkedID(nsItem.TypeName, true)));
      }
      inserter.AddDetailNode(new ElementReferenceExpression(nsItem.Namespace));

      string inserterText = nsItem.UseAlias ? WrapToLinkedID(nsItem.TypeName, false) : nsItem.TypeName;

      string inserterUsing = CodeRush.Language.GenerateElement(inserter);
      bool lineStart = false;
      SourcePoint usingInsertionPoint = GetUsingInsertionPoint(activeElement, out lineStart);
      if (!usingInsertionPoint.IsEmpty) {
        // Trailing line breaks are trimmed when inserting after an existing directive, since the
        // text goes at the end of that line.
        inserterUsing = inserterUsing.TrimEnd('\r', '\n');
      } else {
        usingInsertionPoint = new SourcePoint(1, 1);
        lineStart = true;
      }

      SourceRange nameRange = activeElement.NameRange;
      CodeRush.Markers.Drop(document, nameRange.Start);

      // When not at a line start, a leading line break puts the directive on its own line after
      // the previous one.
      if (!lineStart)
        inserterUsing = "\r\n" + inserterUsing;

      try {
        nameRange.BindToCode(document);
        CodeRush.TextExpansions.Insert(document, new SourcePoint[] { usingInsertionPoint, nameRange.Start }, new string[] { inserterUsing, inserterText }, true, true);
        document.DeleteText(nameRange);
      } finally {
        nameRange.RemoveAllBindings();
      }
    }
    /// <summary>
    /// Inside a namespace directive, returns the directive's expression and sets isNsReference, and
    /// isAlias for alias directives. Otherwise it returns the element unchanged, and null for null.
    /// </summary>
    IElement GetActiveReference(IElement activeElement, out bool isNsReference, out bool isAlias) {
      isNsReference = false;
      isAlias = false;

      if (activeElement == null)
        return null;

      INamespaceReference parentReference = activeElement.GetParent(LanguageElementType.NamespaceReference) as INamespaceReference;
      if (parentReference != null) {
        isNsReference = true;
        isAlias = parentReference.IsAlias;
        return parentReference.Expression;
      }
      return activeElement;
    }
    /// <summary>
    /// True means the declaration is already usable. This is the case when the active project is
    /// not a VSProject, when the declaration is in the active project itself, or when the project
    /// references the declaring assembly or project.
    /// </summary>
    bool ValidateDeclaration(IElement declaration) {
      VSProject vsProject = CodeRush.Project.Active as VSProject;
      if (vsProject == null)
        return true;

      string referenceName = string.Empty;
      if (declaration.InReferencedAssembly) {
        if ((declaration.AssemblyModel != null) && (declaration.AssemblyModel.Assembly != null))
          referenceName = declaration.AssemblyModel.Assembly.Name;
      } else {
        if (declaration.Project != null) {
          referenceName = declaration.Project.Name;
          if (vsProject.Name == referenceName)
            return true;
        }
      }

      return vsProject.HasReference(referenceName);
    }
    /// <summary>
    /// Climbs the Parent chain while the parent is a type reference and returns the outermost one;
    /// null gives null.
    /// </summary>
    ITypeReferenceExpression GetRootTypeRef(ITypeReferenceExpression reference) {
      if (reference == null)
        return null;
      ITypeReferenceExpression root = reference.Parent as ITypeReferenceExpression;
      if (root != null)
        return GetRootTypeRef(root);
      else
        return reference;
    }
    /// <summary>
    /// Builds the names to search for. Attributes give the name with and without the "Attribute"
    /// suffix, for example "Obsolete" and "ObsoleteAttribute". A namespace directive gives its full
    /// signature, plus the bare name for an alias. A type reference is replaced through ref by its
    /// outermost type reference, so the qualifier filter and name range later work on that element.
    /// </summary>
    IEnumerable<string> GetNamesForSearch(ref IElement activeElement, bool isNsReference, bool isAlias, bool isAttribute) {
      if (isAttribute)
        return new List<string> { activeElement.Name, activeElement.Name + "Attribute" };

      if (isNsReference) {
        List<string> result = new List<string>();
        result.Add(((IReferenceExpression)activeElement).FullSignature);
        if (isAlias)
          result.Add(activeElement.Name);
        return result;
      }

      if (activeElement as ITypeReferenceExpression != null) {
        ITypeReferenceExpression root = GetRootTypeRef((ITypeReferenceExpression)activeElement);
        if (root != null) {
          activeElement = root; 
          return new List<string> { root.Name };
        }
      }
      return new List<string>() { activeElement.Name };
    }
    /// <summary>
    /// Runs the full lookup and filter pipeline on each availability check. The provider becomes
    /// available as soon as any submenu item is produced, including only the scanning placeholder.
    /// </summary>
    private void cpImportNamespace_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      if (ImportNamespace.Instance == null)
        return;

      bool isNsReference, isAlias, isAttribute;
      IElement activeElement = GetActiveReference(ea.Element, out isNsReference, out isAlias);
      if (!IsValidElement(activeElement, out isAttribute))
        return;

      // do not suggest for already available references
      IElement declaration = activeElement.GetDeclaration();
      // The else pairs with the inner if: a declared element outside a namespace directive is
      // never offered, while one inside a directive is offered only if its assembly or project is
      // not yet referenced.
      if (declaration != null)
        if (isNsReference) {
          if (ValidateDeclaration(declaration))
            return;
        } else
          return;

      IEnumerable<string> cantidatesNames = GetNamesForSearch(ref activeElement, isNsReference, isAlias, isAttribute);
      foreach (SubMenuItem item in GetSubMenuItems(cantidatesNames, activeElement, isAttribute)) {
        ea.Available = true;
        ea.AddSubMenuItem(item);
      }
    }
    /// <summary>
    /// Nothing is applied when no submenu item is selected or the selected item has no
    /// ImportNamespaceItem in its Tag.
    /// </summary>
    private void cpImportNamespace_Apply(object sender, ApplyContentEventArgs ea) {
      SubMenuItem selectedMenu = ea.SelectedSubMenuItem;
      ImportNamespaceItem nsItem = selectedMenu == null ? null : selectedMenu.Tag as ImportNamespaceItem;
      if (nsItem == null)
        return;

      ApplyImportNamespace(nsItem, ea.Element, ea.TextDocument);
    }
    
    /// <summary>
    /// Handled only for the language IDs "CSharp" and "Basic".
    /// </summary>
    private void cpImportNamespace_LanguageSupported(LanguageSupportedEventArgs ea) {
      ea.Handled = (ea.LanguageID == "CSharp") || (ea.LanguageID == "Basic");
    }

    #endregion

  }
}
