/*
 * Static helpers that refactorings use to analyse the parsed source tree. They collect flow-break
 * statements under an element and decide whether a selected range can be moved out without
 * changing control flow. They also find the expression a selection covers, derive and simplify
 * expression type names through the CodeRush language service, and compute a constraint range for
 * the block target picker. The flow checks start with GetFlowBreaks, narrow the result with
 * GetFlowBreaksInRange, and resolve each break's target with GetFlowBreakParent. The class holds
 * no state; the private constructor blocks instances.
 */
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
  public sealed class SourceUtils {
    private SourceUtils() {
    }

    #region flow breaks
    /// <summary>
    /// Walks up from the Exit to the first ancestor whose kind it matches. When the current element
    /// is flagged as completing its previous sibling, the walk steps back over previous code
    /// siblings to the start of that chain, not to the parent. It stops at a member boundary so the
    /// search never leaves the method, and it returns null when the chain runs out.
    /// </summary>
    static LanguageElement GetExitParent(Exit exit) {
      if (exit == null) return null;
      LanguageElement match = exit.Parent;
      while (match != null && !exit.MatchesExitKind(match)) {
        if (match.CompletesPrevious) {
          while (match != null && match.CompletesPrevious)
            match = match.PreviousCodeSibling;
        }
        else
          match = match.Parent;
        if (SourceModelUtils.IsMember(match))
          return match;
      }
      return match;
    }
    /// <summary>
    /// Returns the construct that the break transfers control out of: the enclosing loop for break
    /// and continue, the matched construct for Exit, and null for any other flow-break kind.
    /// </summary>
    static LanguageElement GetFlowBreakParent(FlowBreak flowBreak) {
      if (flowBreak == null)
        return null;
      switch (flowBreak.ElementType) {
        case LanguageElementType.Break:
        case LanguageElementType.Continue:
          return flowBreak.ParentLoop;
        case LanguageElementType.Exit:
          return GetExitParent(flowBreak as Exit);
        default:
          return null;
      }
    }
    /// <summary>
    /// An associative container has each operand collected separately and the names merged,
    /// skipping null results. For any other expression the collector's result is returned directly,
    /// so it may be null.
    /// </summary>
    static IElementCollection GetSimpleNamesUsedInsideExpression(Expression expression) {
      if (expression == null)
        return null;
      IElementCollection names = new IElementCollection();
      if (expression is AssociativeContainerExpression) {
        AssociativeContainerExpression container = (AssociativeContainerExpression)expression;
        ExpressionCollection expressions = container.Expressions;
        for (int index = 0, count = expressions.Count; index < count; index++) {
          Expression exp = expressions[index];
          IElementCollection nameList = ElementCollector.Collect(exp, new SimpleNameFilter());
          if (nameList != null)
            names.AddRange(nameList);
        }
      }
      else
        names = ElementCollector.Collect(expression, new SimpleNameFilter());
      return names;
    }
    /// <summary>
    /// Scans target's earlier siblings in source order and keeps each one that
    /// FindAllReferences(target, node) reports with a reference whose first name range lies inside
    /// selection. A node is added once per matching reference, so it can appear more than once. The
    /// result is empty for a null target or an empty selection.
    /// </summary>
    static LanguageElementCollection GetDeclarationsBeforeTarget(LanguageElement target, SourceRange selection) {
      LanguageElementCollection nodes = new LanguageElementCollection();
      if (target == null || selection.IsEmpty)
        return nodes;
      LanguageElement parent = target.Parent;
      NodeList parentNodes = parent.Nodes;
      foreach (LanguageElement node in parentNodes) {
        if (node == target)
          break;
        IElementCollection references = CodeRush.Refactoring.FindAllReferences(target, node);
        foreach (IElement reference in references)
          if (selection.Contains(reference.NameRanges[0])) {
            nodes.Add(node);
          }
      }
      return nodes;
    }
    /// <summary>
    /// True only for a non-static member declaration that is neither a type nor a local.
    /// </summary>
    static bool DeclarationCanAffectStaticModifier(IElement declaration) {
      if (declaration == null)
        return false;
      if (!ElementFilters.IsMember(declaration))
        return false;
      if (ElementFilters.IsType(declaration))
        return false;
      if (ElementFilters.IsLocal(declaration))
        return false;
      IMemberElement member = declaration as IMemberElement;
      if (member == null || member.IsStatic)
        return false;
      return true;
    }
    /// <summary>
    /// A FlowBreak node is collected without searching its children. Every other node is searched
    /// recursively, so the results come out depth-first in node order.
    /// </summary>
    public static ArrayList GetFlowBreaks(NodeList nodes) {
      ArrayList flowBreaks = new ArrayList();
      foreach (LanguageElement element in nodes) {
        if (element is FlowBreak)
          flowBreaks.Add(element);
        else
          flowBreaks.AddRange(GetFlowBreaks(element));
      }
      return flowBreaks;
    }
    /// <summary>
    /// Detail nodes are searched before child nodes; element must not be null.
    /// </summary>
    public static ArrayList GetFlowBreaks(LanguageElement element) {
      ArrayList flowBreaks = new ArrayList();
      flowBreaks.AddRange(GetFlowBreaks(element.DetailNodes));
      flowBreaks.AddRange(GetFlowBreaks(element.Nodes));
      return flowBreaks;
    }
    /// <summary>
    /// A flow break is kept only when its whole range lies inside range; a break that only partly
    /// overlaps the range is dropped.
    /// </summary>
    public static ArrayList GetFlowBreaksInRange(LanguageElement target, SourceRange range) {
      ArrayList flowBreaks = GetFlowBreaks(target);
      ArrayList flowBreaksInRange = new ArrayList();
      for (int i = 0; i < flowBreaks.Count; i++) {
        LanguageElement flowBreak = (LanguageElement)flowBreaks[i];
        if (range.Contains(flowBreak.Range))
          flowBreaksInRange.Add(flowBreak);
      }
      return flowBreaksInRange;
    }
    public static bool IsLoopStatement(LanguageElement target) {
      if (target == null)
        return false;
      // Requires both the IsLoop flag and one of the four loop statement classes.
      return target.IsLoop && (target is For || target is ForEach || target is Do || target is While);
    }
    public static bool IsBreakableStatement(LanguageElement target) {
      if (target == null)
        return false;
      if (IsLoopStatement(target))
        return true;
      // Besides loops, switch, try, catch and finally blocks count as breakable.
      return target is Switch || target is Try || target is Catch || target is Finally;
    }
    /// <summary>
    /// True for Return statements and for Exit statements whose kind leaves the method (Return,
    /// ExitSub, ExitMethod); other exit kinds give false.
    /// </summary>
    public static bool IsReturnFlowBreak(LanguageElement element) {
      if (element == null)
        return false;
      if (element is Return)
        return true;
      if (element is Exit) {
        Exit exit = (Exit)element;
        return exit.ExitKind == ExitKind.Return || exit.ExitKind == ExitKind.ExitSub || exit.ExitKind == ExitKind.ExitMethod;
      }
      return false;
    }
    /// <summary>
    /// A loop counts only if it strictly encloses range: a loop whose range equals range is
    /// skipped, so selecting exactly one whole loop gives false.
    /// </summary>
    public static bool IsEnclosedInLoop(LanguageElement target, SourceRange range) {
      if (target == null)
        return false;
      SourceTreeEnumerator enumerator = new SourceTreeEnumerator(target);
      while (enumerator.MoveNext()) {
        LanguageElement element = enumerator.Current as LanguageElement;
        if (IsLoopStatement(element) && range != element.Range && element.Contains(range))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Same test as the overload above, but against the editor's current selection, using
    /// ContainsSelection and MatchesSelection.
    /// </summary>
    public static bool IsEnclosedInLoop(LanguageElement target) {
      if (target == null)
        return false;
      SourceTreeEnumerator enumerator = new SourceTreeEnumerator(target);
      while (enumerator.MoveNext()) {
        LanguageElement element = enumerator.Current as LanguageElement;
        if (IsLoopStatement(element) && element.ContainsSelection() && !element.MatchesSelection())
          return true;
      }
      return false;
    }
    /// <summary>
    /// Same strict-enclosure test as IsEnclosedInLoop, widened to the breakable statements.
    /// </summary>
    public static bool IsEnclosedInBreakableStatement(LanguageElement target, SourceRange range) {
      if (target == null)
        return false;
      SourceTreeEnumerator enumerator = new SourceTreeEnumerator(target);
      while (enumerator.MoveNext()) {
        LanguageElement element = enumerator.Current as LanguageElement;
        if (IsBreakableStatement(element) && range != element.Range && element.Contains(range))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Only the Return class is excluded, so an Exit of return kind still counts here, unlike in
    /// IsReturnFlowBreak.
    /// </summary>
    public static bool HasNonReturnFlowBreakInRange(LanguageElement element, SourceRange range) {
      ArrayList flowBreaksInRange = GetFlowBreaksInRange(element, range);
      for (int i = 0; i < flowBreaksInRange.Count; i++)
        if (!(flowBreaksInRange[i] is Return))
          return true;
      return false;
    }
    /// <summary>
    /// Looks only at the first root statement inside range. It gives true when that statement is a
    /// Return and false when range holds no root statement.
    /// </summary>
    public static bool SelectionContainsOnlyReturn(LanguageElement element, SourceRange range) {
      LanguageElement[] candidates = SourceModelUtils.GetRootStatementsInsideRange(element, range);
      if (candidates.Length == 0)
        return false;
      return candidates[0] is Return;
    }
    public static bool IsAssignmentLeftSide(LanguageElement element) {
      if (element == null)
        return false;
      // Climbs to the enclosing statement or variable; for x = y this is true for x and false for
      // y.
      Assignment assignment = element.GetParentStatementOrVariable() as Assignment;
      if (assignment == null)
        return false;
      return assignment.LeftSide == element;
    }
    /// <summary>
    /// Matches any Throw that has an enclosing Catch when the catch's range is not wholly inside
    /// selection.
    /// </summary>
    static bool IsReThrowWithNoCatchSelected(LanguageElement flow, SourceRange selection) {
      if (flow == null)
        return false;
      Throw thro = flow as Throw;
      if (thro == null)
        return false;
      Catch catchBlock = thro.GetParent(LanguageElementType.Catch) as Catch;
      if (catchBlock == null)
        return false;
      return !selection.Contains(catchBlock.Range);
    }
    /// <summary>
    /// Returns true at the first of three findings in range. The first is a Yield. The second is a
    /// throw inside a catch that is not fully selected. The third is a non-return flow break whose
    /// target lies outside range. For example, selecting a break inside a loop body without the
    /// loop gives true; selecting the whole loop gives false. A break with a null target is
    /// ignored.
    /// </summary>
    public static bool ContainsOutSideFlowBreaksOrYields(LanguageElement target, SourceRange range) {
      ArrayList flowBreaksInRange = GetFlowBreaksInRange(target, range);
      for (int i = 0; i < flowBreaksInRange.Count; i++) {
        LanguageElement element = flowBreaksInRange[i] as LanguageElement;
        if (element is Yield)
          return true;
        if (IsReThrowWithNoCatchSelected(element, range))
          return true;
        if (!IsReturnFlowBreak(element)) {
          FlowBreak flowBreak = (FlowBreak)element;
          LanguageElement value = GetFlowBreakParent(flowBreak);
          if (value != null && !range.Contains(value.Range))
            return true;
        }
      }
      return false;
    }
    #endregion
    /// <summary>
    /// Large selections, as judged by ExtractionUtils.IsLargeSelection, return null before any
    /// NodesSelection is built.
    /// </summary>
    public static Expression GetSelectedExpression(LanguageElement scope, SourceRange range) {
      if (ExtractionUtils.IsLargeSelection(range))
        return null;
      NodesSelection selection = NodesSelection.Get(scope, range);
      return selection.Expression;
    }
    public static bool IsFullySelected(string code, Expression expression, SourceRange selectionRange) {
      return IsFullySelected(code, expression, selectionRange, false);
    }
    /// <summary>
    /// A reversed selection is normalised by swapping its ends. An exact range match returns true
    /// at once; otherwise the text around the expression inside range must be empty, and
    /// allowStatementTerminator is passed on to that check.
    /// </summary>
    public static bool IsFullySelected(string code, Expression expression, SourceRange selectionRange, bool allowStatementTerminator) {
      if (expression == null || selectionRange.IsEmpty)
        return false;
      SourceRange range = selectionRange;
      if (!range.StartPrecedesEnd)
        range = new SourceRange(range.End, range.Start);
      if (expression.Range == range)
        return true;
      return ExtractionUtils.LeadingAndTrailingRangesAreEmpty(code, range, expression.Range, allowStatementTerminator);
    }
    /// <summary>
    /// Without a language service the name is returned unchanged; only built-in types are mapped to
    /// their simple form.
    /// </summary>
    public static string GetSimpleTypeName(string type) {
      if (!ParserServices.HasLanguageService)
        return type;
      ILanguageService service = ParserServices.LanguageService;
      if (service.IsBuiltInType(type))
        return service.GetSimpleTypeName(type);
      return type;
    }
    /// <summary>
    /// Returns the declared type of an initialized variable whose direct child is exp; any other
    /// parent yields null.
    /// </summary>
    static TypeReferenceExpression GetTypeReferenceFromVariable(Expression exp) {
      if (exp == null)
        return null;
      LanguageElement parent = exp.Parent;
      if (parent == null)
        return null;
      InitializedVariable variable = parent as InitializedVariable;
      if (variable == null)
        return null;
      return variable.MemberTypeReference;
    }
    static TypeReferenceExpression GetTypeReferenceFromContext(Expression exp) {
      if (exp == null)
        return null;
      return GetTypeReferenceFromVariable(exp);
    }
    /// <summary>
    /// Keeps only references of class FunctionPointerTypeReference; any other type reference
    /// becomes null.
    /// </summary>
    static TypeReferenceExpression GetFunctionPointerTypeReference(Expression exp) {
      TypeReferenceExpression reference = GetTypeReferenceFromContext(exp);
      return reference as FunctionPointerTypeReference;
    }
    /// <summary>
    /// Prefers the declared function-pointer type from the enclosing variable. Otherwise it builds
    /// a new reference from the inferred type name, and returns null when that name is empty.
    /// </summary>
    public static TypeReferenceExpression GetExpressionTypeReference(Expression exp) {
      TypeReferenceExpression result = GetFunctionPointerTypeReference(exp);
      if (result != null)
        return result;
      string typeName = GetExpressionTypeName(exp);
      if (typeName == null || typeName.Length == 0)
        return null;
      return new TypeReferenceExpression(typeName);
    }
    /// <summary>
    /// Runs three steps in order: the inferred type name, then the language's type suffix, then
    /// simplification to the built-in form with the namespace stripped.
    /// </summary>
    public static string GetExpressionTypeName(Expression exp) {
      string result = CodeRush.Refactoring.GetExpressionTypeName(exp);
      result = CodeRush.Language.AddTypeSuffix(exp, result);
      result = SimplifyTypeName(result);
      return result;
    }
    /// <summary>
    /// A null or empty name gives an empty string, never null.
    /// </summary>
    static string SimplifyTypeName(string typeName) {
      if (typeName == null || typeName.Length == 0)
        return string.Empty;
      if (CodeRush.Language.IsBuiltInType(typeName))
        typeName = CodeRush.Language.GetSimpleTypeName(typeName);
      typeName = CodeRush.Source.StripNamespace(typeName);
      return typeName;
    }
    /// <summary>
    /// A null reference stands for a method with no return type, so "void" is simplified and
    /// returned.
    /// </summary>
    public static string GetMemberType(TypeReferenceExpression memberTypeReference) {
      string typeName = null;
      TypeReferenceExpression reference = memberTypeReference;
      if (reference == null)
        typeName = "void";
      else
        typeName = CodeRush.Language.GenerateElement(reference);
      return SimplifyTypeName(typeName);
    }
    /// <summary>
    /// Only AssociativeContainerExpression instances are attached; other expressions and null are
    /// ignored.
    /// </summary>
    public static void AttachToSourceTree(Expression exp) {
      if (exp == null)
        return;
      if (!(exp is AssociativeContainerExpression))
        return;
      AssociativeContainerExpression expression = (AssociativeContainerExpression)exp;
      expression.AttachToSourceTree();
    }
    /// <summary>
    /// Mirrors AttachToSourceTree: only associative containers are detached.
    /// </summary>
    public static void DetachFromSourceTree(Expression exp) {
      if (exp == null)
        return;
      if (!(exp is AssociativeContainerExpression))
        return;
      AssociativeContainerExpression expression = (AssociativeContainerExpression)exp;
      expression.DetachFromSourceTree();
    }
    /// <summary>
    /// Methods return a value when their type is Function or Iterator. Properties return a value
    /// only when they have a getter and point lies inside it, so a point in a setter gives false.
    /// Other member kinds give false.
    /// </summary>
    public static bool HasReturnValue(Member member, SourcePoint point) {
      if (member == null)
        return false;
      if (member is Method) {
        MethodTypeEnum methodType = ((Method)member).MethodType;
        return methodType == MethodTypeEnum.Function || methodType == MethodTypeEnum.Iterator;
      }
      if (member is Property) {
        Property property = (Property)member;
        if (!property.HasGetter)
          return false;
        Get getter = property.Getter;
        return getter.Contains(point);
      }
      return false;
    }
    public static MethodPrototype BuildPrototype(Method method) {
      return method.CreateMethodPrototype();
    }
    /// <summary>
    /// Returns each distinct local declaration once, in order of its first use. The IndexOf check
    /// drops repeats, and names with no local declaration are skipped.
    /// </summary>
    public static LanguageElementCollection GetUsedLocalDeclarations(Expression target) {
      LanguageElementCollection localDeclarations = new LanguageElementCollection();
      if (target == null)
        return localDeclarations;
      IElementCollection simpleNames = GetSimpleNamesUsedInsideExpression(target);
      if (simpleNames == null)
        return localDeclarations;
      for (int index = 0, count = simpleNames.Count; index < count; index++) {
        LanguageElement name = simpleNames[index] as LanguageElement;
        LanguageElement localDeclaration = SourceModelUtils.FindLocalDeclaration(name);
        if (localDeclaration != null && localDeclarations.IndexOf(localDeclaration) < 0)
          localDeclarations.Add(localDeclaration);
      }
      return localDeclarations;
    }
    /// <summary>
    /// In languages with a serial member order, AfterCaret_SelectedCode becomes AfterCaret_Cursor;
    /// every other option passes through unchanged.
    /// </summary>
    public static InsertCode GetInsertCodeOption(InsertCode option) {
      if (!CodeRush.Language.HasSerialMembersOrder())
        return option;
      if (option == InsertCode.AfterCaret_SelectedCode)
        return InsertCode.AfterCaret_Cursor;
      return option;
    }
    public static void SetConstraintRange(BlockTargetPicker picker, LanguageElement target, SourceRange selection) {
      SetConstraintRange(picker, target, selection, false);
    }
    /// <summary>
    /// Does nothing unless the language has a serial member order; otherwise the picker cycles
    /// fully within the computed range.
    /// </summary>
    public static void SetConstraintRange(BlockTargetPicker picker, LanguageElement target, SourceRange selection, bool advanced) {
      if (!CodeRush.Language.HasSerialMembersOrder())
        return;
      SourceRange range = GetConstraintRange(target, selection, advanced);
      picker.IterationMode = IterationMode.Cyclic_Full;
      picker.ConstraintRange = range;
    }
    public static SourceRange GetConstraintRange(LanguageElement target, SourceRange selection) {
      return GetConstraintRange(target, selection, false);
    }
    public static SourceRange GetConstraintRange(LanguageElement target, SourceRange selection, bool advanced) {
      SourceRange range = new SourceRange(1, 1, target.StartLine, target.StartOffset);
      TypeDeclaration parent = target.Parent as TypeDeclaration;
      if (parent != null)
        range = new SourceRange(parent.BlockRange.Start, target.Range.Start);
      if (advanced) {
        LanguageElementCollection nodes = GetDeclarationsBeforeTarget(target, selection);
        if (nodes != null && nodes.Count > 0) {
          LanguageElement last = nodes[nodes.Count - 1];
          range.Start = last.Range.End;
        }
      }
      return range;
    }
  }
}
