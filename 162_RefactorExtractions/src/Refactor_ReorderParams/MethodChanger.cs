/*
 * MethodChanger edits a single method in place by splitting it into a doc-comment range, a
 * declaration header and a body, all created over one CodeEditor for the method's file. The
 * constructor builds these parts, separates the header from the body when their ranges touch, and
 * saves references. Callers then move the active parameter or change the whole signature; each
 * change reorders the header, reorders the doc comment's param entries to match and, when the
 * declaration says so, updates the return parameter in the body. ApplyTemporaryChanges writes the
 * edited text into the ranges, and then ApplyChanges commits through the editor or GetFileChanges
 * exports one FileChange per range. ClearFields releases the parts and nulls them.
 */
namespace Refactor_ReorderParams {
  using System;
  using System.Collections;
  using System.Collections.Specialized;
  using DevExpress.CodeRush.Core;
  using DevExpress.CodeRush.Core.Replacement;
  using DevExpress.CodeRush.PlugInCore;
  using DevExpress.CodeRush.StructuralParser;
  using System.Text;
using System.Collections.Generic;

  using SR = DevExpress.CodeRush.StructuralParser.SourceRange;
  using SP = DevExpress.CodeRush.StructuralParser.SourcePoint;

  public class MethodChanger {
    Method _Method;
    CodeEditor _CodeEditor;
    XmlCommentRange _XmlCommentRange;
    MethodDeclaration _MethodDeclaration;
    MethodCode _MethodCode;
    string _InitialExpansion;

    /// <summary>
    /// These flags are reset at the start of each MoveActiveParameter call and collected over all
    /// of its moves; ApplyTemporaryChanges reads them to decide which ranges to write back.
    /// </summary>
    bool _HeaderWasChanged;
    bool _CodeWasChanged;
    bool _UseLinkTags;

    public MethodChanger(Method method) : this(method, false) { }
    public MethodChanger(Method method, bool useLinkTags) {
      string language = CodeRush.Language.Active;
      ProjectElement project = method.Project as ProjectElement;
      SourceFile file = method.FileNode;
      // The method must belong to a source file, because the editor is opened on that file's name.
      if(file == null) {
        throw new ArgumentNullException("file", "file is null.");
      }

      _Method = method;
      _UseLinkTags = useLinkTags;
      // Holds the method's text as it was before any change.
      _InitialExpansion = RefactorUtils.GetElementText(method);
      _CodeEditor = new CodeEditor(this, language, project, file.Name);
      _XmlCommentRange = XmlCommentRange.FromMethod(_CodeEditor, method);
      _MethodDeclaration = MethodDeclaration.FromMethod(_CodeEditor, method);
      _MethodCode = MethodCode.FromMethod(_MethodDeclaration, method);
      // The return variable name is passed to the header only when the body both defines it and
      // has a range for it.
      if(_MethodCode != null && _MethodCode.ReturnVariableIsDefined
        && _MethodCode.ReturnVariableRange != null) {
        _MethodDeclaration.SetReturnVariableName(_MethodCode.ReturnVariableName);
      }
      _MethodDeclaration.ChangeName = true;

      // If the header range ends exactly where the body range starts, the ranges share a point, so
      // both parts are rebuilt after a separating space is inserted.
      if (_MethodCode != null && RangesAreSplitted(_MethodDeclaration, _MethodCode)) {
         CorrectMethodSettings(ref _MethodDeclaration, ref _MethodCode);
      }
      // References are saved last, so they match the ranges in their final, possibly rebuilt,
      // state.
      SaveAllReferences();
    }
    
    private bool RangesAreSplitted(MethodDeclaration header, MethodCode code) {
      if(header == null || code == null) { 
        return false;
      }

      SR headerRange = header.CodeRange.PasteRange;
      SR codeRange = code.CodeRange != null ? code.CodeRange.PasteRange : SR.Empty;
      if (headerRange.IsEmpty || codeRange.IsEmpty) {
        return false;
      }

      return headerRange.End == codeRange.Start;
    }

    private void CorrectMethodSettings(ref MethodDeclaration header, ref MethodCode code) {
      TextDocument doc = _CodeEditor.TextDocument;
      if(doc == null) {
        return;
      }

      SP endCorrectPoint = header.CodeRange.PasteRange.End;
      // The inserted space pulls the two ranges apart, and the reparse that follows makes the
      // parser see the new text before the method is read again.
      doc.InsertText(endCorrectPoint, " ");      
      CodeRush.Source.ParseIfTextChanged();

      Method activeMethod = RefactorUtils.GetActiveMethod(CodeRush.Source.Active);
      // If the reparse yields no active method, the old header and body are kept, though the space
      // has already been inserted.
      if(activeMethod == null) {
        return;
      }

      // Both parts are rebuilt from the active method found after the reparse, not from the method
      // given to the constructor.
      header = MethodDeclaration.FromMethod(_CodeEditor, activeMethod);
      code = MethodCode.FromMethod(header, activeMethod);
    }
    
    private void SaveAllReferences() {
      if(_CodeEditor == null) {
        return;
      }
      _CodeEditor.SaveReferences();
    }

