/*
 * Rewrites the text of a method header after its parameters have been reordered, including moving
 * a value between the parameter list and the return type. The Basic and C-style paths both pair
 * each declaration's ID with its new index. The ID is its original slot: 0 is the first, and -1 is
 * the former return value. Each path edits the shared CodeRange text slot by slot and records
 * every declaration's new start through SetParamStartPos.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ReorderParams
{
  public class MethodHeaderChanger
  {
    private MethodDeclaration _MethodDeclaration;

    public MethodHeaderChanger(MethodDeclaration methodDeclaration)
    {
      _MethodDeclaration = methodDeclaration;
    }
    /// <summary>
    /// True when the declaration held the return value before the reorder, which the code marks
    /// with an ID of -1 or lower; null gives false.
    /// </summary>
    private bool ParameterWasReturn(ParamDeclaration declaration)
    {
      return declaration != null && declaration.ID <= -1;
    }
    #region Code Range Changing
    #region CardinalChanges
    /// <summary>
    /// Only for Basic when a keyword range exists: clears the keyword and pastes the function start
    /// tag at its start.
    /// </summary>
    private void ChangeTagsToFunction()
    {
      if (ActiveLanguage == "Basic" && _MethodDeclaration.KeyWordRange != SourceRange.Empty)
      {
        string replacement = RefactorUtils.GenerateFunctionStartTag(_MethodDeclaration.CodeEditor.ActiveLanguage);
        CodeRange.SetText(_MethodDeclaration.KeyWordRange, String.Empty);
        CodeRange.PasteText(replacement, _MethodDeclaration.KeyWordRange.Start);
      }
    }
    private void ChangeTagsToProcedure()
    {
      if (ActiveLanguage == "Basic" && _MethodDeclaration.KeyWordRange != SourceRange.Empty)
      {
        string replacement = RefactorUtils.GenerateProcedureStartTag(_MethodDeclaration.CodeEditor.ActiveLanguage);
        CodeRange.SetText(_MethodDeclaration.KeyWordRange, String.Empty);
        CodeRange.PasteText(replacement, _MethodDeclaration.KeyWordRange.Start);
      }
    }
    #endregion

    #region InnerMethods
    /// <summary>
    /// Clears the slot oldParameter occupied, pastes newParameter's text there and points
    /// newParameter at that start, so the slot now holds the declaration that moved into it.
    /// </summary>
    private void ChangeInnerParameterExpansion(ParamDeclaration oldParameter, ParamDeclaration newParameter)
    {
      CodeRange.SetText(oldParameter.SavedTextRange, String.Empty);
      CodeRange.PasteText(newParameter.Text, oldParameter.SavedTextRange.Start);
      newParameter.SetParamStartPos(oldParameter.SavedTextRange.Start);
    }
    private void AddNewInnerParameterExpansion(ParamDeclaration newDeclaration)
    {
      ParamDeclaration firstDeclaration = ParamDeclarations[ParamDeclarations.Find(0)];
      // Insertion point is one of: before the declaration with ID 0; before the close paren of an
      // extension method, after its extension parameter; after the open paren; or after the name
      // when there are no parentheses.
      SourcePoint pastePoint = _MethodDeclaration.NameRange.End;
      if (firstDeclaration != null)
        pastePoint = firstDeclaration.SavedTextRange.Start;
      else if (MethodHasParenTags)
        if (_MethodDeclaration.IsExtensionMethod)
          pastePoint = _MethodDeclaration.CloseParenRange.Start;
        else
          pastePoint = _MethodDeclaration.OpenParenRange.End;

      int index = CodeRange.ToIndex(pastePoint);
      string declarationText = newDeclaration.Text;
      // A trailing comma separates the new text from a following declaration, params array or
      // optional parameter, so void M(int a) becomes void M(int x, int a). In an extension method
      // with no other declaration, a leading comma separates it from the extension parameter
      // instead.
      if (firstDeclaration != null || MethodHasParamArray || MethodHasOptionalParam)
        declarationText += ", ";
      else if (firstDeclaration == null && _MethodDeclaration.IsExtensionMethod)
        declarationText = ", " + declarationText;
      // With no parentheses they are created around the new text, so void M becomes void M(int x).
      if (_MethodDeclaration.OpenParenRange.IsEmpty)
        declarationText = String.Format("{0}{1}{2}", "(", declarationText, ")");
      CodeRange.PasteText(declarationText, index);
      newDeclaration.SetParamStartPos(CodeRange.ToSourcePoint(index));
    }
    /// <summary>
    /// Deletes the declaration with ID 0 with its separator; returns without edits when there is
    /// none.
    /// </summary>
    private void RemoveFirstInnerDeclarationFromExpansion()
    {
      ParamDeclaration firstParameter = ParamDeclarations[ParamDeclarations.Find(0)];
      ParamDeclaration nextToFirstParameter = ParamDeclarations[ParamDeclarations.Find(1)];
      if (firstParameter == null)
        return;

      SourcePoint notUsedBorder = _MethodDeclaration.NotUsedParamsRange.Start;
      SourcePoint deleteRangeStart = firstParameter.SavedTextRange.Start;
      SourcePoint deleteRangeEnd = firstParameter.SavedTextRange.End;
      // The range runs to the next declaration's start so its comma goes too: (int a, int b)
      // becomes (int b). Without a next one it ends at the unused-parameter border when that is
      // set.
      if (nextToFirstParameter != null)
        deleteRangeEnd = nextToFirstParameter.SavedTextRange.Start;
      else if (!notUsedBorder.IsEmpty)
        deleteRangeEnd = notUsedBorder;

      // A lone declaration after an extension parameter is cut from that parameter's end, removing
      // the comma before it.
      if (nextToFirstParameter == null)
        if (_MethodDeclaration.IsExtensionMethod)
          if (!_MethodDeclaration.ExtensionParameterRange.IsEmpty)
            deleteRangeStart = _MethodDeclaration.ExtensionParameterRange.End;

      SourceRange deleteRange = new SourceRange(deleteRangeStart, deleteRangeEnd);
      // An empty end means the header lacks the needed range, and the text is left unchanged.
      if (deleteRange.Start.IsEmpty || deleteRange.End.IsEmpty)
        return;
      CodeRange.SetText(deleteRange, String.Empty);
    }
    /// <summary>
    /// Deletes the declaration with the highest ID along with the comma before it.
    /// </summary>
    private void RemoveLastInnerDeclarationFromExpansion()
    {
      int maxID = MaxParamsID;
      ParamDeclaration lastParameter = ParamDeclarations[ParamDeclarations.Find(maxID)];
      ParamDeclaration beforeLastParameter = null;
      if (maxID > 0)
        beforeLastParameter = ParamDeclarations[ParamDeclarations.Find(maxID - 1)];
      if (lastParameter == null)
        return;

      SourcePoint notUsedBorder = _MethodDeclaration.NotUsedParamsRange.Start;
      SourcePoint deleteRangeStart = lastParameter.SavedTextRange.Start;
      // Unless a params array or optional parameter exists, deletion starts at the previous
      // declaration's end, or at the extension parameter's end, so (int a, int b) becomes (int a).
      if (beforeLastParameter != null || !_MethodDeclaration.ExtensionParameterRange.IsEmpty)
        if (!(MethodHasParamArray || MethodHasOptionalParam))
          if (beforeLastParameter != null)
            deleteRangeStart = beforeLastParameter.SavedTextRange.End;
          else
            deleteRangeStart = _MethodDeclaration.ExtensionParameterRange.End;

      SourcePoint deleteRangeEnd = lastParameter.SavedTextRange.End;
      if (!notUsedBorder.IsEmpty)
        deleteRangeEnd = notUsedBorder;

      SourceRange deleteRange = new SourceRange(deleteRangeStart, deleteRangeEnd);
      if (deleteRange.Start.IsEmpty || deleteRange.End.IsEmpty)
        return;

      CodeRange.SetText(deleteRange, String.Empty);
    }
    #endregion

    /// <summary>
    /// Rewrites the array modifiers after the return type from type, or clears them for a null
    /// type; returns early when there is no reference, or when there is nothing there and nothing
    /// to write.
    /// </summary>
    private void ChangeTypeArray(TypeReferenceExpression type)
    {
      TextReference references = _MethodDeclaration.TypeArrayReference;
      if (references == null)
        return;
      if (references.Text == String.Empty && type == null)
        return;

      string replacementStr = String.Empty;
      if (type != null)
        replacementStr = RefactorUtils.GenerateTypeArrayModifiers(type);
     
      // A reference ending exactly at the end of the CodeRange text gets the modifiers appended to
      // the text instead of assigned through the reference.
      if (references.EndPos == CodeRange.Text.Length)
        CodeRange.AddText(replacementStr);
      else
        references.Text = replacementStr;
    }
    private void PutReturnDeclarationToCSharpExpansion(ParamDeclaration declaration)
    {
      if (declaration == null)
        return;
      SourcePoint pastePoint = _MethodDeclaration.TypeRange.Start;
      SourcePoint constPoint = _MethodDeclaration.ConstRange.Start;
      if (!constPoint.IsEmpty && constPoint < pastePoint)
        pastePoint = constPoint;

      // Without ChangeName only the return type and its array modifiers are rewritten. Otherwise
      // everything from the type (or an earlier const) through the method name is replaced by the
      // declaration's full text.
      if (!_MethodDeclaration.ChangeName)
      {
        SourcePoint endTypePos;
        ChangeTypeInCSharpExpansion(declaration.ParamType, declaration.MemberTypeReference, out endTypePos);
      }
      else
      {
        SourceRange rangeToSet = new SourceRange(pastePoint, _MethodDeclaration.NameRange.End);
        CodeRange.SetText(rangeToSet, declaration.Text);
        ChangeTypeArray(declaration.MemberTypeReference);
      }
      declaration.SetParamStartPos(pastePoint);
    }
    #region Return Type Changing
    /// <summary>
    /// Points the last declaration at where a Basic return type sits: the As clause start, or one
    /// column past the close paren.
    /// </summary>
    private void RefreshBasicLastParameterPos()
    {
      // func. has return value but hasn't As & Type clauses
      SourcePoint pos = _MethodDeclaration.AsRange.Start;
      if (pos.IsEmpty)
      {
        pos = _MethodDeclaration.CloseParenRange.End;
        pos = pos.OffsetPoint(0, 1); // skipping close paren
      }
      RefreshLastParameterPos(pos);
    }
    private void RefreshLastParameterPos(SourcePoint pos)
    {
      RefreshParameterPos(LastParameter, pos);
    }
    private void RefreshParameterPos(ParamDeclaration param, SourcePoint pos)
    {
      if (param == null || pos.IsEmpty)
        return;
      param.SetParamStartPos(pos);
    }
    /// <summary>
    /// Inserts the generated As text right after the close paren, with the space before it when the
    /// paren is at or next to the end of the text and after it otherwise; typePos gets the
    /// insertion point.
    /// </summary>
    private void AddTypeToBasicExpansion(string typeName, out SourcePoint typePos)
    {
      typePos = SourcePoint.Empty;
      string replacement = ParamDeclaration.GetBasicDefaultReturnParamText(typeName);
      SourceRange closeParenRange = _MethodDeclaration.CloseParenRange;
      int closeParenEnd = CodeRange.ToIndex(closeParenRange.End);
      if (closeParenEnd >= CodeRange.Text.Length - 1)
        replacement = " " + replacement;
      else
        replacement += " ";

      CodeRange.PasteText(replacement, closeParenEnd + 1);
      typePos = CodeRange.ToSourcePoint(closeParenEnd + 1);
    }
    /// <summary>
    /// With no As clause this adds one. Otherwise it deletes from As through the type end and
    /// pastes the generated text there when that text is not empty.
    /// </summary>
    private void ChangeTypeInBasicExpansion(string typeName, out SourcePoint typePos)
    {
      SourceRange asRange = _MethodDeclaration.AsRange;
      if (asRange.Start.IsEmpty)
      {
        AddTypeToBasicExpansion(typeName, out typePos);
        return;
      }
      
      // else (change type)
      typePos = SourcePoint.Empty;
      string replacement = ParamDeclaration.GetBasicDefaultReturnParamText(typeName);
      SourceRange endSubRange = new SourceRange(_MethodDeclaration.AsRange.Start, _MethodDeclaration.TypeRange.End);
      if (endSubRange != SourceRange.Empty)
        CodeRange.SetText(endSubRange, String.Empty);
      if (replacement != string.Empty)
        CodeRange.PasteText(replacement, endSubRange.Start);
      typePos = endSubRange.Start;
    }
    private void ChangeTypeInCSharpExpansion(string newType, TypeReferenceExpression newTypeRef, out SourcePoint typePos)
    {
      ChangeTypeInCSharpExpansion(newType, newTypeRef, true, out typePos);
    }
    private void ChangeTypeInCSharpExpansion(string newType, TypeReferenceExpression newTypeRef, bool useConstRange, out SourcePoint typePos)
    {
      typePos = SourcePoint.Empty;
      SourceRange typeRange = _MethodDeclaration.TypeRange;
      if (typeRange.IsEmpty)
        return;

      // With useConstRange the replaced range starts at a const modifier that begins before the
      // type, so the modifier is removed with the old type.
      SourcePoint setStart = _MethodDeclaration.TypeRange.Start;
      if (useConstRange)
      {
        typeRange = _MethodDeclaration.ConstRange;
        if (!typeRange.Start.IsEmpty && _MethodDeclaration.ConstRange.Start < setStart)
          setStart = _MethodDeclaration.ConstRange.Start;
      }
      
      SourceRange setRange = new SourceRange(setStart, _MethodDeclaration.TypeRange.End);
      // A space follows the new type only when the next character exists and is not whitespace, so
      // int Foo becomes void Foo without a double space.
      string afterTypeChText = CodeRange.GetText(new SourceRange(setRange.End, setRange.End.OffsetPoint(0, 1)));
      string spaceStr = DevExpress.CodeRush.Core.CodeRush.StrUtil.IsNullOrEmpty(afterTypeChText)
                          || Char.IsWhiteSpace(afterTypeChText, 0)
                        ? String.Empty
                        : " ";

      CodeRange.SetText(setRange, String.Empty);
      // An empty type name writes void, which is how RemoveTypeFromCSharpExpansion clears the
      // return type.
      if (newType == String.Empty)
        CodeRange.PasteText("void" + spaceStr, setRange.Start);
      else
        CodeRange.PasteText(newType + spaceStr, setRange.Start);

      ChangeTypeArray(newTypeRef);
      typePos = _MethodDeclaration.TypeRange.Start;
    }
    private void RemoveTypeFromBasicExpansion()
    {
      SourcePoint endPoint;
      ChangeTypeInBasicExpansion(string.Empty, out endPoint);
    }
    private void RemoveTypeFromCSharpExpansion()
    {
      SourcePoint endPoint;
      ChangeTypeInCSharpExpansion(string.Empty, null, out endPoint);
    }
    /// <summary>
    /// Adds unsafe at the keyword position only for a pointer-typed declaration, when that position
    /// exists and the method is not already unsafe.
    /// </summary>
    private void AddUnsafeKeywordIfNeeded(ParamDeclaration declaration)
    {
      if (!declaration.HasPointerType)
        return;

      TextReference reference = _MethodDeclaration.UnsafeKeywordReference;
      if (reference == null || _MethodDeclaration.IsUnsafe)
        return;

      CodeRange.PasteText("unsafe ", reference.StartPos);
    }    
    #endregion

    #region Code Range Changing (basic, C#)
    private void ChangeMethodNameInExpansion(string newName)
    {
      CodeRange.SetText(_MethodDeclaration.NameRange, String.Empty);
      CodeRange.PasteText(newName, _MethodDeclaration.NameRange.Start);
    }
    /// <summary>
    /// A removed return value drops the As clause, and an unchanged one only refreshes the last
    /// declaration's position. A placed one gets an As clause and its old list text deleted, and a
    /// reordered one swaps the type.
    /// </summary>
    private void ChangeBasicReturnParameter(ref string newMethodName)
    {
      if (ReturnParameterWasTaken)
      {
        RemoveTypeFromBasicExpansion();
        return;
      }
      if (!ReturnParameterWasChanged)
      {
        RefreshBasicLastParameterPos();
        return;
      }
      SourcePoint endTypePos;
      // Placed is tested first: a return value with an ID other than -1 on a method that had none
      // counts as both placed and reordered.
      if (ReturnParameterWasPlaced)
      {
        AddTypeToBasicExpansion(LastParameter.ParamType, out endTypePos);
        RefreshLastParameterPos(endTypePos);
        RemoveLastInnerDeclarationFromExpansion();
      }
      else if (ReturnParameterWasReordered)
      {
        ChangeTypeInBasicExpansion(LastParameter.ParamType, out endTypePos);
        RefreshLastParameterPos(endTypePos);
      }

      // Reached only for a placed or reordered return value; this name is what
      // ChangeBasicCodeRange uses to rename the method.
      newMethodName = LastParameter.GetDefaultReturnParamName();
    }
    private void ChangeBasicCodeRange()
    {
      string newMethodName = _MethodDeclaration.SavedName;
      bool changeMethodNameInExpansion = (ReturnParameterWasPlaced || ReturnParameterWasReordered) && !MethodNameHasLink;
      int maxID = MaxParamsID;
      // The final entry, which the Basic path reads as the return value through LastParameter, is
      // excluded from the loop when a return parameter exists.
      int parameterIterationCount = ParamDeclarations.Count - 1;
      if (MethodHasReturnParameter)
        parameterIterationCount--;
      // The highest ID is skipped after a placement because ChangeBasicReturnParameter deletes
      // that declaration's text before the loop.
      if (ReturnParameterWasPlaced)
        maxID--;

      ChangeBasicReturnParameter(ref newMethodName);

      // Walks new positions from last to first and writes each new occupant into the old slot of
      // the declaration with ID maxID. maxID drops only when such a declaration is found, and a
      // negative maxID inserts the text as a new declaration.
      for (int i = parameterIterationCount; i >= 0; i--)
      {
        int indexOfCurrentParam = ParamDeclarations.Find(maxID);
        if (indexOfCurrentParam != -1)
        {
          ParamDeclaration current = ParamDeclarations[indexOfCurrentParam];

          if (maxID >= 0)
            ChangeInnerParameterExpansion(current, ParamDeclarations[i]);
          else
            AddNewInnerParameterExpansion(ParamDeclarations[i]);

          maxID--;
        }
      }

      if (changeMethodNameInExpansion && _MethodDeclaration.ChangeName)
        ChangeMethodNameInExpansion(newMethodName);

      if (ReturnParameterWasPlaced) // VB6-Function
        ChangeTagsToFunction(); // Change "Sub" to "Function" etc.
      else if (ReturnParameterWasTaken)
        ChangeTagsToProcedure();
    }

    /// <summary>
    /// C-style counterpart of ChangeBasicCodeRange over all declarations; the one flagged IsReturn
    /// goes to the return type position rather than a list slot.
    /// </summary>
    private void ChangeCSharpCodeRange()
    {
      int maxID = MaxParamsID;
      SourceRange typeRange = _MethodDeclaration.TypeRange;
      // Example: (a, b, c) with IDs 0, 1, 2 reordered to (c, a, b). i = 2 finds ID 2 (c's old
      // third slot) and writes b there. i = 1 writes a into b's old slot, and i = 0 writes c into
      // a's old slot.
      for (int i = ParamDeclarations.Count - 1; i >= 0; i--)
      {
        int indexOfCurrentParam = ParamDeclarations.Find(maxID);
        if (indexOfCurrentParam != -1)
        {
          ParamDeclaration current = ParamDeclarations[indexOfCurrentParam];
          ParamDeclaration parameter = ParamDeclarations[i];
          if (parameter.IsReturn)
          {
            // For a newly made return value, the ID 0 declaration's text is removed when the
            // method had no return value before, then the declaration is written over the type.
            if (!ParameterWasReturn(parameter))
            {
              if (!MethodWasFunction)
                RemoveFirstInnerDeclarationFromExpansion();
              PutReturnDeclarationToCSharpExpansion(parameter);
            }
            else
            {
              // An unchanged return value keeps its text; only its start is reset to the type, or
              // to an earlier const.
              SourcePoint setStart = typeRange.Start;
              SourceRange constRange = _MethodDeclaration.ConstRange;
              if (!constRange.Start.IsEmpty && _MethodDeclaration.ConstRange.Start < setStart)
                setStart = _MethodDeclaration.ConstRange.Start;

              parameter.SetParamStartPos(setStart);
            }
          }
          else if (maxID >= 0) // current param. was initialized before
            ChangeInnerParameterExpansion(current, parameter);
          else
          {
            // A negative maxID pairs position i with the former return value (ID -1), so it is
            // inserted into the list, the return type becomes void, and unsafe is added for a
            // pointer type.
            AddNewInnerParameterExpansion(parameter);
            RemoveTypeFromCSharpExpansion();
            AddUnsafeKeywordIfNeeded(parameter);
          }
          
          maxID--;
        }
      }
    }
    #endregion
    #endregion

    #region Declaration Property Access
    private string ActiveLanguage
    {
      get
      {
        if (_MethodDeclaration == null)
          return null;
        return _MethodDeclaration.CodeEditor.ActiveLanguage;
      }
    }
    private CodeRange CodeRange
    {
      get
      {
        if (_MethodDeclaration == null)
          return null;
        return _MethodDeclaration.CodeRange;
      }
    }
    private ParamCollection ParamDeclarations
    {
      get
      {
        if (_MethodDeclaration == null)
          return null;
        return _MethodDeclaration.ParamDeclarations;
      }
    }
    /// <summary>
    /// The collection's final entry, or null when the collection is empty.
    /// </summary>
    private ParamDeclaration LastParameter
    {
      get
      {
        if (_MethodDeclaration == null)
          return null;

        int paramCount = _MethodDeclaration.ParamDeclarations.Count - 1;
        if (paramCount >= 0)
          return _MethodDeclaration.ParamDeclarations[paramCount];
        return null;
      }
    }
    /// <summary>
    /// No null check here, unlike the other accessors; both code range paths run only after
    /// ChangeCodeRange has checked the declaration.
    /// </summary>
    private int MaxParamsID
    {
      get
      {
        return _MethodDeclaration.ParamDeclarations.DefineMaxId();
      }
    }
    private bool MethodNameHasLink
    {
      get
      {
        if (_MethodDeclaration == null)
          return false;
        return _MethodDeclaration.IsLink;
      }
    }
    /// <summary>
    /// True when some declaration has ID -1, meaning the method returned a value before the
    /// reorder.
    /// </summary>
    private bool MethodWasFunction
    {
      get
      {
        if (_MethodDeclaration == null || _MethodDeclaration.ParamDeclarations == null)
          return false;
        return _MethodDeclaration.ParamDeclarations.Find(-1) > -1;
      }
    }
    private bool MethodHasReturnParameter
    {
      get
      {
        if (_MethodDeclaration == null)
          return false;
        return _MethodDeclaration.ReturnParameter != null;
      }
    }
    private bool MethodHasParamArray
    {
      get
      {
        if (_MethodDeclaration == null)
          return false;
        return _MethodDeclaration.HasParamArray;
      }
    }
    private bool MethodHasOptionalParam
    {
      get
      {
        if (_MethodDeclaration == null)
          return false;
        return _MethodDeclaration.HasOptionalParam;
      }
    }
    private bool MethodHasParenTags
    {
      get
      {
        if (_MethodDeclaration == null)
          return false;
        return _MethodDeclaration.HasParenTags;
      }
    }
    /// <summary>
    /// False when the return value keeps ID -1, or when there was none before and none now; true
    /// for the taken, placed and reordered cases.
    /// </summary>
    private bool ReturnParameterWasChanged // was taken or reordered
    {
      get
      {
        if (MethodHasReturnParameter && _MethodDeclaration.ReturnParameter.ID == -1)
          return false;
        if (!MethodWasFunction && !MethodHasReturnParameter)
          return false;
        return true;
      }
    }
    private bool ReturnParameterWasReordered
    {
      get
      {
        if (!MethodHasReturnParameter)
          return false;
        return _MethodDeclaration.ReturnParameter.ID != -1;
      }
    }
    private bool ReturnParameterWasPlaced
    {
      get
      {
        return !MethodWasFunction && MethodHasReturnParameter;
      }
    }
    private bool ReturnParameterWasTaken
    {
      get
      {
        return MethodWasFunction && !MethodHasReturnParameter;
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Returns without edits when the declaration or its parameter collection is null, and for
    /// languages other than Basic, CSharp, C/C++ and JavaScript.
    /// </summary>
    public void ChangeCodeRange()
    {
      if (_MethodDeclaration == null || _MethodDeclaration.ParamDeclarations == null)
        return;
      
      string language = _MethodDeclaration.CodeEditor.ActiveLanguage;
      if (language == "Basic")
        ChangeBasicCodeRange();
      else if (language == "CSharp" || language == "C/C++" || language == "JavaScript")
        ChangeCSharpCodeRange();
    }
    #endregion
  }
}
