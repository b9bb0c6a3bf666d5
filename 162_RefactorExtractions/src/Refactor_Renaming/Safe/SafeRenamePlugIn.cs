/*
 * Provides a refactoring that renames a public or protected method or property and inserts extra
 * generated code next to it. Availability runs through TestAvailability, which checks the project,
 * caret position, visibility and member kind. Applying it derives a new name with
 * CalcNewMemberName, then runs ApplyRefactoring inside one multi-file compound action.
 * ApplyRefactoring records edit points and bound ranges in fields, deletes the member's modifiers
 * and name, and types a linked new name in their place. It then jumps to a stored insertion point,
 * inserts the expansion, relinks internal references, reformats and selects the name.
 */
using System;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using EnvDTE80;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using EditPoint = DevExpress.CodeRush.Core.EditPoint;
using Property = DevExpress.CodeRush.StructuralParser.Property;
using OptSafeRename = Refactor_Renaming.Options.PluginOptions_SafeRename;
namespace Refactor_Renaming.Safe
{
  public partial class SafeRenamePlugIn : StandardPlugIn
  {
    /// <summary>
    /// Cap on the length of the base name taken from the old member name, applied before the prefix
    /// is added and before the name is made unique.
    /// </summary>
    private const int INT_MaxNameLength = 30;
    /// <summary>
    /// Name under which StoreInsertionPoint records the insertion point and which
    /// GotoInsertionPoint jumps back to; the two must use the same name.
    /// </summary>
    private const string STR_SafeRenameInsertionPoint = "$SafeRename$";
    /// <summary>
    /// Set at the start of rpSafeRename_Apply and read by GetResultExpansion, so it only holds a
    /// meaningful value during an apply.
    /// </summary>
    private string _LanguageID;
    /// <summary>
    /// Edit point at the start of the member name; because it is an edit point it keeps marking the
    /// name after earlier text is deleted or inserted.
    /// </summary>
    private EditPoint _NamePoint;
    /// <summary>
    /// Start and end of the member's full block range, recorded before editing; FormatTotalRange,
    /// GetLinkedIdentifierList and DeleteFirstEmptyLine rebuild the range from these after the
    /// edits.
    /// </summary>
    private EditPoint _FormatStartPoint;
    private EditPoint _FormatEndPoint;
    /// <summary>
    /// Ranges of references to a function's implicit variable, bound to the document by
    /// BindInternalMethodReferences and unbound again in ApplyRefactoring's finally block.
    /// </summary>
    private ArrayList _InternalReferences;
    /// <summary>
    /// Copied from the Safe Rename options page by TransferOptionsToFields and put in front of
    /// every new member name.
    /// </summary>
    private string _NamePrefix;
    private DevExpress.Refactor.Core.RefactoringProvider rpSafeRename;
    private System.ComponentModel.IContainer components;
    public SafeRenamePlugIn()
    {
      InitializeComponent();
      LoadUserInterfaceText();
    }

    /// <summary>
    /// Text command that moves the expansion cursor to the insertion point stored under
    /// STR_SafeRenameInsertionPoint; GetResultExpansion embeds it between the linked name and the
    /// generated code.
    /// </summary>
    protected static string GotoInsertionPoint
    {
      get { return CodeRush.TextCommands.Format("GotoInsertionPoint", new string[] { SafeRenamePlugIn.STR_SafeRenameInsertionPoint }); }
    }