    /// <summary>
    /// Reorders the doc comment's parameter entries to match the declaration's current parameter
    /// order and return parameter.
    /// </summary>
    private void UpdateXmlDocComment() {
      if(_XmlCommentRange == null || _MethodDeclaration == null) {
        return;
      }
      
      StringCollection paramNames;
      string returnParamName;
      ReturnParamOperation returnValueOperation = _MethodDeclaration.GetReturnParamOperation();
      _MethodDeclaration.GetParameterNames(out paramNames, out returnParamName);
      _XmlCommentRange.ChangeParamsOrder(
        paramNames, returnParamName, returnValueOperation);
    }

    private void ClearCodeChanges() {
      if(_MethodCode != null && _MethodCode.CodeRange != null) {
        _MethodCode.CodeRange.ClearCodeChanges();
      }
    }
    private void DisplayCodeChanges(int[] forbiddedLines) {
      if(_MethodCode != null && _MethodCode.CodeRange != null) {
        _MethodCode.CodeRange.DisplayCodeChanges(forbiddedLines);
      }
    }
    private void RefreshCodeChanges(int[] forbiddedLines) {
      ClearCodeChanges();
      DisplayCodeChanges(forbiddedLines);
    }


    /// <summary>
    /// Joins the comment, header and body texts, each followed by CRLF, and skips any part that is
    /// absent.
    /// </summary>
    private string GetExpansion() {
      StringBuilder sb = new StringBuilder();
      if(_XmlCommentRange != null) {
        sb.Append(_XmlCommentRange.CodeRange.Text + "\r\n");
      }
      if(_MethodDeclaration != null) {
        sb.Append(_MethodDeclaration.CodeRange.Text + "\r\n");
      }
      if(_MethodCode != null && _MethodCode.CodeRange != null) {
        sb.Append(_MethodCode.CodeRange.Text + "\r\n");
      }
      return sb.ToString();
    }


    public void MoveActiveParameter(MoveDirection direction, int positionsCount) {
      MoveActiveParameter(direction, positionsCount, true);
    }
    /// <summary>
    /// Each pass reorders once, and the loop stops early when the active parameter is at the edge
    /// it is moving towards or is the only one. With useEmptyShift false, only a pass that changes
    /// the parameter's index counts as a move. For example, with positionsCount 2, three passes in
    /// a row that leave the index unchanged end the loop with fewer than two moves.
    /// </summary>
    public void MoveActiveParameter(MoveDirection direction, int positionsCount,
      bool useEmptyShift) {
      _HeaderWasChanged = false;
      _CodeWasChanged = false;
      int movesCount = 0;
      int emptyShiftsCounter = 0;
      while(movesCount < positionsCount) {
        if( (ActiveParameterPosition == SelectorPosition.Left && direction == MoveDirection.Left) ||
          (ActiveParameterPosition == SelectorPosition.Right && direction == MoveDirection.Right) ||
          (ActiveParameterPosition == SelectorPosition.Single)) {
          break;
        }
        
        int actPos = _MethodDeclaration.ParamDeclarations.Find(_MethodDeclaration.ActiveParameter);
        _MethodDeclaration.MakeReordering(direction);
      
        // The flags only go from false to true, so a change made in any earlier pass is kept.
        if(!_HeaderWasChanged) {
          _HeaderWasChanged = _MethodDeclaration.ExpansionWasChanged;
        }
        if(!_CodeWasChanged) {
          _CodeWasChanged = _MethodDeclaration.NeedToChangeCode;
        }

        UpdateXmlDocComment();
        if(_MethodCode != null && _MethodDeclaration.NeedToChangeCode) {
          _MethodCode.SetReturnParameter(_MethodDeclaration.ReturnParameter, true);
        }

        // The index is compared with the one taken before the reordering to tell a real shift from
        // an empty one.
        bool realShift = _MethodDeclaration.ParamDeclarations.Find(_MethodDeclaration.ActiveParameter) != actPos;
        if(realShift || useEmptyShift) {
          movesCount++;
          emptyShiftsCounter = 0;
        } else {
          emptyShiftsCounter++;
        }
        if(emptyShiftsCounter > 2) {
          break;
        }
      }

    }
    
    /// <summary>
    /// Changes the header and doc comment, then the body, with restoreState set to true.
    /// </summary>
    public void ChangeSignature(string newMethodName, int newReturnParameterNumber, 
      ArrayList newParamsOrder)
    {
      ChangeSignatureOnly(newMethodName, newReturnParameterNumber, newParamsOrder);
      ChangeBlock(true);
    }

    public void ChangeSignatureOnly(string newMethodName, int newReturnParameterNumber, 
      ArrayList newParamsOrder)
    {
      _MethodDeclaration.ChangeSignature(
        newMethodName, newReturnParameterNumber, newParamsOrder);
      UpdateXmlDocComment();
    }
    
