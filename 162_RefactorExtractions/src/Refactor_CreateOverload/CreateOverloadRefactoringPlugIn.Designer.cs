using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_CreateOverload
{
	partial class CreateOverloadRefactoringPlugIn
	{
		private CreateOverloadRefactoring _Refactoring = null;
		private Method _ActiveMethod = null;
		private TextDocument _ActiveDocument = null;
		private string _LanguageID;
		private int _SavedUndoPos;
		private int _SavedInitialUndoPos;
		//--------------------------------
		private bool _SavedWordWrapping = false;
		private bool _InitialUndoPosWasSaved = false;
		//--------------------------------
		private SourcePoint _SavedCaretPos;
		private SourcePoint _InsertionPos;
		private SourcePoint _InitialMethodStart;
		private SourcePoint _MethodOverloadPos;
		private string _OverloadsKeyword;

		RefactoringProvider rpCreateOverload;
		private ReorderSelector ParamSelector;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.CodeRush.PlugInCore.TargetPicker methodSelector;
		private Timer SelectorHintTimer2;
		private ShortcutsHint keyHntCreateOverloadFindTarget;
		private BigFeedback fdbkCreateOverloadCancelled;
		private ShortcutsHint keyHntCreateOverload;
		//--------------------------------
		public CreateOverloadRefactoringPlugIn()
		{
			// Required by the Visual Studio Designer
			InitializeComponent();
      methodSelector.Options.UseFullBlock=true;
      methodSelector.IsModalMode=true;
      ParamSelector.IsModalMode=true;
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText()
		{
			rpCreateOverload.Description = UI.CreateOverload.Description;
			rpCreateOverload.DisplayName = UI.CreateOverload.Name;

			// keyHntCreateOverloadFindTarget ----------------------------
      keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Target Move Up",    SharedText.MoveTargetPickerUp);
      keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Target Move Down",  SharedText.MoveTargetPickerDown);
      keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Accept", UI.CreateOverload.CreateNewOverloadAtTarget);
      keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelChanges);
      keyHntCreateOverloadFindTarget.Title = UI.CreateOverload.TargetingTitle;
      // keyHntCreateOverload --------------------------------------------
      keyHntCreateOverload.ChangeBehaviorDescription("Refactor Target Check",  UI.CreateOverload.ToggleSelectedParameter);
      keyHntCreateOverload.ChangeBehaviorDescription("Refactor Focus Next",     SharedText.SelectNextParameter);
      keyHntCreateOverload.ChangeBehaviorDescription("Refactor Focus Previous", SharedText.SelectPreviousParameter);
      keyHntCreateOverload.ChangeBehaviorDescription("Refactor Accept", SharedText.CommitChanges);
      keyHntCreateOverload.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelChanges);

			//------------------------------
      keyHntCreateOverload.Key = UI.ShortCutHint.Key;
			keyHntCreateOverload.Behavior = UI.ShortCutHint.Behavior;
			keyHntCreateOverload.UndefinedText = UI.ShortCutHint.UndefinedText;
			keyHntCreateOverload.OrText = UI.ShortCutHint.OrText;

			keyHntCreateOverload.Title = rpCreateOverload.ProviderName;
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateOverloadRefactoringPlugIn));
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow9 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			this.rpCreateOverload = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.ParamSelector = new DevExpress.CodeRush.PlugInCore.ReorderSelector(this.components);
			this.methodSelector = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.keyHntCreateOverloadFindTarget = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			this.SelectorHintTimer2 = new System.Windows.Forms.Timer(this.components);
			this.fdbkCreateOverloadCancelled = new DevExpress.CodeRush.Core.BigFeedback(this.components);
			this.keyHntCreateOverload = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpCreateOverload)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ParamSelector)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.methodSelector)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpCreateOverload
			// 
			this.rpCreateOverload.ActionHintText = "";
			this.rpCreateOverload.AutoActivate = true;
			this.rpCreateOverload.AutoUndo = false;
			this.rpCreateOverload.ApplicationSphere.MemberSignature = true;
			this.rpCreateOverload.CodeIssueMessage = null;
			this.rpCreateOverload.Description = "$Creates an overloaded method similar to this one, with fewer parameters.";
			this.rpCreateOverload.NeedsSelection = false;
			this.rpCreateOverload.ParentMenu = null;
			this.rpCreateOverload.ProviderName = "Create Overload";
			this.rpCreateOverload.Register = true;
			this.rpCreateOverload.RequiresSubMenuChoice = false;
			this.rpCreateOverload.SupportsAsyncMode = false;
			this.rpCreateOverload.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateOverload_CheckAvailability);
			this.rpCreateOverload.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateOverload_LanguageSupported);
			this.rpCreateOverload.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateOverload_Execute);
			this.rpCreateOverload.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpCreateOverload_Cancel);
			// 
			// ParamSelector
			// 
			this.ParamSelector.IsModalMode = false;
			this.ParamSelector.SelectedRange = ((DevExpress.CodeRush.StructuralParser.SourceRange)(resources.GetObject("ParamSelector.SelectedRange")));
			this.ParamSelector.SelectorArrowType = DevExpress.CodeRush.PlugInCore.SelectorArrowType.Up;
			this.ParamSelector.SelectorPosition = DevExpress.CodeRush.PlugInCore.SelectorPosition.Left;
			this.ParamSelector.ShowArrows = false;
			this.ParamSelector.SelectorChanged += new DevExpress.CodeRush.PlugInCore.SelectorMovedEventHandler(this.ParamSelector_SelectorChanged);
			this.ParamSelector.Checked += new System.EventHandler(this.ParamSelector_Checked);
			this.ParamSelector.Canceled += new System.EventHandler(this.ParamSelector_Canceled);
			this.ParamSelector.Commited += new System.EventHandler(this.ParamSelector_Commited);
			// 
			// methodSelector
			// 
			this.methodSelector.BigHint = null;
			this.methodSelector.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = 30;
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = 200;
			this.methodSelector.InsertionPoint = insertionPoint1;
			this.methodSelector.IsModalMode = false;
			this.methodSelector.ShortcutsHint = this.keyHntCreateOverloadFindTarget;
			this.methodSelector.ShowHint = true;
			this.methodSelector.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.methodSelector_TargetSelected);
			this.methodSelector.Canceled += new System.EventHandler(this.methodSelector_Canceled);
			// 
			// keyHntCreateOverloadFindTarget
			// 
			this.keyHntCreateOverloadFindTarget.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
			this.keyHntCreateOverloadFindTarget.Behavior = "Behavior";
			this.keyHntCreateOverloadFindTarget.FeatureDetail = null;
			this.keyHntCreateOverloadFindTarget.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Shaded;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Create a new overload</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Accept;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$Cancel";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alert;
			this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntCreateOverloadFindTarget.Title = "$Create Overload -- Targeting";
			this.keyHntCreateOverloadFindTarget.UserGuidePage = "";
			// 
			// SelectorHintTimer2
			// 
			this.SelectorHintTimer2.Interval = 5000;
			this.SelectorHintTimer2.Tick += new System.EventHandler(this.SelectorHintTimer_Tick);
			// 
			// fdbkCreateOverloadCancelled
			// 
			this.fdbkCreateOverloadCancelled.Text = "$Create Overload\nCancelled";
			// 
			// keyHntCreateOverload
			// 
			this.keyHntCreateOverload.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
			this.keyHntCreateOverload.Behavior = "Behavior";
			this.keyHntCreateOverload.FeatureDetail = null;
			this.keyHntCreateOverload.Key = "Key";
			shortcutsHintRow5.ActionName = "Refactor Target Check";
			shortcutsHintRow5.Behavior = "$<b>Include/exclude</b> the selected parameter.";
			shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow5.RowName = "";
			shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Shaded;
			shortcutsHintRow6.ActionName = "Refactor Focus Next";
			shortcutsHintRow6.Behavior = "$Select the <b>next</b> parameter.";
			shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow6.RowName = "";
			shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow7.ActionName = "Refactor Focus Previous";
			shortcutsHintRow7.Behavior = "$Select the <b>previous</b> parameter.";
			shortcutsHintRow7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow7.RowName = "";
			shortcutsHintRow7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Shaded;
			shortcutsHintRow8.ActionName = "Refactor Accept";
			shortcutsHintRow8.Behavior = "$<b>Commit</b> changes.";
			shortcutsHintRow8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Accept;
			shortcutsHintRow8.RowName = "";
			shortcutsHintRow8.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow9.ActionName = "Refactor Cancel";
			shortcutsHintRow9.Behavior = "$<b>Cancel</b> changes.";
			shortcutsHintRow9.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
			shortcutsHintRow9.RowName = "";
			shortcutsHintRow9.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alert;
			this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow5);
			this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow6);
			this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow7);
			this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow8);
			this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow9);
			this.keyHntCreateOverload.Title = "$Create Overload";
			this.keyHntCreateOverload.UserGuidePage = "";
			// 
			// CreateOverloadRefactoringPlugIn
			// 
			this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.CREvents_DocumentClosing);
			((System.ComponentModel.ISupportInitialize)(this.rpCreateOverload)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ParamSelector)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.methodSelector)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		private bool InitializeVariables(LanguageElement active)
		{
			_ActiveMethod = GetActiveMethod(active);
			_ActiveDocument = CodeRush.Documents.ActiveTextDocument;

			if(_ActiveMethod==null || _ActiveDocument==null)
				return false;
				
			_InitialMethodStart = _ActiveMethod.Range.Start;

			return true;
		}
		private void ClearVariables()
		{
			_SavedCaretPos = SourcePoint.Empty;
			_InsertionPos = SourcePoint.Empty;
			_MethodOverloadPos = SourcePoint.Empty;
			_OverloadsKeyword = string.Empty;

			_InitialUndoPosWasSaved = false;
	
			_ActiveMethod = null;
			_ActiveDocument = null;
			_InitialMethodStart = SourcePoint.Empty;
		}
		private HtmlScriptDefinition GetActiveScript()
		{
			LanguageElement active;
			HtmlScriptDefinition result;

			active = CodeRush.Source.Active;

			if(active==null)
				return null;

			if(active is HtmlScriptDefinition)
				return (HtmlScriptDefinition)active;

			result = active.GetParent(LanguageElementType.HtmlCodeParagraph) as HtmlScriptDefinition;
			
			return result;
		}
		private void PrepareActiveSript()
		{
			HtmlScriptDefinition script;
			
			script = GetActiveScript();		
			
			if(script==null)
				return;
				
			CodeRush.Documents.ActiveTextDocument.Format(script.InnerRange);
		}
		
		private bool GetOnlyCreateFlag(Method method)
		{
			if(method==null)
				return false;
			
			if(method.MethodType==MethodTypeEnum.Constructor && GetNotVoidParamsCount(method)<=1)
				return true;
				
			if(method.ParameterCount<=1)
				return true;
								
			return false;
				
		}
		
		private void MakeMethodVisible(Method method, TextView activeView)
		{
			if(method==null)
				return;
	
			activeView.ShowText(method.Range);
		}
		private void CorrectVisibility(SourceRange methodRange)
		{
			if(_Refactoring==null)
				return;
			
			if(_Refactoring.ActiveParameterRange!=SourceRange.Empty)
				_Refactoring.ActiveTextView.EnsureSpanIsVisible(_Refactoring.ActiveParameterRange); 
		}
		private void SetParamSelectorColor()
		{
		}
		private SourceRange GetDeclarationRange(Method method, TextView activeView)
		{
			SourceRange result = SourceRange.Empty;

			if(method==null)
				return result;
				
      switch(CodeRush.Language.Active)
      {
      case LanguageNames.Basic:
        {
			    int row;
          int col;
          SourcePoint end;

				  row = method.Range.Start.Line;
				  col = activeView.LengthOfLine(row);
				  end = new SourcePoint(row, col+1);
				  result = new SourceRange(method.Range.Start, end);
        }
        break;
      case LanguageNames.CSharp:
        result = new SourceRange(method.Range.Start, method.ParamCloseRange.End);
        break;
      }
				
			
			return result;
		}
		private System.Collections.ArrayList GetAvailabilityRanges(Method method)
		{
			System.Collections.ArrayList ranges = new System.Collections.ArrayList();
			
			if(method==null)
				return ranges;
				
			if(method.VisibilityRange!=SourceRange.Empty)
				ranges.Add(method.VisibilityRange);
			if(method.TypeRange!=SourceRange.Empty)
				ranges.Add(method.TypeRange);
			if(method.NameRange!=SourceRange.Empty)
				ranges.Add(method.NameRange);
				
			return ranges;
		}
		private bool CaretInAvailabilityRanges(TextView view, System.Collections.ArrayList ranges)
		{
			char prev, next;
			SourceRange selection;
			SourcePoint caretPos;
			
			if(view == null)
				return false;
				
			if(ranges==null || ranges.Count==0)
				return false;
		
			CodeRush.Caret.GetSurroundingCharacters(out prev, out next);
			
			selection = view.Selection.LogicalRange;
			if(selection.Start!=selection.End || (char.IsWhiteSpace(prev) && char.IsWhiteSpace(next)))
				return false;
			
			caretPos = view.Caret.SourcePoint;
			for(int i=0; i<ranges.Count; i++)
			{
				if(((SourceRange)ranges[i]).Contains(caretPos))
					return true;
			}
			
			return false;
		}
		
		private void SaveCaretPos()
		{
			if(CodeRush.Caret==null || _ActiveDocument==null)
				return;
				
			_SavedCaretPos = _ActiveDocument.LastActiveView.Caret.SourcePoint;
		}
		private void RestoreCaretPos()
		{
			if(_SavedCaretPos.IsEmpty || _ActiveDocument==null)
				return;
				
			_ActiveDocument.LastActiveView.Caret.MoveTo(_SavedCaretPos);
		}
		private void SaveInsertionPos()
		{
			TextDocument document;
			
			document = _ActiveDocument;
			if(document==null)
				document = CodeRush.Documents.ActiveTextDocument;
			
			if(document==null)
				return;
				
			_InsertionPos = document.GetInsertionPoint();
		}
		private void RestoreInsertionPos()
		{		
			if(_InsertionPos.IsEmpty || _ActiveDocument==null)
				return;
				
			_ActiveDocument.LastActiveView.Caret.MoveTo(_InsertionPos);
		}
		
		private void ForbidWordWrapping()
		{
			if(CodeRush.VSSettings.TextEditor.ActiveLanguage.WordWrap)
				CodeRush.Command.Execute("Edit.ToggleWordWrap");
		}
		private void SaveWordWrapping()
		{
			_SavedWordWrapping = CodeRush.VSSettings.TextEditor.ActiveLanguage.WordWrap;
		}
		private void RestoreWordWrapping()
		{
			if(CodeRush.VSSettings.TextEditor.ActiveLanguage.WordWrap!=_SavedWordWrapping)
				CodeRush.Command.Execute("Edit.ToggleWordWrap");
		}

		private SourcePoint GetHintSourcePoint()
		{
			if(_Refactoring==null)
				return SourcePoint.Empty;
				
			return new SourcePoint(_Refactoring.ActiveParameterRange.Start.Line+1, _Refactoring.ActiveParameterRange.Start.Offset);
		}
		private Point GetHintPoint()
		{
			SourcePoint center;
			TextView activeView;
			
			if(_Refactoring==null)
				return Point.Empty;
				
			center = GetHintSourcePoint();
			activeView = _Refactoring.ActiveTextView;

			return Point.Empty;
		}	
		
		private void ActivateParamSelectorMessage()
		{
			if(_Refactoring==null)
				return;
				
			keyHntCreateOverload.Show();
		}
		private void CloseParamSelectorMessage()
		{
			CodeRush.Hints.HideShortcutsHint();
		}
		
		private void ActivateRefProvider()
		{
			rpCreateOverload.Activate();
		}
		private void DeactivateRefProvider()
		{
			rpCreateOverload.Deactivate();
		}
		private void PasteInitialUndoPoint()
		{
			_SavedInitialUndoPos = CodeRush.UndoStack.InsertMarker("Create Overload Start");
			_InitialUndoPosWasSaved = true;
		}
		private void ReturnToInitialUndoPoint()
		{
			try
			{
				if(ActiveDocumentIsValid() && _InitialUndoPosWasSaved)
					CodeRush.UndoStack.RollbackToMarker(_SavedInitialUndoPos);
			}
			catch
			{
				DevExpress.Refactor.Diagnostics.Log.SendError("CreateOverload : can not return to the undo pos");
			}
			finally
			{
				_InitialUndoPosWasSaved = false;
			}
		}

		private void PasteUndoPoint()
		{
			_SavedUndoPos = CodeRush.UndoStack.InsertMarker("Create Overload");
		}
		private void ReturnToUndoPoint()
		{
			try
			{
				CodeRush.UndoStack.RollbackToMarker(_SavedUndoPos);
			}
			catch
			{
				DevExpress.Refactor.Diagnostics.Log.SendError("CreateOverload : can not return to the undo pos");
			}
		}

		private bool ActiveDocumentIsValid()
		{
			return _ActiveDocument!=null && !_ActiveDocument.IsDisposing && !_ActiveDocument.IsDisposed;
		}
		private int GetNotVoidParamsCount(Method method)
		{
			if(method==null)
				return 0;
			
			Param param;
			int result;
			string type;
			string voidText;
			bool isCaseSensitive;
			
			result = 0;
			
			voidText = "void";
			isCaseSensitive = CodeRush.Language.IsCaseSensitive;
			for(int i=0; i<method.ParameterCount; i++)
			{
				param = method.Parameters[i] as Param;
				if(param==null)
					continue;
					
				type = param.ParamType;
				if(type==null)
					continue;
					
				if(!isCaseSensitive)
					type = type.ToLower();
					
				if(type==voidText)
					continue;
					
				result ++;
			}
			
			return result;
		}
		private bool ContainsEmptyParams(Method method)
		{
			if(method==null)
				return false;
			
			Param param;
			string name;
			string emptyName;
			
			emptyName = "...";
			
			for(int i=0; i<method.ParameterCount; i++)
			{
				param = method.Parameters[i] as Param;
				if(param==null)
					continue;
					
				name = param.Name;
				if(name==null)
					continue;
				
				name = name.Replace(" ", string.Empty);
				
				if(name==emptyName)
					return true;
			}
			
			return false;		
		}
		private bool IsOptional(Param param)
		{
			if(param==null)
				return false;
				
			return !CodeRush.StrUtil.IsNullOrEmpty(param.DefaultValue);
			
		}
		private bool ContainsOnlyOptionalParameters(Method method)
		{
			if(method==null)
				return false;
			
			for(int i=0; i<method.ParameterCount; i++)
			{
				if(!IsOptional(method.Parameters[i] as Param))
					return false;
			}

			return true;
		}
		private bool ContainsSingleExtensionParameter(Method method)
		{
			if(method==null || method.ParameterCount!=1)
				return false;

			return method.IsExtensionMethod();
		}
		
		private Method FindEmptyMethod(Method method)
		{
			LanguageElement parent;
			int nodesCount;
			Method node;
			bool caseSensitivity;
			
			if(method==null || method.Parent == null)
				return null;
				
			parent = method.Parent;
			nodesCount = parent.NodeCount;
			
			caseSensitivity = CodeRush.Language.IsCaseSensitive;
			
			for(int i=0; i<nodesCount; i++)
			{
				node = parent.Nodes[i] as Method;
				
				if(node==null || node==method || string.Compare(node.Name, method.Name, !caseSensitivity)!=0)
					continue;
					
				if(GetNotVoidParamsCount(node)==0)
					return node;
			}
			
			return null;
		}
		
		private bool ConstructorContainsOnlyOutRefParam(Method constructor)
		{
			bool retValue;

			retValue = false;
			
			if(!constructor.IsConstructor)
				return retValue ;
			
			if(constructor.Parameters == null || constructor.Parameters.Count == 0)
				return retValue; 
			
			foreach(Param parameter in constructor.Parameters)
			{
				retValue = parameter.Direction == ArgumentDirection.Out || parameter.Direction == ArgumentDirection.Ref;
				if(!retValue)
					return false;
			}

			return true;
		}
		
		private bool GetMethodAvailability(Method method)
		{
			if(method == null || method.HasCharacteristics(MethodCharacteristics.Abstract | MethodCharacteristics.ExternAlias | MethodCharacteristics.GetAccessor |MethodCharacteristics.SetAccessor))
				return false;
			
			if(method.MethodType!=MethodTypeEnum.Delegate && method.MethodType!=MethodTypeEnum.Function && method.MethodType!=MethodTypeEnum.Void && method.MethodType!=MethodTypeEnum.Constructor)
				return false;

			if(method.Parent!=null)
			{
				if(method.Parent.ElementType==LanguageElementType.Interface || method.Parent.ElementType==LanguageElementType.CompoundStatement)
					return false;
			}
    
      if(method.MethodType==MethodTypeEnum.ExternAlias)
        return false;
        
      if(method.IsPartial)
        return false;

			if(ConstructorContainsOnlyOutRefParam(method))
				return false;

			if(ContainsEmptyParams(method))
				return false;
			
			if(ContainsOnlyOptionalParameters(method))
				return false;

			if(ContainsSingleExtensionParameter(method))
				return false;

			int notVoidParamsCount = GetNotVoidParamsCount(method);
			if(notVoidParamsCount == 0)
				return false;
			else if(notVoidParamsCount == 1 && FindEmptyMethod(method)!=null)
				return false;

			return true;
		}
		
		private SourcePoint GetNewOverloadKeywordPos(Method method)
		{
			SourcePoint result;
			string language;
			
			result = SourcePoint.Empty;
			if(method == null)
				return result;
				
			language = CodeRush.Language.Active;
			if(language != LanguageNames.Basic)
				return result;
				
			if(method.IsNew)
				return result;
			if(!method.OverloadsRange.IsEmpty)
				return result;
			if(method.MethodType == MethodTypeEnum.Destructor || method.MethodType == MethodTypeEnum.Constructor)
				return result;	

			if(!method.VisibilityRange.IsEmpty)
				return new SourcePoint(method.VisibilityRange.End);
			if(!method.SealedRange.IsEmpty)
				return new SourcePoint(method.SealedRange.Start);
			if(!method.VirtualOverrideAbstractRange.IsEmpty)
				return new SourcePoint(method.VirtualOverrideAbstractRange.Start);
			if(!method.MethodKeyWordRange.IsEmpty)
				return new SourcePoint(method.MethodKeyWordRange.Start);
				
			if(!method.NameRange.IsEmpty)
				return new SourcePoint(method.NameRange.Start);
						
			return SourcePoint.Empty;
		}
		private string GetOverloadsKeyword(SourcePoint point)
		{
			string prefix;
			string suffix;
			string prevChar;
			string nextChar;
			
			if(point.IsEmpty)
				return string.Empty;
				
			if(CodeRush.Language.Active != LanguageNames.Basic)
				return string.Empty;
			
			CodeRush.Documents.ActiveTextDocument.GetSurroundingText(point, out prevChar, out nextChar);
			
			prefix = string.Empty;
			suffix = string.Empty;
			
			if(prevChar!=null && prevChar!=string.Empty && !prevChar.EndsWith(" ") && !prevChar.EndsWith("\t"))
				prefix = " ";
			if(nextChar!=null && nextChar!=string.Empty && !nextChar.StartsWith(" ") && !nextChar.StartsWith("\t"))
				suffix = " ";

			return string.Format("{0}Overloads{1}", prefix, suffix);
		}
		private void PasteOverloadKeyWordIntoInitialMethod(Method method)
		{
			if(method==null || (method.Parent!=null && method.Parent is Interface))
				return;	
				
			LanguageElement parent = method.Parent;
				
			if(parent == null || parent.ElementType == LanguageElementType.Namespace)
				return;
			
			_MethodOverloadPos = GetNewOverloadKeywordPos(method);
			_OverloadsKeyword = GetOverloadsKeyword(_MethodOverloadPos);
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if(!_MethodOverloadPos.IsEmpty && _OverloadsKeyword!=string.Empty)
				document.InsertText(_MethodOverloadPos, _OverloadsKeyword);
		}
		private Method CreateInitialOverloadExpansion(Method method, bool onlyCreate)
		{
			Method result;
			MethodDescription description;
			
			result = null;
			
			if(method==null || _InsertionPos.IsEmpty)
				return result;

			description = new MethodDescription(method, _LanguageID); 

			if(onlyCreate)			
				description.InvertLastSelectableParameter();

			SourceRange methodRange = CreateOverloadRefactoring.SetExpansion(description, !onlyCreate, _InsertionPos);
			
			if(!methodRange.IsEmpty)
			{
				result = CreateOverloadRefactoring.GetMethodFromRange(methodRange);
			}

			return result;
		}
		private void OnlyCreateOverloadedMethod()
		{
        ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction("CreateOverload refactoring",true);
        try
        {
          SourcePoint start;
          Method method;

          start = _InitialMethodStart;
          start.BindToCode(_ActiveDocument,true);

          method = CreateInitialOverloadExpansion(_ActiveMethod, true);

          start.RemoveAllBindings();

          if(method != null)
            AddPrototype(start, method.CreateMethodPrototype());
        }
        finally
        {
          StopRefactoring(false);
		      compoundAction.Close();
        }
		}
		private void StartRefactoring()
		{
			SaveWordWrapping();
			ForbidWordWrapping();
			PasteInitialUndoPoint();
			SaveInsertionPos();
			
			bool onlyCreate = GetOnlyCreateFlag(_ActiveMethod);
			if(onlyCreate)
			{
				OnlyCreateOverloadedMethod();
				return;
			}

			try
			{
	
				Method method = CreateInitialOverloadExpansion(_ActiveMethod, onlyCreate);
				if(method == null)
				{
					StopRefactoring(false);
					return;
				}
			
				TextView activeView = CodeRush.TextViews.Active;

 				_Refactoring = new CreateOverloadRefactoring(method, _LanguageID, activeView, CodeRush.Documents.ActiveTextDocument);
			
				MakeMethodVisible(method, activeView);
			
				PasteUndoPoint();
			
				ParamSelector.Start(_Refactoring.ActiveTextView, _Refactoring.ActiveParameterRange, DevExpress.CodeRush.PlugInCore.SelectorPosition.Right);
				SetParamSelectorColor();
			
				CorrectVisibility(SourceRange.Empty);
				ActivateParamSelectorMessage();
			}
			catch(Exception exc)
			{
				DevExpress.Refactor.Diagnostics.Log.SendException(exc);
				StopRefactoring();
			}
		}
		private SourceRange InvertActiveParameterSelection()
		{
			SourceRange methodRange;
			methodRange = SourceRange.Empty;
			
			try
			{
				ReturnToUndoPoint();
				PasteUndoPoint();
				
				_Refactoring.InvertActiveParamSelection();
			
				methodRange = _Refactoring.SetExpansion(true);
			}
			finally
			{
				CreateOverloadRefactoring.FormatActiveInterface();
			}
			
			return methodRange;
		}
		
		private void StopRefactoring()
		{
			StopRefactoring(true);
		}
		private void StopRefactoring(bool returnToUndoPos)
		{
			try
			{
				CloseParamSelectorMessage();
				StopSelectors();
			}
			finally
			{
				InvalidateDrawingParameters();
				DeactivateRefProvider();
				
				if(returnToUndoPos)
				{
					ReturnToInitialUndoPoint();
					RestoreCaretPos();
				}
				
				RestoreWordWrapping();
				ClearReferences();
				
				CodeRush.Source.ParseIfTextChanged();
			}
		}
		private void StopSelectors()
		{
			if(ParamSelector.IsActive)
				ParamSelector.Stop();
				
			if(methodSelector.IsActive)
				methodSelector.Stop();
		}
	
		public void InvalidateDrawingParameters()
		{
			if(_Refactoring==null)
				return;
		
			_Refactoring.InvalidateDrawingParameters();
		}
		private void ClearReferences()
		{
			if(_Refactoring!=null)
				_Refactoring.FreeDatas();

			_ActiveDocument = null;
			_ActiveMethod = null;
			_Refactoring = null;
		}
		private void MoveDownIfNecessery(TargetPicker picker, Method method)
		{
			if(picker==null || method==null)
				return;
				
			if(!CodeRush.Language.IsCPlusPlus)
				return;
				
			if(method.NameQualifier != null)
				return;

			picker.MoveDown();
		}
		private void AddPrototype(SourcePoint methodPoint, MethodPrototype prototype)
		{		
			if(methodPoint.IsEmpty || prototype == null)
				return;
			
			CodeRush.Source.ParseIfTextChanged();
			
			LanguageElement node = CodeRush.Source.GetNodeAt(methodPoint);
			if(node == null)
				return;
			
			Method method = null;
			
			if(node is Method)
				method = (Method)node;
			else
				method = node.GetParentMethod();
	
			if(method == null || method.NameQualifier == null)
				return;
			
			string methodStr = CodeRush.Language.GenerateElement(prototype, _LanguageID);
			CodeRush.Source.AddPrototype(method, methodStr);

		}
    private void rpCreateOverload_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
    {
      ea.Handled = false;
      if (ea.LanguageID == DevExpress.CodeRush.Core.LanguageNames.CSharp)
      { ea.Handled = true; return; }
			if (ea.LanguageID == "C/C++")
			{ ea.Handled = true; return; }
			
			if (ea.LanguageID == DevExpress.CodeRush.Core.LanguageNames.Basic)
			{ ea.Handled = true; return; }
			
    }
    
		private void rpCreateOverload_CheckAvailability(object sender, CheckAvailabilityEventArgs e)
		{
			e.Availability = RefactoringAvailability.None;
			
			if(e.InMacroCall)
				return;
				
			TextView view = e.TextView;
			if(view == null)
				return;
			
			if(!CodeRush.Editor.HasFocus)
				return;
			
			SourceRange selection = view.Selection.LogicalRange;
			Method method = GetActiveMethod(e.Element);
			System.Collections.ArrayList availabilityRanges = GetAvailabilityRanges(method);
			
			if(method==null)
				return;

			if(selection != GetDeclarationRange(method, e.TextView) && selection != method.NameRange && !CaretInAvailabilityRanges(view, availabilityRanges))
				return;
			
			if(!GetMethodAvailability(method))
				return;
			
			e.Availability = RefactoringAvailability.Available;
		}
			
		private void rpCreateOverload_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			_LanguageID = CodeRush.Language.Active;
			PrepareActiveSript();
		        CodeRush.Source.ParseIfTextChanged();
		        ClearVariables();
			
			if(!InitializeVariables(ea.Element))
				return;

			ActivateRefProvider();
			
			SaveCaretPos();
			
			try
			{
				TextView view = ea.TextView;
				TemplateModifier templateModifier = _ActiveMethod.Parent as TemplateModifier;
				
				if(CodeRush.Language.HasSerialMembersOrder() && _ActiveMethod.NameQualifier == null && _ActiveMethod.Parent is SourceFile)
				{
					methodSelector.Options.StartAfterMember = true;
					
					SourceFile sourceFile = _ActiveMethod.FileNode;
					if(sourceFile != null)					
						methodSelector.Options.Bounds = new SourceRange(new SourcePoint(_ActiveMethod.Range.End.Line, 1), sourceFile.Range.End);
				}
				else
				{
					methodSelector.Options.StartAfterMember = false;
					methodSelector.Options.Bounds = SourceRange.Empty;
				}
				
				if(templateModifier != null)
					methodSelector.Start(view, templateModifier);
				else
					methodSelector.Start(view, _ActiveMethod);
			}
			catch
			{
				DeactivateRefProvider();
			}
		}
		
		private void rpCreateOverload_Cancel(object sender, RefactoringCancelledEventArgs e)
		{
			StopRefactoring();
		}
		
		private void methodSelector_Canceled(object sender, System.EventArgs e)
		{
			DeactivateRefProvider();
		}
		private void methodSelector_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			try
			{
				StartRefactoring();
			}
			catch
			{
				StopRefactoring();
				DevExpress.Refactor.Diagnostics.Log.SendError("CreateOverload : can not start refactoring");
			}
		}
		private void ParamSelector_Canceled(object sender, System.EventArgs e)
		{
			StopRefactoring();
		}
		private void ParamSelector_Commited(object sender, System.EventArgs e)
		{
			CloseParamSelectorMessage();
			ReturnToInitialUndoPoint();
			RestoreCaretPos();

			_MethodOverloadPos.BindToCode(_ActiveDocument);
			_InsertionPos.BindToCode(_ActiveDocument);
			
			ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction("Create Overload refactoring",true);

			try
			{
				MethodPrototype prototype = _Refactoring.GetMethodPrototype();

				AddPrototype(_InitialMethodStart, prototype);
				if(!_MethodOverloadPos.IsEmpty && _OverloadsKeyword!=string.Empty)
					_ActiveDocument.InsertText(_MethodOverloadPos, _OverloadsKeyword);

				_Refactoring.SetExpansion(false, _InsertionPos);
				
				if(CodeRush.Source.ActiveProject != null && !CodeRush.Source.ActiveProject.HasNativeCompileOptions)
					CodeRush.Source.DeclareNamespaceReference("System");
			}
			finally
			{
				compoundAction.Close();
				
				_MethodOverloadPos.RemoveAllBindings();
				_InsertionPos.RemoveAllBindings();
			
				InvalidateDrawingParameters();
		
				RestoreInsertionPos();
				DeactivateRefProvider();
				ClearReferences();
				RestoreWordWrapping();
			}
		}
		private void ParamSelector_SelectorChanged(object sender, SelectorMovedEventArgs ea)
		{
			try
			{
				_Refactoring.ChangeActiveParameter(ea.Direction);

				CorrectVisibility(SourceRange.Empty);
 				_Refactoring.RedrawParameters();
			}
			catch
			{
				StopRefactoring();	
			}
			finally
			{
				SetParamSelectorColor();
				if(_Refactoring!=null)
					ea.NewRange = _Refactoring.ActiveParameterRange;
				ea.SelectorPosition = DevExpress.CodeRush.PlugInCore.SelectorPosition.Right;
			}
		}
		private void ParamSelector_Checked(object sender, System.EventArgs e)
		{
			try
			{
				SourceRange methodRange = InvertActiveParameterSelection();
			
				if(!_Refactoring.RefreshParamRanges(methodRange))
				{
					DevExpress.Refactor.Diagnostics.Log.SendError("CreateOverload : Can not refresh param ranges");
					StopRefactoring(false);
					return;
				}
			
				SetParamSelectorColor();
				ParamSelector.SetSelectedRange(_Refactoring.ActiveParameterRange);
			
				CorrectVisibility(methodRange);
				_Refactoring.RedrawParameters();
			}
			catch
			{
				StopRefactoring();
			}
		}
		
		private void SelectorHintTimer_Tick(object sender, System.EventArgs e)
		{
			CloseParamSelectorMessage();
		}
		private void CREvents_DocumentClosing(DocumentEventArgs e)
		{
			if(_ActiveDocument==null)
				return;
				
			if(_ActiveDocument==e.Document)
				StopRefactoring();
		}
		
		protected static string GotoInsertionPoint
		{
			get{return CodeRush.TextCommands.Format("GotoInsertionPoint");}
		}
		protected static string BeginFormat 
		{
			get {return CodeRush.TextCommands.Format("BeginFormat");}
		}
		protected static string EndFormat
		{
			get {return CodeRush.TextCommands.Format("EndFormat");}
		}
	}
}