    #region LoadUserInterfaceText
    public void LoadUserInterfaceText()
    {
      rpSafeRename.Description = DevExpress.Refactor.Core.UI.SafeRename.Description;
      rpSafeRename.DisplayName = DevExpress.Refactor.Core.UI.SafeRename.Name;
    }
    #endregion
    /// <summary>
    /// Loads options once at start-up; SafeRenamePlugIn_OptionsChanged reloads them when the page
    /// changes later.
    /// </summary>
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      LoadOptions();
    }
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }
    #region InitializeComponent
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.rpSafeRename = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpSafeRename)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpSafeRename
      // 
      this.rpSafeRename.ActionHintText = "";
      this.rpSafeRename.AutoActivate = true;
      this.rpSafeRename.AutoUndo = false;
      this.rpSafeRename.Description = "$Safe rename non-private methods and properties";
      this.rpSafeRename.ProviderName = "Safe Rename";
      this.rpSafeRename.Register = true;
      this.rpSafeRename.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSafeRename_CheckAvailability);
      this.rpSafeRename.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpSafeRename_LanguageSupported);
      this.rpSafeRename.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSafeRename_Apply);
      // 
      // SafeRenamePlugIn
      // 
      this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.SafeRenamePlugIn_OptionsChanged);
      ((System.ComponentModel.ISupportInitialize)(this.rpSafeRename)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion
    /// <summary>
    /// Returns the element itself when it is an HTML script block, otherwise its enclosing script
    /// block, or null outside any script.
    /// </summary>
    private HtmlScriptDefinition GetActiveScript(LanguageElement active)
    {
      if (active == null)
        return null;
      if (active is HtmlScriptDefinition)
        return active as HtmlScriptDefinition;
      return active.GetParent(LanguageElementType.HtmlScriptDefinition) as HtmlScriptDefinition;
    }
    /// <summary>
    /// Formats the script block around the element before rpSafeRename_Apply reparses, so the parse
    /// works on formatted script text; does nothing outside HTML script.
    /// </summary>
    private void PrepareActiveSript(LanguageElement active)
    {
      HtmlScriptDefinition script = GetActiveScript(active);
      if (script == null)
        return;
      CodeRush.Documents.ActiveTextDocument.Format(script.InnerRange);
    }
    #region TransferOptionsToFields
    private void TransferOptionsToFields(SafeRenameOptions options)
    {
      _NamePrefix = options.NamePrefix;
    }
    #endregion
    #region LoadOptions
    private void LoadOptions()
    {
      SafeRenameOptions options = OptSafeRename.LoadOptions();
      TransferOptionsToFields(options);
    }
    #endregion
    #region CalcNewMemberName
    /// <summary>
    /// Builds the new name from the old one: it trims characters from the end that cannot end an
    /// identifier and characters from the start that cannot begin one. It cuts the result to 30
    /// characters, prepends _NamePrefix and asks NameCollision for a name unique in the parent
    /// scope. For example, a trimmed 40-character name keeps its first 30 characters before the
    /// prefix is added. A null member gives an empty string, which SelectName treats as "just move
    /// the caret".
    /// </summary>
    private string CalcNewMemberName(Member member)
    {
      if (member == null)
        return string.Empty;
      string result = member.Name;
      // An empty old name falls back to "Name" so the prefix always has a base to attach to.
      if (CodeRush.StrUtil.IsNullOrEmpty(result))
        result = "Name";
      int leftOffset = 0;
      // Walks backwards until the first valid trailing character; if none is valid, leftOffset
      // equals the length and the whole string is removed.
      for (int i = result.Length - 1; i >= 0; i --)
      {
        if (CodeRush.Language.IsTrailingIdentifierChar(result[i]))
          break;
        leftOffset ++;
      }
      if (leftOffset > 0)
        result = result.Remove(result.Length - leftOffset, leftOffset);
      leftOffset = 0;
      for (int i = 0; i < result.Length; i++)
      {
        if (CodeRush.Language.IsLeadingIdentifierChar(result[i]))
          break;
        leftOffset ++;
      }
      if (leftOffset > 0)
        result = result.Remove(0, leftOffset);
      if (result.Length > SafeRenamePlugIn.INT_MaxNameLength)
        result = result.Substring(0, SafeRenamePlugIn.INT_MaxNameLength);
      // The prefix is added after truncation, so the final name can be longer than
      // INT_MaxNameLength.
      result = _NamePrefix + result;
      if (member.Parent != null)
        result = NameCollision.GetUniqueNameInsideScope(member.Parent, result);
      return result;
    }
    #endregion
    #region GetParentMember
    /// <summary>
    /// Returns the element itself when it is a method or property, otherwise the method or property
    /// that contains it, or null.
    /// </summary>
    private Member GetParentMember(LanguageElement element)
    {
      if (element == null)
        return null;
      if (element is Method)
        return element as Method;
      if (element is DevExpress.CodeRush.StructuralParser.Property)
        return element as Property;
      return element.GetParentMethodOrProperty() as Member;
    }
    #endregion
    #region GetEditPointFromSourcePoint
    /// <summary>
    /// Returns null for an empty point or when no text document is active; callers must check for
    /// null before use.
    /// </summary>
    private EditPoint GetEditPointFromSourcePoint(SourcePoint point, bool pushable)
    {
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (point == SourcePoint.Empty || document == null)
        return null;
      EditPoint result = CodeRush.EditPoints.New(document, point);
      result.IsPushable = pushable;
      return result;
    }
    #endregion
    #region StoreInsertionPoint
    /// <summary>
    /// Returns false without storing anything for an empty point or when no document is active.
    /// </summary>
    private bool StoreInsertionPoint(SourcePoint point, bool makePushable)
    {
      if (point.IsEmpty)
        return false;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document == null)
        return false;
      if (makePushable)
        document.StoreInsertionPoint(SafeRenamePlugIn.STR_SafeRenameInsertionPoint, point, InsertionPointOptions.Pushable);
      else
        document.StoreInsertionPoint(SafeRenamePlugIn.STR_SafeRenameInsertionPoint, point);
      return true;
    }
    #endregion
    #region StoreNamePoint
    private void StoreNamePoint(Member member)
    {
      _NamePoint = GetEditPointFromSourcePoint(member.NameRange.Start, false);
    }
    #endregion
    #region StoreFormatRange
    /// <summary>
    /// Clears both points first so an empty range leaves no stale points from a previous apply. The
    /// end point is created pushable and the start point is not, which differs only in how each
    /// reacts to text inserted exactly at it.
    /// </summary>
    private void StoreFormatRange(SourceRange formatRange)
    {
      _FormatStartPoint = null;
      _FormatEndPoint = null;
      if (formatRange.IsEmpty)
        return;
      _FormatStartPoint = GetEditPointFromSourcePoint(formatRange.Start, false);
      _FormatEndPoint = GetEditPointFromSourcePoint(formatRange.End, true);
    }
    #endregion
    #region RemoveLinksFromRange
    /// <summary>
    /// Breaks existing linked identifiers inside the member's range so the links created by the new
    /// expansion do not mix with older ones.
    /// </summary>
    private void RemoveLinksFromRange(SourceRange range)
    {
      if (range.IsEmpty)
        return;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document == null)
        return;
      CodeRush.LinkedIdentifiers.BreakAllLinksInRange(document, range);
    }
    #endregion
    #region CollectRange
    private void CollectRange(ArrayList list, SourceRange range)
    {
      if (range.IsEmpty)
        return;
      list.Add(range);
    }
    #endregion
    #region GetInitialMemberEditRanges
    /// <summary>
    /// Collects the text to delete from the original member: the virtual/override/abstract modifier
    /// when it overrides, the overloads and sealed modifiers, the name, and for properties the
    /// override and virtual modifiers of each accessor. Empty ranges are skipped by CollectRange,
    /// and a null member yields an empty list.
    /// </summary>
    private ArrayList GetInitialMemberEditRanges(Member member)
    {
      ArrayList ranges = new ArrayList();
      if (member == null)
        return ranges;
      if (member.IsOverride)
      {
        SourceRange range = member.VirtualOverrideAbstractRange;
        // Extends the modifier range by one column on its line so the character after the keyword
        // is deleted with it.
        if (!range.IsEmpty)
          range.End = range.End.OffsetPoint(0, 1);
        CollectRange(ranges, range);
      }
      CollectRange(ranges, member.OverloadsRange);
      CollectRange(ranges, member.SealedRange);
      CollectRange(ranges, member.NameRange);
      if (member is Property)
      {
        Property prop = (Property)member;
        Set setter = prop.Setter;
        if (setter != null)
        {
          CollectRange(ranges, setter.OverrideRange);
          CollectRange(ranges, setter.VirtualRange);
        }
        Get getter = prop.Getter;
        if (getter != null)
        {
          CollectRange(ranges, getter.OverrideRange);
          CollectRange(ranges, getter.VirtualRange);
        }
      }
      return ranges;
    }
    #endregion
    #region BindRanges
    /// <summary>
    /// Binds each range to the document so it keeps matching its text while earlier ranges are
    /// deleted. The bound value is written back into the list so DeleteRanges deletes the bound
    /// range.
    /// </summary>
    private void BindRanges(TextDocument document, ArrayList ranges)
    {
      if (document == null)
        return;
      for (int i = 0; i < ranges.Count; i++)
      {
        SourceRange range = (SourceRange)ranges[i];
        range.BindToCode(document);
        ranges[i] = range;
      }
    }
    #endregion
    #region UnboundRanges
    private void UnboundRanges(ArrayList ranges)
    {
      for (int i = 0; i < ranges.Count; i++)
      {
        if (((SourceRange)ranges[i]).IsBoundToCode)
          ((SourceRange)ranges[i]).RemoveBinding();
      }
    }
    #endregion
    #region DeleteRanges
    /// <summary>
    /// Binds all ranges before deleting any, because each deletion shifts the positions of text
    /// after it; the finally block releases the bindings even if a deletion throws.
    /// </summary>
    private void DeleteRanges(ArrayList ranges)
    {
      if (ranges == null || ranges.Count == 0)
        return;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      BindRanges(document, ranges);
      try
      {
        for (int i = 0; i < ranges.Count; i++)
          document.DeleteText((SourceRange)ranges[i]);
      }
      finally
      {
        UnboundRanges(ranges);
      }
    }
    #endregion
    #region EditInitialMember
    private void EditInitialMember(Member member)
    {
      if (member == null)
        return;
      ArrayList ranges = GetInitialMemberEditRanges(member);
      DeleteRanges(ranges);
    }
    #endregion
    #region GetLinkedIdentifierList
    /// <summary>
    /// Rebuilds the member's range from the format edit points and returns the list of the first
    /// linked identifier found in it. This lets the internal references join the link group of the
    /// new name; it returns null when the points, range or links are missing.
    /// </summary>
    private ILinkedIdentifierList GetLinkedIdentifierList()
    {
      if (_FormatStartPoint == null || _FormatEndPoint == null)
        return null;
      SourceRange range = new SourceRange(_FormatStartPoint.ToSourcePoint(), _FormatEndPoint.ToSourcePoint());
      if (range.IsEmpty)
        return null;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      ILinkedIdentifier[] identifiers = CodeRush.LinkedIdentifiers.Find(document, range);
      if (identifiers == null || identifiers.Length == 0)
        return null;
      return identifiers[0].List;
    }
    #endregion
    #region BindInternalMethodReferences
    /// <summary>
    /// Always resets _InternalReferences, then fills it only for functions that have an implicit
    /// variable. It collects the ranges of element-reference expressions to that variable, bound so
    /// they follow the edits made before LinkInternalMethodReferences uses them.
    /// </summary>
    private void BindInternalMethodReferences(Method method)
    {
      _InternalReferences = new ArrayList();
      if (method == null || method.MethodType != MethodTypeEnum.Function || !method.HasImplicitVariable)
        return;
      ArrayList refs = method.ImplicitVariable.References;
      if (refs == null || refs.Count == 0)
        return;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      for (int i = 0; i < refs.Count; i++)
      {
        ElementReferenceExpression expressionRef = refs[i] as ElementReferenceExpression;
        if (expressionRef != null)
        {
          SourceRange range = expressionRef.Range;
          range.BindToCode(document);
          _InternalReferences.Add(range);
        }
      }
    }
    #endregion
    #region LinkInternalMethodReferences
    /// <summary>
    /// Replaces each bound reference with the new name and adds the resulting range to the linked
    /// list, so editing the new name also edits these references.
    /// </summary>
    private void LinkInternalMethodReferences(ILinkedIdentifierList list, string newName)
    {
      if (list == null || _InternalReferences == null || _InternalReferences.Count == 0)
        return;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      for (int i = 0; i < _InternalReferences.Count; i++)
      {
        SourceRange oldRange = (SourceRange)_InternalReferences[i];
        SourceRange newRange = document.SetText(oldRange, newName);
        list.Add(newRange);
      }
    }
    #endregion
    #region MoveCaretToNamePoint
    private void MoveCaretToNamePoint()
    {
      if (_NamePoint == null)
        return;
      CodeRush.Caret.MoveTo(_NamePoint.ToSourcePoint());
    }
    #endregion
    #region SelectName
    /// <summary>
    /// Selects the new name starting at the stored name point, with the range built from the name's
    /// end back to its start. An empty name only moves the caret there.
    /// </summary>
    private void SelectName(string newMemberName)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(newMemberName))
      {
        MoveCaretToNamePoint();
        return;
      }
      if (_NamePoint == null)
        return;
      SourcePoint start = _NamePoint.ToSourcePoint();
      SourcePoint end = start.OffsetPoint(0, newMemberName.Length);
      SourceRange range = new SourceRange(end, start);
      CodeRush.Documents.ActiveTextDocument.ActiveView.Selection.Set(range);
    }
    #endregion
    #region FormatTotalRange
    /// <summary>
    /// Formats the whole rebuilt member range after the expansion; it does nothing if either point
    /// was never stored.
    /// </summary>
    private void FormatTotalRange()
    {
      if (_FormatStartPoint == null || _FormatEndPoint == null)
        return;
      SourceRange range = new SourceRange(_FormatStartPoint.ToSourcePoint(), _FormatEndPoint.ToSourcePoint());
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document != null)
        document.Format(range, false, true);
    }
    #endregion
    #region DeleteFirstEmptyLine
    /// <summary>
    /// Applies only to Basic: if the line at the format start point is blank after trimming, it is
    /// deleted. Such a line can come from the "\r\n" inserted in ExecuteChanges together with the
    /// newline added in GetResultExpansion.
    /// </summary>
    private void DeleteFirstEmptyLine()
    {
      if (!CodeRush.Language.IsBasic || _FormatStartPoint == null)
        return;
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      string line = document.GetText(_FormatStartPoint.Line);
      if (line == null)
        return;
      line = line.Trim();
      if (line == String.Empty)
        document.DeleteLine(_FormatStartPoint.Line);
    }
    #endregion
    #region GetUsingReference
    /// <summary>
    /// Produces the text of System.ComponentModel as a dotted member-access reference in the active
    /// language's syntax.
    /// </summary>
    private string GetUsingReference(string qualifier, string name)
    {
      ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
      builder.AddMemberAccessReference(null, qualifier, name, MemberAccesOperatorType.Dot);
      return builder.GenerateCode();
    }
    #endregion
    #region GetResultExpansion
    /// <summary>
    /// Assembles the text that TextExpansions.Insert types at the caret: a command adding the
    /// System.ComponentModel namespace, then the linked new name, which lands at the old name
    /// position. Next comes a jump to the stored insertion point, a newline on Basic, and finally
    /// the code generated by Renaming.GetSafeExpansion with its last line terminator removed.
    /// </summary>
    private string GetResultExpansion(Member member, string newMemberName)
    {
      string result = Renaming.GetSafeExpansion(member, TextCommands.MultiLink(newMemberName), _LanguageID);
      string linkedName = TextCommands.MultiLink(newMemberName);
      result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
      System.Text.StringBuilder expansion = new System.Text.StringBuilder();
      string reference = GetUsingReference("System", "ComponentModel");
      expansion.Append(CodeRush.TextCommands.Format("AddNamespace", new string[] { reference }));
      expansion.Append(linkedName);
      expansion.Append(GotoInsertionPoint);
      if (CodeRush.Language.IsBasic)
        expansion.Append("\r\n");
      expansion.Append(result);
      return expansion.ToString();
    }
    #endregion
    #region ExecuteChanges
    /// <summary>
    /// Deletes the member's name and modifiers, puts the caret at the old name position, and stores
    /// the insertion point. Usually that point is the member start; when the member has no
    /// enclosing class, interface, struct or module and the language needs members in order, it is
    /// the member end and is made pushable. A newline is inserted there before the expansion runs.
    /// </summary>
    private void ExecuteChanges(Member member, SourceRange memberRange, string newMemberExpasion)
    {
      EditInitialMember(member);
      MoveCaretToNamePoint();
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      SourcePoint insertionPoint = memberRange.Start;
      bool needPushable = member.GetParentClassInterfaceStructOrModule() == null && CodeRush.Language.HasSerialMembersOrder();
      if (needPushable)
        insertionPoint = memberRange.End;
      StoreInsertionPoint(insertionPoint, needPushable);
      document.InsertText(insertionPoint, "\r\n");
      CodeRush.TextExpansions.Insert(newMemberExpasion);
      DeleteFirstEmptyLine();
      FormatTotalRange();
    }
    #endregion
    #region GetMethodImplementations
    /// <summary>
    /// Searches the whole active solution for implementations of the prototype; it returns null
    /// without a prototype or an open solution.
    /// </summary>
    private IElementCollection GetMethodImplementations(MethodPrototype method)
    {
      if (method == null)
        return null;
      LanguageElement solution = CodeRush.Source.ActiveSolution;
      if (solution == null)
        return null;
      return new MethodImplementationSearcher(new SourceTreeResolver()).Search(solution, method);
    }
    #endregion
    #region GetMethods
    /// <summary>
    /// Converts the found implementations into language elements and keeps only methods; it returns
    /// null rather than an empty array when nothing is found or converted.
    /// </summary>
    private Method[] GetMethods(IElementCollection implementations)
    {
      if (implementations == null || implementations.Count == 0)
        return null;
      LanguageElementCollection converted = LanguageElementRestorer.ConvertToLanguageElements(implementations);
      if (converted == null || converted.Count == 0)
        return null;
      LanguageElementCollection list = new LanguageElementCollection();
      int count = converted.Count;
      for (int i = 0; i < count; i++)
      {
        Method method = converted[i] as Method;
        if (method != null)
          list.Add(method);
      }
      return (Method[])list.ToArray(typeof(Method));
    }
    #endregion
    #region ChangeImplementationIfNeeded
    /// <summary>
    /// For a method prototype, renames only the first implementation found, possibly in another
    /// file. It opens that file's buffer if it is not already open and writes the linked new name
    /// over its name range. Each changed range is then registered as a multi-link so it edits
    /// together with the other occurrences.
    /// </summary>
    private void ChangeImplementationIfNeeded(Method element, string newMemberName)
    {
      MethodPrototype prototyep = element as MethodPrototype;
      if (prototyep == null)
        return;
      IElementCollection implementations = GetMethodImplementations(prototyep);
      Method[] list = GetMethods(implementations);
      if (list == null || list.Length == 0)
        return;
      string fileName = list[0].FileNode.Name;
      if (CodeRush.StrUtil.IsNullOrEmpty(fileName))
        return;
      ITextBuffer buffer = CodeRush.TextBuffers[fileName];
      if (buffer == null)
        buffer = CodeRush.TextBuffers.Open(fileName);
      if (buffer == null)
        return;
      string linkedName = TextCommands.MultiLink(newMemberName);
      SourceRange nameRange = list[0].NameRange;
      SourceRange[] ranges = new SourceRange[] { nameRange };
      FileSourceRangeCollection changedRanges = CodeRush.File.ChangeFile(fileName, ranges, linkedName);
      if (changedRanges == null || changedRanges.Count == 0)
        return;
      for (int i = 0; i < changedRanges.Count; i++)
      {
        SourceRange[] list1 = changedRanges[i].Data as SourceRange[];
        if (list1 != null)
          foreach (SourceRange range in list1)
          {
            string text = buffer.GetText(range);
            CodeRush.LinkedIdentifiers.AddMultiLink(buffer, range, text);
          }
      }
    }
    #endregion
    #region AddProtorypeIfNeeded
    /// <summary>
    /// For a method with a name qualifier that is not a statement block, generates a prototype
    /// named with the linked new name and adds it through Source.AddPrototype.
    /// </summary>
    private void AddProtorypeIfNeeded(Method method, string newMemberName)
    {
      if (method == null || method.NameQualifier == null || method.ElementType == LanguageElementType.StatementBlockOrMethod)
        return;
      MethodPrototype prototype = method.CreateMethodPrototype();
      prototype.Name = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(newMemberName);
      string prototypeExpansion = CodeRush.Language.GenerateElement(prototype);
      CodeRush.Source.AddPrototype(method, prototypeExpansion);
    }
    #endregion
    #region ChangeMethodOrPrototype
    private void ChangeMethodOrPrototype(Method method, string newMemberName)
    {
      if (method == null)
        return;
      ChangeImplementationIfNeeded(method, newMemberName);
      AddProtorypeIfNeeded(method, newMemberName);
    }
    #endregion
    #region ChangeMember
    /// <summary>
    /// Runs the prototype/implementation changes and the main edit inside one source update and one
    /// multi-link container group. The finally block closes both even when an edit throws.
    /// </summary>
    private void ChangeMember(Member member, SourceRange memberRange, string expansion, string newMemberName)
    {
      CodeRush.Source.BeginUpdate();
      IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
      try
      {
        ChangeMethodOrPrototype(member as Method, newMemberName);
        ExecuteChanges(member, memberRange, expansion);
      }
      finally
      {
        group.Close();
        CodeRush.Source.EndUpdate();
      }
    }
    #endregion
    #region ApplyRefactoring
    /// <summary>
    /// The expansion is built and the edit points and references are recorded before any text
    /// changes, because they read positions from the current parse. RemoveLinksFromRange must
    /// precede ChangeMember so the new links start clean. An empty full block range is logged and
    /// nothing is changed.
    /// </summary>
    private void ApplyRefactoring(DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea, Member member, string newMemberName)
    {
      if (member == null)
        return;
      SourceRange memberRange = member.GetFullBlockRange();
      if (memberRange.IsEmpty)
      {
        Log.SendErrorWithStackTrace("Safe Rename: Refactoring was not applied because member.GetFullBlockRange() returned an empty SourceRange.");
        return;
      }
      string expansion = GetResultExpansion(member, newMemberName);
      StoreFormatRange(memberRange);
      StoreNamePoint(member);
      BindInternalMethodReferences(member as Method);
      try
      {
        RemoveLinksFromRange(memberRange);
        ChangeMember(member, memberRange, expansion, newMemberName);
        LinkInternalMethodReferences(GetLinkedIdentifierList(), newMemberName);
      }
      finally
      {
        UnboundRanges(_InternalReferences);
      }
      SelectName(newMemberName);
    }
    #endregion
    #region VisibilityIsValid
    /// <summary>
    /// Accepts only public, protected and protected internal members; a null element or any other
    /// visibility is rejected.
    /// </summary>
    private bool VisibilityIsValid(AccessSpecifiedElement element)
    {
      return element != null && (element.Visibility == MemberVisibility.Public || element.Visibility == MemberVisibility.Protected || element.Visibility == MemberVisibility.ProtectedInternal);
    }
    #endregion
    #region HasParamArrays
    /// <summary>
    /// True when any parameter is a param array; checked only for C++ in MethodIsValid.
    /// </summary>
    private bool HasParamArrays(Method method)
    {
      if (method == null || method.ParameterCount == 0)
        return false;
      for (int i = 0; i < method.ParameterCount; i++)
      {
        Param param = method.Parameters[i] as Param;
        if (param != null && param.IsParamArray)
          return true;
      }
      return false;
    }
    #endregion
    #region MethodIsValid
    /// <summary>
    /// Rejects constructors, destructors, DllImport methods, and methods with any of the abstract,
    /// access, extern, override or virtual characteristics.
    /// </summary>
    private bool MethodIsValid(Method method)
    {
      if (method == null || method.MethodType == MethodTypeEnum.Constructor || method.MethodType == MethodTypeEnum.Destructor)
        return false;
      if (method.HasDllImportAttribute)
        return false;
      if (method.HasCharacteristics(
        MethodCharacteristics.Abstract |
        MethodCharacteristics.Access |
        MethodCharacteristics.Extern |
        MethodCharacteristics.Override |
        MethodCharacteristics.Virtual))
        return false;
      if (CodeRush.Language.IsCPlusPlus && HasParamArrays(method))
        return false;
      return true;
    }
    #endregion
    #region PropertyIsValid
    /// <summary>
    /// Rejects abstract or extern properties, properties inside an interface, and indexed
    /// properties. Explicit interface members are rejected except in Basic, because &amp;&amp;
    /// binds tighter than || so only the first check depends on the language.
    /// </summary>
    private bool PropertyIsValid(Property property)
    {
      if (property == null)
        return false;
      if (property.HasAccessSpecifiers)
      {
        if (property.AccessSpecifiers.IsAbstract || property.AccessSpecifiers.IsExtern)
          return false;
      }
      if (!CodeRush.Language.IsBasic && property.IsExplicitInterfaceMember || property.InsideInterface)
        return false;
      if (property.Parameters.Count > 0)
        return false;
      return true;
    }
    #endregion
    #region GetAvailabilityRanges
    /// <summary>
    /// The name, visibility and type ranges in which a caret or selection makes the refactoring
    /// available; empty ranges are left out.
    /// </summary>
    private SourceRangeCollection GetAvailabilityRanges(Member member)
    {
      SourceRangeCollection ranges = new SourceRangeCollection(null);
      if (!member.NameRange.IsEmpty)
        ranges.Add(member.NameRange);
      if (!member.VisibilityRange.IsEmpty)
        ranges.Add(member.VisibilityRange);
      if (!member.TypeRange.IsEmpty)
        ranges.Add(member.TypeRange);
      return ranges;
    }
    #endregion
    #region CaretPositionIsValid
    /// <summary>
    /// True when the caret sits exactly at the member's start, or when the selection lies wholly
    /// inside the name, visibility or type range; an empty selection range returns false.
    /// </summary>
    private bool CaretPositionIsValid(Member member)
    {
      if (member == null)
        return false;
      TextView view = CodeRush.Documents.ActiveTextView;
      if (view == null)
        return false;
      SourceRange caretRange = view.Selection.Range;
      if (caretRange.IsEmpty)
        return false;
      if (caretRange.Start == caretRange.End && caretRange.Start == member.Range.Start)
        return true;
      SourceRangeCollection ranges = GetAvailabilityRanges(member);
      if (ranges == null || ranges.Count == 0)
        return false;
      for (int i = 0; i < ranges.Count; i++)
      {
        if (ranges[i].Contains(caretRange))
          return true;
      }
      return false;
    }
    #endregion
    #region TestAvailability
    /// <summary>
    /// Runs the cheap project check first, then the caret position, visibility and name, then
    /// language-specific limits. C++ struct members are refused on Visual Studio versions before
    /// 2005, and the last checks are per member kind.
    /// </summary>
    private bool TestAvailability(LanguageElement active)
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      if (project == null || project.HasNativeCompileOptions)
        return false;
      Member actveMember = GetActiveMember(active);
      if (actveMember == null || !CaretPositionIsValid(actveMember))
        return false;
      if (!VisibilityIsValid(actveMember) || CodeRush.StrUtil.IsNullOrEmpty(actveMember.Name))
        return false;
      if (actveMember.GetParentClassInterfaceOrStruct() as TypeDeclaration is Struct && CodeRush.Language.IsCPlusPlus && CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.v2005))
        return false;
      if (actveMember is Method && !MethodIsValid(actveMember as Method))
        return false;
      if (actveMember is DevExpress.CodeRush.StructuralParser.Property && !PropertyIsValid(actveMember as Property))
        return false;
      return true;
    }
    #endregion

    /// <summary>
    /// The language is captured first because GetResultExpansion needs it. The script block is
    /// formatted and the source reparsed before the member is looked up, so the member's ranges
    /// match the current text. All edits across files form one compound action.
    /// </summary>
    private void rpSafeRename_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
    {
      _LanguageID = CodeRush.Language.Active;
      PrepareActiveSript(ea.Element);
      CodeRush.Source.ParseIfTextChanged();
      Member member = GetParentMember(ea.CodeActive);
      if (member == null)
        return;
      ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction("Apply Safe Rename refactoring", true);
      try
      {
        ApplyRefactoring(ea, member, CalcNewMemberName(member));
      }
      finally
      {
        action.Close();
      }
    }
    /// <summary>
    /// Availability starts at None and is raised only when every check passes.
    /// </summary>
    private void rpSafeRename_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
    {
      ea.Availability = RefactoringAvailability.None;
      if (TestAvailability(ea.Element))
        ea.Availability = DevExpress.CodeRush.Core.RefactoringAvailability.Available;
    }
    private void rpSafeRename_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      // Handles only the CSharp, Basic and C/C++ language IDs.
      ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || ea.LanguageID == "C/C++";
    }
    /// <summary>
    /// Reloads options only when the Safe Rename options page is among the changed pages.
    /// </summary>
    private void SafeRenamePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      if (ea.OptionsPages.Contains(typeof(OptSafeRename)))
        LoadOptions();
    }
    /// <summary>
    /// Wraps an identifier in the Link text command; an empty or null identifier yields an empty
    /// string.
    /// </summary>
    private static string Link(string identifier)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(identifier))
        return string.Empty;
      return DevExpress.CodeRush.Core.CodeRush.TextCommands.Format("Link", new string[] { identifier });
    }

  }
}