    /// <summary>
    /// The body is touched only when it exists and the declaration reports that the code must
    /// change.
    /// </summary>
    public void ChangeBlock(bool restoreState) {
      if(_MethodCode != null && _MethodDeclaration.NeedToChangeCode) {
        _MethodCode.SetReturnParameter(_MethodDeclaration.ReturnParameter, restoreState);
      }
    }

    /// <summary>
    /// The header and comment are written only if the header changed; the body is written only if
    /// it exists and the code changed.
    /// </summary>
    public void ApplyTemporaryChanges() {
      if(_HeaderWasChanged) {
        _MethodDeclaration.CodeRange.ChangeInCode();
        if(_XmlCommentRange != null) {
          _XmlCommentRange.CodeRange.ChangeInCode();
        }
      }

      if(_MethodCode == null || !_CodeWasChanged) {
        return;
      }
      
      // The header's borders are fixed while the body is written so that its range stays put, and
      // the finally block releases them even if the write throws.
      _MethodDeclaration.CodeRange.FixRangeBorders();
      try {
        if(_MethodCode != null && _MethodCode.CodeRange != null) {
          _MethodCode.CodeRange.ChangeInCode();
        }

        int currentoLine;
        SR sr = _MethodDeclaration.CodeRange.PasteRange;
        currentoLine = sr.Start.Line;
        // The shown changes are refreshed with the header's first line passed as forbidden.
        RefreshCodeChanges(new int[] { currentoLine });
      } finally {
        _MethodDeclaration.CodeRange.UnFixRangeBorders();
      }
    }

    /// <summary>
    /// Commits every range held by the editor, using ChangeLinks as the link restore mode.
    /// </summary>
    public void ApplyChanges() {
      _CodeEditor.ChangeInCode(true, LinkRestoreMode.ChangeLinks);
    }

    public void ClearFields() {
      // Code changes are cleared first, while the body reference still exists.
      ClearCodeChanges();
      if(_XmlCommentRange != null) {
        _XmlCommentRange.ClearFields();
      }
      if(_MethodDeclaration != null) {
        _MethodDeclaration.ClearFields();
      }
      if(_MethodCode != null) {
        _MethodCode.ClearFields();
      }
      if(_CodeEditor != null) {
        _CodeEditor.ClearFields();
      }
      _XmlCommentRange = null;
      _MethodDeclaration = null;
      _MethodCode = null;
      _CodeEditor = null;
    }
    
    public FileChangeCollection GetFileChanges() {
      IList<SR> formatRanges;
      return GetFileChanges(out formatRanges);
    }
    /// <summary>
    /// Makes one FileChange for each CodeRange entry in the editor and skips other entries;
    /// formatRanges gets the same ranges in the same order. If the editor has been cleared, the
    /// result is an empty collection.
    /// </summary>
    public FileChangeCollection GetFileChanges(out IList<SR> formatRanges) {
      formatRanges = new List<SR>();
      FileChangeCollection fileChanges = new FileChangeCollection();

      if (_CodeEditor == null || _CodeEditor.FileNode == null) {
        return fileChanges;
      }

      string filePath = _CodeEditor.FileNode.FilePath;
      for (int i = 0; i < _CodeEditor.CodeRanges.Count; i++) {
        CodeRange codeRange = _CodeEditor.CodeRanges[i] as CodeRange;
        if (codeRange != null) {
          SourceRange sr = codeRange.PasteRange;
          FileChange change = new FileChange(filePath, sr, codeRange.Text);
          fileChanges.Add(change);
          formatRanges.Add(sr);
        }
      }
      return fileChanges;
    }

    public void UpdateFromReferences() {
      if(_MethodCode != null) {
        _MethodCode.UpdateFromReferences();
      }
    }

    public bool UseLinkTags { get { return _UseLinkTags; } }
    public string Expansion { get { return GetExpansion(); } }
    public CodeEditor CodeEditor { get { return _CodeEditor; } }
    public XmlCommentRange XmlCommentRange { get { return _XmlCommentRange; } }
    public MethodDeclaration MethodDeclaration { get { return _MethodDeclaration; } }
    public MethodCode MethodCode { get { return _MethodCode; } }
    /// <summary>
    /// Compares the body's saved text with its current text, ignoring leading and trailing
    /// whitespace; false when there is no body.
    /// </summary>
    public bool CodeIsEqualToInitial {
      get {
        if(_MethodCode == null || _MethodCode.CodeRange == null) {
          return false;
        }

        string initial = _MethodCode.CodeRange.SaveText;
        string current = _MethodCode.CodeRange.Text;
               
        return initial.Trim() == current.Trim();
      }
    }
    /// <summary>
    /// Returns Single once the declaration has been cleared, which makes MoveActiveParameter stop
    /// at once.
    /// </summary>
    public SelectorPosition ActiveParameterPosition {
      get {
        if(_MethodDeclaration == null) {
          return SelectorPosition.Single;
        }
        return _MethodDeclaration.ActiveParameterPosition;
      }
    }
    public SourceRange ActiveParamenterRange {
      get {
        if(_MethodDeclaration == null) {
          return SourceRange.Empty;
        }
        return _MethodDeclaration.GetActiveParamenterRange();
      }
    }
  }
}
