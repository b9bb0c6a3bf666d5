/*
 * Part of a processor that turns a method's instruction list into a tree of language elements,
 * then tidies that tree. ProcessInstructions resets the per-method state, creates variables, runs
 * control-flow processing and turns each exception-handler record into start and end
 * ExceptionBlockInfo markers before it visits the instructions one by one. The markers are stored
 * per instruction in _ExceptionBlocks, and each list is kept sorted by Nesting. The other helpers
 * remove unused variables and labels, apply normalization rules and rewrite the deferred leave
 * jumps that ScanForLeaves gathers. The leave handlers share a LeaveCleanupArgs built from
 * _DeferredLeaves and _DeferredLeaveTargets at the same index, so those two lists must stay
 * parallel.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
using DevExpress.ZenmeRix.MetaData.Signatures;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Decompiler {
  public partial class InstructionProcessor {
    /// <summary>
    /// Comparison used to sort the markers attached to one instruction. Two markers with the same
    /// range are equal. End markers sort before start markers, so blocks that finish at an
    /// instruction close before blocks that begin there.
    /// </summary>
    private int Nesting(ExceptionBlockInfo info1, ExceptionBlockInfo info2) {
      if(info1.BlockStart == info2.BlockStart && info1.BlockEnd == info2.BlockEnd)
        return 0;

      var info1IsEndExceptionBlock = IsEndExceptionBlock(info1);
      var info2IsEndExceptionBlock = IsEndExceptionBlock(info2);

      // Two end markers: if IsNestedBy(info1, info2) holds, info1 comes first, so the inner block
      // closes before the outer one.
      if(info1IsEndExceptionBlock && info2IsEndExceptionBlock) {
        if(IsNestedBy(info1, info2))
          return -1;
        else
          return 1;
      } else if(!(info1IsEndExceptionBlock | info2IsEndExceptionBlock)) {
        // Two start markers: the order is reversed, so when IsNestedBy(info1, info2) holds info1
        // comes after info2 and the outer block opens first.
        if(IsNestedBy(info1, info2))
          return 1;
        else
          return -1;
      } else if(info1IsEndExceptionBlock && !info2IsEndExceptionBlock)
        return -1;
      else if(!info1IsEndExceptionBlock && info2IsEndExceptionBlock)
        return 1;
      else
        return 0;
    }

    /// <summary>
    /// Creates the instruction's list on first use and sorts it again after every add, so the list
    /// is always in nesting order.
    /// </summary>
    private void AddExceptionBlockInfo(Instruction instruction, ExceptionBlockInfo info) {
      ExceptionBlockInfoList exceptionBlockInfoList = null;
      if (!_ExceptionBlocks.ContainsKey(instruction))
      {
        exceptionBlockInfoList = new ExceptionBlockInfoList();
        _ExceptionBlocks.Add(instruction, exceptionBlockInfoList);
      }
      else
      {
        exceptionBlockInfoList = _ExceptionBlocks[instruction];
      }
      exceptionBlockInfoList.Add(info);
      exceptionBlockInfoList.Sort(Nesting);
    }
    /// <summary>
    /// Only catch handlers get an exception variable. Other block types leave LocalVariableIndex
    /// untouched.
    /// </summary>
    private void SetExceptionVariableProperties(ExceptionBlockInfo info, Instruction instruction, string exceptionClassName) {
      if(info.Type != ExceptionBlockType.Catch)
        return;
     
      int indexVar = GetLocalVariableIndex(instruction);
      // A negative index means the handler's first instruction does not name a local. A new
      // variable is then created, typed by the handler's class name, or by System.Exception when
      // that name is null or empty, and it is taken as the last entry of Variables.
      if(indexVar < 0) {
        if(string.IsNullOrEmpty(exceptionClassName))
          exceptionClassName = "System.Exception";
        CreateVariable(GetLocalVarName(), GetCoreType(exceptionClassName), false);
        indexVar = Variables.Count - 1;
      }
      info.LocalVariableIndex = indexVar;
    }
    /// <summary>
    /// The end marker goes on the instruction at blockStart + blockLength, which is the first
    /// instruction after the block. For example, offset 0x10 with length 0x20 puts the end marker
    /// at 0x30. If either offset has no instruction, nothing is recorded for this block.
    /// </summary>
    private void SetExceptionBlockLabel(List<Instruction> instructions, uint blockStart, uint blockLength, ExceptionBlockType blockType, string exceptionClassName) {
      var startInstruction = GetNodeByOffset(blockStart, instructions);
      var endInstruction = GetNodeByOffset(blockStart + blockLength, instructions);
      if(startInstruction == null || endInstruction == null)
        return;

      var info = new ExceptionBlockInfo(blockType) { BlockStart = blockStart, BlockLength = blockLength };
      SetExceptionVariableProperties(info, startInstruction, exceptionClassName);

      var endBlockType = ExceptionBlockType.EndBlock;
      // A try region closes with EndTry, and every handler region closes with EndBlock.
      if(blockType == ExceptionBlockType.Try)
        endBlockType = ExceptionBlockType.EndTry;

      var endInfo = new ExceptionBlockInfo(endBlockType) { BlockStart = blockStart, BlockLength = blockLength };
      // Several handler records can share one protected region. When the start instruction already
      // carries a Try entry and the end instruction already carries an EndTry entry, no second
      // pair is added.
      if (blockType == ExceptionBlockType.Try && _ExceptionBlocks.ContainsKey(startInstruction) &&
          _ExceptionBlocks.ContainsKey(endInstruction))
      {
        bool addTry = false;
        bool addEndTry = false;
        var listStart = _ExceptionBlocks[startInstruction];
        var listEnd = _ExceptionBlocks[endInstruction];
        foreach (var blockInfo in listStart)
        {
          if (blockInfo.Type == ExceptionBlockType.Try)
          {
            addTry = true;
            break;
          }
        }
        foreach (var blockInfo in listEnd)
        {
          if (blockInfo.Type == ExceptionBlockType.EndTry)
          {
            addEndTry = true;
            break;
          }
        }
        if (addTry && addEndTry)
          return;
      }
      AddExceptionBlockInfo(startInstruction, info);
      AddExceptionBlockInfo(endInstruction, endInfo);
    }
    /// <summary>
    /// Each handler record yields two labelled regions. The try region gets no class name, and the
    /// handler region gets the block type mapped from the handler kind, along with its class name.
    /// </summary>
    private void CreateExceptionBlock(List<Instruction> instructions, ExceptionHandlerData handler) {
      uint tryOffset = Convert.ToUInt32(handler.TryOffset);
      uint tryLength = Convert.ToUInt32(handler.TryLength);
      uint handlerOffset = Convert.ToUInt32(handler.HandlerOffset);
      uint handlerLength = Convert.ToUInt32(handler.HandlerLength);

      SetExceptionBlockLabel(instructions, tryOffset, tryLength, ExceptionBlockType.Try, null);
      SetExceptionBlockLabel(instructions, handlerOffset, handlerLength, ToExceptionBlock(handler.Type), handler.ClassName);
    }
    private void CreateExceptionBlocks(List<Instruction> instructions, List<ExceptionHandlerData> handlers) {
      if(handlers == null)
        return;
      // A null handler list means the method has no exception blocks.
      foreach(ExceptionHandlerData handler in handlers) CreateExceptionBlock(instructions, handler);
    }

    private void ClearCache() {
      _Cache.Clear();
    }

    /// <summary>
    /// The instance is reused from one method to the next, so all per-method collections and
    /// counters are reset first. CreateExceptionBlocks has to run before the loop so that each
    /// instruction's markers already exist when ProcessInstruction visits it.
    /// </summary>
    public LanguageElementCollection ProcessInstructions(IMethodInfo methodInfo, ParserLanguageID languageID) {
      _CountOfConditionalBranchesInResult = 0;
      _LocalVariablesIndex = 0;
      _Instructions = methodInfo.Instructions;
      var blockInfos = methodInfo.LocalVariables;
      _MethodInfo = methodInfo;
      _LanguageID = languageID;
      _Variables.Clear();
      _DataFlowStack.Clear();
      _ExceptionBlocks.Clear();
      _Result.Clear();
      _LabelsIndex = 0;
      _InstructionLabels.Clear();
      _BranchLabels.Clear();
      _TypesCache.Clear();
      _UnhandledInstructions.Clear();
      // When the method info is not a scope item, _Scope keeps the value it had before.
      if (methodInfo is IMetaDataScopeItem)
      {
        _Scope = ((IMetaDataScopeItem)(methodInfo)).Scope;
      }
      CreateVariables(blockInfos);
      ProcessControlFlow(_Instructions);
      CreateExceptionBlocks(_Instructions, methodInfo.Handlers);
      for(int i = 0; i < _Instructions.Count; i++) {
        ProcessInstruction(_Instructions[i]);
      }
      // The final label is named "EndOfMethod". CorrectTarget and TryCreateElseStatement look for
      // this exact name.
      AddLabel(new LabelInfo("EndOfMethod", false));
      return _Result;
    }
    public List<Variable> Variables { get { return _Variables; } }

    
    public List<Instruction> UnhandledInstructions { get { return _UnhandledInstructions; } }

    /// <summary>
    /// Searches Nodes and DetailNodes recursively. A variable counts as used as soon as any
    /// ElementReferenceExpression with the same name appears. Matching is by name only, and an
    /// empty node list means the variable is unused.
    /// </summary>
    private bool IsUnusedVariable(Variable variable, NodeList nodes) {
      for (int i = 0; i < nodes.Count; i++)
      {
        var element = nodes[i] as LanguageElement;
        if (element != null)
        {
          if (element is ElementReferenceExpression && element.Name == variable.Name)
            return false;
          if(!IsUnusedVariable(variable, element.Nodes) ||
            !IsUnusedVariable(variable, element.DetailNodes))
            return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Variables of type InitializedUnusedVariable are always kept. Any other variable that has no
    /// reference is removed from the whole tree, starting at the top level with no root element.
    /// </summary>
    private LanguageElementCollection RemoveUnusedVariables(LanguageElementCollection result) {
      for(int i = 0; i < _Variables.Count; i++) {
        Variable var = _Variables[i];
        if (var is InitializedUnusedVariable)
          continue;
        
        if (IsUnusedVariable(var, result))
          RemoveUnusedVariable(var.Name, result, null);
      }
      return result;
    }
    /// <summary>
    /// Only an initialized variable whose initializer is a boolean primitive literal counts as
    /// removable. A null argument or any other initializer returns false.
    /// </summary>
    private bool CanRemoveInitializedVariable(InitializedVariable variable) {
      if(variable == null)
        return false;
      PrimitiveExpression initExpression = variable.Expression as PrimitiveExpression;
      return initExpression != null && initExpression.PrimitiveType == PrimitiveType.Boolean;
    }
    /// <summary>
    /// Recurses into children before testing the node itself, so removals inside nested blocks
    /// happen first. The loop runs backward so a removal does not shift elements still to be
    /// visited.
    /// </summary>
    private void RemoveUnusedVariable(string varName, NodeList nodes, LanguageElement root) {
      for (int i = nodes.Count - 1; i >= 0; i--) {
        var element = nodes[i] as LanguageElement;
        if(element.NodeCount > 0)
          RemoveUnusedVariable(varName, element.Nodes, element);
        // A match is either a plain local declaration or a removable boolean-initialized variable,
        // and in both cases it must have the same name.
        if(element.ElementType == LanguageElementType.LocalVariableDeclaration ||
          CanRemoveInitializedVariable(element as InitializedVariable))
        {
          if(element.Name == varName)
          {
            // When there is a parent element, the node is removed through that parent. At the top
            // level it is removed straight from the list.
            if(root != null)
              root.RemoveNode(element);
            else
              nodes.Remove(element);
          }
        }
      }
    }

    /// <summary>
    /// Builds the fixed list of rules for the normalizer and hands them over in this order. The
    /// last rule wraps InternalRules.GetRules for the same normalizer.
    /// </summary>
    IEnumerable<INormalizationRule> GetNormalizationRules(SourceTreeNormalizer normalizer) {
      var result = new List<INormalizationRule>()
      {
        new MoveDeclarationNearReferenceNormalizationRule(),
        new MoveInitizationToDeclarationNormalizationRule(),
        new InlineTempsNormalizationRule(true, true,  true),
        new CleanVariablesNormalizationRule(),
        new InlineDetailsDeclarationNormalizationRule(InternalRules.GetRules(normalizer))
      };
      return result;
    }
    /// <summary>
    /// Does nothing when normalization is turned off. Otherwise the nodes are placed in a temporary
    /// Method, because the normalizer translates a whole method, and the translated method's
    /// children are copied into a new collection.
    /// </summary>
    LanguageElementCollection ApplyNormalization(LanguageElementCollection nodes) {
      if(!EnableNormalization)
        return nodes;
      SourceTreeNormalizer normalizer = new DecompilerSourceTreeNormalizer(this);
      normalizer.SetRules(GetNormalizationRules(normalizer));

      Method method = new Method();
      method.AddNodes(nodes);
      method = normalizer.Translate(method) as Method;
      LanguageElementCollection result = new LanguageElementCollection();
      foreach (LanguageElement element in method.Nodes) 
        result.Add(element);
      return result;
    }

    /// <summary>
    /// Returns a new collection without the labels and gotos whose name is not in gotoLabels. Nodes
    /// that are not language elements are dropped too. Children are rebuilt recursively, through
    /// Nodes only, and an element's children are replaced only when the count changed.
    /// </summary>
    private LanguageElementCollection RemoveUnusedLabels(NodeList nodes, List<string> gotoLabels) {
      LanguageElementCollection result = new LanguageElementCollection();
      for (int i = 0; i < nodes.Count; i++) {
        var element = nodes[i] as LanguageElement;
        if (element == null)
          continue;
        var label = nodes[i] as Label;
        if (label != null && !gotoLabels.Contains(label.Name))
          continue;
        var _goto = nodes[i] as Goto;
        if (_goto != null && !gotoLabels.Contains(_goto.Label))
          continue;
        LanguageElementCollection childNodes = RemoveUnusedLabels(element.Nodes, gotoLabels);
        if(childNodes != null && childNodes.Count != element.Nodes.Count) {
          element.RemoveAllNodes();
          element.AddNodes(childNodes);
        }
        result.Add(element);
      }
      return result;
    }
    /// <summary>
    /// Collects the label name of each goto whose target OptimizeHelper.GetGotoTarget can resolve
    /// within allNodes, skipping null or empty names. Gotos are not searched further, while other
    /// elements are searched through both Nodes and DetailNodes.
    /// </summary>
    private List<string> CollectGotoTargets(NodeList nodes, LanguageElementCollection allNodes) {
      List<string> result = new List<string>();
      for (int i = 0; i < nodes.Count; i++)
      {
        var element = nodes[i] as LanguageElement;
        if (element == null)
          continue;
        var _goto = nodes[i] as Goto;
        if(_goto != null) {
          if (OptimizeHelper.GetGotoTarget(_goto, allNodes) != null)
          {
            string gotoLabel = _goto.Label;
            if (!string.IsNullOrEmpty(gotoLabel) && !result.Contains(gotoLabel))
              result.Add(gotoLabel);
          }
          continue;
        }
        List<string> res = CollectGotoTargets(element.Nodes, allNodes);
        // Results from nested levels are appended without the duplicate check that this level
        // uses.
        if (res != null && res.Count > 0)
          result.AddRange(res);
        res = CollectGotoTargets(element.DetailNodes, allNodes);
        if (res != null && res.Count > 0)
          result.AddRange(res);
      }
      return result;
    }
    /// <summary>
    /// Puts the nodes in a temporary Method so that they share one container. The deferred-leave
    /// lists are cleared, filled by ScanForLeaves and then consumed by DefferedLeaveProcessing, and
    /// the rewritten nodes are read back out.
    /// </summary>
    private LanguageElementCollection LeavesCleanup(LanguageElementCollection nodes) {
      Method fictiveMethod = new Method();
      fictiveMethod.AddNodes(nodes);
      _DeferredLeaves.Clear();
      _DeferredLeaveTargets.Clear();

      ScanForLeaves(null, fictiveMethod.Nodes);

      DefferedLeaveProcessing(fictiveMethod);

      nodes = OptimizeHelper.GetNodes(fictiveMethod);
      return nodes;
    }
    /// <summary>
    /// Follows a chain of deferred leaves. While the element after the current target is a deferred
    /// leave, the search moves on to that leave's target. The outputs are non-null only when the
    /// chain ends at a Return or at the EndOfMethod label. For example, if L1 is followed by a
    /// leave to L2, and L2 is followed by a return, the result is L2 with its parent's nodes. On
    /// the first step the outputs are still null.
    /// </summary>
    private void CorrectTarget(int targetIndex, NodeList targetParentNodes, NodeList allNodes, out Label newTarget, out NodeList newTargetParentNodes) {
      newTarget = null;
      newTargetParentNodes = null;
      while(true) {
        LanguageElement nextAfterTarget = targetIndex + 1 < targetParentNodes.Count ? targetParentNodes[targetIndex + 1] as LanguageElement : null;
        if(nextAfterTarget is Label && nextAfterTarget.Name == "EndOfMethod")
          return;
        if(nextAfterTarget is Return)
          return;
        if(!(nextAfterTarget is ILeaveFlowBreak))
          break;
        ILeaveFlowBreak lfb = (ILeaveFlowBreak)nextAfterTarget;
        int index = _DeferredLeaves.IndexOf(lfb);
        if(index < 0)
          break;
        newTarget = _DeferredLeaveTargets[index] as Label;
        LanguageElement correctedParentTarget = newTarget.Parent;
        // A target whose parent is null lives in the top-level node list.
        NodeList right = correctedParentTarget != null ? correctedParentTarget.Nodes : allNodes;
        targetParentNodes = right;
        newTargetParentNodes = right;
        targetIndex = targetParentNodes.IndexOf(newTarget);
      }
      // Breaking out of the loop, at an element that is not a deferred leave, throws away any
      // target found along the chain.
      newTargetParentNodes = null;
      newTarget = null;
    }
    /// <summary>
    /// Works out every position once for the deferred leave at defferedIndex. A null parent maps to
    /// the top-level nodes, and ElementAfterTarget is null when the target is the last node in its
    /// list.
    /// </summary>
    private LeaveCleanupArgs GetLeaveCleanupArgs(int defferedIndex, Method fictiveMethod) {
      LeaveCleanupArgs args = new LeaveCleanupArgs();
      args.FictiveMethod = fictiveMethod;
      args.AllNodes = fictiveMethod.Nodes;
      args.LeaveGoto = _DeferredLeaves[defferedIndex];
      args.LeaveTarget = _DeferredLeaveTargets[defferedIndex] as Label;
      args.LeaveParent = ((LanguageElement)args.LeaveGoto).Parent;
      args.TargetParent = args.LeaveTarget.Parent;
      args.TargetParentNodes = args.TargetParent != null ? args.TargetParent.Nodes : args.AllNodes;
      args.LeaveParentNodes = args.LeaveParent != null ? args.LeaveParent.Nodes : args.AllNodes;
      args.LeaveIndex = args.LeaveParentNodes.IndexOf(args.LeaveGoto);
      args.TargetIndex = args.TargetParentNodes.IndexOf(args.LeaveTarget);
      args.ElementAfterTarget = args.TargetIndex + 1 < args.TargetParentNodes.Count ? args.TargetParentNodes[args.TargetIndex + 1] as LanguageElement : null;
      return args;
    }
    /// <summary>
    /// Only acts when the target is directly followed by a return that has a value. A
    /// correctedAssignment is an assignment just before the leave whose left side has the same
    /// cached declaration as the returned expression. For example, with "x = 5; leave L" and "L:
    /// return x", the copied return can become "return 5" and the assignment is dropped.
    /// </summary>
    private bool ProcessTargetToReturn(LeaveCleanupArgs args, out bool canRemove, out LanguageElement lastElement, out bool shouldReturn) {
      shouldReturn = false;
      canRemove = false;
      lastElement = null;
      Return returnStatement = args.ElementAfterTarget != null ? (args.ElementAfterTarget as Return) : null;
      if(returnStatement != null && returnStatement.Expression != null) {
        object rightContextObject = _Cache.GetDeclaration(returnStatement.Expression);
        var prevToLeave = args.LeaveIndex - 1 >= 0 && args.LeaveIndex - 1 < args.LeaveParentNodes.Count ?
          args.LeaveParentNodes[args.LeaveIndex - 1] as LanguageElement : null;
        Assignment leftAssignment = prevToLeave as Assignment;
        bool correctedAssignment = leftAssignment != null && _Cache.GetDeclaration(leftAssignment.LeftSide) == rightContextObject;
        // The target's nodes are copied in place of the leave when the assignment matches, or when
        // the leave and the target are not separated only by handling statements. Otherwise the
        // leave is simply removed.
        if(correctedAssignment || !IsSeparatedOnlyByHandlingStatements(args.LeaveGoto, args.LeaveTarget, args.AllNodes)) {
          lastElement = ReplaceLeaveByNodes(args.LeaveGoto,
            args.LeaveParentNodes, args.LeaveTarget, args.TargetParentNodes);
          canRemove = CanRemoveReturn(returnStatement, args.AllNodes);
          if(correctedAssignment) {
            // The node now at the leave's old index takes the assignment's value only if it is a
            // Return.
            Return leaveReturn = args.LeaveParentNodes[args.LeaveIndex] as Return;
            if(leaveReturn != null) {
              leaveReturn.Expression = leftAssignment.Expression;
              SafeRemoveNode(args.LeaveParent, leftAssignment, args.LeaveParentNodes);
            }
          }
        } else {
          SafeRemoveNode(args.LeaveParent, args.LeaveGoto, args.LeaveParentNodes);
          canRemove = false;
        }
        shouldReturn = true;
        return true;
      }
      return false;
    }
    private bool ProcessTargetToLeaveFlowBreak(LeaveCleanupArgs args, out bool canRemove, out LanguageElement lastElement, out bool shouldReturn) {
      shouldReturn = false;
      canRemove = false;
      lastElement = null;
      // When the target is followed by another leave, CorrectTarget resolves the final label.
      // Nodes are copied in only when that label exists and the leave is not separated from it
      // only by handling statements.
      if(args.ElementAfterTarget is ILeaveFlowBreak) {
        Label newTarget;
        NodeList newTargetParentNodes;
        CorrectTarget(args.TargetIndex, args.TargetParentNodes, args.AllNodes, out newTarget, out newTargetParentNodes);
        if(newTarget != null && newTargetParentNodes != null && !IsSeparatedOnlyByHandlingStatements(args.LeaveGoto, newTarget, args.AllNodes)) {
          lastElement = ReplaceLeaveByNodes(args.LeaveGoto,
            args.LeaveParentNodes, newTarget, newTargetParentNodes);
          canRemove = CanRemoveDraggedNodes(newTarget, lastElement);
          shouldReturn = true;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Walks up the ancestors of the if. The result is true when any ancestor's next sibling is the
    /// label that the goto names, and false as soon as a parent is not a language element.
    /// </summary>
    private bool TargetPlacedAfterUpperParent(If parentIf, LeaveGoto gotoStatement) {
      if (parentIf == null || gotoStatement == null)
        return false;
      foreach(IElement parent in SourceModelUtils.GetParents(parentIf)) {
        LanguageElement parentNode = parent as LanguageElement;
        if(parentNode == null)
          return false;
        Label label = parentNode.NextSibling as Label;
        if(label != null && label.Name == gotoStatement.Label)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Rewrites "if (...) { ... leave L; } A; B; L:" so that A and B move into an else branch.
    /// Either the if must sit in the target's container, or the label must follow one of its
    /// ancestors, in which case the else runs to the end of the container.
    /// </summary>
    private bool TryCreateElseStatement(LeaveCleanupArgs args) {
      var leaveGoto = args.LeaveGoto as LeaveGoto;
      if(leaveGoto == null)
        return false;
      bool parentElseIf = false;
      var parentIf = leaveGoto.GetParent(LanguageElementType.If) as If;
      if (parentIf == null || parentIf.Parent != args.TargetParent)
      {
        parentElseIf = TargetPlacedAfterUpperParent(parentIf, leaveGoto);
        if (!parentElseIf)
          return false;
      }
      LanguageElement parentContainer = parentIf.Parent;
      // The index just after the if is where the else branch begins.
      int ifIndex = parentContainer.Nodes.IndexOf(parentIf) + 1;
      int targetInd = parentElseIf ? parentContainer.NodeCount : parentContainer.Nodes.IndexOf(args.LeaveTarget);
      // Equal indices mean nothing lies between the if and the target.
      if (ifIndex < 0 || targetInd < 0 || ifIndex == targetInd)
        return false;
      // Gives up when the target is followed directly by the EndOfMethod label.
      if (targetInd + 1 < parentContainer.NodeCount && 
        ((parentContainer.Nodes[targetInd + 1] as LanguageElement).Name == "EndOfMethod"))
        return false;
      LanguageElementCollection elseStatements = new LanguageElementCollection();
      for (int i = ifIndex; i < targetInd; i++) 
        elseStatements.Add(parentContainer.Nodes[i]);
      if (OptimizeHelper.OnlyLabelsInTheBranch(elseStatements))
        return false;
      // When the next statement is already an Else, only the leave is removed. Otherwise the
      // statements are moved into a new Else, and a copy of the target label is placed right after
      // it.
      if (elseStatements[0].ElementType != LanguageElementType.Else)
      {
        Else elseElement = new Else();
        parentContainer.RemoveNodes(elseStatements);
        parentContainer.InsertNode(ifIndex, elseElement);
        parentContainer.InsertNode(ifIndex+1, args.LeaveTarget.Clone() as Label);
        elseElement.AddNodes(elseStatements);
      }
      SafeRemoveNode(args.LeaveParent, args.LeaveGoto, args.LeaveParentNodes);
      return true;
    }

    /// <summary>
    /// Handles a leave that is the last statement of a try, catch or finally. It returns true only
    /// when it copies the target's nodes into the leave's place. When the leave is removed or
    /// turned into an else, it returns false but still sets shouldReturn.
    /// </summary>
    private bool ProcessEndingLeaveFlowBreak(LeaveCleanupArgs args, out bool canRemove, out LanguageElement lastElement, out bool shouldReturn) {
      shouldReturn = false;
      canRemove = false;
      lastElement = null;
      if (args.LeaveIndex == args.LeaveParentNodes.Count - 1 && args.LeaveParent != null)
      {
        if (args.LeaveParent.ElementType == LanguageElementType.Try || args.LeaveParent.ElementType == LanguageElementType.Catch
          || args.LeaveParent.ElementType == LanguageElementType.Finally) {
          if (!IsSeparatedOnlyByHandlingStatements(args.LeaveGoto, args.LeaveTarget, args.AllNodes))
          {
            if (TryCreateElseStatement(args))
            {
              canRemove = false;
              shouldReturn = true;
              return false;
            }
            int newTargetIndex = args.TargetIndex;
            LanguageElement nextAfterNewTarget = newTargetIndex + 1 < args.TargetParentNodes.Count
              ? args.TargetParentNodes[newTargetIndex + 1] as LanguageElement
              : null;
            // If the element after the target is one of the constructs enclosing the leave's
            // parent, the label sits directly before that construct. The leave is then removed and
            // nothing is copied in.
            if(nextAfterNewTarget != null &&
              GetParents(args.LeaveParent).Contains(nextAfterNewTarget)) {
              SafeRemoveNode(args.LeaveParent, args.LeaveGoto, args.LeaveParentNodes);
              canRemove = false;
              shouldReturn = true;
              return false;
            }
            lastElement = ReplaceLeaveByNodes(args.LeaveGoto,
              args.LeaveParentNodes, args.LeaveTarget, args.TargetParentNodes);
            canRemove = CanRemoveDraggedNodes(args.LeaveTarget, lastElement);
            shouldReturn = true;
            return true;
          }
          // When only handling statements lie between the leave and its target, the leave is
          // removed without copying anything.
          canRemove = CanRemoveDraggedNodes(args.LeaveTarget, null);
          SafeRemoveNode(args.LeaveParent, args.LeaveGoto, args.LeaveParentNodes);
          shouldReturn = true;
          return false;
        }
      }
      return false;
    }
    /// <summary>
    /// Applies to any leave that is not a LeaveContinue and has a parent. It uses the same
    /// enclosing-construct check as ProcessEndingLeaveFlowBreak, and otherwise copies the target's
    /// nodes in place of the leave.
    /// </summary>
    private bool ProcessLeaveContinue(LeaveCleanupArgs args, out bool canRemove, out LanguageElement lastElement, out bool shouldReturn) {
      shouldReturn = false;
      canRemove = false;
      lastElement = null;
      if (!(args.LeaveGoto is LeaveContinue) && args.LeaveParent != null)
      {
        int newTargetIndex = args.TargetIndex;
        LanguageElement nextAfterNewTarget = newTargetIndex + 1 < args.TargetParentNodes.Count
          ? args.TargetParentNodes[newTargetIndex + 1] as LanguageElement
          : null;
        if (nextAfterNewTarget != null &&
          GetParents(args.LeaveParent).Contains(nextAfterNewTarget)) {
          SafeRemoveNode(args.LeaveParent, args.LeaveGoto, args.LeaveParentNodes);
          canRemove = false;
          shouldReturn = true;
          return false;
        }
        lastElement = ReplaceLeaveByNodes(args.LeaveGoto, args.LeaveParentNodes, args.LeaveTarget, args.TargetParentNodes);
        canRemove = CanRemoveDraggedNodes(args.LeaveTarget, lastElement);
        shouldReturn = true;
        return true;
      }
      return false;
    }
  }
}
