/*
 * Adds automatic closers for parentheses, square brackets and curly braces in C# and C++ editors,
 * plus smart semicolons and one-keystroke deletion of empty pairs. An opener is handled in two
 * steps: EditorCharacterTyping checks settings, brace balance and the text right of the caret,
 * then sets a Typing* state and may open an undo unit; EditorCharacterTyped, after the opener is
 * in the buffer, inserts the closer (optionally inside a text field), closes the undo unit and
 * moves to an Inside* state. While in an Inside* state a typed closer can overtype the inserted
 * one, and caret moves or deletes drop the state back to RestState. Boolean flags record recent
 * insertions and are exposed through registered context providers. Settings are created lazily and
 * reloaded when this plug-in's options page changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.Extensions;

namespace CR_SmartExpressions
{
  public class SmartExpressionsPlugIn : StandardPlugIn
  {
    /// <summary>
    /// Owns every action hint and context provider built in InitializeComponent.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Each context provider answers from one or two of the insertion flags below through its
    /// ContextSatisfied handler.
    /// </summary>
    private ContextProvider ctxInsertedClosingCurlyBracketOnThisLine;
    private ContextProvider ctxJustInsertedClosingCurlyBracket;
    private ContextProvider ctxJustInsertedClosingBracket;
    private ContextProvider ctxJustInsertedClosingParen;
    private ContextProvider ctxInsertedClosingBracketOnThisLine;
    private ContextProvider ctxInsertedClosingParenOnThisLine;
    /// <summary>
    /// Action hints configured in InitializeComponent, one per delimiter kind, all under the same
    /// options path.
    /// </summary>
    private ActionHint actHntSmartBrackets;
    private ActionHint actHntSmartParens;
    private ActionHint actHntSmartCurlyBrackets;

    /// <summary>
    /// Current step of the smart-delimiter cycle; SmartExpressionState explains how InRestState
    /// reads it through a single bit.
    /// </summary>
    private SmartExpressionState _State = SmartExpressionState.RestState;
    /// <summary>
    /// True only while the active language is C# or C++; recomputed on initialization and on every
    /// document language change.
    /// </summary>
    private bool _Enabled;
    /// <summary>
    /// Set by EditorCharacterTyped for the pair it just completed and read by the ContextSatisfied
    /// handlers.
    /// </summary>
    private bool _JustInsertedClosingParen;
    private bool _JustInsertedClosingBracket;
    private bool _JustInsertedClosingCurlyBracket;
    /// <summary>
    /// Stay true until a non-text caret move reaches another line or the document closes; the
    /// on-this-line contexts combine them with the just-inserted flags.
    /// </summary>
    private bool _InsertedClosingBracketOnThisLine;
    private bool _InsertedClosingCurlyBracketOnThisLine;
    private bool _InsertedClosingParenOnThisLine;
    /// <summary>
    /// Created on first access through Settings and filled by LoadSettings.
    /// </summary>
    private SmartExpressionsSettings _Settings;
    /// <summary>
    /// Undo unit opened when an opener is accepted and closed after the closer is inserted or the
    /// character is cancelled, so opener and closer undo together; at most one is open at a time.
    /// </summary>
    private ICompoundAction _Undo;
    private bool _CaretOnEmptyLine;

    public SmartExpressionsPlugIn()
    {
      InitializeComponent();
      // Subscribed in the constructor and removed in FinalizePlugIn, like
      // TextFieldCommitted.
      EventNexus.BeforeTemplateExpand += new BeforeTemplateExpandEventHandler(EventNexus_BeforeTemplateExpand);
    }

    /// <summary>
    /// Designer-style setup: each hint and provider is created under the container, wrapped in
    /// BeginInit and EndInit, configured, and the editor events are hooked to this class's
    /// handlers.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.actHntSmartParens = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
      this.actHntSmartBrackets = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
      this.ctxJustInsertedClosingBracket = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      this.ctxJustInsertedClosingParen = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      this.ctxInsertedClosingBracketOnThisLine = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      this.ctxInsertedClosingParenOnThisLine = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      this.actHntSmartCurlyBrackets = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
      this.ctxInsertedClosingCurlyBracketOnThisLine = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      this.ctxJustInsertedClosingCurlyBracket = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actHntSmartParens)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actHntSmartBrackets)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingBracket)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingParen)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingBracketOnThisLine)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingParenOnThisLine)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actHntSmartCurlyBrackets)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingCurlyBracketOnThisLine)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingCurlyBracket)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // actHntSmartParens
      // 
      this.actHntSmartParens.Color = System.Drawing.Color.CornflowerBlue;
      this.actHntSmartParens.DisplayLimit = 4;
      this.actHntSmartParens.Feature = "Smart Code";
      this.actHntSmartParens.OptionsPath = "Editor\\Smart Expressions";
      this.actHntSmartParens.ResetDisplayCountOnStartup = false;
      this.actHntSmartParens.Text = "Smart Parentheses";
      // 
      // actHntSmartBrackets
      // 
      this.actHntSmartBrackets.Color = System.Drawing.Color.CornflowerBlue;
      this.actHntSmartBrackets.DisplayLimit = 4;
      this.actHntSmartBrackets.Feature = "Smart Code";
      this.actHntSmartBrackets.OptionsPath = "Editor\\Smart Expressions";
      this.actHntSmartBrackets.ResetDisplayCountOnStartup = false;
      this.actHntSmartBrackets.Text = "Smart Brackets";
      // 
      // ctxJustInsertedClosingBracket
      // 
      this.ctxJustInsertedClosingBracket.Description = "Satisfied if the Smart Expressions plug-in has just inserted a closing bracket.";
      this.ctxJustInsertedClosingBracket.ProviderName = "System\\AutoCompletion\\Just Inserted Closing Bracket";
      this.ctxJustInsertedClosingBracket.Register = true;
      this.ctxJustInsertedClosingBracket.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxJustInsertedClosingBracket_ContextSatisfied);
      // 
      // ctxJustInsertedClosingParen
      // 
      this.ctxJustInsertedClosingParen.Description = "Satisfied if the Smart Expressions plug-in has just inserted a closing parenthesis" +
    ".";
      this.ctxJustInsertedClosingParen.ProviderName = "System\\AutoCompletion\\Just Inserted Closing Paren";
      this.ctxJustInsertedClosingParen.Register = true;
      this.ctxJustInsertedClosingParen.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxJustInsertedClosingParen_ContextSatisfied);
      // 
      // ctxInsertedClosingBracketOnThisLine
      // 
      this.ctxInsertedClosingBracketOnThisLine.Description = "Satisfied if the Smart Expressions plug-in has recently inserted a closing bracket" +
    " on this line.";
      this.ctxInsertedClosingBracketOnThisLine.ProviderName = "System\\AutoCompletion\\Inserted Closing Bracket on this Line";
      this.ctxInsertedClosingBracketOnThisLine.Register = true;
      this.ctxInsertedClosingBracketOnThisLine.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInsertedClosingBracketOnThisLine_ContextSatisfied);
      // 
      // ctxInsertedClosingParenOnThisLine
      // 
      this.ctxInsertedClosingParenOnThisLine.Description = "Satisfied if the Smart Expressions plug-in has recently inserted a closing parenth" +
    "esis on this line.";
      this.ctxInsertedClosingParenOnThisLine.ProviderName = "System\\AutoCompletion\\Inserted Closing Paren on this Line";
      this.ctxInsertedClosingParenOnThisLine.Register = true;
      this.ctxInsertedClosingParenOnThisLine.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInsertedClosingParenOnThisLine_ContextSatisfied);
      // 
      // actHntSmartCurlyBrackets
      // 
      this.actHntSmartCurlyBrackets.Color = System.Drawing.Color.CornflowerBlue;
      this.actHntSmartCurlyBrackets.DisplayLimit = 4;
      this.actHntSmartCurlyBrackets.Feature = "Smart Code";
      this.actHntSmartCurlyBrackets.OptionsPath = "Editor\\Smart Expressions";
      this.actHntSmartCurlyBrackets.ResetDisplayCountOnStartup = false;
      this.actHntSmartCurlyBrackets.Text = "Smart Curly Brackets";
      // 
      // ctxInsertedClosingCurlyBracketOnThisLine
      // 
      this.ctxInsertedClosingCurlyBracketOnThisLine.Description = "Satisfied if the Smart Expressions plug-in has recently inserted a closing curly " +
    "bracket on this line.";
      this.ctxInsertedClosingCurlyBracketOnThisLine.ProviderName = "System\\AutoCompletion\\Inserted Closing Curly Bracket on this Line";
      this.ctxInsertedClosingCurlyBracketOnThisLine.Register = true;
      this.ctxInsertedClosingCurlyBracketOnThisLine.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInsertedClosingCurlyBracketOnThisLine_ContextSatisfied);
      // 
      // ctxJustInsertedClosingCurlyBracket
      // 
      this.ctxJustInsertedClosingCurlyBracket.Description = "Satisfied if the Smart Expressions plug-in has just inserted a closing curly brack" +
    "et.";
      this.ctxJustInsertedClosingCurlyBracket.ProviderName = "System\\AutoCompletion\\Just Inserted Closing Curly Bracket";
      this.ctxJustInsertedClosingCurlyBracket.Register = true;
      this.ctxJustInsertedClosingCurlyBracket.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxJustInsertedClosingCurlyBracket_ContextSatisfied);
      // 
      // SmartExpressionsPlugIn
      // 
      this.CommandExecuting += new DevExpress.CodeRush.Core.CommandExecutingEventHandler(this.SmartExpressionsPlugIn_CommandExecuting);
      this.CommandExecuted += new DevExpress.CodeRush.Core.CommandExecutedEventHandler(this.SmartExpressionsPlugIn_CommandExecuted);
      this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.SmartExpressionsPlugIn_DocumentClosing);
      this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.SmartExpressionsPlugIn_DocumentLanguageChanged);
      this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.SmartExpressionsPlugIn_OptionsChanged);
      this.EditorCharacterCancelled += new DevExpress.CodeRush.Core.EditorCharacterCancelledEventHandler(this.SmartExpressionsPlugIn_EditorCharacterCancelled);
      this.EditorCharacterTyping += new DevExpress.CodeRush.Core.EditorCharacterTypingEventHandler(this.SmartExpressionsPlugIn_EditorCharacterTyping);
      this.EditorCharacterTyped += new DevExpress.CodeRush.Core.EditorCharacterTypedEventHandler(this.SmartExpressionsPlugIn_EditorCharacterTyped);
      this.LineChangesCommitted += new DevExpress.CodeRush.Core.LineChangedHandler(this.SmartExpressionsPlugIn_LineChangesCommitted);
      this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.SmartExpressionsPlugIn_CaretMoved);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actHntSmartParens)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actHntSmartBrackets)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingBracket)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingParen)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingBracketOnThisLine)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingParenOnThisLine)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actHntSmartCurlyBrackets)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingCurlyBracketOnThisLine)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingCurlyBracket)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    /// <summary>
    /// Computes the language gate and loads settings before subscribing to text-field commits.
    /// </summary>
    public override void InitializePlugIn()
    {
      _Enabled = IsEnabled();
      LoadSettings();
      EventNexus.TextFieldCommitted += new TextFieldEventHandler(EventNexus_TextFieldCommitted);
    }

    /// <summary>
    /// Unhooks both EventNexus handlers, including BeforeTemplateExpand added by the constructor,
    /// so the static events stop calling into this instance.
    /// </summary>
    public override void FinalizePlugIn()
    {
      EventNexus.TextFieldCommitted -= new TextFieldEventHandler(EventNexus_TextFieldCommitted);
      EventNexus.BeforeTemplateExpand -= new BeforeTemplateExpandEventHandler(EventNexus_BeforeTemplateExpand);
    }

    /// <summary>
    /// Any other language leaves _Enabled false, which makes SmartExpressionsEnabled return false.
    /// </summary>
    private bool IsEnabled()
    {
      return
        CodeRush.Language.IsCSharp ||
        CodeRush.Language.IsCPlusPlus;
    }

    /// <summary>
    /// Template expansion inside an inserted pair breaks the pair's field first; _State itself is
    /// not changed here.
    /// </summary>
    private void EventNexus_BeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
    {
      if (_State == SmartExpressionState.InsideSmartBrackets
        || _State == SmartExpressionState.InsideSmartParenthesis
        || _State == SmartExpressionState.InsideSmartCurlyBrackets)
        CodeRush.Command.Execute("FieldBreak");
    }

    /// <summary>
    /// Backspace hook: when DoEasyDelete removes an empty pair around the caret, the editor's own
    /// delete-backwards is cancelled; a default already cancelled by another handler is left alone.
    /// </summary>
    private void SmartExpressionsPlugIn_CommandExecuting(CommandExecutingEventArgs ea)
    {
      if (!SmartExpressionsEnabled)
        return;

      if (ea.CancelDefault)
        return;

      if (ea.CommandName == "Edit.DeleteBackwards" && DoEasyDelete())
        ea.CancelDefault = true;
    }

    /// <summary>
    /// A forward delete while inside an inserted pair ends the pair: its field is broken and the
    /// state returns to RestState.
    /// </summary>
    private void SmartExpressionsPlugIn_CommandExecuted(CommandExecutedEventArgs ea)
    {
      if (ea.CommandName == "Edit.Delete")
      {
        if (
          _State == SmartExpressionState.InsideSmartParenthesis
          || _State == SmartExpressionState.InsideSmartBrackets
          || _State == SmartExpressionState.InsideSmartCurlyBrackets)
        {
          CodeRush.Command.Execute("FieldBreak");
          _State = SmartExpressionState.RestState;
          _JustInsertedClosingParen = false;
          _JustInsertedClosingBracket = false;
        }
      }
    }

    /// <summary>
    /// Caret moves caused by text changes are ignored, so inserting the closer itself does not end
    /// the pair. Other moves, such as clicks or arrow keys, end any Inside* state, or else re-enter
    /// one when the caret lands in a field wrapped by a matching pair.
    /// </summary>
    private void SmartExpressionsPlugIn_CaretMoved(CaretMovedEventArgs ea)
    {
      if (ea.Reason == CaretMovedReason.TextChange)
        return;

      // A null old position counts as a line change, so the on-this-line flags are cleared.
      if (ea.OldPosition == null || ea.OldPosition.Line != ea.NewPosition.Line)
      {
        _InsertedClosingBracketOnThisLine = false;
        _InsertedClosingParenOnThisLine = false;
        _InsertedClosingCurlyBracketOnThisLine = false;
      }

      // Leaving a pair returns early, so the field check below runs only from RestState or a
      // Typing* state.
      if (_State == SmartExpressionState.InsideSmartParenthesis
        || _State == SmartExpressionState.InsideSmartBrackets
        || _State == SmartExpressionState.InsideSmartCurlyBrackets)
      {
        _State = SmartExpressionState.RestState;
        return;
      }

      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document == null)
        return;
 
      TextField field = document.TextFields.GetActiveField();
      // Fields starting at offset 1 or less are skipped, which keeps the widened start offset from
      // going below 1.
      if (field == null || field.Start.Offset <= 1)
        return;

      // The field range is widened by one character on each side. Example: a field covering a in
      // (a) widens to the range of (a), which starts with ( and ends with ), giving
      // InsideSmartParenthesis.
      SourceRange surroundingRange = field.Range.Clone();
      surroundingRange = new SourceRange(surroundingRange.Start.Line, surroundingRange.Start.Offset - 1, surroundingRange.End.Line, surroundingRange.End.Offset + 1);

      string text = document.GetText(surroundingRange);
      if (text == null)
        return;

      if (text.StartsWith("(") && text.EndsWith(")"))
        _State = SmartExpressionState.InsideSmartParenthesis;
      else if (text.StartsWith("[") && text.EndsWith("]"))
        _State = SmartExpressionState.InsideSmartBrackets;
      else if (text.StartsWith("{") && text.EndsWith("}"))
        _State = SmartExpressionState.InsideSmartCurlyBrackets;
    }

    /// <summary>
    /// Expands a template at the caret made of padding, the caret position, padding again and the
    /// closer. Example: with padding on and no fields, typing ( gives ( | ) with the caret in the
    /// middle. With fields, the caret is placed inside a field named by keyword and a «Target»
    /// marker follows the closer.
    /// </summary>
    private void InsertEndDelimiter(TextView view, string keyword, bool insertExtraPadding, string endDelimiter, bool useTextFields)
    {
      TextDocument document = view.TextDocument;
      SourcePoint caret = view.Caret.SourcePoint;
      string padding = string.Empty;
      if (insertExtraPadding)
        padding = " ";

      if (!useTextFields)
        document.ExpandText(caret, padding + "«Caret»" + padding + endDelimiter);
      else
        document.ExpandText(caret, padding + "«FieldStart(" + keyword + ")»«Caret»«FieldEnd»" + padding + endDelimiter + "«Target»");
    }

    /// <summary>
    /// When the editor cancels the typed opener, the pending undo unit is closed and the Typing*
    /// state dropped, so EditorCharacterTyped then finds a rest state and adds no closer. The
    /// InRestState test lets only Typing* states through.
    /// </summary>
    private void SmartExpressionsPlugIn_EditorCharacterCancelled(EditorCharacterCancelledEventArgs ea)
    {
      if (!SmartExpressionsEnabled || InRestState)
        return;
      CloseUndo();
      SetState(SmartExpressionState.RestState);
    }

    /// <summary>
    /// Second half of the opener cycle, run after the opener is in the buffer. Each Typing* case
    /// sets its two insertion flags, inserts the closer and picks the matching Inside* state. A
    /// text field is used only when its setting asks for one and the caret is not already in a
    /// field, so no field is started inside an active one.
    /// </summary>
    private void SmartExpressionsPlugIn_EditorCharacterTyped(EditorCharacterTypedEventArgs e)
    {
      if (!SmartExpressionsEnabled || InRestState || CodeRush.ThirdPartyExtensions.IsQuickFindFocused)
        return;

      if (CodeRush.Editor.IncrementalSearchActive)
        return;

      // None has the same value as RestState, so a state with no case below ends at rest.
      SmartExpressionState newState = SmartExpressionState.None;
      switch (_State)
      {
        case SmartExpressionState.TypingOpenParenthesis:
          _JustInsertedClosingParen = true;
          _InsertedClosingParenOnThisLine = true;
          bool useTextFieldsParens = Settings.ParensUseTextFields && !CaretInsideTextField();
          InsertEndDelimiter(e.TextView, "$PAREN$", Settings.ParensInsertExtraPadding, ")", useTextFieldsParens);
          newState = SmartExpressionState.InsideSmartParenthesis;
          break;
        case SmartExpressionState.TypingOpenBracket:
          _JustInsertedClosingBracket = true;
          _InsertedClosingBracketOnThisLine = true;
          bool useTextFieldsBrackets = Settings.BracketsUseTextFields && !CaretInsideTextField();
          InsertEndDelimiter(e.TextView, "$BRACKET$", Settings.BracketsInsertExtraPadding, "]", useTextFieldsBrackets);
          newState = SmartExpressionState.InsideSmartBrackets;
          break;
        case SmartExpressionState.TypingOpenCurlyBracket:
          _JustInsertedClosingCurlyBracket = true;
          _InsertedClosingCurlyBracketOnThisLine = true;
          bool useTextFieldsCurly = Settings.CurlyBracketsUseTextFields && !CaretInsideTextField();
          InsertEndDelimiter(e.TextView, "$CURLYBRACKET$", Settings.CurlyBracketsInsertExtraPadding, "}", useTextFieldsCurly);
          newState = SmartExpressionState.InsideSmartCurlyBrackets;
          break;
      }
      // Closing the undo unit after the insertion makes opener and closer one undo step; parameter
      // info is then requested if Visual Studio's C# AutoListParams option is on.
      CloseUndo();
      DisplayParameterInfo();
      SetState(newState);
    }

    private bool CaretInsideTextField()
    {
      return (CodeRush.Documents.ActiveTextDocument.TextFields.GetActiveField() != null);
    }

    /// <summary>
    /// Tests the document's last active field rather than looking up the field at the caret; false
    /// when there is no document or no such field.
    /// </summary>
    private bool ActiveFieldMatchesType(TextView textView, TextFieldType textFieldType)
    {
      TextDocument document = textView.TextDocument;
      if (document == null)
        return false;
      TextField lastActiveField = document.LastActiveField;
      return (lastActiveField != null && lastActiveField.FieldType == textFieldType);
    }

    /// <summary>
    /// Does nothing before Visual Studio 2005 or without an active document; otherwise closes an
    /// open IntelliSense list in the active view.
    /// </summary>
    private void CloseVsIntellisense()
    {
      if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2005))
        return;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document == null)
        return;
      if (CodeRush.Windows.IsIntellisenseActive)
        document.ActiveView.Intellisense.Close();
    }

    /// <summary>
    /// Asks CodeRush whether the named feature may run under this plug-in's options page and, when
    /// it may, reports the invocation under Code Creation. A false result makes the caller leave
    /// the keystroke to the editor.
    /// </summary>
    private bool CanExecuteSmartExpression(string name, string description)
    {
      StandardFeature feature = new StandardFeature(name, description, CodeRush.Options.GetFullName(typeof(OptSmartExpressions)), FeatureProduct.CodeRush);
      bool result = CodeRush.Feature.CanExecuteFeature(feature);
      if (result == true)
        EventNexus.OnFeatureInvoked("Code Creation", name);
      return result;
    }

    /// <summary>
    /// First half of the opener cycle and the handler for closers and semicolons, run before the
    /// character reaches the buffer. For an opener it rejects strings, comments and unsuitable
    /// surroundings, then sets a Typing* state for EditorCharacterTyped. Setting e.Cancel stops the
    /// editor inserting the character.
    /// </summary>
    private void SmartExpressionsPlugIn_EditorCharacterTyping(EditorCharacterTypingEventArgs e)
    {
      if (CodeRush.ThirdPartyExtensions.IsQuickFindFocused || IsBoxSelection())
        return;

      // The "just inserted" flags last only until the next typed character, so context providers
      // see them for one keystroke.
      _JustInsertedClosingParen = false;
      _JustInsertedClosingBracket = false;
      _JustInsertedClosingCurlyBracket = false;

      // A semicolon is still handled when the smart pairs are disabled, because smart semicolon
      // has its own settings, checked in CheckSmartSemiColon.
      if (!SmartExpressionsEnabled && e.Character != ';')
        return;

      _CaretOnEmptyLine = false;

      TextView textView = e.TextView;
      // Only a focused view is handled; in any other view the state is left alone.
      if (textView == null || !textView.IsFocused)
        return;

      TextViewCaret caret = textView.Caret;
      if (caret == null)
        return;

      char ch = e.Character;
      switch (ch)
      {
        case '(':
          if (CodeRush.Context.Satisfied("Editor\\Code\\InString") == ContextResult.Satisfied
            || CodeRush.Context.Satisfied("Editor\\Code\\InComment") == ContextResult.Satisfied)
            return;
          if (!CheckSmartParens(caret))
            return;
          string parensFeatureName = "Smart parentheses";
          if (CanExecuteSmartExpression(parensFeatureName, "Automatic parentheses add the closing parenthesis when you type the opening character.") == false)
            return;
          _CaretOnEmptyLine = caret.OnEmptyLine;
          // The undo unit opened here is closed by EditorCharacterTyped or
          // EditorCharacterCancelled.
          OpenUndo(parensFeatureName);
          SetState(SmartExpressionState.TypingOpenParenthesis);
          break;
        case '[':
          if (CodeRush.Context.Satisfied("Editor\\Code\\InString") == ContextResult.Satisfied
            || CodeRush.Context.Satisfied("Editor\\Code\\InComment") == ContextResult.Satisfied)
            return;
          if (!CheckSmartBrackets(caret))
            return;
          string bracketsFeatureName = "Smart brackets";
          if (CanExecuteSmartExpression(bracketsFeatureName, "Automatic brackets add the closing bracket when you type the opening character.") == false)
            return;
          _CaretOnEmptyLine = caret.OnEmptyLine;
          OpenUndo(bracketsFeatureName);
          SetState(SmartExpressionState.TypingOpenBracket);
          break;
        case '{':
          if (CodeRush.Context.Satisfied("Editor\\Code\\InString") == ContextResult.Satisfied
            || CodeRush.Context.Satisfied("Editor\\Code\\InComment") == ContextResult.Satisfied)
            return;
          if (!CheckSmartCurlyBrackets(caret))
            return;
          string curlyBracketsFeatureName = "Smart curly brackets";
          if (CanExecuteSmartExpression(curlyBracketsFeatureName, "Automatic curly brackets add the closing curly bracket when you type the opening character.") == false)
            return;
          _CaretOnEmptyLine = caret.OnEmptyLine;
          SetState(SmartExpressionState.TypingOpenCurlyBracket);
          break;
        case ')':
          if (CodeRush.Caret.InsideString || CodeRush.Caret.InsideComment)
            return;
          // A ) typed while the last active field is a parentheses field accepts that field
          // instead of inserting a second ).
          if (ActiveFieldMatchesType(textView, TextFieldType.Parentheses))
          {
            //close any VS Intellisense window that is currently opened
            CloseVsIntellisense();
            //make sure the active place holder is exited!
            CodeRush.Command.Execute("FieldAccept");
            //eat the character!
            e.Cancel = true;
          }
          else if (Settings.IgnoreClosingParen)
          {
            // Overtyping applies only while inside a smart pair. When MoveCaretAfterChar finds a
            // ), the caret passes the existing one and the typed one is dropped; otherwise the
            // keystroke goes through and the pair is forgotten.
            if (_State == SmartExpressionState.InsideSmartParenthesis)
            {
              // scan forward to see if this is an expected closing paren
              bool bFoundClosingParen = SmartExpressionHelper.MoveCaretAfterChar(')');

              if (bFoundClosingParen)
                e.Cancel = true;
              else
                _State = SmartExpressionState.RestState;
            }
          }
          break;
        case ']':
          if (CodeRush.Caret.InsideString || CodeRush.Caret.InsideComment)
            return;
          if (ActiveFieldMatchesType(textView, TextFieldType.Brackets))
          {
            //close any VS Intellisense window that is currently opened
            CloseVsIntellisense();
            //make sure the active place holder is exited!
            CodeRush.Command.Execute("FieldAccept");
            //eat the character!
            e.Cancel = true;
          }
          else if (Settings.IgnoreClosingBracket)
          {
            // Same overtype rule as for ), using the bracket state and setting.
            if (_State == SmartExpressionState.InsideSmartBrackets)
            {
              // scan forward to see if this is an expected closing bracket
              bool bFoundClosingBracket = SmartExpressionHelper.MoveCaretAfterChar(']'); 

              if (bFoundClosingBracket)
                e.Cancel = true;
              else
                _State = SmartExpressionState.RestState;
            }
          }
          break;
        case '}':
          if (CodeRush.Caret.InsideString || CodeRush.Caret.InsideComment)
            return;
          if (ActiveFieldMatchesType(textView, TextFieldType.Brackets))
          {
            //close any VS Intellisense window that is currently opened
            CloseVsIntellisense();
            //make sure the active place holder is exited!
            CodeRush.Command.Execute("FieldAccept");
            //eat the character!
            e.Cancel = true;
          }
          else if (Settings.IgnoreClosingCurlyBracket)
          {
            // Same overtype rule, for curly braces.
            if (_State == SmartExpressionState.InsideSmartCurlyBrackets)
            {
              // scan forward to see if this is an expected closing curly bracket
              bool bFoundClosingCurlyBracket = SmartExpressionHelper.MoveCaretAfterChar('}');

              if (bFoundClosingCurlyBracket)
                e.Cancel = true;
              else
                _State = SmartExpressionState.RestState;
            }
          }
          break;

        // Smart semicolon: when the caret sits before closers, DoSmartSemiColon places the ; after
        // them and the typed one is cancelled.
        case ';':
          if (CodeRush.Context.Satisfied("Editor\\Code\\InString") == ContextResult.Satisfied
            || CodeRush.Context.Satisfied("Editor\\Code\\InComment") == ContextResult.Satisfied)
            return;
          if (!CheckSmartSemiColon(e.TextView.TextDocument, caret))
            return;

          if (CanExecuteSmartExpression(SmartExpressionHelper.STR_SmartSemiColonName, SmartExpressionHelper.STR_SmartSemiColonDescription) == false)
            return;

          DoSmartSemiColon(caret);
          e.Cancel = true;
          break;
      }
    }

    /// <summary>
    /// Keeps _Enabled in step with the active language.
    /// </summary>
    private void SmartExpressionsPlugIn_DocumentLanguageChanged(DevExpress.CodeRush.Core.DocumentLanguageChangedEventArgs ea)
    {
      _Enabled = IsEnabled();
    }

    /// <summary>
    /// Settings are reloaded only when this plug-in's page changed. When the option to disable
    /// Visual Studio's auto brace completion is on, the call passes false, turning that completion
    /// off; when the option is off, nothing is changed.
    /// </summary>
    private void SmartExpressionsPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
    {
      // (The smart quotes page, CR_SmartQuotes.SmartQuoteOptions, is in no file: only this page is heard.)
      if (ea.OptionsPages.Contains(typeof(OptSmartExpressions)))
      {
        LoadSettings();
        if (Settings.DisableVSAutoBraceCompletion)
          CodeRush.VSSettings.ChangeAutoBraceCompletion((!Settings.DisableVSAutoBraceCompletion));
      }
    }

    /// <summary>
    /// Tests for the two field types used by the pairs; a null field gives false.
    /// </summary>
    private static bool IsParenOrBracketTextField(TextField field)
    {
      if (field == null)
        return false;
      return field.FieldType == TextFieldType.Parentheses || field.FieldType == TextFieldType.Brackets;
    }

    /// <summary>
    /// Committing a parentheses or brackets field closes the tip window.
    /// </summary>
    private void EventNexus_TextFieldCommitted(TextFieldEventArgs ea)
    {
      if (IsParenOrBracketTextField(ea.TextField))
        SmartExpressionHelper.CloseTipWindow();
    }

    /// <summary>
    /// The three GetVS* methods form a chain: each logs and returns null on a missing item or an
    /// exception, so the caller at the end needs only one null check.
    /// </summary>
    private EnvDTE.Properties GetVSProperties(string category, string page)
    {
      try
      {
        EnvDTE.Properties properties = CodeRush.ApplicationObject.get_Properties(category, page);
        if (properties == null)
        {
          LogBase<Log>.SendErrorWithStackTrace("Could not find EnvDTE.Properties object '{0}.{1}'", category, page);
        }
        return properties;
      }
      catch (Exception exc)
      {
        LogBase<Log>.SendException(string.Format("Exception occurred while retrieving EnvDTE.Properties object {0}.{1}", category, page), exc);
        return null;
      }
    }

    private EnvDTE.Property GetVSProperty(string category, string page, string name)
    {
      EnvDTE.Properties properties = GetVSProperties(category, page);
      if (properties == null)
        return null;
      try
      {
        EnvDTE.Property property = properties.Item(name);
        if (property == null)
          LogBase<Log>.SendErrorWithStackTrace("Could not find property, '{0}', in EnvDTE.Properties object '{1}.{2}'", name, category, page);
        return property;
      }
      catch (Exception exc)
      {
        LogBase<Log>.SendException(string.Format("Exception occurred while retrieving EnvDTE.Property object '{0}' from EnvDTE.Properties object '{1}.{2}'", name, category, page), exc);
        return null;
      }
    }

    private object GetVSPropertyValue(string category, string page, string name)
    {
      EnvDTE.Property property = GetVSProperty(category, page, name);
      if (property == null)
        return null;

      try
      {
        // Reading Value can throw, so it has its own try block.
        return property.Value;
      }
      catch (Exception exc)
      {
        LogBase<Log>.SendException(string.Format("Exception occurred while getting value for EnvDTE.Property '{0}'.", name), exc);
        return null;
      }
    }

    /// <summary>
    /// The C# text editor's AutoListParams option is read whatever the document language; a missing
    /// or non-bool value means no parameter info.
    /// </summary>
    private void DisplayParameterInfo()
    {
      object value = GetVSPropertyValue("TextEditor", "CSharp", "AutoListParams");
      if (value == null || !(value is bool))
        return;
      if ((bool)value == true)
        CodeRush.Command.Execute("Edit.ParameterInfo");
    }

    /// <summary>
    /// Returns the state that was replaced.
    /// </summary>
    private SmartExpressionState SetState(SmartExpressionState newState)
    {
      SmartExpressionState oldState = _State;
      _State = newState;
      return oldState;
    }

    /// <summary>
    /// True for RestState, None and every Inside* state, since all carry the 0x10000000 bit; false
    /// only for Typing* states. Example: InsideSmartBrackets is 0x10000002, and 0x10000002 &amp;
    /// 0x10000000 equals 0x10000000, so the test holds.
    /// </summary>
    private bool InRestState
    {
      get { return ((_State & SmartExpressionState.RestState) == SmartExpressionState.RestState); }
    }

    /// <summary>
    /// Does nothing when no unit is open; clearing _Undo lets OpenUndo start a new one.
    /// </summary>
    private void CloseUndo()
    {
      if (_Undo == null)
        return;
      _Undo.Close();
      _Undo = null;
    }

    /// <summary>
    /// Only one unit may be open: a second request is logged and ignored, leaving the first open.
    /// The unit belongs to the active document.
    /// </summary>
    private void OpenUndo(string description)
    {
      if (_Undo != null)
      {
        LogBase<Log>.SendErrorWithStackTrace("Could not open undo unit because an undo unit is already open.");
        return;
      }

      if (description == null)
        description = string.Empty;

      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      _Undo = document.NewCompoundAction(description, true);
    }

    private void BreakField()
    {
      CodeRush.Command.Execute("FieldBreak");
    }

    /// <summary>
    /// Removes an empty pair around the caret as one undo step and returns true so the caller
    /// cancels the normal backspace. Each kind found empty must be enabled with easy delete on, and
    /// the character just left of the caret must be its opener, so whitespace is allowed only on
    /// the right. Example: foo(|  ) loses the two spaces, then ), then (, leaving foo|.
    /// </summary>
    bool DoEasyDelete()
    {
      // not allowed if easy delete is turned off in options
      if (!Settings.EasyDeleteParens && !Settings.EasyDeleteBrackets && !Settings.EasyDeleteCurlyBrackets)
        return false;

      TextView textView = CodeRush.TextViews.Active;
      if (textView == null || textView.Selection.Exists)
        return false;

      bool emptyParens = InsideEmptyParens;
      bool emptyBrackets = InsideEmptyBrackets;
      bool emptyCurlyBrackets = InsideEmptyCurlyBrackets;

      if (!emptyParens && !emptyBrackets && !emptyCurlyBrackets)
        return false;

      if (emptyParens)
      {
        if (!Settings.ParensEnabled || !Settings.EasyDeleteParens)
          return false;
      }
      if (emptyBrackets)
      {
        if (!Settings.BracketsEnabled || !Settings.EasyDeleteBrackets)
          return false;
      }
      if (emptyCurlyBrackets)
      {
        if (!Settings.CurlyBracketsEnabled || !Settings.EasyDeleteCurlyBrackets)
          return false;
      }

      TextViewCaret caret = textView.Caret;
      if (emptyParens && caret.LeftChar != '(')
        return false;
      if (emptyBrackets && caret.LeftChar != '[')
        return false;
      if (emptyCurlyBrackets && caret.LeftChar != '{')
        return false;

      if (CanExecuteSmartExpression(SmartExpressionHelper.STR_EasyDeleteName, 
            SmartExpressionHelper.STR_EasyDeleteDescription) == false)
        return false;

      string deleteText = string.Empty;
      if (emptyParens == true)
        deleteText = "Delete enclosing parentheses";
      else if (emptyBrackets == true)
        deleteText = "Delete enclosing brackets";
      else
        deleteText = "Delete enclosing curly brackets";
      ICompoundAction undo = textView.TextDocument.NewCompoundAction(deleteText, true);

      try
      {
        // The field state is read before the deletes; the field is broken only if the caret was in
        // a field and still is afterwards.
        bool insideTextField = InTextField;

        caret.DeleteRightWhiteSpace();
        caret.DeleteRight(1);
        caret.DeleteLeft(1);
        if (insideTextField && InTextField)
          BreakField();

        return true;
      }
      finally
      {
        // The undo unit is closed even if a delete throws.
        undo.Close();
      }
    }

    /// <summary>
    /// Moves the caret past trailing closers and whitespace, steps over an existing ; or inserts
    /// one, formats the line and closes IntelliSense and tips, all in one undo step.
    /// </summary>
    private void DoSmartSemiColon(TextViewCaret caret)
    {
      ICompoundAction undo = caret.TextDocument.NewCompoundAction(SmartExpressionHelper.STR_SmartSemiColonName, true);
      try
      {
        char[] skipChars;
        // A } is skipped only when nothing but spaces, tabs and } remains to the right. Example:
        // right text ) } trims to ), which is not empty, so the caret stops before }; right text }
        // trims to empty, so the } is passed too.
        if (!string.IsNullOrEmpty(caret.RightText.TrimEnd(new char[] { ' ', '\t', '}' })))
          skipChars = new char[] { ' ', '\t', ')', ']' };
        else
          skipChars = new char[] { ' ', '\t', ')', ']', '}' };
        SmartExpressionHelper.MoveCaretAfterChars(skipChars);

        if (caret.RightChar == ';')
          caret.MoveRight(1);
        else
          caret.Insert(';');

        caret.TextDocument.FormatLine(caret.Line, true);
        SmartExpressionHelper.CloseIntellisense();
        SmartExpressionHelper.CloseTipWindow();
      }
      finally
      {
        undo.Close();
      }
      // Runs after the undo unit is closed, with the caret's final position passed as line,offset.
      CodeRush.Command.Execute("FieldBreakAllBefore", string.Format("{0},{1}", caret.Line, caret.Offset));
    }

    /// <summary>
    /// Deletes to the right only when all text right of the caret is whitespace, so no other text
    /// is removed.
    /// </summary>
    private void DeleteTrailingWhiteSpace(TextView textView)
    {
      if (textView == null)
        return;

      string rightText = textView.Caret.RightText;
      if (rightText.Length > 0 && rightText.Trim().Length == 0)
        textView.Caret.DeleteRightWhiteSpace();
    }

    /// <summary>
    /// Decides whether a closer may be added given the text right of the caret. Empty or
    /// whitespace-only text passes; otherwise only the first character is checked and must be a
    /// terminator, or an identifier character when checking parentheses with typecast parens
    /// allowed. Trimming is at the end only, so text starting with a space or tab passes through
    /// the terminator list. Example: ) x passes on ), while abc fails for brackets.
    /// </summary>
    bool IsValidRightText(string rightText, bool checkingParens)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(rightText))
        return true;

      char[] whiteSpaceChars = new char[]
              {
                '\t',       // 9
                '\n',       // 10, new line
                '\v',       // 11, vertical tab
                '\f',       // 12
                '\r',       // 13, carriage return
                ' ',        // 32
                '\u0085',   // 133
                '\u00a0',   // 160
                '\u1680',   // 5760
                '\u2000',   // 8192
                '\u2001',   // 8193
                '\u2002',   // 8194
                '\u2003',   // 8195
                '\u2004',   // 8196
                '\u2005',   // 8197
                '\u2006',   // 8198
                '\u2007',   // 8199
                '\u2008',   // 8200
                '\u2009',   // 8201
                '\u200a',   // 8202
                '\u200b',   // 8203
                '\u2028',   // 8232
                '\u2029',   // 8233
                '\u3000',   // 12288
                '\ufeff'    // 65279
              };

      string trimmedRightText = rightText.TrimEnd(whiteSpaceChars);
      if (trimmedRightText.Length == 0)
        return true;

      char c = trimmedRightText[0];

      if (checkingParens == true
        && Settings.AllowTypecastParens == true
        && IsIdentifierChar(c) == true)
        return true;

      char[] terminators = {'.', ',', '(', ')', '[', ']', '{', '}', ';', ' ', '\t'};
      foreach (char ch in terminators)
      {
        if (ch == c)
          return true;
      }
      return false;
    }

    /// <summary>
    /// A Box selection makes EditorCharacterTyping ignore the keystroke.
    /// </summary>
    bool IsBoxSelection()
    {
      TextView textView = CodeRush.TextViews.Active;
      if (textView == null)
        return false;

      return textView.Selection != null && textView.Selection.Mode == TextSelectionMode.Box;
    }

    /// <summary>
    /// Checks in order: the bracket settings, Visual Studio's and any third-party auto brace
    /// completion, then brace balance and the right-hand text. The brackets must either balance
    /// across the caret or balance on each side.
    /// </summary>
    bool CheckSmartBrackets(TextViewCaret caret)
    {
      if (!Settings.BracketsEnabled || !Settings.AutoBrackets || Settings.NeedDisableAll)
        return false;
      // visual studio has it's own auto brace completion setting and we should honor it
      if (CodeRush.VSSettings.IsAutoBraceCompletion(CodeRush.Language.Active))
        return false;

      if (CodeRush.ThirdPartyExtensions.IsAutoBraceCompleteOn == true)
        return false;

      string leftText;
      string rightText;
      caret.GetSurroundingText(out leftText, out rightText);
      // Example: left f[ scores -1 and right ] scores +1, so the sum is 0 and the caret counts as
      // inside; left a[ with an empty right sums to -1 and fits neither test, so no ] is added.
      if (!InsideBrackets(leftText, rightText) && !OutsideBrackets(leftText, rightText))
        return false;
      return IsValidRightText(rightText, false);
    }

    /// <summary>
    /// Same checks as CheckSmartBrackets, for curly braces.
    /// </summary>
    bool CheckSmartCurlyBrackets(TextViewCaret caret)
    {
      if (!Settings.CurlyBracketsEnabled || !Settings.AutoCurlyBrackets || Settings.NeedDisableAll)
        return false;
      // visual studio has it's own auto brace completion setting and we should honor it
      if (CodeRush.VSSettings.IsAutoBraceCompletion(CodeRush.Language.Active))
        return false;

      if (CodeRush.ThirdPartyExtensions.IsAutoBraceCompleteOn == true)
        return false;

      string leftText;
      string rightText;
      caret.GetSurroundingText(out leftText, out rightText);
      if (!InsideCurlyBrackets(leftText, rightText) && !OutsideCurlyBrackets(leftText, rightText))
        return false;
      return IsValidRightText(rightText, false);
    }

    /// <summary>
    /// Same checks as CheckSmartBrackets plus one more: with typecast parens not allowed, an
    /// identifier character right of the caret rejects the paren, so ( typed before a name stays a
    /// plain character.
    /// </summary>
    bool CheckSmartParens(TextViewCaret caret)
    {
      if (!Settings.ParensEnabled || !Settings.AutoParens || Settings.NeedDisableAll)
        return false;
      // visual studio has it's own auto brace completion setting and we should honor it
      if (CodeRush.VSSettings.IsAutoBraceCompletion(CodeRush.Language.Active))
        return false;

      if (CodeRush.ThirdPartyExtensions.IsAutoBraceCompleteOn == true)
        return false;

      string leftText;
      string rightText;
      caret.GetSurroundingText(out leftText, out rightText);
      if (Settings.AllowTypecastParens == false && IsIdentifierChar(CodeRush.StrUtil.FirstChar(rightText)))
        return false;
      if (!InsideParens(leftText, rightText) && !OutsideParens(leftText, rightText))
        return false;
      return IsValidRightText(rightText, true);
    }

    /// <summary>
    /// Allowed only when the first non-blank character right of the caret is ), ] or } with that
    /// kind's semicolon setting on, and not in a for header or a one-line lambda with a block. A }
    /// also has to pass CheckSmartSemiColonForCurlyBraces.
    /// </summary>
    bool CheckSmartSemiColon(TextDocument document, TextViewCaret caret)
    {
      if (!Settings.SmartParensSemiColon
        && !Settings.SmartBracketsSemiColon
        && !Settings.SmartCurlyBracketsSemiColon)
        return false;

      if (InForLoop || InSingleLineLambdaExpressionWithBlock(document))
        return false;

      string leftText;
      string rightText;
      caret.GetSurroundingText(out leftText, out rightText);
      char ch = CodeRush.StrUtil.FirstChar(rightText.TrimStart(new char[] { ' ', '\t' })); // eat any white space
      switch (ch)
      {
        case ')':
        case ']':
        case '}':
          // user had checkbox for auto semi-colon turned off for this type of brace!
          if (ch == ')' && !Settings.SmartParensSemiColon)
            return false;
          if (ch == ']' && !Settings.SmartBracketsSemiColon)
            return false;
          // special rules just for curly braces!!!
          if (ch == '}')
          {
            if (!Settings.SmartCurlyBracketsSemiColon)
              return false;
            if (!CheckSmartSemiColonForCurlyBraces(document, caret))
              return false;
          }
          return true;
      }
      return false;
    }

    /// <summary>
    /// Reparses if the text changed, then refuses inside event or property accessors. When an
    /// enclosing block with an end delimiter exists, the text from the caret to that end must hold
    /// non-whitespace, so a caret right before that block's own closing brace gets a normal ;.
    /// </summary>
    bool CheckSmartSemiColonForCurlyBraces(TextDocument document, TextViewCaret caret)
    {
      if (document == null)
        return false;

      CodeRush.Source.ParseIfTextChanged(document);
      LanguageElement activeNode = CodeRush.Source.Active;
      if (activeNode == null)
        return false;

      if (activeNode.GetParentEventAccessor() != null)
        return false;

      if (activeNode.GetParentPropertyAccessor() != null)
        return false;

      DelimiterCapableBlock parentDelimiterBlock = GetParentDelimiterBlock(activeNode);
      if (parentDelimiterBlock != null)
      {
        string text = document.GetText(caret.SourcePoint, parentDelimiterBlock.BlockEnd.Start);
        if (!string.IsNullOrEmpty(text))
          text = text.Trim();
        if (string.IsNullOrEmpty(text))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Walks up the parents to the first DelimiterCapableBlock whose BlockEnd is not empty; returns
    /// null once the parent chain runs out.
    /// </summary>
    DelimiterCapableBlock GetParentDelimiterBlock(LanguageElement activeNode)
    {
      if (activeNode == null)
        return null;

      DelimiterCapableBlock delimiterCapableBlock = activeNode.Parent as DelimiterCapableBlock;
      if (delimiterCapableBlock != null)
      {
        if (!delimiterCapableBlock.BlockEnd.IsEmpty)
          return delimiterCapableBlock;
      }

      return GetParentDelimiterBlock(activeNode.Parent);
    }

    /// <summary>
    /// The storage is disposed by the using block once Settings has read it.
    /// </summary>
    private void LoadSettings()
    {
      using (DecoupledStorage storage = OptSmartExpressions.Storage)
        Settings.Load(storage);
    }

    bool IsIdentifierChar(char ch)
    {
      return char.IsLetterOrDigit(ch) || ch == '_';
    }

    /// <summary>
    /// Counts each opener as -1 and each closer as +1, so a negative score means more openers.
    /// Example: a(b(c) scores -1 -1 +1, giving -1.
    /// </summary>
    int GetScore(string text, char openCharacter, char closeCharacter)
    {
      int score = 0;
      for (int i = 0; i < text.Length; i++)
      {
        if (text[i] == openCharacter)
          score--;
        else if (text[i] == closeCharacter)
          score++;
      }
      return score;
    }

    int ParenScore(string text)
    {
      return GetScore(text, '(', ')');
    }

    int BracketScore(string text)
    {
      return GetScore(text, '[', ']');
    }

    int CurlyBracketScore(string text)
    {
      return GetScore(text, '{', '}');
    }

    /// <summary>
    /// Inside tests: the two sides balance in total, such as one extra opener on the left matched
    /// by one extra closer on the right.
    /// </summary>
    bool InsideBrackets(string left, string right)
    {
      return (BracketScore(left) + BracketScore(right) == 0);
    }

    bool InsideCurlyBrackets(string left, string right)
    {
      return (CurlyBracketScore(left) + CurlyBracketScore(right) == 0);
    }

    bool InsideParens(string left, string right)
    {
      return (ParenScore(left) + ParenScore(right) == 0);
    }

    /// <summary>
    /// Outside tests: each side balances on its own.
    /// </summary>
    bool OutsideBrackets(string left, string right)
    {
      return (BracketScore(left) == 0 && BracketScore(right) == 0);
    }

    bool OutsideCurlyBrackets(string left, string right)
    {
      return (CurlyBracketScore(left) == 0 && CurlyBracketScore(right) == 0);
    }

    bool OutsideParens(string left, string right)
    {
      return (ParenScore(left) == 0 && ParenScore(right) == 0);
    }


    private void ctxJustInsertedClosingCurlyBracket_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = _JustInsertedClosingCurlyBracket;
    }

    private void ctxJustInsertedClosingBracket_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = _JustInsertedClosingBracket;
    }

    private void ctxJustInsertedClosingParen_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = _JustInsertedClosingParen;
    }

    /// <summary>
    /// The on-this-line answers also hold right after an insertion, before the caret has moved.
    /// </summary>
    private void ctxInsertedClosingCurlyBracketOnThisLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = (_InsertedClosingCurlyBracketOnThisLine || _JustInsertedClosingCurlyBracket);
    }

    private void ctxInsertedClosingBracketOnThisLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = (_InsertedClosingBracketOnThisLine || _JustInsertedClosingBracket);
    }

    private void ctxInsertedClosingParenOnThisLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = (_InsertedClosingParenOnThisLine || _JustInsertedClosingParen);
    }

    void SmartExpressionsPlugIn_LineChangesCommitted(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, LineChangedHints hint)
    {
    }

    /// <summary>
    /// Detects a for header from the trimmed left text: it must start with for, in any case, and
    /// the fourth character must be a space or (. Example: for (int i gives true, while format( has
    /// m at index 3 and gives false.
    /// </summary>
    private bool InForLoop
    {
      get
      {
        string left = CodeRush.Caret.LeftText.Trim();
        bool isForLoop = false;
        // Length must exceed 3 so that index 3 exists. Both "for(" and "for (i" are treated
        // as loops.
        if (left.Length > 3)
        {
          char separator = left[3];
          if (separator == ' ' || separator == '(')
            isForLoop = true;
        }
        return (left.ToLower().StartsWith("for") & isForLoop);
      }
    }

    private bool InTextField
    {
      get
      {
        return (CodeRush.Context.Satisfied("System\\In TextField") == DevExpress.CodeRush.Core.ContextResult.Satisfied);
      }
    }

    /// <summary>
    /// Reparses if the text changed, then looks at the active node. A one-line anonymous method
    /// with a block start counts. A node found by GetParent is used only when it is an
    /// AnonymousMethodExpression: it counts if it is one line with a block, or if it starts on the
    /// caret line and has a block. With no such node the check falls back to whether the trimmed
    /// left text contains =&gt;.
    /// </summary>
    private bool InSingleLineLambdaExpressionWithBlock(TextDocument document)
    {
      CodeRush.Source.ParseIfTextChanged(document);
      LanguageElement activeNode = CodeRush.Source.Active;
      if (activeNode == null)
        return false;

      AnonymousMethodExpression method = activeNode as AnonymousMethodExpression;
      if (method != null)
      {
        if (method.Range.LineCount == 1)
          return !method.BlockStart.IsEmpty;
        else
          return false;
      }

      method = activeNode.GetParent(LanguageElementType.MethodStatement, LanguageElementType.TypeDeclaration) as AnonymousMethodExpression;
      if (method != null)
      {
        if (method.Range.LineCount == 1 && !method.BlockStart.IsEmpty)
          return true;
        else
          return method.StartLine == CodeRush.Caret.Line
            ? (!method.BlockStart.IsEmpty) : false;
      }

      return CodeRush.Caret.LeftText.Trim().ToLower().Contains("=>");
    }

    /// <summary>
    /// True when the trimmed left text ends with [, the trimmed right text starts with ], and the
    /// brackets balance across the caret, so only whitespace lies between the pair.
    /// </summary>
    private bool InsideEmptyBrackets
    {
      get
      {
        string leftText;
        string rightText;
        CodeRush.Caret.GetSurroundingText(out leftText, out rightText);
        leftText = leftText.Trim();
        rightText = rightText.Trim();

        if (CodeRush.StrUtil.LastChar(leftText) != '[')
          return false;
        if (CodeRush.StrUtil.FirstChar(rightText) != ']')
          return false;
        if (!InsideBrackets(leftText, rightText))
          return false;
        return true;
      }
    }

    /// <summary>
    /// Same test for curly braces.
    /// </summary>
    private bool InsideEmptyCurlyBrackets
    {
      get
      {
        string leftText;
        string rightText;
        CodeRush.Caret.GetSurroundingText(out leftText, out rightText);
        leftText = leftText.Trim();
        rightText = rightText.Trim();

        if (CodeRush.StrUtil.LastChar(leftText) != '{')
          return false;
        if (CodeRush.StrUtil.FirstChar(rightText) != '}')
          return false;
        if (!InsideCurlyBrackets(leftText, rightText))
          return false;
        return true;
      }
    }

    /// <summary>
    /// Same test for parentheses.
    /// </summary>
    private bool InsideEmptyParens
    {
      get
      {
        string leftText;
        string rightText;
        CodeRush.Caret.GetSurroundingText(out leftText, out rightText);
        leftText = leftText.Trim();
        rightText = rightText.Trim();

        if (CodeRush.StrUtil.LastChar(leftText) != '(')
          return false;
        if (CodeRush.StrUtil.FirstChar(rightText) != ')')
          return false;
        if (!InsideParens(leftText, rightText))
          return false;
        return true;
      }
    }

    /// <summary>
    /// Created on first use, so callers always get an instance; LoadSettings fills it.
    /// </summary>
    public SmartExpressionsSettings Settings
    {
      get
      {
        if (_Settings == null)
          _Settings = new SmartExpressionsSettings();
        return _Settings;
      }
    }

    /// <summary>
    /// Gate checked by most handlers: the language must qualify, at least one pair kind must be
    /// enabled, and NeedDisableAll must be off.
    /// </summary>
    public bool SmartExpressionsEnabled
    {
      get
      {
        if (!_Enabled)
          return false;
        if (!Settings.ParensEnabled && !Settings.BracketsEnabled && !Settings.CurlyBracketsEnabled)
          return false;
        return !Settings.NeedDisableAll;
      }
    }

    /// <summary>
    /// Returns the state and every insertion flag to their starting values.
    /// </summary>
    private void ClearState()
    {
      _State = SmartExpressionState.RestState;
      _JustInsertedClosingParen = false;
      _JustInsertedClosingBracket = false;
      _JustInsertedClosingCurlyBracket = false;
      _InsertedClosingBracketOnThisLine = false;
      _InsertedClosingCurlyBracketOnThisLine = false;
      _InsertedClosingParenOnThisLine = false;
    }

    /// <summary>
    /// Closing a document forgets any pending pair, but only when smart expressions are enabled.
    /// </summary>
    private void SmartExpressionsPlugIn_DocumentClosing(DocumentEventArgs ea)
    {
      if (!SmartExpressionsEnabled)
        return;
      ClearState();
    }

    /// <summary>
    /// RestState and None share 0x10000000. Each Inside* value adds a low bit to that same bit, so
    /// InRestState treats it as rest, while Typing* values lack the bit; EditorCharacterTyped
    /// therefore acts only on a Typing* state.
    /// </summary>
    private enum SmartExpressionState
    {
      RestState                 = 0x10000000,
      None                      = 0x10000000,
      InsideSmartParenthesis    = 0x10000001,
      InsideSmartBrackets       = 0x10000002,
      InsideSmartCurlyBrackets  = 0x10000004,

      TypingOpenParenthesis     = 0x00000010,
      TypingOpenBracket         = 0x00000020,
      TypingOpenCurlyBracket    = 0x00000040
    }
  }
}
