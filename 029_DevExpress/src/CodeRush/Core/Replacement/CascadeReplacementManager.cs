/*
 * Computes and applies cascaded code changes that start from a member declaration or a method
 * call. A caller either opens a session with BeginChanges, which stores cloned copies of the
 * target, and finishes it with EndChanges, or calls ApplyProcessInstructions or GetChanges, which
 * store the live elements and compute the changes in one step. Replacements are gathered by
 * enumerating every cascade declaration in a search scope, then each declaration's prototype or
 * implementation and its references, with each process instruction adding its changes to one
 * shared ReplacementsInfo and a Hashtable keeping any element from being visited twice. The
 * analyze path walks the same graph but asks each analyze instruction whether the element may
 * change, caching a yes or no per element. Finished changes have links in their ranges broken,
 * optional formatting added, and are committed through CodeRush.ConfirmChanges under an undo
 * description.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core.Replacement {
  /// <summary>
  /// Holds the stored target between BeginChanges and EndChanges, so one instance serves one
  /// cascade at a time; Clear resets the stored declaration, reference and Context.
  /// </summary>
  public class CascadeReplacementManager {
    /// <summary>
    /// Undo description used by GetUndoDescriptionIfNeeded when undo is wanted but neither an
    /// explicit description nor a feature name is given.
    /// </summary>
    private const string STR_DefaultUndoDescription = "Replacement";
    /// <summary>
    /// Declaration the cascade starts from; when the member at the target is a method with a
    /// prototype, this holds the prototype instead of the method, and after BeginChanges it is a
    /// clone parented to the member's file.
    /// </summary>
    private Member _ActiveDeclaration;
    /// <summary>
    /// Member found at the target before prototype substitution; its element type is compared with
    /// _ActiveDeclaration's to set considerActive, and it becomes each ElementInstruction's active
    /// element when no reference is stored.
    /// </summary>
    private Member _ActiveMember;
    /// <summary>
    /// Method call, object creation or constructor initializer found at the target; when set, it
    /// takes priority over _ActiveDeclaration in GetReplacementsFromInstructions.
    /// </summary>
    private LanguageElement _ActiveReference;
    /// <summary>
    /// Created on first use by the Resolver property and then reused for every instruction call and
    /// declaration comparison.
    /// </summary>
    private SourceTreeResolver _Resolver;
    /// <summary>
    /// Created on first use by the CascadeSearcher property; consulted by GetAllDeclarations only
    /// while Context is null.
    /// </summary>
    private CascadeMemberSearcher _CascadeSearcher;
    /// <summary>
    /// Filled from the active text document on the first read of the TextDocument property and kept
    /// afterwards.
    /// </summary>
    private TextDocument _TextDocument;

    /// <summary>
    /// When set, GetAllDeclarations asks it for cascade declarations instead of the searcher.
    /// </summary>
    internal SmartTagContext Context { get; set; }

    public CascadeReplacementManager() {
    }

    /// <summary>
    /// Searches the whole active project with a fresh resolver and returns the first match that is
    /// an IMethodElement; null when there is no active project, no prototype, no match, or the
    /// first match is of another kind.
    /// </summary>
    private IMethodElement FindImplementation(IMethodPrototypeElement prototype) {
      LanguageElement activeProject = CodeRush.Source.ActiveProject;
      if (activeProject == null || prototype == null)
        return null;
      SourceTreeResolver resolver = new SourceTreeResolver();
      MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
      IElementCollection result = searcher.Search(activeProject, prototype);
      if (result == null || result.Count == 0)
        return null;
      return result[0] as IMethodElement;
    }

    /// <summary>
    /// A null method yields null; otherwise a new resolver looks up the prototype, so results do
    /// not depend on the cached Resolver.
    /// </summary>
    private IMethodPrototypeElement FindPrototype(IMethodElement method) {
      if (method == null)
        return null;
      SourceTreeResolver resolver = new SourceTreeResolver();
      return resolver.FindPrototype(method);
    }

    /// <summary>
    /// Collects lite references to member inside scope; the collect and availability paths both use
    /// it, so both see the same reference set.
    /// </summary>
    private IElementCollection FindReferences(IElement scope, IElement member) {
      DevExpress.CodeRush.StructuralParser.ReferenceSearcher searcher = new DevExpress.CodeRush.StructuralParser.ReferenceSearcher();
      return searcher.FindLiteReferences(scope, member);
    }

    /// <summary>
    /// Picks where a fake copy of target is placed in scope, in order: the start of the statement
    /// or variable around a call that contains target, else the node at target's name start, where
    /// a source file node or no node means that name start itself, then the statement around a call
    /// at that node, the name start of the member around it, and finally the node's own start. A
    /// null target yields SourcePoint.Empty, which makes InjectElement fail.
    /// </summary>
    private SourcePoint GetInjectPoint(LanguageElement scope, LanguageElement target) {
      if (target == null)
        return SourcePoint.Empty;

      LanguageElement activeMethodReference = GetActiveMethodReference(target);
      if (activeMethodReference != null) {
        LanguageElement statement = activeMethodReference.GetParentStatementOrVariable();
        if (statement != null)
          return statement.Range.Start;
      }

      // Reads the element's current name range; InjectElement calls this before
      // PrepareElementForInject resets the ranges, so the point still reflects the original
      // position.
      SourcePoint point = target.NameRange.Start;
      LanguageElement nodeAtPoint = scope.GetNodeAt(point);
      if (nodeAtPoint == null)
        return point;
      if (nodeAtPoint is ISourceFile) {
        return point;
      }
      activeMethodReference = GetActiveMethodReference(nodeAtPoint);
      if (activeMethodReference != null) {
        LanguageElement statement = activeMethodReference.GetParentStatementOrVariable();
        if (statement != null)
          return statement.Range.Start;
      }
      Member activeMember = GetActiveMember(nodeAtPoint);
      if (activeMember != null)
        return activeMember.NameRange.Start;
      return nodeAtPoint.Range.Start;
    }

    /// <summary>
    /// Strips child nodes when asked, so only the declaration shell is injected, then sets the
    /// range and name range to a SourceRange built from (1, 1) before the element is handed to
    /// InjectFakeElement.
    /// </summary>
    private void PrepareElementForInject(LanguageElement element, bool clearNodes) {
      if (clearNodes)
        element.RemoveAllNodes();
      element.SetRange(new SourceRange(1, 1));
      element.NameRange = new SourceRange(1, 1);
    }

    /// <summary>
    /// Maps an element to the project's disk-file node for the same path, which matters for clones
    /// whose parent was set to a file node; falls back to element.FileNode when there is no project
    /// or the project has no such file, and returns null only for a null element.
    /// </summary>
    private SourceFile GetFile(LanguageElement element) {
      if (element == null)
        return null;
      IProjectElement project = element.Project;
      SourceFile file = element.FileNode;
      if (project == null || file == null)
        return file;
      SourceFile realFile = project.FindDiskFile(file.FilePath) as SourceFile;
      if (realFile == null)
        return file;
      return realFile;
    }

    /// <summary>
    /// Returns false without injecting when the element or its file is missing, no insertion point
    /// is found or the file has no name; otherwise prepares the element and returns the result of
    /// InjectFakeElement.
    /// </summary>
    private bool InjectElement(LanguageElement injectedElement, bool clearNodes) {
      if (injectedElement == null || injectedElement.FileNode == null)
        return false;
      LanguageElement file = GetFile(injectedElement);

      string sourceName = file.Name;
      // Must run before PrepareElementForInject, because that call overwrites the ranges this
      // point is derived from.
      SourcePoint point = GetInjectPoint(file, injectedElement);
      if (point.IsEmpty || CodeRush.StrUtil.IsNullOrEmpty(sourceName))
        return false;
      PrepareElementForInject(injectedElement, clearNodes);

      // The stored declaration is injected with the container kinds Class, Interface, Struct,
      // Namespace and Module passed along, while a reference is injected without them.
      if (injectedElement == _ActiveDeclaration)
        return CodeRush.Refactoring.InjectFakeElement(sourceName, point, injectedElement, LanguageElementType.Class,
          LanguageElementType.Interface, LanguageElementType.Struct, LanguageElementType.Namespace, LanguageElementType.Module);
      else
        return CodeRush.Refactoring.InjectFakeElement(sourceName, point, injectedElement);
    }

    /// <summary>
    /// Clears the fake element by file name only, so whatever fake element that file holds is
    /// cleared; missing file nodes or empty names make it a no-op.
    /// </summary>
    private void RemoveInjectedElement(LanguageElement element) {
      if (element == null || element.FileNode == null)
        return;
      string sourceName = element.FileNode.Name;
      if (CodeRush.StrUtil.IsNullOrEmpty(sourceName))
        return;
      CodeRush.Refactoring.ClearFromFakeElement(sourceName);
    }

    /// <summary>
    /// Compares file names case-insensitively, since String.Compare is called with ignoreCase true;
    /// any missing document or file node counts as not in the active file.
    /// </summary>
    private bool InActiveFile(IElement element) {
      if (element == null)
        return false;
      TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
      if (textDoc == null)
        return false;
      ISourceFile elementFile = element.FirstFile;
      ISourceFile textDocFile = textDoc.FileNode as ISourceFile;
      if (elementFile == null || textDocFile == null)
        return false;
      return 0 == String.Compare(textDocFile.Name, elementFile.Name, true);
    }

    /// <summary>
    /// True only for an element reference expression with a Source that LiteModelUtils reports as
    /// an explicit implementer; the implemented member it yields is discarded.
    /// </summary>
    private bool IsInterfaceQualifier(IElement expression) {
      if (expression == null)
        return false;
      IElementReferenceExpression reference = expression as IElementReferenceExpression;
      if (reference == null || reference.Source == null)
        return false;
      IMemberElement member;
      return LiteModelUtils.IsExplicitImplementer(reference, out member);
    }

    /// <summary>
    /// True only when every non-null instruction is marked ForPreview; null entries are ignored and
    /// an empty sequence gives true. Example: [preview, null] gives true, while [preview, not
    /// preview] gives false at the second item.
    /// </summary>
    private bool IsForPreview(IEnumerable<IElementProcessInstruction> instructions) {
      if (instructions == null)
        return false;
      foreach (IElementProcessInstruction instruction in instructions)
        if (instruction != null && !instruction.ForPreview)
          return false;
      return true;
    }

    /// <summary>
    /// Stops at the first instruction that asks for references; a null or empty sequence gives
    /// false, so no reference search is run.
    /// </summary>
    private bool NeedProcessReferences<T>(IEnumerable<T> instructions) where T : IElementInstruction {
      bool process = false;
      if (instructions != null) {
        foreach (T instruction in instructions) {
          if (instruction != null && instruction.ProcessReferences) {
            process = true;
            break;
          }
        }
      }
      return process;
    }

    /// <summary>
    /// Filters which instruction sees an element: references reach only instructions that process
    /// references, interface qualifiers only those that process qualifiers, and a preview process
    /// instruction only sees elements in the active file; analyze instructions skip the preview
    /// check.
    /// </summary>
    private bool NeedProcessInstruction(IElementInstruction instruction, IElement element, bool elementIsReference, bool elementIsInterfaceQualifier) {
      if (instruction == null)
        return false;
      if (elementIsReference && !instruction.ProcessReferences)
        return false;
      if (elementIsInterfaceQualifier && !instruction.ProcessInterfaceQualifiers)
        return false;
      if (instruction is IElementProcessInstruction) {
        IElementProcessInstruction processInstruction = (IElementProcessInstruction)instruction;
        if (processInstruction.ForPreview && !InActiveFile(element))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Lets every instruction that passes the filter add its changes for member into list, always
    /// passing declaration as the cascade root; member is treated as neither a reference nor a
    /// qualifier.
    /// </summary>
    private void CollectionReplacementForDeclaration(ReplacementsInfo list, IMemberElement declaration, IMemberElement member, IEnumerable<IElementProcessInstruction> instructions) {
      if (member == null || instructions == null)
        return;
      foreach (IElementProcessInstruction instruction in instructions)
        if (NeedProcessInstruction(instruction, member, false, false))
          instruction.CollectChangesForTarget(Resolver, list, declaration, member);
    }

    /// <summary>
    /// Properties are skipped; for a method, its prototype, if one is found, is processed as a
    /// further declaration of the same root.
    /// </summary>
    private void CollectPrototypeRepalcenents(ReplacementsInfo coll, IMemberElement declaration, IMemberElement currentDeclaration, IEnumerable<IElementProcessInstruction> instructions) {
      if (currentDeclaration == null || currentDeclaration.ElementType == LanguageElementType.Property)
        return;
      IMethodPrototypeElement prototype = FindPrototype(currentDeclaration as IMethodElement);
      if (prototype != null)
        CollectionReplacementForDeclaration(coll, declaration, prototype, instructions);
    }

    /// <summary>
    /// The cast to a prototype is null for anything else, so only prototypes can yield an
    /// implementation to process.
    /// </summary>
    private void CollectImplementationRepalcenents(ReplacementsInfo coll, IMemberElement declaration, IMemberElement currentDeclaration, IEnumerable<IElementProcessInstruction> instructions) {
      if (coll == null || currentDeclaration == null)
        return;
      IMethodElement implementation = FindImplementation(currentDeclaration as IMethodPrototypeElement);
      if (implementation != null)
        CollectionReplacementForDeclaration(coll, declaration, implementation, instructions);
    }

    /// <summary>
    /// A method may have a separate prototype, and any other member kind may itself be a prototype
    /// with an implementation, so exactly one of the two lookups runs per declaration.
    /// </summary>
    private void CollectPrototypeOrImplementationReplacements(ReplacementsInfo coll, IMemberElement declaration, IMemberElement currentDeclaration, IEnumerable<IElementProcessInstruction> instructions) {
      if (currentDeclaration == null)
        return;
      if (currentDeclaration.ElementType == LanguageElementType.Method) //possible interface implementation
        CollectPrototypeRepalcenents(coll, declaration, currentDeclaration, instructions);
      else
        CollectImplementationRepalcenents(coll, declaration, currentDeclaration, instructions);
    }

    /// <summary>
    /// Fake nodes are skipped, so the element injected for the cascade is not handled as a
    /// reference of itself.
    /// </summary>
    private void CollectReferenceReplacement(ReplacementsInfo list, IElement declaration, IMemberElement currentDeclaration, IElement reference, IEnumerable<IElementProcessInstruction> instructions) {
      if (reference == null || instructions == null || reference.IsFakeNode)
        return;
      bool interfaceQualifier = IsInterfaceQualifier(reference);
      foreach (IElementProcessInstruction instruction in instructions)
        if (NeedProcessInstruction(instruction, reference, true, interfaceQualifier))
          instruction.CollectChangesForTarget(Resolver, list, declaration, reference);
    }

    /// <summary>
    /// The hash is shared with the declaration loop, so a reference reached from several cascade
    /// declarations gets its changes once. When the declaration is a method, expressions listed in
    /// the Implements collection of their parent method are skipped and not added to the hash.
    /// </summary>
    private void CollectReferenceReplacements(ReplacementsInfo list, IElement scope, Hashtable referencesHash, IElement declaration, IMemberElement currentDeclaration, IEnumerable<IElementProcessInstruction> instructions) {
      IElementCollection references = FindReferences(scope, currentDeclaration);
      foreach (IElement reference in references) {
        if (!referencesHash.Contains(reference)) {
          if (reference is IExpression && currentDeclaration is IMethodElement && reference.Parent is IMethodElement) {
            IMethodElement parentMethod = reference.Parent as IMethodElement;
            if (parentMethod.Implements != null && parentMethod.Implements.IndexOf(reference as IExpression) != -1)
              continue;
          }
          referencesHash.Add(reference, reference);
          CollectReferenceReplacement(list, declaration, currentDeclaration, reference, instructions);
        }
      }
    }

    /// <summary>
    /// Each ElementInstruction is first bound to the stored reference, or to the stored member when
    /// there is none. The declaration itself is processed when considerActive is set or when it
    /// does not match the root per DeclarationsMatch; its prototype or implementation and, when any
    /// instruction wants them, its references are processed either way.
    /// </summary>
    private void CollectDeclarationReplacements(ReplacementsInfo coll, Hashtable referencesHash, IElement scope, IMemberElement declaration, IMemberElement currentDeclaration,
      IEnumerable<IElementProcessInstruction> instructions, bool considerActive, ref bool replacementsAreDifferent) {
      foreach (IElementProcessInstruction instruction in instructions) {
        if (instruction is ElementInstruction)
          if (_ActiveReference != null)
            ((ElementInstruction)instruction).SetActiveElement(_ActiveReference);
          else
            ((ElementInstruction)instruction).SetActiveElement(_ActiveMember);
      }
      if (considerActive || !LiteModelUtils.DeclarationsMatch(Resolver, currentDeclaration, declaration, false))
        CollectionReplacementForDeclaration(coll, declaration, currentDeclaration, instructions);
      CollectPrototypeOrImplementationReplacements(coll, declaration, currentDeclaration, instructions);
      if (NeedProcessReferences(instructions))
        CollectReferenceReplacements(coll, scope, referencesHash, declaration, currentDeclaration, instructions);
    }

    /// <summary>
    /// Sets replacementsAreDifferent to false, returns with nothing collected for a null
    /// declaration, scope or declaration list, and otherwise processes each distinct non-null
    /// cascade declaration once, recording it in the hash that the reference pass shares.
    /// </summary>
    private void CollectCascadeDeclararionReplacements(ReplacementsInfo coll,
      LanguageElement scope, IMemberElement declaration, IEnumerable<IElementProcessInstruction> instructions,
      bool considerActive, out bool replacementsAreDifferent) {

      replacementsAreDifferent = false;
      if (declaration == null)
        return;
      if (scope == null)
        return;
      IMemberElement[] declarations = GetAllDeclarations(scope, declaration, SearchTarget.All);
      if (declarations == null)
        return;
      Hashtable referencesHash = new Hashtable();
      foreach (IMemberElement curDeclaration in declarations) {
        if (curDeclaration != null && !referencesHash.Contains(curDeclaration)) {
          referencesHash.Add(curDeclaration, curDeclaration);
          CollectDeclarationReplacements(coll, referencesHash, scope, declaration, curDeclaration, instructions, considerActive, ref replacementsAreDifferent);
        }
      }
    }

    /// <summary>
    /// Overload for declarations, prototypes and implementations, which are never treated as
    /// references or interface qualifiers.
    /// </summary>
    private bool ElementIsAvailable(Hashtable referencesHash, IMemberElement declaration, IElement element, IEnumerable<IElementAnalyzeInstruction> instructions) {
      return ElementIsAvailable(referencesHash, declaration, element, false, false, instructions);
    }

    /// <summary>
    /// Caches a bool per element in referencesHash and returns a cached answer first. Any element
    /// is unavailable when its declaration comes from a referenced assembly, is partial, or
    /// implements an interface member from a referenced assembly; otherwise each instruction that
    /// passes the filter must accept it, and the first refusal is cached as false.
    /// </summary>
    private bool ElementIsAvailable(Hashtable referencesHash, IMemberElement declaration, IElement element, bool elementIsReference,
      bool elementIsInterfaceQualifier, IEnumerable<IElementAnalyzeInstruction> instructions) {
      if (referencesHash.ContainsKey(element))
        return (bool)referencesHash[element];
      if (declaration.InReferencedAssembly || declaration.IsPartial || IsReferencedInterfaceImlementor(declaration)) {
        referencesHash.Add(element, false);
        return false;
      }
      foreach (IElementAnalyzeInstruction instruction in instructions)
        if (NeedProcessInstruction(instruction, element, elementIsReference, elementIsInterfaceQualifier))
          if (!instruction.AnalyzeTarget(Resolver, declaration, element)) {
            referencesHash.Add(element, false);
            return false;
          }
      referencesHash.Add(element, true);
      return true;
    }

    /// <summary>
    /// Looks up the interface member this member implements; false when there is none, otherwise
    /// whether that interface member sits in a referenced assembly.
    /// </summary>
    private bool IsReferencedInterfaceImlementor(IMemberElement member) {
      IMemberElement interfaceMember = LiteModelUtils.GetInterfaceImplementedMember(member, Resolver);
      if (interfaceMember == null)
        return false;
      return interfaceMember.InReferencedAssembly;
    }

    /// <summary>
    /// A null method, a property or a method without a prototype imposes no limit, so true;
    /// otherwise the prototype is judged against the same declaration.
    /// </summary>
    private bool PrototypeIsAvailable(Hashtable referencesHash, IMethodElement declaration, IEnumerable<IElementAnalyzeInstruction> instructions) {
      if (declaration == null || declaration.ElementType == LanguageElementType.Property)
        return true;
      IMethodPrototypeElement prototype = FindPrototype(declaration);
      if (prototype == null)
        return true;
      return ElementIsAvailable(referencesHash, declaration, prototype, instructions);
    }

    /// <summary>
    /// Only a prototype can have an implementation here, so every other member, or a prototype
    /// without one, returns true.
    /// </summary>
    private bool ImplementationIsAvailable(Hashtable referencesHash, IMemberElement declaration, IEnumerable<IElementAnalyzeInstruction> instructions) {
      if (declaration == null || !(declaration is IMethodPrototypeElement))
        return true;
      IMethodElement implementation = FindImplementation((IMethodPrototypeElement)declaration);
      if (implementation == null)
        return true;
      return ElementIsAvailable(referencesHash, declaration, implementation, instructions);
    }

    /// <summary>
    /// A null reference list means nothing can block; references already judged are skipped, and
    /// the first unavailable one ends the check with false.
    /// </summary>
    private bool ReferencesAreAvailable(Hashtable referencesHash, IElement scope, IMemberElement declaration, IEnumerable<IElementAnalyzeInstruction> instructions) {
      IElementCollection references = FindReferences(scope, declaration);
      if (references == null)
        return true;
      foreach (IElement reference in references) {
        if (!referencesHash.Contains(reference)) {
          bool interfaceQualifier = IsInterfaceQualifier(reference);
          if (!ElementIsAvailable(referencesHash, declaration, reference, true, interfaceQualifier, instructions))
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Checks in order the declaration, its prototype for methods, its implementation, then its
    /// references when an instruction asks for them, stopping at the first failure so later
    /// searches are not run.
    /// </summary>
    private bool DeclarationIsAvailable(Hashtable referencesHash, IElement scope, IMemberElement declaration, IEnumerable<IElementAnalyzeInstruction> instructions) {
      if (!ElementIsAvailable(referencesHash, declaration, declaration, instructions))
        return false;
      if (declaration.ElementType == LanguageElementType.Method && !PrototypeIsAvailable(referencesHash, declaration as IMethodElement, instructions))
        return false;
      if (!ImplementationIsAvailable(referencesHash, declaration, instructions))
        return false;
      if (NeedProcessReferences<IElementAnalyzeInstruction>(instructions) && !ReferencesAreAvailable(referencesHash, scope, declaration, instructions))
        return false;
      return true;
    }

    /// <summary>
    /// A scope that is not a LanguageElement gives false, while a null declaration list gives true;
    /// otherwise every distinct cascade declaration must be available.
    /// </summary>
    private bool GetCascadeAvailability(IElement scope, Member member, IEnumerable<IElementAnalyzeInstruction> instructions) {
      if (!(scope is LanguageElement))
        return false;

      IMemberElement[] declarations = GetAllDeclarations(scope as LanguageElement, member, SearchTarget.All);
      if (declarations == null)
        return true;
      Hashtable referencesHash = new Hashtable();
      foreach (IMemberElement declaration in declarations) {
        if (declaration != null && !referencesHash.Contains(declaration))
          if (!DeclarationIsAvailable(referencesHash, scope, declaration, instructions))
            return false;
      }
      return true;
    }

    /// <summary>
    /// Inside a call, returns the declaration the call resolves to when it is a Member, otherwise
    /// null; elsewhere, returns the member that encloses the element.
    /// </summary>
    private Member GetDeclarationForElement(LanguageElement element) {
      if (element == null)
        return null;
      LanguageElement activeRefernece = GetActiveMethodReference(element);
      if (activeRefernece != null)
        return activeRefernece.GetDeclaration(true) as Member;
      else
        return GetActiveMember(element);
    }

    /// <summary>
    /// The scope is chosen by SearcherHelper from the member and whether every instruction is for
    /// preview; without a scope, an empty ReplacementsInfo is returned.
    /// </summary>
    private ReplacementsInfo GetReplacementsInternal(Member member, IEnumerable<IElementProcessInstruction> instructions, bool linkReplacements, bool considerActive) {
      ReplacementsInfo changes = new ReplacementsInfo();
      bool isForPreview = IsForPreview(instructions);
      LanguageElement searchScope = SearcherHelper.GetSearchScope(member, isForPreview);
      if (searchScope == null)
        return changes;
      bool replacementsIsDifferent;
      CollectCascadeDeclararionReplacements(changes, searchScope, member, instructions, considerActive, out replacementsIsDifferent);
      return changes;
    }

    /// <summary>
    /// Only these three node kinds count as the call itself; any other element makes
    /// GetReferenceExpression move to its parent.
    /// </summary>
    private bool IsMethodReference(LanguageElement expr) {
      return expr is ObjectCreationExpression
             || expr is MethodCallExpression
             || expr is MethodCall;
    }

    /// <summary>
    /// Returns the call or object creation itself, otherwise its parent. Example: for a method
    /// reference expression from GetActiveMethodReference, the parent call expression is returned.
    /// </summary>
    private LanguageElement GetReferenceExpression(LanguageElement expr) {
      if (expr == null)
        return null;
      if (IsMethodReference(expr))
        return expr;
      return expr.Parent;
    }

    /// <summary>
    /// Always clears the stored reference first. With cloning, the call found for expr is copied
    /// and parented to expr's file node; without cloning, expr itself is stored.
    /// </summary>
    private void SaveReference(LanguageElement expr, bool useClone) {
      _ActiveReference = null;
      if (expr == null)
        return;
      LanguageElement reference = GetReferenceExpression(expr);
      if (reference == null)
        return;
      if (useClone) {
        _ActiveReference = reference.Clone() as LanguageElement;
        _ActiveReference.SetParent((LanguageElement)expr.FileNode);
      } else
        _ActiveReference = expr;
    }

    /// <summary>
    /// Copies attribute sections onto the clone only when the source is an extension method with at
    /// least one section; each copied section is parented to the file before it is added.
    /// </summary>
    private void CloneAttributesIfNeeded(Member memberToClone, Member clone, SourceFile file) {
      if (memberToClone == null
        || clone == null
        || file == null
        || memberToClone.AttributeSections == null
        || memberToClone.AttributeSections.Count == 0)
        return;
      IMethodElement method = memberToClone as IMethodElement;
      if (method == null)
        return;
      if (!method.IsExtensionMethod())
        return;
      foreach (AttributeSection section in memberToClone.AttributeSections) {
        AttributeSection clonedSection = section.Clone() as AttributeSection;
        if (clonedSection == null)
          continue;
        clonedSection.SetParent(file);
        clone.AddAttributeSection(clonedSection);
      }
    }

    /// <summary>
    /// Keeps the found member in _ActiveMember and switches the declaration to the method's
    /// prototype when one exists. Example: for a method with a prototype, _ActiveDeclaration
    /// becomes the prototype and _ActiveMember the method, so their element types differ and
    /// considerActive is later true.
    /// </summary>
    private void SaveDeclaration(Member member, bool useClone) {
      if (member == null)
        return;

      _ActiveMember = member;
      Member declaration = member;
      IMethodPrototypeElement prototype = FindPrototype(member as IMethodElement);
      if (prototype != null) {
        Member prototypeMember = prototype.ToLanguageElement() as Member;
        if (prototypeMember != null)
          declaration = prototypeMember;
      }
      SourceFile file = member.FileNode;
      // Cloning both the declaration and the member, each parented to the member's file, keeps the
      // stored target independent of the live tree during the session.
      if (useClone) {
        _ActiveDeclaration = declaration.Clone() as Member;
        _ActiveDeclaration.SetParent(file);
        CloneAttributesIfNeeded(declaration, _ActiveDeclaration, file);
        _ActiveMember = member.Clone() as Member;
        _ActiveMember.SetParent(file);

      } else
        _ActiveDeclaration = declaration;
    }

    /// <summary>
    /// Same priority as BeginChanges, a call first and then the enclosing member, but without Clear
    /// and without reporting the active element.
    /// </summary>
    private void SaveTargetForCascadeInstructions(LanguageElement target, bool cloneTarget) {
      LanguageElement methodReference = GetActiveMethodReference(target);
      if (methodReference != null) {
        SaveReference(methodReference, cloneTarget);
        return;
      }

      Member member = GetActiveMember(target);
      if (member != null)
        SaveDeclaration(member, cloneTarget);
    }

    /// <summary>
    /// Reparses changed text first; with injection, the declaration is injected without its
    /// children, and a failed injection returns an empty result. considerActive is true unless
    /// injection is used and the declaration and member share an element type, so a matching root
    /// is then not processed twice. The finally block removes the fake element even if collection
    /// throws.
    /// </summary>
    private ReplacementsInfo GetReplacementsForDeclaraion(IEnumerable<IElementProcessInstruction> instructions, bool makeInjection) {
      if (_ActiveDeclaration == null || instructions == null)
        return new ReplacementsInfo();

      CodeRush.Source.ParseIfTextChanged();
      if (makeInjection && !InjectElement(_ActiveDeclaration, true))
        return new ReplacementsInfo();

      bool considerActive = !makeInjection || _ActiveDeclaration.ElementType != _ActiveMember.ElementType;
      try {
        return GetReplacementsInternal(_ActiveDeclaration, instructions, true, considerActive);
      } finally {
        if (makeInjection)
          RemoveInjectedElement(_ActiveDeclaration);
      }
    }

    /// <summary>
    /// Injects the reference with its children kept, resolves its declaration and prefers the
    /// method's prototype, then runs the cascade with considerActive true. The finally block clears
    /// the fake element of the reference's file whether or not injection was requested.
    /// </summary>
    private ReplacementsInfo GetReplacementsForMethodCall(IEnumerable<IElementProcessInstruction> instructions, bool makeInjection) {
      if (_ActiveReference == null || instructions == null)
        return new ReplacementsInfo();

      CodeRush.Source.ParseIfTextChanged();
      if (makeInjection && !InjectElement(_ActiveReference, false))
        return new ReplacementsInfo();

      try {
        IMemberElement declaration = _ActiveReference.GetDeclaration() as IMemberElement;
        if (declaration == null)
          return new ReplacementsInfo();
        IMethodPrototypeElement prototype = FindPrototype(declaration as IMethodElement);
        if (prototype != null)
          declaration = prototype;
        Member member = declaration.ToLanguageElement() as Member;
        if (member == null)
          return new ReplacementsInfo();
        return GetReplacementsInternal(member, instructions, true, true);
      } finally {
        RemoveInjectedElement(_ActiveReference);
      }
    }

    /// <summary>
    /// Merges the FormatRanges of every FormatInstruction into one collection; other instruction
    /// kinds and a null sequence contribute nothing.
    /// </summary>
    private FileFormattingCollection GetFormattingFromInstructions(IEnumerable<IElementProcessInstruction> instructions) {
      FileFormattingCollection formatRangesColl = new FileFormattingCollection();
      if (instructions == null)
        return formatRangesColl;
      foreach (IElementProcessInstruction instruction in instructions) {
        FormatInstruction formatInstruction = instruction as FormatInstruction;
        if (formatInstruction != null) {
          FileFormattingCollection curFormatRangesColl = formatInstruction.FormatRanges;
          if (curFormatRangesColl != null)
            formatRangesColl.Add(curFormatRangesColl);
        }
      }
      return formatRangesColl;
    }

    /// <summary>
    /// Runs Execute on each FormatInstruction in order and ignores other instruction kinds.
    /// </summary>
    private void FormatInstructions(IEnumerable<IElementProcessInstruction> instructions) {
      if (instructions == null)
        return;
      foreach (IElementProcessInstruction instruction in instructions) {
        FormatInstruction formatInstruction = instruction as FormatInstruction;
        if (formatInstruction != null)
          formatInstruction.Execute();
      }
    }

    /// <summary>
    /// Breaks every linked identifier that touches a change range, including intersecting ones;
    /// changes with no file name or an empty range are skipped.
    /// </summary>
    private void ClearExistingLinksFromReplacementRanges(FileChangeCollection fileChanges) {
      if (fileChanges == null)
        return;
      foreach (FileChange change in fileChanges) {
        if (change != null) {
          string fileName = change.File;
          SourceRange range = change.Range;
          if (!string.IsNullOrEmpty(fileName) && !range.IsEmpty)
            DevExpress.CodeRush.Core.CodeRush.LinkedIdentifiers.BreakAllLinksInRange(fileName, range, LinkedIdentifierFindOptions.IncludeIntersecting);
        }
      }
    }

    /// <summary>
    /// Resolves the member around element and returns it as a Member, or null when there is no
    /// member or it does not map to a Member.
    /// </summary>
    public static Member GetActiveMember(LanguageElement element) {
      IMemberElement member = GetMember(element);
      if (member == null)
        return null;
      return member.ToLanguageElement() as Member;
    }

    /// <summary>
    /// Methods, properties and prototypes are returned as they are; anything else goes to its
    /// nearest parent that is a method, property or event, so an event is only found from inside
    /// it.
    /// </summary>
    public static IMemberElement GetMember(IElement element) {
      if (element == null)
        return null;
      if (element is IMethodElement || element is IPropertyElement || element is IMethodPrototypeElement)
        return (IMemberElement)element;
      else
        return element.GetParent(LanguageElementType.Method, LanguageElementType.Property, LanguageElementType.Event) as IMemberElement;
    }

    /// <summary>
    /// Returns the method around element as a Method, or null when there is none or the mapping is
    /// not a Method.
    /// </summary>
    public static Method GetActiveMethod(LanguageElement element) {
      IMethodElement method = GetMethod(element);
      if (method == null)
        return null;
      return method.ToLanguageElement() as Method;
    }

    /// <summary>
    /// The parent search includes properties, but the result is cast to IMethodElement, so a parent
    /// property gives null or an accessor depending on that cast.
    /// </summary>
    public static IMethodElement GetMethod(IElement element) {
      if (element == null)
        return null;
      if (element is IMethodElement)
        return (IMethodElement)element;
      else
        return element.GetParent(LanguageElementType.Method, LanguageElementType.Property) as IMethodElement;
    }

    /// <summary>
    /// Returns the call-like element found by GetMethodReference as a LanguageElement, or null.
    /// </summary>
    public static LanguageElement GetActiveMethodReference(LanguageElement element) {
      IElement retResult = GetMethodReference(element);
      if (retResult == null)
        return null;
      return retResult.ToLanguageElement();
    }

    /// <summary>
    /// Constructor initializers, method references and object creations are returned as they are,
    /// and a call statement or expression yields its Source only when that is a method reference.
    /// Anything else recurses on its nearest call-like parent, so null is returned once none is
    /// left. Example: an argument x in Foo(x) climbs to the call and returns Foo's method
    /// reference.
    /// </summary>
    public static IElement GetMethodReference(IElement element) {
      if (element == null)
        return null;
      if (element is IConstructorInitializerElement)
        return element;
      if (element is IMethodReferenceExpression)
        return (IMethodReferenceExpression)element;
      if (element is IMethodCallStatement)
        return ((IMethodCallStatement)element).Source as IMethodReferenceExpression;
      if (element is IMethodCallExpression)
        return ((IMethodCallExpression)element).Source as IMethodReferenceExpression;
      if (element is IObjectCreationExpression)
        return element as IObjectCreationExpression;
      return GetMethodReference(element.GetParent(LanguageElementType.MethodCall, LanguageElementType.MethodCallExpression, LanguageElementType.MethodReferenceExpression, LanguageElementType.ObjectCreationExpression));
    }

    /// <summary>
    /// Finds the nearest call, object creation or attribute and returns the argument that is
    /// element or contains it. Example: in Foo(a, b + c), element c gives the argument b + c; null
    /// when element is not inside any argument.
    /// </summary>
    public static LanguageElement GetActiveArgument(LanguageElement element) {
      if (element == null)
        return null;
      IHasArguments methodReference = element.GetParent(LanguageElementType.MethodCall, LanguageElementType.MethodCallExpression, LanguageElementType.Attribute, LanguageElementType.ObjectCreationExpression) as IHasArguments;
      if (methodReference == null)
        return null;
      for (int i = 0; i < methodReference.ArgumentsCount; i++) {
        Expression arg = methodReference.Arguments[i];
        if (arg == null)
          continue;
        if (arg == element || element.IsParentedBy(arg))
          return arg;
      }
      return null;
    }

    /// <summary>
    /// Declarations are returned as they are; reference-like nodes resolve to their first
    /// declaration, which is kept only when it is a method, property, event or variable. Anything
    /// else is resolved from an HTML attribute's value, or yields null.
    /// </summary>
    public static IElement GetNearestDeclaration(IElement element) {
      if (element == null)
        return null;
      switch (element.ElementType) {
        case LanguageElementType.Method:
        case LanguageElementType.Event:
        case LanguageElementType.Variable:
        case LanguageElementType.Property:
          return element;
        case LanguageElementType.ElementReferenceExpression:
        case LanguageElementType.MethodReferenceExpression:
        case LanguageElementType.ObjectCreationExpression:
        case LanguageElementType.ConstructorInitializer:
        case LanguageElementType.QualifiedElementReference:
        case LanguageElementType.QualifiedMethodReference:
        case LanguageElementType.TypeReferenceExpression:
        case LanguageElementType.AttributeVariableInitializer:
          IElement nearestDeclaration = ParserServices.SourceTreeResolver.FindFirstElementDeclaration(element);
          if (nearestDeclaration is IMethodElement || nearestDeclaration is IPropertyElement || nearestDeclaration is IEventElement || nearestDeclaration is IBaseVariable)
            return nearestDeclaration;
          break;
      }
      HtmlAttribute htmlAttribute = element as HtmlAttribute;
      if (htmlAttribute != null)
        return CodeRush.Source.GetDeclaration(element, htmlAttribute.Value);
      return null;
    }

    /// <summary>
    /// Named attribute initializers are matched to parameters by exact, case-sensitive name, and an
    /// unmatched one falls back to its position. For extension methods, the index shifts by one
    /// when the call has a Source or the method's parent is a namespace, since the first parameter
    /// is the extended value. Example: s.Ext(5) against Ext(this string s, int n) maps argument 5
    /// from position 0 to index 1.
    /// </summary>
    public static int GetParameterIndex(Method method, LanguageElement target) {
      LanguageElement activeArgument = GetActiveArgument(target);
      if (activeArgument == null)
        return -1;
      IHasArguments methodReference = activeArgument.Parent as IHasArguments;
      if (activeArgument is IAttributeVariableInitializer) {
        IAttributeVariableInitializer initializer = (IAttributeVariableInitializer)activeArgument;
        for (int i = 0; i < method.ParameterCount; i++) {
          if (String.Compare(method.Parameters[i].Name, initializer.LeftSide.Name, false) == 0)
            return i;
        }
      }
      int index = methodReference.Arguments.IndexOf(activeArgument);
      if (method.IsExtensionMethod()) {
        IMethodReferenceExpression methodReferenceElement = GetActiveMethodReference(target) as IMethodReferenceExpression;
        if (methodReferenceElement != null) {
          if (methodReferenceElement.Source != null || method.Parent.ElementType == LanguageElementType.Namespace)
            index++;
        }
      }
      return index;
    }

    /// <summary>
    /// The method is resolved from the first element only, and the rest are indexed against it;
    /// negative results are dropped and duplicates are kept once in first-seen order. Example:
    /// per-element indexes 1, -1, 1, 0 give [1, 0].
    /// </summary>
    public static int[] GetParameterIndexesForActiveArguments(LanguageElement[] elements, out Method method) {
      method = null;
      if (elements == null || elements.Length == 0)
        return new int[0];
      LanguageElement element = elements[0];
      LanguageElement methodReferenceElement = GetActiveMethodReference(element);
      if (methodReferenceElement == null)
        return new int[0];
      IElement declaration = GetNearestDeclaration(methodReferenceElement);
      if (declaration == null)
        return new int[0];
      method = declaration.ToLanguageElement() as Method;
      if (method == null)
        return new int[0];
      var indexes = new List<int>();
      for (int i = 0; i < elements.Length; i++) {
        int index = GetParameterIndex(method, elements[i]);
        if (index >= 0 && !indexes.Contains(index))
          indexes.Add(index);
      }
      return indexes.ToArray();
    }

    /// <summary>
    /// When element is itself the call-like node, such as new Foo() passed as an argument, the
    /// lookup climbs to the parent's call so the parameter of the outer call is found instead of
    /// the element's own.
    /// </summary>
    public static int GetParameterIndexForActiveArgument(LanguageElement element, out Method method) {
      method = null;
      if (element == null)
        return -1;
      LanguageElement methodReferenceElement = GetActiveMethodReference(element);
      if (methodReferenceElement != null && methodReferenceElement == element)
        methodReferenceElement = GetActiveMethodReference(element.Parent);
      if (methodReferenceElement == null)
        return -1;
      IElement declaration = GetNearestDeclaration(methodReferenceElement);
      if (declaration == null)
        return -1;
      method = declaration.ToLanguageElement() as Method;
      if (method == null)
        return -1;
      return GetParameterIndex(method, element);
    }

    /// <summary>
    /// A stored reference takes priority; with neither a reference nor a declaration stored, an
    /// empty ReplacementsInfo is returned.
    /// </summary>
    private ReplacementsInfo GetReplacementsFromInstructions(IEnumerable<IElementProcessInstruction> instructions, bool makeInjection) {
      if (_ActiveReference != null)
        return GetReplacementsForMethodCall(instructions, makeInjection);
      if (_ActiveDeclaration != null)
        return GetReplacementsForDeclaraion(instructions, makeInjection);
      return new ReplacementsInfo();
    }

    /// <summary>
    /// Starts from a cleared state and stores the live target without cloning, and no element is
    /// injected on this path.
    /// </summary>
    private ReplacementsInfo GetChangesInternal(LanguageElement target, IEnumerable<IElementProcessInstruction> instructions) {
      Clear();
      if (target == null || instructions == null)
        return new ReplacementsInfo();
      SaveTargetForCascadeInstructions(target, false);
      return GetReplacementsFromInstructions(instructions, false);
    }

    /// <summary>
    /// A null input gives an empty collection; otherwise only the enabled changes are returned.
    /// </summary>
    private FileChangeCollection GetAllFileChanges(ReplacementsInfo replacements) {
      if (replacements == null)
        return new FileChangeCollection();
      return replacements.GetEnabledChanges();
    }

    #region Public methods
    /// <summary>
    /// Resets the stored target so the next BeginChanges or GetChangesInternal starts from scratch.
    /// </summary>
    public void Clear() {
      _ActiveDeclaration = null;
      _ActiveReference = null;
      Context = null;
    }

    /// <summary>
    /// Overload that discards the active element.
    /// </summary>
    public ReplacementActivationResult BeginChanges(LanguageElement target) {
      LanguageElement activeElement;
      return BeginChanges(target, out activeElement);
    }

    /// <summary>
    /// Stores a cloned call when target is inside one, otherwise a cloned enclosing member;
    /// activeElement reports what was found and is null when NotActivated is returned.
    /// </summary>
    public ReplacementActivationResult BeginChanges(LanguageElement target, out LanguageElement activeElement) {
      Clear();
      LanguageElement methodReference = GetActiveMethodReference(target);
      if (methodReference != null) {
        activeElement = methodReference;
        SaveReference(methodReference, true);
        return ReplacementActivationResult.ActivatedForReference;
      }
      Member member = GetActiveMember(target);
      activeElement = member;
      if (member != null) {
        SaveDeclaration(member, true);
        return ReplacementActivationResult.ActivatedForDeclaration;
      }
      return ReplacementActivationResult.NotActivated;
    }

    /// <summary>
    /// No feature is given, and formatting and undo default to on.
    /// </summary>
    public void EndChanges(IElementProcessInstruction instruction) {
      EndChanges((IFeatureInfo)null, instruction);
    }

    public void EndChanges(IFeatureInfo feature, IElementProcessInstruction instruction) {
      EndChanges(feature, instruction, true, true);
    }

    /// <summary>
    /// No existing replacements are passed, so the result comes from the stored target alone.
    /// </summary>
    public void EndChanges(IFeatureInfo feature, IElementProcessInstruction instruction, bool formatChanges, bool withUndo) {
      EndChanges((ReplacementsInfo)null, feature, instruction, formatChanges, withUndo);
    }

    /// <summary>
    /// Wraps the single instruction in a list; a null instruction becomes a null entry, which the
    /// filters skip.
    /// </summary>
    public void EndChanges(ReplacementsInfo replacements, IFeatureInfo feature, IElementProcessInstruction instruction, bool formatChanges, bool withUndo) {
      var instructions = new List<IElementProcessInstruction>();
      instructions.Add(instruction);
      EndChanges(replacements, feature, instructions, formatChanges, withUndo, null);
    }

    /// <summary>
    /// Defaults formatting to on.
    /// </summary>
    public void EndChanges(IEnumerable<IElementProcessInstruction> instructions) {
      EndChanges(instructions, true);
    }

    /// <summary>
    /// No feature or custom undo description is given, and undo stays enabled.
    /// </summary>
    public void EndChanges(IEnumerable<IElementProcessInstruction> instructions, bool formatChanges) {
      EndChanges((IFeatureInfo)null, instructions, formatChanges, true, null);
    }

    public void EndChanges(IFeatureInfo feature, IEnumerable<IElementProcessInstruction> instructions, bool formatChanges, bool withUndo, string undoDescription) {
      EndChanges((ReplacementsInfo)null, feature, instructions, formatChanges, withUndo, undoDescription);
    }

    /// <summary>
    /// Must follow BeginChanges, because it reads the stored target, injecting it while collecting.
    /// New changes are merged into any supplied replacements, links in their ranges are broken
    /// before commit, and formatting is added only when requested. The finally block clears the
    /// session even if committing throws.
    /// </summary>
    public void EndChanges(ReplacementsInfo replacements, IFeatureInfo feature, IEnumerable<IElementProcessInstruction> instructions, bool formatChanges, bool withUndo, string undoDescription) {
      try {
        if (replacements == null)
          replacements = GetReplacementsFromInstructions(instructions, true);
        else
          replacements.AddReplacements(GetReplacementsFromInstructions(instructions, true));
        FileChangeCollection fileChanges = GetAllFileChanges(replacements);
        ClearExistingLinksFromReplacementRanges(fileChanges);
        if (formatChanges)
          replacements.Formatting.Add(GetFormattingFromInstructions(instructions));
        CodeRush.ConfirmChanges.MakeReplacements(feature, replacements, GetUndoDescriptionIfNeeded(undoDescription, feature, withUndo));
      } finally {
        Clear();
      }
    }

    /// <summary>
    /// Returns null when no undo is wanted, otherwise the first non-empty of the explicit
    /// description, the feature name and the default. Example: a null description with feature
    /// "Rename" gives "Rename".
    /// </summary>
    string GetUndoDescriptionIfNeeded(string undoDescription, IFeatureInfo feature, bool withUndo) {
      if (!withUndo)
        return null;
      if (!String.IsNullOrEmpty(undoDescription))
        return undoDescription;
      if (feature != null && !string.IsNullOrEmpty(feature.Name))
        return feature.Name;
      return STR_DefaultUndoDescription;
    }

    /// <summary>
    /// Overload without an explicit member, so the member is resolved from target.
    /// </summary>
    public bool ApplyAnalyzeInstruction(LanguageElement target, IElementAnalyzeInstruction instruction) {
      return ApplyAnalyzeInstruction(target, instruction, null);
    }

    /// <summary>
    /// Wraps the single instruction in a list for the shared availability check.
    /// </summary>
    public bool ApplyAnalyzeInstruction(LanguageElement target, IElementAnalyzeInstruction instruction, Member member) {
      var instructions = new List<IElementAnalyzeInstruction>();
      instructions.Add(instruction);
      return ApplyAnalyzeInstructions(target, instructions, member);
    }

    /// <summary>
    /// Overload without an explicit member.
    /// </summary>
    public bool ApplyAnalyzeInstructions(LanguageElement target, IEnumerable<IElementAnalyzeInstruction> instructions) {
      return ApplyAnalyzeInstructions(target, instructions, null);
    }

    /// <summary>
    /// An explicit member overrides resolution from target; null instructions, no member or no
    /// scope give false, and any exception is logged and reported as false.
    /// </summary>
    public bool ApplyAnalyzeInstructions(LanguageElement target, IEnumerable<IElementAnalyzeInstruction> instructions, Member member) {
      if (instructions == null)
        return false;
      try {
        if (member == null)
          member = GetDeclarationForElement(target);
        if (member == null)
          return false;
        IElement searchScope = SearcherHelper.GetSearchScope(member, false);
        if (searchScope == null)
          return false;
        return GetCascadeAvailability(searchScope, member, instructions);
      }
      catch (Exception e) {
        Log.SendException(e);
        return false;
      }
    }

    public void ApplyProcessInstruction(LanguageElement target, IElementProcessInstruction instruction) {
      ApplyProcessInstruction(target, instruction, false);
    }

    /// <summary>
    /// Uses "Cascade replacement" as the undo description.
    /// </summary>
    public void ApplyProcessInstruction(LanguageElement target, IElementProcessInstruction instruction, bool withUndo) {
      ApplyProcessInstruction(target, instruction, "Cascade replacement", withUndo);
    }

    /// <summary>
    /// Formatting defaults to off on this path.
    /// </summary>
    public void ApplyProcessInstruction(LanguageElement target, IElementProcessInstruction instruction, string undoDescription, bool withUndo) {
      ApplyProcessInstruction(target, instruction, undoDescription, withUndo, false);
    }

    /// <summary>
    /// No feature is given.
    /// </summary>
    public void ApplyProcessInstruction(LanguageElement target, IElementProcessInstruction instruction, string undoDescription, bool withUndo, bool formatChanges) {
      ApplyProcessInstruction((IFeatureInfo)null, target, instruction, undoDescription, withUndo, formatChanges);
    }

    /// <summary>
    /// No existing replacements are passed.
    /// </summary>
    public void ApplyProcessInstruction(IFeatureInfo feature, LanguageElement target, IElementProcessInstruction instruction, string undoDescription, bool withUndo, bool formatChanges) {
      ApplyProcessInstruction((ReplacementsInfo)null, feature, target, instruction, undoDescription, withUndo, formatChanges);
    }

    /// <summary>
    /// Wraps the single instruction in a list for the shared path.
    /// </summary>
    public void ApplyProcessInstruction(ReplacementsInfo replacements, IFeatureInfo feature, LanguageElement target, IElementProcessInstruction instruction, string undoDescription, bool withUndo, bool formatChanges) {
      var instructions = new List<IElementProcessInstruction>();
      instructions.Add(instruction);
      ApplyProcessInstructions(replacements, feature, target, instructions, undoDescription, withUndo, formatChanges);
    }

    /// <summary>
    /// Undo defaults to off on this path.
    /// </summary>
    public void ApplyProcessInstructions(LanguageElement target, IEnumerable<IElementProcessInstruction> instructions) {
      ApplyProcessInstructions(target, instructions, false);
    }

    /// <summary>
    /// Uses "Cascade replacement" as the undo description.
    /// </summary>
    public void ApplyProcessInstructions(LanguageElement target, IEnumerable<IElementProcessInstruction> instructions, bool withUndo) {
      ApplyProcessInstructions(target, instructions, "Cascade replacement", withUndo);
    }

    /// <summary>
    /// Formatting defaults to off.
    /// </summary>
    public void ApplyProcessInstructions(LanguageElement target, IEnumerable<IElementProcessInstruction> instructions, string undoDescription, bool withUndo) {
      ApplyProcessInstructions(target, instructions, undoDescription, withUndo, false);
    }

    /// <summary>
    /// No feature is given.
    /// </summary>
    public void ApplyProcessInstructions(LanguageElement target, IEnumerable<IElementProcessInstruction> instructions, string undoDescription, bool withUndo, bool formatChanges) {
      ApplyProcessInstructions((IFeatureInfo)null, target, instructions, undoDescription, withUndo, formatChanges);
    }

    /// <summary>
    /// Computes the changes from the live target without injection, merges them into any supplied
    /// replacements, breaks links in the changed ranges, adds formatting on request and commits.
    /// The stored target stays set afterwards until the next Clear.
    /// </summary>
    public void ApplyProcessInstructions(ReplacementsInfo replacements, IFeatureInfo feature, LanguageElement target, IEnumerable<IElementProcessInstruction> instructions, string undoDescription, bool withUndo, bool formatChanges) {
      if (replacements == null)
        replacements = GetChangesInternal(target, instructions);
      else
        replacements.AddReplacements(GetChangesInternal(target, instructions));
      FileChangeCollection fileChanges = GetAllFileChanges(replacements);
      ClearExistingLinksFromReplacementRanges(fileChanges);
      if (formatChanges)
        replacements.Formatting.Add(GetFormattingFromInstructions(instructions));
      CodeRush.ConfirmChanges.MakeReplacements(feature, replacements, GetUndoDescriptionIfNeeded(undoDescription, feature, withUndo));
    }

    /// <summary>
    /// No existing replacements are passed.
    /// </summary>
    public void ApplyProcessInstructions(IFeatureInfo feature, LanguageElement target, IEnumerable<IElementProcessInstruction> instructions, string undoDescription, bool withUndo, bool formatChanges) {
      ApplyProcessInstructions((ReplacementsInfo)null, feature, target, instructions, undoDescription, withUndo, formatChanges);
    }

    /// <summary>
    /// Wraps the single instruction in a list and returns the changes without committing them.
    /// </summary>
    public FileChangeCollection GetChanges(LanguageElement target, IElementProcessInstruction instruction) {
      var instructions = new List<IElementProcessInstruction>();
      instructions.Add(instruction);
      return GetChanges(target, instructions);
    }

    /// <summary>
    /// Computes the enabled file changes from the live target and does not apply them.
    /// </summary>
    public FileChangeCollection GetChanges(LanguageElement target, IEnumerable<IElementProcessInstruction> instructions) {
      return GetAllFileChanges(GetChangesInternal(target, instructions));
    }

    /// <summary>
    /// Searches cascade declarations across the whole solution and returns true at the first one
    /// from a referenced assembly; a null member, no solution or no declarations give false.
    /// </summary>
    public bool HasReferencesInAssembly(IMemberElement member) {
      if (member == null)
        return false;
      SolutionElement solution = member.Solution as SolutionElement;
      if (solution == null)
        return false;
      IMemberElement[] declarations = GetAllDeclarations(solution, member, SearchTarget.All);
      if (declarations == null)
        return false;
      foreach (IMemberElement decl in declarations)
        if (decl != null && decl.InReferencedAssembly)
          return true;
      return false;
    }
    #endregion //Public methods

    /// <summary>
    /// Context, when set, supplies the declarations; otherwise the cached searcher finds them in
    /// scope for the given search target.
    /// </summary>
    public IMemberElement[] GetAllDeclarations(LanguageElement scope, IMemberElement declaration, SearchTarget target) {
      if (Context != null)
        return Context.GetCascadeDeclarations(scope, declaration, target);
      else
        return CascadeSearcher.FindMembers(declaration, scope, target);
    }

    #region Private properties
    /// <summary>
    /// Created on first access and reused for later searches.
    /// </summary>
    CascadeMemberSearcher CascadeSearcher {
      get {
        if (_CascadeSearcher == null)
          _CascadeSearcher = new CascadeMemberSearcher();
        return _CascadeSearcher;
      }
    }

    /// <summary>
    /// Built once with default options and shared by instructions and declaration comparisons.
    /// </summary>
    SourceTreeResolver Resolver {
      get {
        if (_Resolver == null)
          _Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
        return _Resolver;
      }
    }

    /// <summary>
    /// Captures the active text document on the first read and keeps returning it afterwards.
    /// </summary>
    TextDocument TextDocument {
      get {
        if (_TextDocument == null)
          _TextDocument = CodeRush.Documents.ActiveTextDocument;
        return _TextDocument;
      }
    }
    #endregion //Private properties

    #region Properties
    /// <summary>
    /// Cloned during a BeginChanges session, and null after Clear or when the target was a call.
    /// </summary>
    public DevExpress.CodeRush.StructuralParser.Member ActiveDeclaration {
      get { return _ActiveDeclaration; }
    }

    /// <summary>
    /// Set when the target lies inside a call, and null after Clear.
    /// </summary>
    public DevExpress.CodeRush.StructuralParser.LanguageElement ActiveReference {
      get { return _ActiveReference; }
    }
    #endregion //Properties
  }
}
