/*
 * Registers a set of CodeRush text commands and implements their handlers, which templates call
 * while they expand. Execute handlers insert text, edit the document or store named positions in
 * the expansion. AfterExpand handlers and the AfterTextExpansion handlers subscribed on the event
 * nexus then read those positions to place the caret, set a selection, format or delete text.
 * TextExpansionsFinished handlers run once the whole expansion is over, using flags and the indent
 * stack set during it. InitializeComponent must wire the commands before InitializePlugIn
 * subscribes the global handlers, and FinalizePlugIn removes those same handlers.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics.Templates;

namespace MivoVo {
  /// <summary>
  /// Each text command is a component held in the components container; its behaviour lives
  /// entirely in the private handlers below.
  /// </summary>
  public class CoreTextCommandsPlugIn : StandardPlugIn
  {
    /// <summary>
    /// These keys name positions stored in the expansion. Cursor and Caret store STR_CaretPos, and
    /// SoftCaret also checks that key, so a hard caret marker overrides a soft one.
    /// </summary>
    const string STR_CaretPos = "$CaretPos";
    const string STR_SoftCaretPos = "$SoftCaretPos";
    /// <summary>
    /// The {0} slot takes the BeginFormat nesting counter, so the second open BeginFormat stores
    /// "$FormatStartPos2$".
    /// </summary>
    const string STR_FORMAT_START_POS = "$FormatStartPos{0}$";
    const string STR_BlockAnchorPos = "$BlockAnchorPos$";
    const string STR_SoftAnchorPos = "$SoftAnchorPos$";
    const string STR_DeleteAfterFormat = "DeleteAfterFormat[{0}].";
    /// <summary>
    /// With counter 0 this yields "DeleteAfterFormat[0].Begin", paired with the End key of the same
    /// index.
    /// </summary>
    const string STR_DeleteAfterFormatBegin = "DeleteAfterFormat[{0}].Begin";
    const string STR_DeleteAfterFormatEnd = "DeleteAfterFormat[{0}].End";

    private DevExpress.CodeRush.Core.TextCommand txtCmdPaste;
    private DevExpress.CodeRush.Core.TextCommand txtCmdNamespace;
    private DevExpress.CodeRush.Core.TextCommand txtCmdMethodName;
    private DevExpress.CodeRush.Core.TextCommand txtCmdClassName;
    private DevExpress.CodeRush.Core.TextCommand txtCmdClassDotMethodName;
    private DevExpress.CodeRush.Core.TextCommand txtCmdCompleteWord;
    private DevExpress.CodeRush.Core.TextCommand txtCmdPasteType;
    private DevExpress.CodeRush.Core.TextCommand txtCmdReturnType;
    private DevExpress.CodeRush.Core.TextCommand txtCmdCursor;
    private DevExpress.CodeRush.Core.TextCommand txtCmdFormat;
    private DevExpress.CodeRush.Core.TextCommand txtCmdTypeName;
    private DevExpress.CodeRush.Core.TextCommand txtCmdAddNamespaceReference;
    private System.ComponentModel.IContainer components;
    private DevExpress.CodeRush.Core.TextCommand txtBeginFormat;
    private DevExpress.CodeRush.Core.TextCommand txtEndFormat;
    private DevExpress.CodeRush.Core.TextCommand txtGotoCutPoint;
    /// <summary>
    /// Created in the Format command's BeforeExpand and disposed after every expansion, so it is
    /// non-null only while an expansion containing Format runs.
    /// </summary>
    private EditPoint _StartPoint;
    private DevExpress.CodeRush.Core.TextCommand txtCmdCaret;
    private DevExpress.CodeRush.Core.TextCommand txtStoreInsertionPoint;
    private DevExpress.CodeRush.Core.TextCommand txtGotoInsertionPoint;
    private DevExpress.CodeRush.Core.TextCommand txtCmdMember;
    private DevExpress.CodeRush.Core.TextCommand txtCmdBlockAnchor;
    private DevExpress.CodeRush.Core.TextCommand txtCmdParameterInfo;
    private DevExpress.CodeRush.Core.TextCommand txtCmdFullTypeName;
    /// <summary>
    /// Current BeginFormat nesting depth: reset before expansion, incremented by BeginFormat and
    /// decremented by EndFormat.
    /// </summary>
    private int _FormatCounter;
    /// <summary>
    /// Number of DeleteAfterFormat ranges stored so far in the current expansion; index i has both
    /// a Begin and an End position.
    /// </summary>
    private int _DeleteAfterFormatCounter;
    /// <summary>
    /// Set from the CompleteWord command's participation and consumed once all expansions finish.
    /// </summary>
    private bool _CompleteWordParticipatingInExpansion;
    private DevExpress.CodeRush.Core.TextCommand txtGotoFileTop;
    private DevExpress.CodeRush.Core.TextCommand txtGotoFileBottom;
    private DevExpress.CodeRush.Core.TextCommand txtDeleteAfterFormat;
    private DevExpress.CodeRush.Core.TextCommand txtAddAssemblyReference;
    private DevExpress.CodeRush.Core.TextCommand txtReferenceNamespaceFromType;
    private DevExpress.CodeRush.Core.TextCommand txtCmdSoftCaret;
    private DevExpress.CodeRush.Core.TextCommand txtCmdSoftAnchor;
    private DevExpress.CodeRush.Core.TextCommand txtCmdDeleteRight;
    private DevExpress.CodeRush.Core.TextCommand txtCmdEscapeQuotes;
    private DevExpress.CodeRush.Core.TextCommand txtCmdTrimLeft;
    private DevExpress.CodeRush.Core.TextCommand txtCmdTypeKind;
    private DevExpress.CodeRush.Core.TextCommand txtCmdRootNamespace;
    private DevExpress.CodeRush.Core.TextCommand txtTextCommandBegin;
    private DevExpress.CodeRush.Core.TextCommand txtTextCommandEnd;
    private DevExpress.CodeRush.Core.TextCommand txtExpandTemplate;
    private DevExpress.CodeRush.Core.TextCommand txtPushIndent;
    private DevExpress.CodeRush.Core.TextCommand txtPopIndent;
    /// <summary>
    /// Same pattern as the CompleteWord flag, for the parameter info tooltip.
    /// </summary>
    private bool _ParameterInfoParticipatingInExpansion;

    public CoreTextCommandsPlugIn() {
      // This line is required to support the Visual Studio Forms Designer.
      InitializeComponent();
    }

    /// <summary>
    /// Creates every text command in the shared container, sets its name, description, visibility
    /// and parameters, and binds its events. All of this happens between BeginInit and EndInit
    /// calls. The Caret command reuses the Cursor handlers, so both store and honour the same caret
    /// key.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoreTextCommandsPlugIn));
      DevExpress.CodeRush.Core.Parameter par_txtCmdTypeName_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param3 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param4 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param5 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param6 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param7 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdAddNamespaceReference_Param8 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtEndFormat_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtStoreInsertionPoint_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtGotoInsertionPoint_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtDeleteAfterFormat_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtAddAssemblyReference_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtReferenceNamespaceFromType_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdDeleteRight_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtCmdEscapeQuotes_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter par_txtExpandTemplate_Param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      this.txtCmdPaste = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdNamespace = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdMethodName = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdClassName = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdClassDotMethodName = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdCompleteWord = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdPasteType = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdReturnType = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdCursor = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdFormat = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdTypeName = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdAddNamespaceReference = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtBeginFormat = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtEndFormat = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtGotoCutPoint = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdCaret = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtStoreInsertionPoint = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtGotoInsertionPoint = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdMember = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdBlockAnchor = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdParameterInfo = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdFullTypeName = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtGotoFileTop = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtGotoFileBottom = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtDeleteAfterFormat = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtAddAssemblyReference = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtReferenceNamespaceFromType = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdSoftCaret = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdSoftAnchor = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdDeleteRight = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdEscapeQuotes = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdTrimLeft = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdTypeKind = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtCmdRootNamespace = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtTextCommandBegin = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtTextCommandEnd = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtExpandTemplate = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtPushIndent = new DevExpress.CodeRush.Core.TextCommand(this.components);
      this.txtPopIndent = new DevExpress.CodeRush.Core.TextCommand(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdPaste)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdNamespace)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdMethodName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdClassName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdClassDotMethodName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdCompleteWord)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdPasteType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdReturnType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdCursor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFormat)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdAddNamespaceReference)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtBeginFormat)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtEndFormat)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoCutPoint)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdCaret)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtStoreInsertionPoint)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoInsertionPoint)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdMember)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdBlockAnchor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdParameterInfo)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFullTypeName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoFileTop)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoFileBottom)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtDeleteAfterFormat)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtAddAssemblyReference)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtReferenceNamespaceFromType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdSoftCaret)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdSoftAnchor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdDeleteRight)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdEscapeQuotes)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTrimLeft)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeKind)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdRootNamespace)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtTextCommandBegin)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtTextCommandEnd)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtExpandTemplate)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtPushIndent)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtPopIndent)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // txtCmdPaste
      // 
      this.txtCmdPaste.CommandName = "Paste";
      this.txtCmdPaste.Description = "Pastes the contents of the clipboard.";
      this.txtCmdPaste.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdPaste_Execute);
      // 
      // txtCmdNamespace
      // 
      this.txtCmdNamespace.CommandName = "Namespace";
      this.txtCmdNamespace.Description = "Inserts the name of the active namespace.";
      this.txtCmdNamespace.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdNamespace_Execute);
      // 
      // txtCmdMethodName
      // 
      this.txtCmdMethodName.CommandName = "Method";
      this.txtCmdMethodName.Description = "Inserts the name of the active method.";
      this.txtCmdMethodName.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdMethodName_Execute);
      // 
      // txtCmdClassName
      // 
      this.txtCmdClassName.CommandName = "Class";
      this.txtCmdClassName.Description = "Inserts the name of the active class.";
      this.txtCmdClassName.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdClassName_Execute);
      // 
      // txtCmdClassDotMethodName
      // 
      this.txtCmdClassDotMethodName.CommandName = "Class.Method";
      this.txtCmdClassDotMethodName.Description = "Inserts the current class name plus the current method name separated by a \".\". If" +
          " there is no active method, this text command inserts the active class name.";
      this.txtCmdClassDotMethodName.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdClassDotMethodName_Execute);
      // 
      // txtCmdCompleteWord
      // 
      this.txtCmdCompleteWord.CommandName = "CompleteWord";
      this.txtCmdCompleteWord.Description = "Invokes Visual Studio\'s Intellisense at the editor caret position after text expa" +
          "nsion has finished.";
      this.txtCmdCompleteWord.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdCompleteWord_AfterExpand);
      // 
      // txtCmdPasteType
      // 
      this.txtCmdPasteType.CommandName = "PasteType";
      this.txtCmdPasteType.Description = "Inserts the type of the identifier on the clipboard. For example if \"myVar\" (decl" +
          "ared as a System.Boolean) was on the clipboard, \"bool\" would be inserted.";
      this.txtCmdPasteType.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdPasteType_Execute);
      // 
      // txtCmdReturnType
      // 
      this.txtCmdReturnType.CommandName = "ReturnType";
      this.txtCmdReturnType.Description = "Inserts the return type of the active method.";
      this.txtCmdReturnType.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdReturnType_Execute);
      // 
      // txtCmdCursor
      // 
      this.txtCmdCursor.CommandName = "Cursor";
      this.txtCmdCursor.Description = resources.GetString("txtCmdCursor.Description");
      this.txtCmdCursor.Visible = false;
      this.txtCmdCursor.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdCursor_AfterExpand);
      this.txtCmdCursor.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdCursor_Execute);
      // 
      // txtCmdFormat
      // 
      this.txtCmdFormat.CommandName = "Format";
      this.txtCmdFormat.Description = null;
      this.txtCmdFormat.Visible = false;
      this.txtCmdFormat.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdFormat_BeforeExpand);
      this.txtCmdFormat.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdFormat_Execute);
      // 
      // txtCmdTypeName
      // 
      this.txtCmdTypeName.CommandName = "TypeName";
      this.txtCmdTypeName.Description = "Inserts the name of the current type (class, struct or interface)";
      par_txtCmdTypeName_Param1.DefaultValue = false;
      par_txtCmdTypeName_Param1.Description = "If AddParentTypes parameter is true, then TypeName text command will take into ac" +
          "count all parent types.";
      par_txtCmdTypeName_Param1.Name = "AddParentTypes";
      par_txtCmdTypeName_Param1.Optional = true;
      this.txtCmdTypeName.Parameters.Add(par_txtCmdTypeName_Param1);
      this.txtCmdTypeName.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdTypeName_Execute);
      // 
      // txtCmdAddNamespaceReference
      // 
      this.txtCmdAddNamespaceReference.CommandName = "AddNamespace";
      this.txtCmdAddNamespaceReference.Description = "Adds the specified namespace references (passed as a parameter to this text command" +
          ") to the active file, if these namespaces are not already referenced.";
      par_txtCmdAddNamespaceReference_Param1.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param1.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param1.Name = "namespaceName1";
      par_txtCmdAddNamespaceReference_Param1.Optional = false;
      par_txtCmdAddNamespaceReference_Param2.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param2.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param2.Name = "namespaceName2";
      par_txtCmdAddNamespaceReference_Param2.Optional = true;
      par_txtCmdAddNamespaceReference_Param3.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param3.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param3.Name = "namespaceName3";
      par_txtCmdAddNamespaceReference_Param3.Optional = true;
      par_txtCmdAddNamespaceReference_Param4.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param4.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param4.Name = "namespaceName4";
      par_txtCmdAddNamespaceReference_Param4.Optional = true;
      par_txtCmdAddNamespaceReference_Param5.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param5.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param5.Name = "namespaceName5";
      par_txtCmdAddNamespaceReference_Param5.Optional = true;
      par_txtCmdAddNamespaceReference_Param6.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param6.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param6.Name = "namespaceName6";
      par_txtCmdAddNamespaceReference_Param6.Optional = true;
      par_txtCmdAddNamespaceReference_Param7.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param7.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param7.Name = "namespaceName7";
      par_txtCmdAddNamespaceReference_Param7.Optional = true;
      par_txtCmdAddNamespaceReference_Param8.DefaultValue = "";
      par_txtCmdAddNamespaceReference_Param8.Description = "The name of the namespace to reference.";
      par_txtCmdAddNamespaceReference_Param8.Name = "namespaceName8";
      par_txtCmdAddNamespaceReference_Param8.Optional = true;
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param1);
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param2);
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param3);
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param4);
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param5);
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param6);
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param7);
      this.txtCmdAddNamespaceReference.Parameters.Add(par_txtCmdAddNamespaceReference_Param8);
      this.txtCmdAddNamespaceReference.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdAddNamespaceReference_Execute);
      // 
      // txtBeginFormat
      // 
      this.txtBeginFormat.CommandName = "BeginFormat";
      this.txtBeginFormat.Description = "Begins formatting";
      this.txtBeginFormat.Visible = false;
      this.txtBeginFormat.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtBeginFormat_BeforeExpand);
      this.txtBeginFormat.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtBeginFormat_Execute);
      // 
      // txtEndFormat
      // 
      this.txtEndFormat.CommandName = "EndFormat";
      this.txtEndFormat.Description = "Ends formatting";
      par_txtEndFormat_Param1.DefaultValue = true;
      par_txtEndFormat_Param1.Description = "Extend formatting on the whole end line.";
      par_txtEndFormat_Param1.Name = null;
      par_txtEndFormat_Param1.Optional = true;
      this.txtEndFormat.Parameters.Add(par_txtEndFormat_Param1);
      this.txtEndFormat.Visible = false;
      this.txtEndFormat.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtEndFormat_Execute);
      // 
      // txtGotoCutPoint
      // 
      this.txtGotoCutPoint.CommandName = "GotoCutPoint";
      this.txtGotoCutPoint.Description = "Takes the caret to the point where the last cut operation was performed.";
      this.txtGotoCutPoint.Visible = false;
      this.txtGotoCutPoint.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtGotoCutPoint_Execute);
      // 
      // txtCmdCaret
      // 
      this.txtCmdCaret.CommandName = "Caret";
      this.txtCmdCaret.Description = resources.GetString("txtCmdCaret.Description");
      this.txtCmdCaret.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdCursor_AfterExpand);
      this.txtCmdCaret.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdCursor_Execute);
      // 
      // txtStoreInsertionPoint
      // 
      this.txtStoreInsertionPoint.CommandName = "StoreInsertionPoint";
      this.txtStoreInsertionPoint.Description = "Stores a new insertion point at the current caret position. This can be returned t" +
          "o with a GotoInsertionPoint text command.";
      par_txtStoreInsertionPoint_Param1.DefaultValue = "$ZenmeRix$";
      par_txtStoreInsertionPoint_Param1.Description = "The name of the insertion point to store.";
      par_txtStoreInsertionPoint_Param1.Name = "Name";
      par_txtStoreInsertionPoint_Param1.Optional = true;
      this.txtStoreInsertionPoint.Parameters.Add(par_txtStoreInsertionPoint_Param1);
      this.txtStoreInsertionPoint.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtStoreInsertionPoint_Execute);
      // 
      // txtGotoInsertionPoint
      // 
      this.txtGotoInsertionPoint.CommandName = "GotoInsertionPoint";
      this.txtGotoInsertionPoint.Description = "Moves the caret to a new insertion point.";
      par_txtGotoInsertionPoint_Param1.DefaultValue = "$ZenmeRix$";
      par_txtGotoInsertionPoint_Param1.Description = "The name of the insertion point to move to.";
      par_txtGotoInsertionPoint_Param1.Name = "Name";
      par_txtGotoInsertionPoint_Param1.Optional = true;
      this.txtGotoInsertionPoint.Parameters.Add(par_txtGotoInsertionPoint_Param1);
      this.txtGotoInsertionPoint.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtGotoInsertionPoint_Execute);
      // 
      // txtCmdMember
      // 
      this.txtCmdMember.CommandName = "Member";
      this.txtCmdMember.Description = "Inserts the name of the active method, property, or field.";
      this.txtCmdMember.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdMember_Execute);
      // 
      // txtCmdBlockAnchor
      // 
      this.txtCmdBlockAnchor.CommandName = "BlockAnchor";
      this.txtCmdBlockAnchor.Description = "Marks the end of a text selection. After text expansion is complete, the text betwe" +
          "en this marker and the cursor will be selected.";
      this.txtCmdBlockAnchor.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdBlockAnchor_Execute);
      // 
      // txtCmdParameterInfo
      // 
      this.txtCmdParameterInfo.CommandName = "ParameterInfo";
      this.txtCmdParameterInfo.Description = "Invokes Visual Studio\'s parameter info tooltip at the editor caret position after" +
          " text expansion has finished.";
      this.txtCmdParameterInfo.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdParameterInfo_AfterExpand);
      // 
      // txtCmdFullTypeName
      // 
      this.txtCmdFullTypeName.CommandName = "FullTypeName";
      this.txtCmdFullTypeName.Description = "Inserts the full name of the current type (class, struct, interface, module, or de" +
          "legate)";
      this.txtCmdFullTypeName.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdFullTypeName_Execute);
      // 
      // txtGotoFileTop
      // 
      this.txtGotoFileTop.CommandName = "GotoFileTop";
      this.txtGotoFileTop.Description = "Takes the caret to the top of the active document.";
      this.txtGotoFileTop.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtGotoFileTop_Execute);
      // 
      // txtGotoFileBottom
      // 
      this.txtGotoFileBottom.CommandName = "GotoFileBottom";
      this.txtGotoFileBottom.Description = "Takes the caret to the bottom of the active document.";
      this.txtGotoFileBottom.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtGotoFileBottom_Execute);
      // 
      // txtDeleteAfterFormat
      // 
      this.txtDeleteAfterFormat.CommandName = "DeleteAfterFormat";
      this.txtDeleteAfterFormat.Description = "Deletes the specified text (passed as a parameter) after the language service\'s f" +
          "ormatting has been invoked.";
      par_txtDeleteAfterFormat_Param1.DefaultValue = "";
      par_txtDeleteAfterFormat_Param1.Description = "The text to deleted after the language service\'s formatting has been invoked.";
      par_txtDeleteAfterFormat_Param1.Name = "text";
      par_txtDeleteAfterFormat_Param1.Optional = false;
      this.txtDeleteAfterFormat.Parameters.Add(par_txtDeleteAfterFormat_Param1);
      this.txtDeleteAfterFormat.Visible = false;
      this.txtDeleteAfterFormat.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtDeleteAfterFormat_BeforeExpand);
      this.txtDeleteAfterFormat.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtDeleteAfterFormat_AfterExpand);
      this.txtDeleteAfterFormat.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtDeleteAfterFormat_Execute);
      // 
      // txtAddAssemblyReference
      // 
      this.txtAddAssemblyReference.CommandName = "AddAssemblyReference";
      this.txtAddAssemblyReference.Description = "Adds a reference for the specified assembly to the active project if it doesn\'t al" +
          "ready exist.";
      par_txtAddAssemblyReference_Param1.DefaultValue = "";
      par_txtAddAssemblyReference_Param1.Description = null;
      par_txtAddAssemblyReference_Param1.Name = "assemblyName";
      par_txtAddAssemblyReference_Param1.Optional = false;
      this.txtAddAssemblyReference.Parameters.Add(par_txtAddAssemblyReference_Param1);
      this.txtAddAssemblyReference.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtAddAssemblyReference_Execute);
      // 
      // txtReferenceNamespaceFromType
      // 
      this.txtReferenceNamespaceFromType.CommandName = "ReferenceNamespaceFromType";
      this.txtReferenceNamespaceFromType.Description = "Adds the appropriate namespace reference from a supplied type (e.g., for System.Dr" +
          "awing.Bitmap, this TextCommand will add System.Drawing if needed).";
      par_txtReferenceNamespaceFromType_Param1.DefaultValue = "";
      par_txtReferenceNamespaceFromType_Param1.Description = "The full name of type to add a namespace reference for.";
      par_txtReferenceNamespaceFromType_Param1.Name = "fullName";
      par_txtReferenceNamespaceFromType_Param1.Optional = false;
      this.txtReferenceNamespaceFromType.Parameters.Add(par_txtReferenceNamespaceFromType_Param1);
      this.txtReferenceNamespaceFromType.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtReferenceNamespaceFromType_Execute);
      // 
      // txtCmdSoftCaret
      // 
      this.txtCmdSoftCaret.CommandName = "SoftCaret";
      this.txtCmdSoftCaret.Description = resources.GetString("txtCmdSoftCaret.Description");
      this.txtCmdSoftCaret.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdSoftCaret_AfterExpand);
      this.txtCmdSoftCaret.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdSoftCaret_Execute);
      // 
      // txtCmdSoftAnchor
      // 
      this.txtCmdSoftAnchor.CommandName = "SoftAnchor";
      this.txtCmdSoftAnchor.Description = resources.GetString("txtCmdSoftAnchor.Description");
      this.txtCmdSoftAnchor.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdSoftAnchor_Execute);
      // 
      // txtCmdDeleteRight
      // 
      this.txtCmdDeleteRight.CommandName = "DeleteRight";
      this.txtCmdDeleteRight.Description = "Deletes the specified text (if it exists) to the right of the editor caret.";
      par_txtCmdDeleteRight_Param1.DefaultValue = "";
      par_txtCmdDeleteRight_Param1.Description = "The text to delete to the right of the caret.";
      par_txtCmdDeleteRight_Param1.Name = "textToDelete";
      par_txtCmdDeleteRight_Param1.Optional = false;
      this.txtCmdDeleteRight.Parameters.Add(par_txtCmdDeleteRight_Param1);
      this.txtCmdDeleteRight.Visible = false;
      this.txtCmdDeleteRight.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdDeleteRight_Execute);
      // 
      // txtCmdEscapeQuotes
      // 
      this.txtCmdEscapeQuotes.CommandName = "EscapeQuotes";
      this.txtCmdEscapeQuotes.Description = "Replaces quotes with an escaped version inside a selection.";
      par_txtCmdEscapeQuotes_Param1.DefaultValue = "";
      par_txtCmdEscapeQuotes_Param1.Description = null;
      par_txtCmdEscapeQuotes_Param1.Name = "escapeQuote";
      par_txtCmdEscapeQuotes_Param1.Optional = true;
      this.txtCmdEscapeQuotes.Parameters.Add(par_txtCmdEscapeQuotes_Param1);
      this.txtCmdEscapeQuotes.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdEscapeQuotes_Execute);
      // 
      // txtCmdTrimLeft
      // 
      this.txtCmdTrimLeft.CommandName = "TrimLeft";
      this.txtCmdTrimLeft.Description = "Removes all white space to the left of the insertion point.";
      this.txtCmdTrimLeft.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdTrimLeft_Execute);
      // 
      // txtCmdTypeKind
      // 
      this.txtCmdTypeKind.CommandName = "TypeKind";
      this.txtCmdTypeKind.Description = "Inserts the keyword for the current type";
      this.txtCmdTypeKind.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdTypeKind_Execute);
      // 
      // txtCmdRootNamespace
      // 
      this.txtCmdRootNamespace.CommandName = "RootNamespace";
      this.txtCmdRootNamespace.Description = "Insert the name of the active root namespace.";
      this.txtCmdRootNamespace.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdRootNamespace_Execute);
      // 
      // txtTextCommandBegin
      // 
      this.txtTextCommandBegin.CommandName = "TextCommandBegin";
      this.txtTextCommandBegin.Description = "Inserts start text command character.";
      this.txtTextCommandBegin.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtTextCommandBegin_Execute);
      // 
      // txtTextCommandEnd
      // 
      this.txtTextCommandEnd.CommandName = "TextCommandEnd";
      this.txtTextCommandEnd.Description = "Inserts end text command character.";
      this.txtTextCommandEnd.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtTextCommandEnd_Execute);
      // 
      // txtExpandTemplate
      // 
      this.txtExpandTemplate.CommandName = "ExpandTemplate";
      this.txtExpandTemplate.Description = "Expands the specified template at the caret.";
      par_txtExpandTemplate_Param1.DefaultValue = "";
      par_txtExpandTemplate_Param1.Description = "The name of the template to expand.";
      par_txtExpandTemplate_Param1.Name = "templateName";
      par_txtExpandTemplate_Param1.Optional = false;
      this.txtExpandTemplate.Parameters.Add(par_txtExpandTemplate_Param1);
      this.txtExpandTemplate.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtExpandTemplate_Execute);
      // 
      // txtPushIndent
      // 
      this.txtPushIndent.CommandName = "PushIndent";
      this.txtPushIndent.Description = "Saves the leading white space for the current line. Use PopIndent to restore the" +
          " leading white space.";
      this.txtPushIndent.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtPushIndent_Execute);
      // 
      // txtPopIndent
      // 
      this.txtPopIndent.CommandName = "PopIndent";
      this.txtPopIndent.Description = resources.GetString("txtPopIndent.Description");
      this.txtPopIndent.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtPopIndent_Execute);
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdPaste)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdNamespace)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdMethodName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdClassName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdClassDotMethodName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdCompleteWord)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdPasteType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdReturnType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdCursor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFormat)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdAddNamespaceReference)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtBeginFormat)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtEndFormat)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoCutPoint)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdCaret)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtStoreInsertionPoint)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoInsertionPoint)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdMember)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdBlockAnchor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdParameterInfo)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFullTypeName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoFileTop)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtGotoFileBottom)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtDeleteAfterFormat)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtAddAssemblyReference)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtReferenceNamespaceFromType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdSoftCaret)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdSoftAnchor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdDeleteRight)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdEscapeQuotes)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTrimLeft)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeKind)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdRootNamespace)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtTextCommandBegin)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtTextCommandEnd)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtExpandTemplate)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtPushIndent)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtPopIndent)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    #region Plugin Members
    /// <summary>
    /// These handlers fire for every text expansion, not only those using these commands, so each
    /// one returns early unless its own stored position, start point or flag is present.
    /// </summary>
    public override void InitializePlugIn() {
      EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(txtCmdBlockAnchor_AfterTextExpansion);
      EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(txtCmdFormat_AfterTextExpansion);
      EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(txtCmdSoftAnchor_AfterTextExpansion);
      EventNexus.TextExpansionsFinished += new DefaultHandler(txtCmdCompleteWord_TextExpansionsFinished);
      EventNexus.TextExpansionsFinished += new DefaultHandler(txtCmdParameterInfo_TextExpansionFinished);
      EventNexus.TextExpansionsFinished += new DefaultHandler(txtCmdIndentStack_TextExpansionFinished);

    }
    /// <summary>
    /// Fresh delegates over the same instance methods compare equal to the ones added, so these
    /// lines detach exactly what InitializePlugIn attached.
    /// </summary>
    public override void FinalizePlugIn() {
      EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(txtCmdBlockAnchor_AfterTextExpansion);
      EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(txtCmdFormat_AfterTextExpansion);
      EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(txtCmdSoftAnchor_AfterTextExpansion);
      EventNexus.TextExpansionsFinished -= new DefaultHandler(txtCmdCompleteWord_TextExpansionsFinished);
      EventNexus.TextExpansionsFinished -= new DefaultHandler(txtCmdParameterInfo_TextExpansionFinished);
      EventNexus.TextExpansionsFinished -= new DefaultHandler(txtCmdIndentStack_TextExpansionFinished);
    }
    #endregion

    /// <summary>
    /// Builds the name of a nested type by walking up through parent TypeDeclarations and
    /// prepending each name with accessOp. For Inner nested in Outer with accessOp "." the result
    /// is "Outer.Inner". A null element gives an empty string. The a == b check stops the loop if
    /// an element reports itself as its own parent.
    /// </summary>
    string GetTypeName(LanguageElement element, string accessOp) {
      if (element == null)
        return string.Empty;
      StringBuilder builder = new StringBuilder();
      builder.Append(element.Name);
      LanguageElement a = element, b = a.Parent;
      while (b is TypeDeclaration) {
        builder.Insert(0, b.Name + accessOp);
        a = b;
        b = b.Parent;
        if (a == b)
          break;
      }
      return builder.ToString();
    }
    /// <summary>
    /// Tries the eight fixed parameter names namespaceName1 to namespaceName8 and declares a
    /// reference for each one with a non-empty value. Missing or empty optional parameters are
    /// skipped.
    /// </summary>
    private void txtCmdAddNamespaceReference_Execute(ExecuteTextCommandEventArgs ea) {
      for (int i = 1; i <= 8; i++) {
        Parameter p = txtCmdAddNamespaceReference.Parameters["namespaceName" + i.ToString()];
        if (p != null) {
          string namespaceName = p.ValueAsStr;
          if (namespaceName != null && namespaceName != string.Empty) {
            // Add reference to selected namespace.
            CodeRush.Source.DeclareNamespaceReference(namespaceName);
          }
        }
      }
    }
    /// <summary>
    /// Runs after every expansion. Only when a BlockAnchor position was stored does it select from
    /// that position to the caret, which the caret commands may already have moved.
    /// </summary>
    private void txtCmdBlockAnchor_AfterTextExpansion(AfterTextExpansionEventArgs e) {
      EditPoint posBlockAnchor = e.GetPosition(STR_BlockAnchorPos);
      if (posBlockAnchor == null)
        return;
      e.TextView.Selection.Set(posBlockAnchor.ToSourcePoint(), e.TextView.Caret.SourcePoint);
    }
    /// <summary>
    /// Removing before storing means that when a template holds several BlockAnchor markers, the
    /// last one executed wins.
    /// </summary>
    private void txtCmdBlockAnchor_Execute(ExecuteTextCommandEventArgs ea) {
      ea.RemovePosition(STR_BlockAnchorPos);
      ea.StorePosition(STR_BlockAnchorPos, true);
    }
    /// <summary>
    /// With method "Run" in class "Foo" this inserts "Foo.Run". If there is no method it inserts
    /// "Foo". If there is no class but there is a method it inserts ".Run", and with neither it
    /// inserts nothing.
    /// </summary>
    private void txtCmdClassDotMethodName_Execute(ExecuteTextCommandEventArgs ea) {
      string dot = "";
      string methodName = CodeRush.Source.ActiveMethodName;
      if (methodName != "")
        dot = "." + methodName;
      LanguageElement cls = CodeRush.Source.ActiveClass;
      if (cls != null) {
        ea.InsertionPoint.Insert(cls.Name + dot);
      } else {
        if (dot != "") {
          ea.InsertionPoint.Insert(dot);
        }
      }
    }
    private void txtCmdClassName_Execute(ExecuteTextCommandEventArgs ea) {
      ea.InsertionPoint.Insert(CodeRush.Source.ActiveClassName);
    }
    /// <summary>
    /// Acts only when CompleteWord took part in the expansion. The flag is cleared before
    /// Intellisense opens, so the next unrelated expansion does not open it again.
    /// </summary>
    private void txtCmdCompleteWord_TextExpansionsFinished() {
      if (!_CompleteWordParticipatingInExpansion)
        return;
      _CompleteWordParticipatingInExpansion = false;
      CodeRush.Windows.DisplayIntellisense();
    }
    /// <summary>
    /// Records participation here, because the Intellisense call is delayed until
    /// TextExpansionsFinished, after all nested expansions end.
    /// </summary>
    private void txtCmdCompleteWord_AfterExpand(AfterTextExpansionEventArgs e) {
      _CompleteWordParticipatingInExpansion = txtCmdCompleteWord.ParticipatingInExpansion;
    }
    /// <summary>
    /// Shared by Cursor and Caret. If neither marker was executed there is no stored position, and
    /// the caret stays where the expansion left it.
    /// </summary>
    private void txtCmdCursor_AfterExpand(AfterTextExpansionEventArgs ea) {
      EditPoint posFinalCaret = ea.GetPosition(STR_CaretPos);
      if (posFinalCaret == null)
        return;
      ea.TextView.Caret.MoveTo(posFinalCaret.Line, posFinalCaret.Offset);
    }
    /// <summary>
    /// Removing first lets a later Cursor or Caret marker replace an earlier one, so the last one
    /// executed decides the final caret.
    /// </summary>
    private void txtCmdCursor_Execute(ExecuteTextCommandEventArgs ea) {
      // Remove the previously stored caret position (if any).
      ea.RemovePosition(STR_CaretPos);
      ea.StorePosition(STR_CaretPos, true);
    }
    /// <summary>
    /// Runs after every expansion and releases the edit point that Format's BeforeExpand created,
    /// so a later expansion without Format finds it null and its Format Execute does nothing.
    /// </summary>
    private void txtCmdFormat_AfterTextExpansion(AfterTextExpansionEventArgs ea) {
      if (_StartPoint == null)
        return;
      _StartPoint.Dispose();
      _StartPoint = null;
    }
    /// <summary>
    /// Records where the selection started before expansion. Format later formats from this point
    /// to wherever the insertion point has reached.
    /// </summary>
    private void txtCmdFormat_BeforeExpand(BeforeTextExpansionEventArgs ea) {
      _StartPoint = CodeRush.EditPoints.New(ea.TextDocument, ea.TextView.Selection.StartSourcePoint, "Start Point");
    }
    /// <summary>
    /// Selects from the recorded start to the current insertion point and widens the selection to
    /// whole lines before formatting. The finally block restores the user's selection even if
    /// formatting throws.
    /// </summary>
    private void txtCmdFormat_Execute(ExecuteTextCommandEventArgs ea) {
      if (_StartPoint == null)
        return;
      using (ISavedSelection selection = CodeRush.TextViews.Active.Selection.Save()) {
        try {
          ea.TextView.Selection.Set(_StartPoint.ToSourcePoint(), ea.InsertionPoint.ToSourcePoint());
          ea.TextView.Selection.ExtendToWholeLines();
          ea.TextDocument.FormatSelection();
        } finally {
          selection.Restore();
        }
      }
    }
    /// <summary>
    /// When the caret is outside any member nothing is inserted.
    /// </summary>
    private void txtCmdMember_Execute(ExecuteTextCommandEventArgs ea) {
      LanguageElement member = CodeRush.Source.ActiveMember;
      if (member != null)
        ea.InsertionPoint.Insert(member.Name);
    }
    private void txtCmdMethodName_Execute(ExecuteTextCommandEventArgs ea) {
      ea.InsertionPoint.Insert(CodeRush.Source.ActiveMethodName);
    }
    private void txtCmdNamespace_Execute(ExecuteTextCommandEventArgs ea) {
      ea.InsertionPoint.Insert(CodeRush.Source.ActiveNamespaceName);
    }
    /// <summary>
    /// Same deferred pattern as CompleteWord, but it runs the IDE command that shows the parameter
    /// info tooltip.
    /// </summary>
    private void txtCmdParameterInfo_TextExpansionFinished() {
      if (!_ParameterInfoParticipatingInExpansion)
        return;
      _ParameterInfoParticipatingInExpansion = false;
      CodeRush.Command.Execute("Edit.ParameterInfo");
    }
    private void txtCmdParameterInfo_AfterExpand(AfterTextExpansionEventArgs e) {
      _ParameterInfoParticipatingInExpansion = txtCmdParameterInfo.ParticipatingInExpansion;
    }
    /// <summary>
    /// Inserts the clipboard text as it is, without parsing or expanding it.
    /// </summary>
    private void txtCmdPaste_Execute(ExecuteTextCommandEventArgs ea) {
      string s = CodeRush.Clipboard.GetText();
      ea.InsertionPoint.Insert(s);
    }
    /// <summary>
    /// First resolves the declared type of the identifier held on the clipboard; an exception is
    /// logged and leaves the result empty. The fallback to the last entry's BestGuessType is tried
    /// only when that result is exactly the empty string. If the final value is null or empty
    /// nothing is inserted.
    /// </summary>
    private void txtCmdPasteType_Execute(ExecuteTextCommandEventArgs ea) {
      string type = string.Empty;
      try {
        type = CodeRush.Source.GetTypeName(CodeRush.Clipboard.GetText());
      } catch (Exception ex) {
        Log.SendException(ex);
      }
      if ((type == string.Empty) && (CodeRush.Clipboard.LastEntry != null)) {
        type = CodeRush.Clipboard.LastEntry.BestGuessType;
      }
      if (string.IsNullOrEmpty(type))
        return;
      ea.InsertionPoint.Insert(type);
    }
    /// <summary>
    /// Nothing is inserted when there is no return type name, such as outside a method.
    /// </summary>
    private void txtCmdReturnType_Execute(ExecuteTextCommandEventArgs ea) {
      string returnType = CodeRush.Source.GetReturnTypeName();
      if (returnType == null || returnType.Length == 0)
        return;
      ea.InsertionPoint.Insert(returnType);
    }
    /// <summary>
    /// The optional first parameter defaults to "false". Only a case-insensitive "true" switches to
    /// the nested name from GetTypeName, for example "Outer.Inner" when the language's access
    /// operator is "." instead of "Inner".
    /// </summary>
    private void txtCmdTypeName_Execute(ExecuteTextCommandEventArgs ea) {
      LanguageElement element = CodeRush.Source.ActiveType;
      if (element == null) return;
      string s = "false";
      if (ea.Parameters != null && ea.Parameters.Length != 0)
        s = ea.Parameters[0];
      string name = element.Name;
      if (s.ToLower() == "true") {
        name = GetTypeName(element, CodeRush.Language.TypeAccessOperator);
      }
      ea.InsertionPoint.Insert(name);
    }
    /// <summary>
    /// Inserts the active type's Location string, and nothing when no type is active.
    /// </summary>
    private void txtCmdFullTypeName_Execute(ExecuteTextCommandEventArgs ea) {
      LanguageElement element = CodeRush.Source.ActiveType;
      if (element == null)
        return;
      ea.InsertionPoint.Insert(element.Location);
    }
    /// <summary>
    /// Falls back to the literal word "type" when the active element is not a TypeDeclaration. A
    /// null or empty keyword from the language service inserts nothing.
    /// </summary>
    private void txtCmdTypeKind_Execute(ExecuteTextCommandEventArgs ea) {
      string keyword = "type";
      TypeDeclaration type = CodeRush.Source.ActiveType as TypeDeclaration;
      if (type != null) {
        keyword = CodeRush.Language.GetTypeKindKeyword(type);
      }
      if (!string.IsNullOrEmpty(keyword))
        ea.InsertionPoint.Insert(keyword);
    }
    /// <summary>
    /// The name defaults to the Name parameter's default value. An unknown name is logged as a
    /// warning and the insertion point stays where it is.
    /// </summary>
    private void txtGotoInsertionPoint_Execute(ExecuteTextCommandEventArgs ea) {
      string strName = txtGotoInsertionPoint.Parameters["Name"].ValueAsStr;
      Log.SendMsg("Moving insertion point to: {0}", strName);
      if (!ea.TextDocument.ContainsInsertionPoint(strName)) {
        Log.SendWarning("Cannot goto insertion point with the name, \"{0}\", because it doesn't exist.", strName);
        return;
      }
      ea.InsertionPoint.Move(ea.TextDocument.GetInsertionPoint(strName));
    }
    /// <summary>
    /// An existing name is never overwritten: the call logs a warning and keeps the old point.
    /// </summary>
    private void txtStoreInsertionPoint_Execute(ExecuteTextCommandEventArgs ea) {
      string strName = txtStoreInsertionPoint.Parameters["Name"].ValueAsStr;
      Log.SendMsg("Storing insertion point: {0}", strName);
      if (ea.TextDocument.ContainsInsertionPoint(strName)) {
        Log.SendWarning("Cannot store an insertion point with the name, \"{0}\", because it already exists", strName);
        return;
      }
      ea.TextDocument.StoreInsertionPoint(strName, ea.InsertionPoint.ToSourcePoint());
    }
    /// <summary>
    /// Resets nesting at the start of each expansion that contains BeginFormat, so counts never
    /// carry over from an earlier template.
    /// </summary>
    private void txtBeginFormat_BeforeExpand(BeforeTextExpansionEventArgs ea) {
      _FormatCounter = 0;
    }
    /// <summary>
    /// Increments before storing, so the first open BeginFormat uses key 1. For BeginFormat
    /// BeginFormat EndFormat EndFormat, the inner pair uses key 2 and the outer pair key 1, matched
    /// like a stack.
    /// </summary>
    private void txtBeginFormat_Execute(ExecuteTextCommandEventArgs ea) {
      _FormatCounter++;
      ea.StorePosition(string.Format(STR_FORMAT_START_POS, _FormatCounter), false);
    }
    /// <summary>
    /// The counter is decremented even when no start position is found, so later EndFormats still
    /// pair with the right BeginFormat. Parameter 0 equal to "false" (any case) turns off line
    /// extension. Parameter 1 equal to "true" is passed on as the format-on-save flag. When
    /// extending, an end line of length 20 gives end column 21, just past the last character.
    /// </summary>
    private void txtEndFormat_Execute(ExecuteTextCommandEventArgs ea) {
      string posName = string.Format(STR_FORMAT_START_POS, _FormatCounter);
      EditPoint posStartFormat = ea.GetPosition(posName);
      _FormatCounter--;
      if (posStartFormat == null)
        return;
      ea.RemovePosition(posName);
      bool extendFormatToEndOfLine = true;
      if (String.Compare(ea.GetParameterValue(0), "false", true) == 0)
        extendFormatToEndOfLine = false;
      bool formatOnSave = String.Compare(ea.GetParameterValue(1), "true", true) == 0;
      SourcePoint startPt = posStartFormat.ToSourcePoint();
      SourcePoint endPt = ea.InsertionPoint.ToSourcePoint();
      if (extendFormatToEndOfLine) {
        int len = ea.TextView.LengthOfLine(endPt.Line);
        endPt = new SourcePoint(endPt.Line, len + 1);
      }
      SourceRange range = new SourceRange(startPt, endPt);
      ea.TextDocument.Format(range, false, formatOnSave);
    }
    /// <summary>
    /// Acts only when the last clipboard entry is a cut performed inside the IDE. It moves both the
    /// editor caret and the expansion's insertion point to where the cut happened.
    /// </summary>
    private void txtGotoCutPoint_Execute(ExecuteTextCommandEventArgs ea) {
      ClipboardEntry clipboardEntry = CodeRush.Clipboard.LastEntry;
      if (clipboardEntry == null)
        return;
      if (!clipboardEntry.FromIDE)
        return;
      if (clipboardEntry.Operation != ClipboardOperation.Cut)
        return;
      SourcePoint sp = clipboardEntry.AnchorPoint;
      CodeRush.Caret.MoveTo(sp);
      ea.InsertionPoint.Move(sp);
    }
    /// <summary>
    /// Moves only the insertion point, and only when a document is present.
    /// </summary>
    private void txtGotoFileBottom_Execute(ExecuteTextCommandEventArgs ea) {
      if (ea.TextDocument != null) {
        ea.InsertionPoint.MoveToEndOfDocument();
      }
    }
    private void txtGotoFileTop_Execute(ExecuteTextCommandEventArgs ea) {
      if (ea.TextDocument != null) {
        ea.InsertionPoint.MoveToStartOfDocument();
      }
    }
    /// <summary>
    /// Returns true for an empty line as well, since the loop then never finds a non-whitespace
    /// character.
    /// </summary>
    public bool LineIsWhitespace(TextDocument textDoc, int line) {
      string strCurrentLine = textDoc.GetLine(line);
      for (int i = 0; i < strCurrentLine.Length; i++) {
        if (!Char.IsWhiteSpace(strCurrentLine[i]))
          return false;
      }
      return true;
    }
    /// <summary>
    /// Brackets the inserted text with Begin and End positions that share one index, then
    /// post-increments. Two calls store indexes 0 and 1 and leave the counter at 2. The text stays
    /// in place while formatting runs and is removed in AfterExpand.
    /// </summary>
    private void txtDeleteAfterFormat_Execute(ExecuteTextCommandEventArgs ea) {
      string text = txtDeleteAfterFormat.Parameters.GetString("text");
      ea.StorePosition(string.Format(STR_DeleteAfterFormatBegin, _DeleteAfterFormatCounter));
      ea.InsertionPoint.Insert(text);
      ea.StorePosition(string.Format(STR_DeleteAfterFormatEnd, _DeleteAfterFormatCounter++));
    }
    /// <summary>
    /// Starts indexing at 0 for each expansion that uses DeleteAfterFormat.
    /// </summary>
    private void txtDeleteAfterFormat_BeforeExpand(BeforeTextExpansionEventArgs ea) {
      _DeleteAfterFormatCounter = 0;
    }
    /// <summary>
    /// Deletes every stored Begin to End range, one for each index below the counter. It then
    /// resets the counter so the next expansion starts clean.
    /// </summary>
    private void txtDeleteAfterFormat_AfterExpand(AfterTextExpansionEventArgs ea) {
      Log.Send("Deleting text after format.");
      for (int i = 0; i < _DeleteAfterFormatCounter; i++) {
        EditPoint ep = ea.GetPosition(string.Format(STR_DeleteAfterFormatBegin, i));
        EditPoint ep2 = ea.GetPosition(string.Format(STR_DeleteAfterFormatEnd, i));
        ea.TextDocument.DeleteText(ep.Line, ep.Offset, ep2.Line, ep2.Offset);
      }
      _DeleteAfterFormatCounter = 0;
    }
    /// <summary>
    /// Does nothing when the name is empty, when there is no active project, or when the name
    /// equals the active project's own assembly name, so a project is never made to reference
    /// itself.
    /// </summary>
    private void txtAddAssemblyReference_Execute(ExecuteTextCommandEventArgs ea) {
      string assemblyName = txtAddAssemblyReference.Parameters.GetString("assemblyName");
      if (string.IsNullOrEmpty(assemblyName))
        return;
      ProjectElement projectElement = CodeRush.Source.ActiveProject;
      if (projectElement == null)
        return;
      if (projectElement.AssemblyName == assemblyName)
        return;
      Project project = CodeRush.Project.Active;
      if (project == null)
        return;
      project.AddReference(assemblyName);
    }
    /// <summary>
    /// Finds the type by its full name, walks up to its enclosing namespace element and declares a
    /// reference to that namespace's full name. Unknown types, or types with no namespace parent,
    /// add nothing.
    /// </summary>
    private void txtReferenceNamespaceFromType_Execute(ExecuteTextCommandEventArgs ea) {
      string fullName = txtReferenceNamespaceFromType.Parameters.GetString("fullName");
      if (string.IsNullOrEmpty(fullName))
        return;
      ITypeElement type = CodeRush.Source.FindType(fullName);
      if (type == null)
        return;
      INamespaceElement type_namespace = type.GetParent(LanguageElementType.Namespace) as INamespaceElement;
      if (type_namespace == null)
        return;
      CodeRush.Source.DeclareNamespaceReference(type_namespace.FullName);
    }
    /// <summary>
    /// A hard caret marker takes precedence: if $CaretPos was stored, the soft caret is ignored
    /// entirely.
    /// </summary>
    private void txtCmdSoftCaret_AfterExpand(AfterTextExpansionEventArgs ea) {
      EditPoint posFinalCaret = ea.GetPosition(STR_CaretPos);
      if (posFinalCaret != null)
        return;
      EditPoint posSoftCaretPos = ea.GetPosition(STR_SoftCaretPos);
      if (posSoftCaretPos == null)
        return;
      ea.TextView.Caret.MoveTo(posSoftCaretPos.Line, posSoftCaretPos.Offset);
    }
    /// <summary>
    /// As with Cursor, removing first means the last SoftCaret marker executed wins.
    /// </summary>
    private void txtCmdSoftCaret_Execute(ExecuteTextCommandEventArgs ea) {
      // Remove the previously stored SoftCaret position (if any).
      ea.RemovePosition(STR_SoftCaretPos);
      ea.StorePosition(STR_SoftCaretPos, true);
    }
    /// <summary>
    /// A BlockAnchor selection takes precedence, so the soft anchor applies only when no
    /// BlockAnchor position exists.
    /// </summary>
    private void txtCmdSoftAnchor_AfterTextExpansion(AfterTextExpansionEventArgs ea) {
      EditPoint posBlockAnchor = ea.GetPosition(STR_BlockAnchorPos);
      if (posBlockAnchor != null)
        return;
      EditPoint posSoftAnchor = ea.GetPosition(STR_SoftAnchorPos);
      if (posSoftAnchor == null)
        return;
      ea.TextView.Selection.Set(posSoftAnchor.ToSourcePoint(), ea.TextView.Caret.SourcePoint);
    }
    private void txtCmdSoftAnchor_Execute(ExecuteTextCommandEventArgs ea) {
      // Remove the previously stored SoftAnchor position (if any).
      ea.RemovePosition(STR_SoftAnchorPos);
      ea.StorePosition(STR_SoftAnchorPos, true);
    }
    /// <summary>
    /// Deletes only when the text to the right of the insertion point matches the parameter
    /// exactly, with the same characters and case. Otherwise the document is left unchanged.
    /// </summary>
    private void txtCmdDeleteRight_Execute(ExecuteTextCommandEventArgs ea) {
      string text = txtCmdDeleteRight.Parameters.GetString("textToDelete");
      if (text == null || text.Length == 0)
        return;
      int length = text.Length;
      string textRight = ea.InsertionPoint.GetTextRight(length);
      if (textRight == text)
        ea.InsertionPoint.DeleteRight(length);

    }
    /// <summary>
    /// Without a parameter, Basic languages get a doubled quote and others get a backslash-quote.
    /// Every quote in the selection is replaced, so text that is already escaped gets escaped
    /// again.
    /// </summary>
    private void txtCmdEscapeQuotes_Execute(ExecuteTextCommandEventArgs ea) {
      TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
      if (activeDocument == null)
        return;
      TextView activeView = activeDocument.ActiveView;
      if (activeView == null)
        return;

      string strEscapeCharacter = txtCmdEscapeQuotes.Parameters.GetString("escapeQuote");
      if (string.IsNullOrEmpty(strEscapeCharacter))
        strEscapeCharacter = CodeRush.Language.IsBasic ? @"""""" : @"\""";
      activeView.Selection.Text = activeView.Selection.Text.Replace("\"", strEscapeCharacter);
    }
    /// <summary>
    /// Counts only trailing tabs and spaces in the text left of the insertion point. For "  foo \t"
    /// the count is 2 and those two characters are deleted; other whitespace characters are kept.
    /// </summary>
    private void txtCmdTrimLeft_Execute(ExecuteTextCommandEventArgs ea) {
      string text = ea.InsertionPoint.LineTextLeft;
      if (text == null)
        return;
      int spaceCount = text.Length - text.TrimEnd(new char[] { '\t', ' ' }).Length;
      if (spaceCount <= 0)
        return;
      ea.InsertionPoint.DeleteLeft(spaceCount);
    }
    /// <summary>
    /// Nothing is inserted when there is no active project or its root namespace is null or empty.
    /// </summary>
    private void txtCmdRootNamespace_Execute(ExecuteTextCommandEventArgs ea) {
      ProjectElement project = CodeRush.Source.ActiveProject;
      if (project == null)
        return;
      string rootNamespace = project.RootNamespace;
      if (rootNamespace == null || rootNamespace == string.Empty)
        return;
      ea.InsertionPoint.Insert(rootNamespace);
    }
    /// <summary>
    /// Inserts the configured text command start character as plain text at the insertion point.
    /// </summary>
    private void txtTextCommandBegin_Execute(ExecuteTextCommandEventArgs ea) {
      EditPoint insertionPoint = ea.InsertionPoint;
      char textCommandBegin = CodeRush.Constants.TextCommandBegin;
      insertionPoint.Insert(textCommandBegin.ToString());
    }
    /// <summary>
    /// Inserts the configured text command end character as plain text at the insertion point.
    /// </summary>
    private void txtTextCommandEnd_Execute(ExecuteTextCommandEventArgs ea) {
      EditPoint insertionPoint = ea.InsertionPoint;
      char textCommandEnd = CodeRush.Constants.TextCommandEnd;
      insertionPoint.Insert(textCommandEnd.ToString());
    }
    /// <summary>
    /// An unknown template name does nothing. The TableColumns and TableRows variables are saved
    /// before the nested expansion and put back after it, so the nested template cannot change what
    /// the outer template sees.
    /// </summary>
    private void txtExpandTemplate_Execute(ExecuteTextCommandEventArgs ea) {
      string templateName = txtExpandTemplate.Parameters.GetString("templateName");
      if (string.IsNullOrEmpty(templateName))
        return;
      TemplateList templateList = CodeRush.Templates.Find(templateName, false);
      if (templateList == null)
        return;
      string tc = CodeRush.TextExpansions.Variables.Get("TableColumns");
      string tr = CodeRush.TextExpansions.Variables.Get("TableRows");
      CodeRush.Templates.ExpandTemplate(templateName);
      CodeRush.TextExpansions.Variables.Set("TableColumns", tc);
      CodeRush.TextExpansions.Variables.Set("TableRows", tr);
    }
    /// <summary>
    /// Holds leading whitespace pushed by PushIndent for PopIndent to reuse; it is cleared when all
    /// expansions finish.
    /// </summary>
    Stack<string> whiteSpaceStack = new Stack<string>();
    /// <summary>
    /// An empty stack does nothing. Otherwise it replaces the current line's leading whitespace
    /// with the popped string, using 1-based columns. For "    x" the count is 4, so columns 1 up
    /// to 5 are deleted and the saved whitespace is inserted at column 1.
    /// </summary>
    private void txtPopIndent_Execute(ExecuteTextCommandEventArgs ea) {
      if (whiteSpaceStack.Count == 0)
        return;
      string whiteSpace = whiteSpaceStack.Pop();
      EditPoint editPoint = ea.InsertionPoint;
      int line = editPoint.Line;
      string lineText = ea.TextDocument.GetLine(line);
      int lws = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(lineText);
      ea.TextDocument.DeleteText(line, 1, line, lws + 1);
      ea.TextDocument.InsertText(line, 1, whiteSpace);
      ea.TextDocument.ExpandText(line, editPoint.Offset, "«SetLeadingWhiteSpace(\"" + whiteSpace + "\")»"); // re-indent singlet that ended up on wrong line
    }

    /// <summary>
    /// Saves the leading whitespace of the insertion point's current line, which the next PopIndent
    /// restores.
    /// </summary>
    private void txtPushIndent_Execute(ExecuteTextCommandEventArgs ea) {
      string whiteSpace = CodeRush.StrUtil.GetLeadingWhiteSpace(ea.TextDocument.GetLine(ea.InsertionPoint.Line));
      whiteSpaceStack.Push(whiteSpace);
    }

    /// <summary>
    /// Empties the stack after each finished expansion, so unmatched pushes do not carry over to
    /// the next template.
    /// </summary>
    private void txtCmdIndentStack_TextExpansionFinished() {
      whiteSpaceStack.Clear();
    }
  }

}
