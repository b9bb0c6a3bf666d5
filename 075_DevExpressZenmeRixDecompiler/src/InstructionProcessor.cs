/*
 * Holds the state for turning one method's IL instructions into a flat list of language elements,
 * and the helpers that build and rewrite that list. Handlers push expressions such as integer
 * constants onto the data-flow stack, and statements such as variable declarations are appended to
 * the result collection. Caches tie generated expressions to their metadata and types, and
 * GetReferenceCache exposes those links either directly or by matching signature strings against a
 * separately parsed method. Several helpers look backward over the tail of the result for
 * goto-based branch patterns and replace that tail with one condition, null-coalescing or
 * short-circuit expression. They rely on elements being appended in instruction order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.Decompiler
{
  public partial class InstructionProcessor
  {
    private const string STR_SystemRuntimeCompilerServicesCompilerGenerated = "System.Runtime.CompilerServices.CompilerGeneratedAttribute";
    private const string STR_Concat = "Concat";
    private const string STR_Mscorlib = "mscorlib";
    private const string STR_SystemString = "System.String";
    private const string STR_Op_Explicit = "op_Explicit";
    private const string STR_Op_Implicit = "op_Implicit";
    private const string STR_SystemBoolean = "System.Boolean";
    private const string STR_SystemInt32 = "System.Int32";
    private const string STR_SystemArray = "System.Array";
    /// <summary>
    /// Combined with _LocalVariablesIndex in GetLocalVarName to make names such as var_0 and var_1.
    /// </summary>
    private const string STR_VarPrefix = "var_";

    /// <summary>
    /// Only ever incremented in the shown code, so every name generated by one processor instance
    /// is distinct.
    /// </summary>
    private int _LocalVariablesIndex = 0;
    private int _LabelsIndex = 0;
    /// <summary>
    /// PopShortCircuitExpression treats this as the number of expression elements to find while
    /// scanning back from the end of _Result, and after a successful rewrite it stores how many of
    /// them were left unmatched.
    /// </summary>
    private int _CountOfConditionalBranchesInResult;
    private Dictionary<Instruction, ExceptionBlockInfoList> _ExceptionBlocks = new Dictionary<Instruction, ExceptionBlockInfoList>();
    /// <summary>
    /// Keyed by expression. Only the first type recorded for an expression is kept (see
    /// AddExpressionTypeInfo).
    /// </summary>
    private Dictionary<Expression, ITypeInfo> _TypesCache = new Dictionary<Expression, ITypeInfo>();
    private DeclarationCache _Cache = new DeclarationCache();
    private List<Instruction> _Instructions;
    private Dictionary<Instruction, LabelInfo> _InstructionLabels = new Dictionary<Instruction, LabelInfo>();
    private Dictionary<Instruction, string> _BranchLabels = new Dictionary<Instruction, string>();
    private List<Instruction> _UnhandledInstructions = new List<Instruction>();
    private List<Variable> _Variables = new List<Variable>();
    /// <summary>
    /// Operand stack: instruction handlers push the expressions they produce here, as
    /// ProcessIntPrimitive does.
    /// </summary>
    private Stack<Expression> _DataFlowStack = new Stack<Expression>();
    /// <summary>
    /// Statements emitted so far, in order. The Pop* and GetCondition helpers inspect and truncate
    /// its tail.
    /// </summary>
    private LanguageElementCollection _Result = new LanguageElementCollection();
    private IMethodInfo _MethodInfo;
    private ParserLanguageID _LanguageID;
    private bool _EnableNormalization = true;
    IMetaDataScope _Scope;
    string _AssemblyPath;
    bool _UsePDBSymbols;
    bool _DecompileAnonymousMethods;
    List<ILeaveFlowBreak> _DeferredLeaves = new List<ILeaveFlowBreak>();
    List<LanguageElement> _DeferredLeaveTargets = new List<LanguageElement>();

    Dictionary<Type, int> _FlowBreakPriorities = new Dictionary<Type, int>()
    {
      {typeof(DevExpress.CodeRush.StructuralParser.Throw), 0},
      {typeof(AdvancedContinue), 1},
      {typeof(AdvancedBreak), 2},
      {typeof(DevExpress.CodeRush.StructuralParser.Return), 3},
      {typeof(DevExpress.CodeRush.StructuralParser.Break), 4},
    };

    public DeclarationCache Cache { get { return _Cache; } }
    public string AssemblyPath
    {
      get { return _AssemblyPath; }
      set { _AssemblyPath = value; }
    }

    /// <summary>
    /// Builds a matching key for a reference. Any reference gets its FullSignature. A method
    /// reference whose parent is a MethodCall also gets a parenthesized argument list, where each
    /// argument adds its own signature (recursively, if it is a reference) or its Name, followed by
    /// a comma. For example, a call with FullSignature "N.C.M", a reference argument with signature
    /// "x" and a literal named "1" yields "N.C.M(x,1,)", trailing comma included. A null reference
    /// yields the empty string.
    /// </summary>
    string GetFullSignature(ReferenceExpressionBase reference)
    {
      if (reference == null)
        return string.Empty;
      string result = reference.FullSignature;
      MethodReferenceExpression methodRef = reference as MethodReferenceExpression;
      if (methodRef == null)
        return result;
      MethodCall methodCall = methodRef.Parent as MethodCall;
      if (methodCall == null)
        return result;
      result += "(";
      for (int i = 0; i < methodCall.ArgumentsCount; i++)
      {
        Expression arg = methodCall.Arguments[i];
        string argSignature = string.Empty;
        ReferenceExpressionBase argRef = arg as ReferenceExpressionBase;
        if (argRef == null)
          argSignature = arg.Name;
        else
          argSignature = GetFullSignature(argRef);
        result += argSignature;
        result += ",";
      }
      result += ")";
      return result;
    }

    /// <summary>
    /// Returns only the cache entries whose key is a reference expression and whose declaration is
    /// metadata. All other entries are skipped.
    /// </summary>
    public Dictionary<ReferenceExpressionBase, IMetaDataInfo> GetReferenceCache()
    {
      if (this._Cache == null)
        return null;
      Dictionary<ReferenceExpressionBase, IMetaDataInfo> result = new Dictionary<ReferenceExpressionBase, IMetaDataInfo>();
      foreach (Expression element in this._Cache.Keys)
      {
        IMetaDataInfo metaData = this._Cache.GetDeclaration(element) as IMetaDataInfo;
        if (metaData == null)
          continue;
        ReferenceExpressionBase reference = element as ReferenceExpressionBase;
        if (reference == null)
          continue;
        {
          result.Add(reference, metaData);
        }
      }
      return result;
    }

    /// <summary>
    /// Maps references found in parsedMethod to metadata by comparing signature strings rather than
    /// object identity, so elements of a separately parsed tree can be linked to the metadata
    /// recorded here. When several cached elements share a signature, the first one seen supplies
    /// the metadata. Cached keys that are not references produce an empty signature and are
    /// ignored.
    /// </summary>
    public Dictionary<ReferenceExpressionBase, IMetaDataInfo> GetReferenceCache(LanguageElement parsedMethod)
    {
      if (this._Cache == null)
        return null;
      Dictionary<string, IMetaDataInfo> allFoundElements = new Dictionary<string, IMetaDataInfo>();
      foreach (Expression element in this._Cache.Keys)
      {
        IMetaDataInfo metaData = this._Cache.GetDeclaration(element) as IMetaDataInfo;
        if (metaData == null)
          continue;
        var signature = GetFullSignature(element as ReferenceExpressionBase);
        if (!string.IsNullOrEmpty(signature) && !allFoundElements.ContainsKey(signature))
        {
          allFoundElements.Add(signature, metaData);
        }
      }

      // Visits every element of parsedMethod that implements IReferenceExpression. A reference
      // whose signature matches no cached entry is left out of the result.
      IEnumerable<IElement> references = SourceModelUtils.GetElementEnumerator(parsedMethod, new ElementTypeFilter(typeof(IReferenceExpression)));
      Dictionary<ReferenceExpressionBase, IMetaDataInfo> result = new Dictionary<ReferenceExpressionBase, IMetaDataInfo>();
      foreach (IElement element in references)
      {
        var reference = element as ReferenceExpressionBase;
        if (reference == null)
          continue;
        var sig = GetFullSignature(reference);
        if (!string.IsNullOrEmpty(sig))
        {
          if (allFoundElements.ContainsKey(sig))
            result.Add(reference, allFoundElements[sig]);
        }
      }
      return result;
    }

    /// <summary>
    /// First registration wins. A later call for the same expression does not overwrite the earlier
    /// type.
    /// </summary>
    void AddExpressionTypeInfo(Expression expression, ITypeInfo typeInfo)
    {
      if (_TypesCache.ContainsKey(expression))
        return;
      _TypesCache.Add(expression, typeInfo);
    }
    /// <summary>
    /// Returns null when no type was recorded for the expression.
    /// </summary>
    ITypeInfo GetExpressionTypeInfo(Expression expression)
    {
      if (!_TypesCache.ContainsKey(expression))
        return null;
      return _TypesCache[expression];
    }

    /// <summary>
    /// Builds the type reference through MetaDataHelper. That helper also fills refs with metadata
    /// for the elements it creates, and those entries are merged into the caches. The finished
    /// reference is then registered against typeInfo so its declaration lookup returns the type. A
    /// null type yields null.
    /// </summary>
    private TypeReferenceExpression GetTypeReference(ITypeInfo typeInfo)
    {
      if (typeInfo == null)
        return null;

      Dictionary<LanguageElement, IMetaDataInfo> refs = new Dictionary<LanguageElement, IMetaDataInfo>();
      TypeReferenceExpression typeRef = MetaDataHelper.GetTypeReference(typeInfo, _LanguageID, refs);
      AddDataFormCache(refs);

      _Cache.Add(typeRef, typeInfo);
      return typeRef;
    }

    string GetLocalVarName()
    {
      string result = STR_VarPrefix + _LocalVariablesIndex;
      _LocalVariablesIndex++;
      return result;
    }

    /// <summary>
    /// Each variable is both remembered in _Variables and emitted as a declaration statement into
    /// the result. Its type name is empty when no type reference could be built.
    /// </summary>
    Variable CreateVariable(string name, ITypeInfo type, bool pinned)
    {
      TypeReferenceExpression typeReference = GetTypeReference(type);
      AddExpressionTypeInfo(typeReference, type);
      string typeName = typeReference == null ? string.Empty : typeReference.Name;
      Variable variable = pinned ? new PinnedVariable(typeName, name) : new Variable(typeName, name);
      variable.SetMemberTypeReference(typeReference);
      _Variables.Add(variable);
      AddStatement(variable);
      return variable;
    }

    /// <summary>
    /// A null list does nothing. Signatures that are not local variables are skipped without
    /// consuming a generated name, so names follow the order of the local-variable signatures only.
    /// </summary>
    void CreateVariables(List<IMetaDataSignature> localVariables)
    {
      if (localVariables == null)
        return;
      foreach (IMetaDataSignature signature in localVariables)
      {
        ILocalVariable localVariableSignature = signature as ILocalVariable;
        if (localVariableSignature != null)
          CreateVariable(GetLocalVarName(), localVariableSignature.Type, localVariableSignature.Pinned);
      }
    }

    /// <summary>
    /// True when the string holds any of NUL, backslash, newline, carriage return, tab, or the
    /// Unicode line or paragraph separator. Such strings are rendered in verbatim form by
    /// GetPrimitiveExpressionName.
    /// </summary>
    bool IsEscapedString(string value)
    {
      if (string.IsNullOrEmpty(value))
        return false;
      foreach (char c in value)
      {
        switch (c)
        {
          case '\0':
          case '\\':
          case '\n':
          case '\r':
          case '\t':
          case '\u2028':
          case '\u2029':
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Non-string values use ToString. A string is quoted, and only its double quotes need escaping
    /// because strings with other special characters switch to verbatim form. In verbatim form
    /// quotes are doubled, and otherwise they are backslash-escaped. For example, a"b becomes
    /// "a\"b", while x"\ becomes @"x""\".
    /// </summary>
    private string GetPrimitiveExpressionName(object value)
    {
      string str = value as string;
      if (str == null)
        return value.ToString();
      var escaped = IsEscapedString(str);
      str = str.Replace("\"", escaped ? "\"\"" : "\\\"");
      return string.Format(escaped ? "@\"{0}\"" : "\"{0}\"", str);
    }
    PrimitiveExpression GetPrimitiveExpression(object value, PrimitiveType primitiveType)
    {
      // A null value gets an empty name but keeps its primitive type. PrimitiveValue holds the raw
      // value.
      return new PrimitiveExpression(value == null ? string.Empty : GetPrimitiveExpressionName(value)) { PrimitiveType = primitiveType, PrimitiveValue = value };
    }
    /// <summary>
    /// Maps each int32 constant-load opcode to its value and pushes it as an Int32 primitive. An
    /// instruction type not listed here pushes 0.
    /// </summary>
    void ProcessIntPrimitive(Instruction instruction)
    {
      int value = 0;
      switch (instruction.InstructionType)
      {
        case InstructionType.Ldc_I4:
          value = (int)instruction.Argument;
          break;
        case InstructionType.Ldc_I4_0:
          value = 0;
          break;
        case InstructionType.Ldc_I4_1:
          value = 1;
          break;
        case InstructionType.Ldc_I4_2:
          value = 2;
          break;
        case InstructionType.Ldc_I4_3:
          value = 3;
          break;
        case InstructionType.Ldc_I4_4:
          value = 4;
          break;
        case InstructionType.Ldc_I4_5:
          value = 5;
          break;
        case InstructionType.Ldc_I4_6:
          value = 6;
          break;
        case InstructionType.Ldc_I4_7:
          value = 7;
          break;
        case InstructionType.Ldc_I4_8:
          value = 8;
          break;
        case InstructionType.Ldc_I4_M1:
          value = -1;
          break;
        case InstructionType.Ldc_I4_S:
          // Convert is used because a boxed operand of another integral type cannot be unboxed
          // with an int cast.
          value = Convert.ToInt32(instruction.Argument);
          break;
      }
      PrimitiveExpression primitive = GetPrimitiveExpression(value, PrimitiveType.Int32) as PrimitiveExpression;
      _DataFlowStack.Push(primitive);
    }

    int GetLocalVariableIndex(Instruction instruction)
    {
      switch (instruction.InstructionType)
      {
        case InstructionType.Ldloc_0:
        case InstructionType.Stloc_0:
          return 0;
        case InstructionType.Ldloc_1:
        case InstructionType.Stloc_1:
          return 1;
        case InstructionType.Ldloc_2:
        case InstructionType.Stloc_2:
          return 2;
        case InstructionType.Ldloc_3:
        case InstructionType.Stloc_3:
          return 3;
        case InstructionType.Ldloc_S:
        case InstructionType.Stloc_S:
          // The index is the operand's unsigned byte, 0 to 255 (the argument is the local's
          // signature); -1 means the instruction is not a local load or store.
          return instruction.RawArgument[0];
        case InstructionType.Ldloc:
        case InstructionType.Stloc:
          // The long form reads the first two operand bytes as an unsigned 16-bit index, 0 to
          // 65535, in the machine's byte order.
          return BitConverter.ToUInt16(instruction.RawArgument, 0);
      }
      return -1;
    }

    /// <summary>
    /// An If node becomes an inner node with two branches. Any other element becomes a leaf. A null
    /// element yields null.
    /// </summary>
    ConditionTree BuildConditionTree(LanguageElement element, List<LanguageElement> elements, Dictionary<string, LanguageElement> cache)
    {
      if (element == null)
        return null;
      var @if = element as If;
      if (@if != null)
        return BuildConditionTree(@if, elements, cache);
      return new ConditionTree(element);
    }

    /// <summary>
    /// The If must hold a Goto as its first node, and that Goto's label must be in cache. The
    /// goto's target becomes the if-branch, and the element after the If in elements becomes the
    /// else-branch. Both branches are expanded recursively, and any failure returns null.
    /// </summary>
    ConditionTree BuildConditionTree(If ifElement, List<LanguageElement> elements, Dictionary<string, LanguageElement> cache)
    {
      if (ifElement == null)
        return null;
      var @goto = ifElement.Nodes[0] as Goto;
      if (@goto == null)
        return null;
      var label1Name = @goto.Label;

      if (!cache.ContainsKey(label1Name))
        return null;

      LanguageElement target1 = cache[label1Name];

      int falseBlockIndex = elements.IndexOf(ifElement) + 1;
      if (falseBlockIndex < 0 || falseBlockIndex >= elements.Count)
        return null;

      LanguageElement target2 = elements[falseBlockIndex];

      var result = new ConditionTree(ifElement);
      result.IfBranchTarget = BuildConditionTree(target1, elements, cache);
      result.ElseBranchTarget = BuildConditionTree(target2, elements, cache);
      return result;
    }

    /// <summary>
    /// Scans _Result backward from index to collect a chain of If-goto elements that jump to
    /// falseLabel or to labels met along the way. A met label is mapped to the latest collected
    /// element, so jumping there is treated as reaching that element. Plain assignments are set
    /// aside in skipped, but the scan stops at an assignment to a qualified or indexed target, or
    /// to a variable other than the chain's condition variable. It also stops at an exception-block
    /// label and at any other element.
    /// </summary>
    Expression GetCondition(int index, Goto trueGoto, Label falseLabel, List<LanguageElement> skipped)
    {
      List<string> branchLabels = new List<string>();
      branchLabels.Add(falseLabel.Name);

      Dictionary<string, LanguageElement> allLabels = new Dictionary<string, LanguageElement>();
      allLabels.Add(falseLabel.Name, falseLabel);

      List<LanguageElement> ifElements = new List<LanguageElement>();
      ifElements.Add(trueGoto);

      ElementReferenceExpression conditionVariableRef = null;
      int i;
      for (i = index; i >= 0; i--)
      {
        var lElement = _Result[i];
        if (lElement == null)
          continue;
        var assignment = lElement as Assignment;
        if (assignment != null)
        {
          Expression left = assignment.LeftSide;
          if (left is QualifiedElementReference || left is IndexerExpression || (conditionVariableRef != null && _Cache.GetDeclaration(conditionVariableRef) != _Cache.GetDeclaration(left)))
          {
            break;
          }
          skipped.Add(assignment);
          continue;
        }
        var trueLabel = lElement as Label;
        if (trueLabel != null && !string.IsNullOrEmpty(trueLabel.Name))
        {
          if (trueLabel is ExceptionBlockLabel)
            break;
          branchLabels.Add(trueLabel.Name);
          allLabels.Add(trueLabel.Name, ifElements[ifElements.Count - 1]);
          continue;
        }
        var ifElm = lElement as If;
        if (ifElm == null || ifElm.Nodes == null || ifElm.Nodes.Count != 1)
          break;

        Goto ifgoto = ifElm.Nodes[0] as Goto;
        if (ifgoto == null || !branchLabels.Contains(ifgoto.Label))
          break;

        conditionVariableRef = ifElm.Condition as ElementReferenceExpression;
        ifElements.Add(ifElm);
      }

      // Only trueGoto was collected, so no chain exists.
      if (ifElements.Count == 1)
        return null;

      // The scan collected elements newest first. Reversing them puts the chain in source order so
      // the tree is built from its first If. For example, "if (a) goto F; if (b) goto F;" becomes
      // [if a, if b, trueGoto], where if a branches to F or to if b, and if b branches to F or to
      // trueGoto.
      ifElements.Reverse();

      var firstIf = ifElements[0];
      var ifTarget = BuildConditionTree(firstIf, ifElements, allLabels);

      if (ifTarget == null)
        return null;

      int startIndex = _Result.IndexOf(firstIf);
      // Removes everything from the first chained If to the end of _Result, not just up to index.
      // The set-aside assignments are then re-added in the order they were collected, which is
      // last first.
      for (int index1 = _Result.Count - 1; index1 > startIndex - 1; index1--)
      {
        _Result.RemoveAt(index1);
      }

      _Result.AddRange(skipped);
      return ConditionTree.GetConditionSimplified(ifTarget, falseLabel, trueGoto, this);
    }

    /// <summary>
    /// Recovers the value assigned just before a branch label in three cases. If the assignment's
    /// target is trueExpression, its right side is returned. If the assignment's value is a nested
    /// assignment to trueExpression, a fresh assignment of the outer target is returned. If the
    /// assignment's value resolves to the same declaration as trueExpression, an assignment of
    /// trueExpression to the target is returned. Otherwise it returns null.
    /// </summary>
    Expression ExtractTrueExpressionFromAssignment(Expression trueExpression, int index)
    {
      var assign = _Result[index] as Assignment;
      if (assign == null)
        return null;
      if (assign.LeftSide.IsIdenticalTo(trueExpression))
        return SmartClone(assign.Expression) as Expression;

      var assignExpr = assign.Expression as AssignmentExpression;
      if (assignExpr != null)
      {
        if (!assignExpr.LeftSide.IsIdenticalTo(trueExpression))
          return null;
        return new AssignmentExpression() { LeftSide = SmartClone(assign.LeftSide) as Expression, RightSide = SmartClone(assignExpr.RightSide) as Expression };
      }

      var local1 = Cache.GetDeclaration(trueExpression);
      var local2 = Cache.GetDeclaration(assign.Expression);
      if (local1 == null || local2 == null || local1 != local2)
        return null;

      return new AssignmentExpression() { LeftSide = SmartClone(assign.LeftSide) as Expression, RightSide = SmartClone(trueExpression) as Expression };
    }

    /// <summary>
    /// Matches a tail of _Result that reads, from oldest to newest: an If on a variable whose goto
    /// targets label L, an InitializedUnusedVariable holding that same variable, an optional
    /// assignment supplying the alternative value, and then label L itself. When it matches, the
    /// elements from the If onward are removed, and the result is either an anonymous-method
    /// expression or varRef ?? trueExpression. Any mismatch returns null and leaves _Result
    /// untouched.
    /// </summary>
    Expression PopNullCoalescingExpression(Expression trueExpression)
    {
      int index = _Result.Count - 1;
      if (index < 1)
        return null;
      var label = _Result[index] as Label;
      if (label == null)
        return null;
      index--;

      Expression e = ExtractTrueExpressionFromAssignment(trueExpression, index);
      if (e != null)
      {
        trueExpression = e;
        index--;
      }

      var unusedVariable = _Result[index] as InitializedUnusedVariable;
      if (unusedVariable == null)
        return null;

      Expression expression = unusedVariable.Expression;
      // Steps back past the unused-variable element only when it carries an expression. With no
      // expression, the next check sees that same element, finds it is not an If, and fails.
      if (expression != null)
        index--;

      var ifElm = _Result[index] as If;
      if (ifElm == null)
        return null;

      Goto ifgoto = ifElm.Nodes[0] as Goto;
      if (ifgoto == null || ifgoto.Label != label.Name)
        return null;
      var varRef = ifElm.Condition as ElementReferenceExpression;
      if (varRef == null || !varRef.IsIdenticalTo(expression))
        return null;
      _Result.RemoveFrom(index);

      Expression exr = TryProcessAnonymousMethodInsteadNullCoalesingExpression(varRef, trueExpression);
      if (exr != null)
        return exr;
      return new NullCoalescingExpression(varRef, trueExpression);
    }

    /// <summary>
    /// Needs at least two pending conditional branches. The first loop walks back from the end over
    /// Ifs, Gotos, labels and expression elements until it has counted that many expressions,
    /// remembering every label it passes. The second loop continues backward and extends the start
    /// to each earlier If whose target is one of those labels, passing over further labels.
    /// </summary>
    Expression PopShortCircuitExpression(Expression expression, ITypeInfo type)
    {
      if (_CountOfConditionalBranchesInResult < 2)
        return null;
      List<Label> branchLabels = new List<Label>();
      int conditionsCount = _CountOfConditionalBranchesInResult;
      int i = _Result.Count;
      while (conditionsCount > 0)
      {
        if (--i < 0)
          break;

        var element = _Result[i];
        var lbl = element as Label;
        if (lbl != null)
          branchLabels.Add(lbl);

        var expr = element as Expression;
        if (expr != null)
          conditionsCount--;

        if (!(element is If) && !(element is Goto) && lbl == null && expr == null)
          break;
      }

      If startIf = null;
      while (--i >= 0)
      {
        var element = _Result[i];
        if (element.ElementType == LanguageElementType.Label)
        {
          branchLabels.Add(element as Label);
          continue;
        }

        var @if = element as If;
        if (@if == null)
          break;
        var label = IfOptimizer.GetIfTarget(@if, _Result) as Label;
        if (label == null || !branchLabels.Contains(label))
        {
          break;
        }

        startIf = @if;
      }

      if (startIf == null)
        return null;

      // Everything from the earliest matching If to the end is handed to the builder. The tail is
      // removed from _Result only when the builder succeeds.
      LanguageElementCollection removed = new LanguageElementCollection();
      int startIndex = _Result.IndexOf(startIf);
      for (int k = startIndex; k < _Result.Count; k++)
        removed.Add(_Result[k]);
      Expression shortCircuitExpression = OptimizeHelper.BuildShortCircuitExpression(removed, expression, this);
      if (shortCircuitExpression == null)
        return null;
      _CountOfConditionalBranchesInResult = conditionsCount;
      _Result.RemoveFrom(startIndex);
      // When the rewritten tail ended in a label, that label is put back so it stays in the
      // result.
      var lastLabel = removed[removed.Count - 1] as Label;
      if (lastLabel != null)
        _Result.Add(lastLabel);
      return shortCircuitExpression;
    }

    /// <summary>
    /// True when any cached reference to the given declaration lies inside trueExpression. A null
    /// declaration or a declaration with no recorded references gives false.
    /// </summary>
    bool CheckTrueExpressionRefs(Expression trueExpression, object leftSideDeclaration)
    {
      if (leftSideDeclaration == null)
        return false;
      ExpressionList refs = _Cache.GetReferences(leftSideDeclaration);
      if (refs == null)
        return false;
      foreach (Expression expression in refs)
      {
        if (expression != null && expression.IsParentedBy(trueExpression))
          return true;
      }
      return false;
    }
  }
}
