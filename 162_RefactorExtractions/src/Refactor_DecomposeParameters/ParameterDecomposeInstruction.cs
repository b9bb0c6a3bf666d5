/*
 * Decomposes the method parameter at one index into the parameters that a list of ParamWrapper
 * objects generate, and rewrites both the declaration and every call site to match.
 * CollectChangesForTarget sends method targets through GetDeclarationReplacements, which rewrites
 * uses of the parameter in the body, the parameter list and the XML doc comment. Any other target
 * goes through GetReferenceReplacements, which may first move a complex argument into a new local
 * and then rewrites the argument list. Edits are built as FileChange objects per region,
 * overlapping ones are merged, and the result goes to ReplacementsInfo. State shared across
 * targets includes the cached parameter name, per-scope local-name counters, the set of statements
 * already given a block, and the removal index array, which is sorted in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_DecomposeParameters {
  public class ParameterDecomposeInstruction : FormatInstruction {

    /// <summary>
    /// Convenience overload for the real run: forPreview is false.
    /// </summary>
    public ParameterDecomposeInstruction(int paramIndex, List<ParamWrapper> paramWrappers, ReferenceExpressionBase memberReference, int[] removeParamIndexes) : this(paramIndex, paramWrappers, memberReference, removeParamIndexes, false) { }

    /// <summary>
    /// Zero-based position of the decomposed parameter; it is used both as a parameter index in the
    /// declaration and as an argument index at call sites.
    /// </summary>
    int _ParamIndex;
    /// <summary>
    /// Filled lazily by GetParamName and then reused for every later target.
    /// </summary>
    string _ParamName;
    List<ParamWrapper> _ParamWrappers;
    /// <summary>
    /// Positions of parameters and arguments to delete. The entry equal to _ParamIndex, if present,
    /// is replaced by the expansion instead of being deleted. Several methods sort this array in
    /// place.
    /// </summary>
    int[] _RemoveParamIndexes;
    /// <summary>
    /// When this is null or private, references are taken from the parameter itself; otherwise they
    /// come from Utils.GetPublicMemberReferences.
    /// </summary>
    IMemberElement _TypeMember;
    ReferenceExpressionBase _MemberReference;
    string _MemberReferenceLocation;
    /// <summary>
    /// Maps a scope element to how many locals have already been generated in it, so repeated
    /// extractions in one method get distinct suffixed names.
    /// </summary>
    Hashtable _DeclarationCounters = new Hashtable();
    /// <summary>
    /// Used as a set (key and value are the same statement), so a statement gets its block start
    /// and end inserted at most once.
    /// </summary>
    Hashtable _StatementsWithBlock = new Hashtable();
    /// <summary>
    /// Created on first use by the Builder property.
    /// </summary>
    ElementBuilder _Builder;

    public ParameterDecomposeInstruction(int paramIndex, List<ParamWrapper> paramWrappers, ReferenceExpressionBase memberReference, int[] removeParamIndexes, bool forPreview) : base(forPreview) {
      _ParamIndex = paramIndex;
      _ParamWrappers = paramWrappers;
      _RemoveParamIndexes = removeParamIndexes;
      _MemberReference = memberReference;
      // With a null memberReference, both this field and the location below stay null, which sends
      // reference lookup down the parameter-references path.
      _TypeMember = memberReference != null ? CodeRush.Source.GetDeclaration(memberReference) as IMemberElement : null;
      _MemberReferenceLocation = memberReference != null ? Utils.GetPropertyOrFieldLocation(memberReference) : null;
      // Names are made composite before any change is generated, because every later expansion
      // reads the wrapper names.
      ProcessWrapperNames(_ParamWrappers);
    }
    
    /// <summary>
    /// Runs in two passes: it first collects every wrapper that fails the uniqueness test, then
    /// renames them. Every check in the first loop therefore sees the list before any
    /// MakeNameComposite call. For two wrappers with the same name, both are queued and both become
    /// composite. A null list is ignored.
    /// </summary>
    void ProcessWrapperNames(List<ParamWrapper> wrappers) {
      if (wrappers == null) return;
      List<ParamWrapper> queue = new List<ParamWrapper>();
      foreach (ParamWrapper wrapper in wrappers) {
        if (!Utils.IsUniqByNameParam(wrappers, wrapper))
          queue.Add(wrapper);
      }
      foreach (ParamWrapper wrapper in queue) {
        wrapper.MakeNameComposite();
      }
    }

    /// <summary>
    /// Returns null for a null method, for an index past the last parameter, or for an entry that
    /// is not a Param. For example, index 3 with three parameters exceeds Count - 1 = 2.
    /// </summary>
    Param GetParameter(Method method) {
      if (method == null || _ParamIndex > method.Parameters.Count - 1) return null;
      return method.Parameters[_ParamIndex] as Param;
    }

    /// <summary>
    /// Interface-level counterpart of GetParameter, used where only an IElement declaration is
    /// available.
    /// </summary>
    IParameterElement GetParameterFromMethodElement(IElement element) {
      IMethodElement method = element as IMethodElement;
      if (method == null || _ParamIndex > method.Parameters.Count - 1) return null;
      return method.Parameters[_ParamIndex];
    }

    /// <summary>
    /// Joins the non-empty parameter codes of all wrappers with ", ". The second argument to
    /// GetParamCode is true only outside preview.
    /// </summary>
    string FormParamsExpansion(Method scope, List<ParamWrapper> paramWrappers) {
      string paramsExpansion = string.Empty;
      int count = paramWrappers.Count;
      for (int i = 0; i < count; i++) {
        ParamWrapper paramWrapper = paramWrappers[i];
        if (paramWrapper != null) {
          string paramCode = paramWrapper.GetParamCode(scope, !ForPreview);
          if (!CodeRush.StrUtil.IsNullOrEmpty(paramCode)) {
            paramsExpansion += paramCode;
            if (i != count - 1)
              paramsExpansion += ", ";
          }
        }
      }

      return paramsExpansion;
    }

    /// <summary>
    /// Joins the description codes of all wrappers with CRLF. No separator is added when a code
    /// already ends with a line terminator, which prevents blank lines between descriptions.
    /// </summary>
    string FormParamsDescriptionExpansion(IElement scope) {
      string paramsExpansion = string.Empty;
      int count = _ParamWrappers.Count;
      for (int i = 0; i < count; i++) {
        ParamWrapper paramWrapper = _ParamWrappers[i];
        if (paramWrapper != null) {
          string paramCode = paramWrapper.GetDescriptionCode(scope, !ForPreview);
          if (!CodeRush.StrUtil.IsNullOrEmpty(paramCode)) {
            paramsExpansion += paramCode;
            if (i != count - 1 && !CodeRush.StrUtil.EndsWithLineTerminator(paramCode))
              paramsExpansion += "\r\n";
          }
        }
      }

      return paramsExpansion;
    }

    /// <summary>
    /// Looks for an attribute called "name" whose value equals the given name. Both comparisons
    /// ignore case only when the active language is not case sensitive.
    /// </summary>
    XmlAttribute FindAttribute(XmlElement xmlEl, string name) {
      if (xmlEl == null || xmlEl.XmlAttributes == null || xmlEl.XmlAttributes.Count == 0) return null;
      int attributeCount = xmlEl.XmlAttributes.Count;
      for (int j = 0; j < attributeCount; j++) {
        XmlAttribute attr = xmlEl.XmlAttributes[j] as XmlAttribute;
        if (attr != null && string.Compare(attr.Name, "name", !CodeRush.Language.IsCaseSensitive) == 0 && 
          string.Compare(attr.Value, name, !CodeRush.Language.IsCaseSensitive) == 0) 
          return attr;
      }
      return null;
    }

    /// <summary>
    /// Returns the first tag element, among the XmlElement nodes enumerated under the doc comment,
    /// that carries a matching name attribute. Returns null if there is none.
    /// </summary>
    XmlElement FindDescription(XmlDocComment docComment, string name) {
      foreach (XmlElement el in new ElementEnumerable(docComment, typeof (XmlElement), true)) {
        if (el.XmlElementType == XmlElementType.Tag && FindAttribute(el, name) != null) return el;
      }
      return null;
    }

    /// <summary>
    /// Returns the 1-based column of the first non-whitespace character on the line. For a line "
    /// x", that is column 5.
    /// </summary>
    SourcePoint GetLineStart(int line) {
      string lineText = CodeRush.Documents.ActiveTextDocument.GetLine(line);
      int leadWhites = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(lineText);
      return new SourcePoint(line, leadWhites + 1);
    }

    /// <summary>
    /// New descriptions go in front of the element that follows the parameter's existing
    /// description. Its start comes from ExtendXmlElementRange, so it is either column 1 of its
    /// line or the end of the previous sibling. Returns SourcePoint.Empty when there is no doc
    /// comment, no matching tag or no following sibling.
    /// </summary>
    SourcePoint GetParamDescInsertionPoint(Param param, ref string paramDescCode) {

      Method parentMethod = param.GetParentMethod();
      if (parentMethod == null || parentMethod.DocComment == null) return SourcePoint.Empty;

      XmlElement el = FindDescription(parentMethod.DocComment, param.Name);
      if (el == null) return SourcePoint.Empty;

      LanguageElement nextSibl = el.NextSibling;
      if (nextSibl == null) return SourcePoint.Empty;

      SourceRange range = nextSibl.Range;
      if (nextSibl is XmlElement) 
        range = ExtendXmlElementRange((XmlElement) nextSibl);

      SourcePoint insertPt = range.Start;
      // After TrimEnd, the text carries no trailing whitespace or line terminator, including the
      // "\r" just appended.
      paramDescCode = paramDescCode + "\r";
      paramDescCode = paramDescCode.TrimEnd();

      return insertPt;
    }

    /// <summary>
    /// Used only when the decomposed parameter is kept. If another parameter follows, the expansion
    /// goes before it with ", " appended. Otherwise it goes before the closing parenthesis with ",
    /// " prepended. Decomposing b in (a, b) into x, y inserts ", x, y" before ")", giving (a, b, x,
    /// y). The caller guarantees that param has a parent method.
    /// </summary>
    SourcePoint GetParamInsertionPoint(Param param, ref string paramsCode) {
      Method method = param.GetParentMethod();
      int paramIndex = method.Parameters.IndexOf(param);
      SourcePoint insertPt = method.ParamCloseRange.Start;
      int nextParamIndex = paramIndex + 1;
      if (nextParamIndex < method.Parameters.Count) {
        insertPt = method.Parameters[nextParamIndex].Range.Start;
        paramsCode = paramsCode + ", ";
      } else
        paramsCode = ", " + paramsCode;
      return insertPt;
    }

    /// <summary>
    /// Works like GetParamInsertionPoint, but after the last argument the insertion point is that
    /// argument's end. Example: f(1, 2), active argument 2: ", q.X, q.Y" is inserted after 2,
    /// giving f(1, 2, q.X, q.Y).
    /// </summary>
    SourcePoint GetArgumentInsertionPoint(ExpressionCollection allArgument, Expression argument, ref string argumentCode) {
      SourcePoint insertPt = argument.Range.End;
      int nextArgIndex = allArgument.IndexOf(argument) + 1;
      if (nextArgIndex < allArgument.Count) {
        insertPt = allArgument[nextArgIndex].Range.Start;
        argumentCode = argumentCode + ", ";
      } else 
        argumentCode = ", " + argumentCode;
      return insertPt;        
    }

    /// <summary>
    /// Starts from the element's full cut range. When no previous sibling ends on the element's
    /// first line, the start moves to column 1 so the leading indentation is cut too. Otherwise the
    /// start becomes the previous sibling's end, so only text after it on that line is taken.
    /// </summary>
    SourceRange ExtendXmlElementRange(XmlElement element) {
      if (element == null) return SourceRange.Empty;
      SourceRange result = element.GetFullBlockCutRange();
      LanguageElement prevSibl = element.PreviousSibling;
      if (prevSibl == null || prevSibl.Range.End.Line != result.Start.Line) result.Start.Offset = 1;
      else result.Start = prevSibl.Range.End;
      return result;
    }

    /// <summary>
    /// Range of the parameter's description tag, extended as above. It is SourceRange.Empty when
    /// there is no doc comment or no matching tag.
    /// </summary>
    SourceRange GetParamDescDeletionRange(Param param) {
      if (param == null) return SourceRange.Empty;
      Method parentMethod = param.GetParentMethod();
      if (parentMethod == null || parentMethod.DocComment == null) return SourceRange.Empty;
      XmlElement el = FindDescription(parentMethod.DocComment, param.Name);
      if (el == null) return SourceRange.Empty;
      return ExtendXmlElementRange(el);
    }

    /// <summary>
    /// Without extension, the result is the parameter's own range; the decomposed parameter uses
    /// this so that its exact text is replaced. With extension, the range runs to the next
    /// parameter's start, swallowing the separator. For the last parameter it runs from the
    /// previous parameter's end to ")". Example: (a, b, c), decompose 0, remove [0, 2]: c is last
    /// and index 1 is not removed, so b.End to ")" deletes ", c".
    /// </summary>
    SourceRange GetParamDeletionRange(Param param, int[] removeParamIndexes, bool extendToSibling) {
      Method method = param.GetParentMethod();
      SourcePoint startPt = param.Range.Start;
      SourcePoint endPt = param.Range.End;
      if (extendToSibling) {
        endPt = method.ParamCloseRange.Start;
        int paramIndex = method.Parameters.IndexOf(param);
        if (paramIndex < method.ParameterCount - 1) {
          endPt = method.Parameters[paramIndex + 1].Range.Start;
        } else {
          int prevParamIndex = paramIndex - 1;
          // When the previous parameter is itself deleted with extension, its range already
          // reaches this parameter, so the start is not pulled back. The decomposed parameter is
          // excluded because its range is not extended. Its trailing comma must go with this one:
          // for (a, b), remove [0, 1], the range a.End to ")" is deleted.
          bool isPrev = Array.IndexOf(removeParamIndexes, prevParamIndex) >= 0 && prevParamIndex != _ParamIndex;
          if (prevParamIndex >= 0 && !isPrev)
            startPt = method.Parameters[prevParamIndex].Range.End;
        }
      }
      return new SourceRange(startPt, endPt);
    }

    /// <summary>
    /// Mirrors GetParamDeletionRange for call arguments. The last argument's range ends at its own
    /// end rather than at ")". An argument not found in the list keeps only its own range. Argument
    /// positions are compared with _ParamIndex, so they are treated as matching parameter
    /// positions.
    /// </summary>
    SourceRange GetArgumentDeletionRange(ExpressionCollection allArguments, int[] replaceArgumentIndexes, Expression argument, bool extendToSibling) {
      SourcePoint startPt = argument.Range.Start;
      SourcePoint endPt = argument.Range.End;
      int argIndex = allArguments.IndexOf(argument);
      if (argIndex >= 0 && extendToSibling) {
        int nextArgIndex = argIndex + 1;
        if (nextArgIndex < allArguments.Count) {
          endPt = allArguments[nextArgIndex].Range.Start;
        } else {
          int prevArgIndex = argIndex - 1;
          bool isPrev = Array.IndexOf(replaceArgumentIndexes, prevArgIndex) >= 0 && prevArgIndex != _ParamIndex;
          if (prevArgIndex >= 0 && !isPrev)
            startPt = allArguments[prevArgIndex].Range.End;
        }
      }
      return new SourceRange(startPt, endPt);
    }

    /// <summary>
    /// Merges second into first only when both are in the same file (path compared without case)
    /// and their ranges intersect or first contains second. Texts are joined in source order. If
    /// first starts at column 12 with "A" and second starts at column 4 with "B", the merged text
    /// is "BA". The range becomes the union.
    /// </summary>
    bool MergeChanges(FileChange first, FileChange second) {
      if (first == null || second == null) return false;
      if (string.Compare(first.File, second.File, true) != 0) return false;
      if (!first.Range.IntersectsWith(second.Range)) {
        if (!first.Range.Contains(second.Range))
          return false;
      }

      string newText = first.Text + second.Text;
      if (first.Range.Start > second.Range.Start) {
        newText = second.Text + first.Text;
      }

      first.Text = newText;
      first.Range = SourceRange.Union(first.Range, second.Range);
      return true;
    }

    /// <summary>
    /// Each change absorbs later changes one at a time, and every absorbed change is removed. Index
    /// i advances only when nothing merged, because the enlarged union range may now overlap
    /// changes it missed before. Each merge shrinks the collection, so the loop ends.
    /// </summary>
    void MergeChanges(FileChangeCollection changes) {
      int i = 0;
      while(i < changes.Count) {
        FileChange change = changes[i];
        bool moveNext = false;
        for (int j = i + 1; j < changes.Count; j++) {
          FileChange item = changes[j];
          if (MergeChanges(change, item)) {
            moveNext = true;
            changes.Remove(item);
            break;
          }
        }

        if(!moveNext)
          i ++;
      }
    }

    /// <summary>
    /// Builds the parameter-list edits for the declaration. Every removal index must be a valid
    /// position in this method's parameter list, since it is used directly as an indexer.
    /// Overlapping edits are merged before being added, so adjacent deletions and the replacement
    /// do not conflict.
    /// </summary>
    void CollectParamChanges(FileChangeCollection changes, Param param) {
      if (param == null || param.FileNode == null) return;
      string file = param.FileNode.FilePath;

      Method method = param.GetParentMethod();
      if (method == null) return;

      Array.Sort(_RemoveParamIndexes);

      int paramIndex = method.Parameters.IndexOf(param);
      string paramsExpansion = FormParamsExpansion(method, _ParamWrappers);
      
      // Stays true when the decomposed parameter is not among the removals. In that case the
      // original is kept and the expansion is inserted beside it.
      bool cleanMode = true;
      FileChangeCollection paramChanges = new FileChangeCollection();

      int count = _RemoveParamIndexes.Length;
      for (int i = 0; i < count; i++) {
        int index = _RemoveParamIndexes[i];
        Param item = method.Parameters[index] as Param;

        bool equalItems = paramIndex == index;
        if (paramIndex == index)
          cleanMode = false;
        bool extendToSibling = !equalItems;
        SourceRange range = GetParamDeletionRange(item, _RemoveParamIndexes, extendToSibling);
        string replacement = equalItems ? paramsExpansion : string.Empty;
        FileChange change = new FileChange(file, range, replacement);
        paramChanges.Add(change);
      }

      if (cleanMode) {
        SourcePoint insPoint = GetParamInsertionPoint(param, ref paramsExpansion);
        FileChange change = new FileChange(file, new SourceRange(insPoint), paramsExpansion);
        paramChanges.Add(change);
      }

      MergeChanges(paramChanges);
      changes.AddRange(paramChanges);
    }

    /// <summary>
    /// Applies the same replace, delete or insert scheme to the doc comment's parameter
    /// descriptions. Nothing happens when the method has no doc comment. A removed parameter
    /// without a description yields an empty range with empty text.
    /// </summary>
    void AddDocCommentChanges(FileChangeCollection changes, Param param) {
      if (param == null || param.FileNode == null) return;
      string file = param.FileNode.FilePath;

      Method method = param.GetParentMethod();
      if (method == null || method.DocComment == null) return;

      Array.Sort(_RemoveParamIndexes);

      int paramIndex = method.Parameters.IndexOf(param);
      string paramsExpansion = FormParamsDescriptionExpansion(method);

      bool cleanMode = true;
      FileChangeCollection paramChanges = new FileChangeCollection();

      int count = _RemoveParamIndexes.Length;
      for (int i = 0; i < count; i++) {
        int index = _RemoveParamIndexes[i];
        Param item = method.Parameters[index] as Param;

        bool equalItems = paramIndex == index;
        if (paramIndex == index)
          cleanMode = false;

        SourceRange range = GetParamDescDeletionRange(item);
        string replacement = equalItems ? paramsExpansion : string.Empty;
        FileChange change = new FileChange(file, range, replacement);
        paramChanges.Add(change);
      }

      if (cleanMode) {
        SourcePoint insPoint = GetParamDescInsertionPoint(param, ref paramsExpansion);
        FileChange change = new FileChange(file, new SourceRange(insPoint), paramsExpansion);
        paramChanges.Add(change);
      }

      MergeChanges(paramChanges);
      changes.AddRange(paramChanges);
    }

    /// <summary>
    /// Each reference found in the method is mapped, through its property or field location, to the
    /// wrapper that rewrites it. References matching no wrapper, or whose wrapper returns no
    /// change, are left as they are.
    /// </summary>
    void AddParamReferencesChanges(FileChangeCollection changes, SourceTreeResolver resolver, Method method, Param param) {
      ArrayList refs = GetMemberReferencesInMethod(resolver, method, param);
      if (refs == null || refs.Count == 0) return;

      int count = refs.Count;
      for (int i = 0; i < count; i++) {
        Expression expr = refs[i] as Expression;
        if (expr == null || expr.FileNode == null) continue;
        string location = Utils.GetPropertyOrFieldLocation(expr);
        ParamWrapper wrapper = Utils.GetParamWrapper(_ParamWrappers, location);
        if (wrapper != null) {
          FileChange change = wrapper.GetParamReferenceChange(expr, ForPreview);
          if (change != null) changes.Add(change);
        }
      }
    }

    /// <summary>
    /// Resolves the start element of a qualified expression to its declaration and returns it when
    /// that declaration is a Param.
    /// </summary>
    Param GetParameter(Expression expr) {
      Expression parentExpr = QualifiedExpressionHelper.GetStartElement(expr) as Expression;
      if (parentExpr == null) return null;
      IElement declaration = CodeRush.Source.GetDeclaration(parentExpr);
      if (declaration == null) return null;
      return declaration.ToLanguageElement() as Param;
    }

    /// <summary>
    /// Handles a call site. Member targets produce no changes. The argument is found by position or
    /// by parameter name, and a call without it yields nothing. ExtractDeclaration runs first
    /// because it decides whether a local is introduced, and it returns the qualifier: either the
    /// argument's text or the new local's name. CollectArgumentChanges then uses that qualifier to
    /// build the new arguments.
    /// </summary>
    FileChangeCollection GetReferenceReplacements(SourceTreeResolver resolver, IElement declaration, IElement target) {
      FileChangeCollection changes = new FileChangeCollection();
      if (target is IMemberElement) return changes;
      LanguageElement element = target.ToLanguageElement();
      string paramName = GetParamName(declaration);
      Expression activeArgument = GetArgument(element, _ParamIndex, paramName);
      ExpressionCollection allArgument = GetArgumentList(element);
      if (activeArgument == null) return changes;
      bool isNamed;
      Expression argExpression = GetArgumentExpression(activeArgument, out isNamed);

      bool declareAsLet;
      SourcePoint declarationPos = GetDeclarationPos(element, out declareAsLet);

      IElement scope = element.GetParentMethodOrPropertyOrEvent();
      
      bool newDeclarationInserted;
      string qualifier = ExtractDeclaration(changes, scope, declarationPos, declareAsLet, argExpression, paramName, out newDeclarationInserted);      
      CollectArgumentChanges(changes, scope, activeArgument, allArgument, qualifier, _ParamWrappers, isNamed, _RemoveParamIndexes, newDeclarationInserted);

      return changes;
    }

    /// <summary>
    /// The first call fixes the name for all targets. On that call, declaration must be a method
    /// element with a parameter at _ParamIndex, since the result is dereferenced without a check.
    /// </summary>
    string GetParamName(IElement declaration) {
      if (!string.IsNullOrEmpty(_ParamName)) return _ParamName;
      IParameterElement param = GetParameterFromMethodElement(declaration);
      _ParamName = param.Name;
      return _ParamName;
    }

    bool IsPointer(Expression expr) {
      IElement exprType = CodeRush.Refactoring.GetExpressionType(expr);
      return exprType is ITypeReferenceExpression && ((ITypeReferenceExpression) exprType).TypeReferenceType == TypeReferenceType.Pointer;
    }

    /// <summary>
    /// Uses the pointer operator for pointer-typed expressions and for object creations, and the
    /// dot operator otherwise.
    /// </summary>
    MemberAccesOperatorType GetAccessType(Expression expr) {
      bool isPointer = IsPointer(expr);
      MemberAccesOperatorType result = MemberAccesOperatorType.Dot;
      if (isPointer || expr is ObjectCreationExpression)
        result = MemberAccesOperatorType.Pointer;
      return result;
    }

    /// <summary>
    /// A literal null argument makes each wrapper emit its DefaultValue instead of an access
    /// through the qualifier. The qualifier is wrapped by Utils.GenerateMultiLinkTag only in the
    /// real run and only when a new local was declared.
    /// </summary>
    string GetNewArgumentsInsertions(IElement scope, Expression activeArgument, ExpressionCollection allArguments, string qualifier, List<ParamWrapper> paramWrappers, bool isNamed, int[] replaceArgumentIndexes, bool newDeclarationInserted) {
      string file = ((LanguageElement) activeArgument).FileNode.FilePath;
      MemberAccesOperatorType accessType = GetAccessType(activeArgument);
      bool nullArgument = false;
      bool argIsNamed;
      Expression argValue = GetArgumentExpression(activeArgument, out argIsNamed);
      if (argValue is PrimitiveExpression) {
        PrimitiveExpression primitive = (PrimitiveExpression) argValue;
        // Both the primitive type and the value must indicate null for this to count.
        nullArgument = (primitive.PrimitiveType == PrimitiveType.Null) && (primitive.PrimitiveValue == null);
      }
      if (!ForPreview && newDeclarationInserted) {
        qualifier = Utils.GenerateMultiLinkTag(scope, qualifier);
      }
      string items = GetNewArgumentExpansion(scope, qualifier, allArguments, paramWrappers, isNamed, nullArgument, accessType);
      return items;
    }

    /// <summary>
    /// Works like CollectParamChanges for a call. Removal indexes beyond the argument count, such
    /// as omitted trailing arguments, are skipped, and empty deletion ranges are not added. The
    /// active argument is matched by reference. When it is kept, the expansion is inserted after
    /// it, and an argument needing a declaration is replaced by the qualifier naming the new local.
    /// </summary>
    void CollectArgumentChanges(FileChangeCollection changes, IElement scope, Expression activeArgument, ExpressionCollection allArguments, string qualifier, List<ParamWrapper> paramWrappers, bool isNamed, int[] replaceArgumentIndexes, bool newDeclarationInserted) {
      if (activeArgument == null || paramWrappers.Count == 0) return;
      string file = ((LanguageElement) activeArgument).FileNode.FilePath;
      Array.Sort(replaceArgumentIndexes);
      string newArgumentsExpansion = GetNewArgumentsInsertions(scope, activeArgument, allArguments, qualifier, paramWrappers, isNamed, replaceArgumentIndexes, newDeclarationInserted);
      bool cleanMode = true;
      FileChangeCollection argumentChanges = new FileChangeCollection();
      int count = replaceArgumentIndexes.Length;
      for (int i = 0; i < count; i++) {
        int index = replaceArgumentIndexes[i];
        if (index >= allArguments.Count) continue;
        Expression item = allArguments[index];

        bool equalItems = activeArgument == item;
        if (activeArgument == item)
          cleanMode = false;

        bool extendToSibling = !equalItems;
        SourceRange range = GetArgumentDeletionRange(allArguments, replaceArgumentIndexes, item, extendToSibling);
        string replacement = equalItems ? newArgumentsExpansion : string.Empty;
        if (!range.IsEmpty) {
          FileChange change = new FileChange(file, range, replacement);
          argumentChanges.Add(change);
        }
      }

      if (cleanMode) {
        SourcePoint insPoint = GetArgumentInsertionPoint(allArguments, activeArgument, ref newArgumentsExpansion);
        FileChange change = new FileChange(file, new SourceRange(insPoint), newArgumentsExpansion);
        argumentChanges.Add(change);
        bool argIsNamed;
        Expression argValue = GetArgumentExpression(activeArgument, out argIsNamed);
        if (GetDeclarationNecessity(argValue)) {
          FileChange declarationChange = new FileChange(file, argValue.Range, Utils.GenerateMultiLinkTag(scope, qualifier));
          argumentChanges.Add(declarationChange);
        }
      }

      MergeChanges(argumentChanges);
      changes.AddRange(argumentChanges);
    }

    /// <summary>
    /// Wraps expr as a named argument using the ":=" token, with the name linked outside preview. A
    /// null expr gives null, and an empty name returns expr unnamed.
    /// </summary>
    Expression BuildNamedArgument(IElement scope, string name, Expression expr) {
      if (expr == null) return null;
      if (CodeRush.StrUtil.IsNullOrEmpty(name)) return expr;
      Token varInit = new Token(0, 0, 0, 0, 0, ":=");
      if (!ForPreview) {
        name = Utils.GenerateMultiLinkTag(scope, name);
      }
      ElementReferenceExpression nameExpr = new ElementReferenceExpression(name);
      return new AttributeVariableInitializer(nameExpr, varInit, expr);
    }

    /// <summary>
    /// Produces one expression per wrapper, joined by ", ". For named calls, each expression is
    /// named with the wrapper's ParamName. An empty wrapper list yields an empty string.
    /// </summary>
    string GetNewArgumentExpansion(IElement scope, string qualifier, ExpressionCollection allArguments, List<ParamWrapper> paramWrappers, bool isNamed, bool isNullArgument, MemberAccesOperatorType accessType) {
      string argumentsExpansion = string.Empty;
      int count = paramWrappers.Count;
      for (int i = 0; i < count; i++) {
        ParamWrapper wrapper = paramWrappers[i];
        Expression expr = null;
        if (!isNullArgument)
          expr = wrapper.GenerateArgument(qualifier, allArguments, accessType);
        else
          expr = wrapper.DefaultValue;
        if (isNamed)
          expr = BuildNamedArgument(scope, wrapper.ParamName, expr);
        argumentsExpansion += CodeRush.Language.GenerateElement(expr);
        if (i < count - 1)
          argumentsExpansion += ", ";
      }
      return argumentsExpansion;
    }

    /// <summary>
    /// Walks up the parents to the nearest parenting statement or lambda. It stops with null at a
    /// method, an accessor or the top of the tree.
    /// </summary>
    LanguageElement FindStatementInHieararchy(LanguageElement element) {
      if (element == null || element is Method || element is Accessor) return null;
      if (element is ParentingStatement || element is LambdaExpression) return element;
      return FindStatementInHieararchy(element.Parent);
    }

    LanguageElement GetNearestStatement(LanguageElement scope, SourcePoint pos) {
      if (pos.IsEmpty) return null;
      LanguageElement result = scope.GetChildAt(pos);
      if (result == null) return null;
      return FindStatementInHieararchy(result);
    }

    /// <summary>
    /// When pos does not fall within the found statement's nodes, the next enclosing statement is
    /// used instead.
    /// </summary>
    LanguageElement GetParentingStatement(LanguageElement scope, SourcePoint pos) {
      if (scope == null || pos.IsEmpty) return null;
      LanguageElement statement = GetNearestStatement(scope, pos);
      if (statement == null) return null;
      if (!statement.PointInNodes(pos)) {
        // Get parenting statement
        statement = FindStatementInHieararchy(statement.Parent);
      }
      return statement;
    }

    /// <summary>
    /// Asks the language whether the statement at pos needs a block for an inserted declaration,
    /// then inserts the start tag plus CRLF and CRLF plus the end tag at the points it reports.
    /// Each statement is handled once per instruction, so several extractions under one statement
    /// do not add the tags twice.
    /// </summary>
    void AddBlockChanges(FileChangeCollection changes, SourceFile file, LanguageElement scope, SourcePoint pos, Hashtable statementsWithBlock) {
      if (file == null) return;
      LanguageElement statement = GetParentingStatement(scope, pos);
      if (statement == null) return;
      BlockInformationArgs provider = CodeRush.Language.GetBlockNecessityInformation(statement);
      if (provider.BlockStartPoint.IsEmpty && provider.BlockEndPoint.IsEmpty) return;

      if (statementsWithBlock != null) {
        if (statementsWithBlock.ContainsKey(statement)) return;
        statementsWithBlock.Add(statement, statement);
      }

      string text = Utils.GetText(file.FilePath);

      if (!provider.BlockStartPoint.IsEmpty) {
        FileChange change = new FileChange(file.FilePath, new SourceRange(provider.BlockStartPoint, provider.BlockStartPoint), provider.BlockStartTag + "\r\n");
        changes.Add(change);
      }

      if (!provider.BlockEndPoint.IsEmpty) {
        FileChange change = new FileChange(file.FilePath, new SourceRange(provider.BlockEndPoint, provider.BlockEndPoint), "\r\n" + provider.BlockEndTag);
        changes.Add(change);
      }
    }

    /// <summary>
    /// Literals and references are reused as they are. Any other argument expression is first
    /// stored in a local so it is written only once.
    /// </summary>
    bool GetDeclarationNecessity(Expression expr) {
      return !(expr is PrimitiveExpression) && !(expr is ReferenceExpressionBase);
    }

    /// <summary>
    /// An unresolved type falls back to "object". The created reference is parented to expr before
    /// simplification.
    /// </summary>
    TypeReferenceExpression GetDeclarationType(Expression expr) {
      IElement exprType = CodeRush.Refactoring.GetExpressionType(expr);
      if (exprType == null) {
        exprType = new TypeReferenceExpression("object");
      }
      TypeReferenceExpression typeReferenceExpr = SourceModelUtils.CreateTypeReferenceExpression(exprType);
      typeReferenceExpr.SetParent(expr);
      return typeReferenceExpr;
    }
    
    /// <summary>
    /// Generates a typed, initialized local, making sure it ends with a line break. In let mode,
    /// the text is replaced by a query let clause with the same name and a cloned value. The text
    /// is inserted as a zero-width change at insPoint.
    /// </summary>
    void AddDeclarationChange(FileChangeCollection changes, SourceFile file, IElement scope, SourcePoint insPoint, bool declareAsLet, string name, Expression expr) {
      TypeReferenceExpression typeRefExpr = GetDeclarationType(expr);
      if (file != null) typeRefExpr = SourceModelUtils.SimplifyTypeReference(file, typeRefExpr);
      if (!ForPreview) {
        name = Utils.GenerateMultiLinkTag(scope, name);
      }
      InitializedVariable initializer = Builder.BuildInitializedVariable(typeRefExpr, name, expr.Clone() as Expression);

      string text = CodeRush.Language.GenerateElement((LanguageElement) initializer);
      if (!string.IsNullOrEmpty(text) && !CodeRush.StrUtil.EndsWithLineTerminator(text)) {
        text += "\r\n";
      }
      if (declareAsLet) {
        LetExpression let = new LetExpression();
        QueryIdent ident = new QueryIdent(name);
        ident.Expression = expr.Clone() as Expression;
        let.AddDeclaration(ident);
        text = CodeRush.Language.GenerateElement(let);
      }

      FileChange change = new FileChange(file.FilePath, new SourceRange(insPoint, insPoint), text);
      changes.Add(change);
    }

    /// <summary>
    /// Leaves newDeclarationInserted false and returns the argument text when no local is needed.
    /// Otherwise it adds block changes (except in let mode), picks a unique name, adds the
    /// declaration and returns that name.
    /// </summary>
    string ExtractDeclaration(FileChangeCollection changes, IElement scope, SourcePoint declarationPos, bool declareAsLet, Expression argExpression, string paramName, out bool newDeclarationInserted) {
      newDeclarationInserted = false;
      bool declare = GetDeclarationNecessity(argExpression);
      string qualifier = Utils.GetText(argExpression);      
      if (!declare) return qualifier;

      LanguageElement block = argExpression.GetParentMethodOrAccessor();
      SourceFile file = argExpression.FileNode;
      if (!declareAsLet)
        AddBlockChanges(changes, file, block, declarationPos, _StatementsWithBlock);
      string name = GetUniqDeclarationName(block, paramName);
      AddDeclarationChange(changes, file, scope, declarationPos, declareAsLet, name, argExpression);
      qualifier = name;
      newDeclarationInserted = true;
      return qualifier;
    }

    /// <summary>
    /// The base name comes from the "FormatLocalName" string applied to paramName. The first
    /// request for a scope registers the scope's range for formatting and adds no suffix. Later
    /// requests add the incremented counter: N, then N1, then N2. NameCollision may still alter the
    /// result to avoid clashes in the scope.
    /// </summary>
    string GetUniqDeclarationName(LanguageElement scope, string paramName) {
      if (string.IsNullOrEmpty(paramName)) return string.Empty;
      string name = CodeRush.Strings.Get("FormatLocalName", paramName);
      if (scope == null) return name;

      if (!_DeclarationCounters.Contains(scope)) {
        _DeclarationCounters[scope] = 0;
        AddFormatRange(scope.FileNode.FilePath, scope.Range);
      } else {
        int counter = (int) _DeclarationCounters[scope];
        counter++;
        _DeclarationCounters[scope] = counter;
        if (counter > 0)
          name = string.Format("{0}{1}", name, counter);
      }

      name = NameCollision.GetUniqueNameInsideScope(scope, name, CodeRush.Language.IsCaseSensitive);
      return name;
    }

    /// <summary>
    /// Finds where a local can precede the enclosing statement or variable. Multi-variable
    /// declarations use their first variable. A statement completing the previous one moves to its
    /// previous sibling. A detail node moves to its parent, and a LetExpression parent switches to
    /// let mode. With no enclosing statement, the element's own start is used.
    /// </summary>
    SourcePoint GetDeclarationPos(LanguageElement element, out bool declareAsLet) {
      declareAsLet = false;
      LanguageElement parent = element.GetParentStatementOrVariable();
      if (parent == null)
        return element.Range.Start;
      if (parent is InitializedVariable)
        parent = ((InitializedVariable) parent).FirstVariable;
      if (parent.CompletesPrevious)
        parent = parent.PreviousSibling;
      if (parent.IsDetailNode) {
        parent = parent.Parent;
        declareAsLet = parent is LetExpression;
      }
      return parent.Range.Start;
    }

    /// <summary>
    /// Named arguments are unwrapped to their value and flagged. Other arguments are returned as
    /// they are.
    /// </summary>
    Expression GetArgumentExpression(Expression argument, out bool isNamed) {
      isNamed = false;
      if (argument == null) return null;
      if (argument is AttributeVariableInitializer) {
        isNamed = true;
        return ((AttributeVariableInitializer) argument).RightSide;
      } 
      return argument;
    }

    ExpressionCollection GetArgumentList(LanguageElement e) {
      if (e is IHasArguments)
        return ((IHasArguments) e).Arguments;
      return null;
    }

    /// <summary>
    /// Matches a named argument's name, ignoring case only for case-insensitive languages.
    /// </summary>
    Expression GetArgumentByName(ExpressionCollection arguments, string name) {
      int count = arguments.Count;
      for (int i = 0; i < count; i++) {
        AttributeVariableInitializer arg = arguments[i] as AttributeVariableInitializer;
        if (arg != null && string.Compare(arg.Name, name, !CodeRush.Language.IsCaseSensitive) == 0) return arg;
      }
      return null;
    }

    /// <summary>
    /// Uses the positional argument unless the index is past the end or that slot holds a named
    /// argument. In those cases it searches by name, since named arguments can appear in any order.
    /// Example: f(y := 2, x := 1) with index 0 and name x returns x := 1.
    /// </summary>
    Expression GetArgument(ExpressionCollection arguments, int index, string name) {
      if (index < 0) return null;
      if (index >= arguments.Count) return GetArgumentByName(arguments, name);
      Expression result = arguments[index];
      if (result is IAttributeVariableInitializer) return GetArgumentByName(arguments, name);
      return result;
    }

    Expression GetArgument(LanguageElement e, int paramIndex, string paramName) {
      ExpressionCollection args = GetArgumentList(e);
      if (args == null) return null;
      return GetArgument(args, paramIndex, paramName);
    }
    
    /// <summary>
    /// Keeps only entries that convert to an Expression. A null collection gives an empty list.
    /// </summary>
    ArrayList MemberReferencesToLanguageElements(IElementCollection memberReferences) {
      ArrayList result = new ArrayList();
      if (memberReferences == null) return result;
      int count = memberReferences.Count;
      for (int i = 0; i < count; i++) {
        IElement element = memberReferences[i];
        if (element != null) {
          LanguageElement le = element.ToLanguageElement();
          if (le != null) {
            Expression expr = le as Expression;
            if (expr != null)
              result.Add(expr);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// For a private or unresolved member, it uses the parameter's own references, each adjusted by
    /// Utils.GetEndExpressionWithOutAssignment, and drops those that yield null. Otherwise,
    /// references are gathered through the member's location.
    /// </summary>
    ArrayList GetMemberReferencesInMethod(SourceTreeResolver resolver, Method method, Param param) {
      IElementCollection refs = null;
      if (_TypeMember == null || _TypeMember.Visibility == MemberVisibility.Private) {
        refs = new IElementCollection();
        ArrayList tempRefs = param.References;
        for (int i = 0; i < tempRefs.Count; i++) {
          IExpression expr = tempRefs[i] as IExpression;
          if (expr != null) {
            IExpression resPos = Utils.GetEndExpressionWithOutAssignment(resolver, expr);
            if (resPos != null)
              refs.Add(resPos);
          }
        }
      } else {
        refs = Utils.GetPublicMemberReferences(method, param, _TypeMember, _MemberReferenceLocation);
      }
      return MemberReferencesToLanguageElements(refs);
    }

    /// <summary>
    /// Body references, then the parameter list, then the doc comment. The method body range is
    /// registered for formatting afterwards.
    /// </summary>
    FileChangeCollection GetDeclarationReplacements(SourceTreeResolver resolver, IElement target) {
      Method method = target.ToLanguageElement() as Method;
      if (method == null) return new FileChangeCollection();
      Param param = GetParameter(method);
      if (param == null) return new FileChangeCollection();
      FileChangeCollection changes = new FileChangeCollection();
      AddParamReferencesChanges(changes, resolver, method, param);
      CollectParamChanges(changes, param);
      AddDocCommentChanges(changes, param);
      AddFormatRange(method.FileNode.FilePath, method.GetFullBlockRange(BlockElements.Body));
      return changes;
    }

    ElementBuilder Builder {
      get {
        if (_Builder == null) {
          _Builder = CodeRush.Language.GetActiveElementBuilder();
        }
        return _Builder;
      }
    }

    /// <summary>
    /// Method targets are declarations and everything else is a call site. The active element's
    /// replacements are additionally marked silent.
    /// </summary>
    public override void CollectChangesForTarget(SourceTreeResolver resolver, ReplacementsInfo list, IElement declaration, IElement target) {      
      FileChangeCollection changes = null;
      if (target is IMethodElement) {
        changes = GetDeclarationReplacements(resolver, target);
      } else {
        changes = GetReferenceReplacements(resolver, declaration, target);
      }
      list.AddReplacements(target, changes);
      if (IsActiveElement(target)) {
        list.MakeSilent(target);
      }
    }
  }
}
