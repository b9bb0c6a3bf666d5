/*
 * Adds a debugger action, shown only in break mode, that takes the method call, property or event
 * reference, or constructor call at the caret, resolves its declaration and runs the debugger to
 * that member's first statement. For a member with one known target, the caret is moved to the
 * destination and Debug.RunToCursor is executed. For virtual, abstract or override members, and
 * for constructor calls matching several overloads, breakpoints tagged with a marker string are
 * set on the candidates and execution resumes instead. The _WeHaveCustomBreakpoints flag tracks
 * those tagged breakpoints; Execute deletes leftovers first, and the break-mode and caret-moved
 * handlers delete them once execution stops on one. Bodiless interface members are resolved by
 * asking the debugger for the runtime type of the call's qualifier.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Menus;
using EnvDTE;
using Action = DevExpress.CodeRush.Core.Action;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Command = EnvDTE.Command;

namespace CR_StepIntoMember {
   public class StepIntoMemberPlugIn : StandardPlugIn {
      /// <summary>
      /// Tag written on every breakpoint this plug-in creates; LandedOnOurBreakpoint and
      /// RemoveCustomBreakpoints recognize breakpoints by it, so breakpoints set by the user are
      /// never deleted.
      /// </summary>
      private const string STR_StepIntoMember = "$StepIntoMember$";
      /// <summary>
      /// Together with INT_DebugStepIntoID, matched against each menu control's command in
      /// actStepIntoMember_PositionMenuButton to choose where the button goes.
      /// </summary>
      private const string STR_DebugStepIntoGuid = "{5EFC7975-14BC-11CF-9B2B-00AA00573819}";
      private const int INT_DebugStepIntoID = 248;

      private Action actStepIntoMember;
      private BigFeedback bgAmbiguous;
      private BigFeedback bgMemberNotFound;
      private BigFeedback bgDestinationNotFound;
      private System.ComponentModel.IContainer components;
      /// <summary>
      /// True while tagged breakpoints may exist; set when overrides or several constructors get
      /// breakpoints, cleared when they are deleted or when an override search finds nothing.
      /// </summary>
      private bool _WeHaveCustomBreakpoints;
      /// <summary>
      /// Set on entering break mode while tagged breakpoints exist, giving the next caret move one
      /// more check for a stop on one of them; cleared after that check.
      /// </summary>
      private bool _WaitingForCaretMove;

      public StepIntoMemberPlugIn() {
         InitializeComponent();
      }
      public override void InitializePlugIn() {
         base.InitializePlugIn();
         actStepIntoMember.ToolbarItem.ToolbarName = "CodeRush Debug";
      }
      public override void FinalizePlugIn() {
         base.FinalizePlugIn();
      }
      #region InitializeComponent
      private void InitializeComponent() {
         this.components = new System.ComponentModel.Container();
         this.actStepIntoMember = new DevExpress.CodeRush.Core.Action(this.components);
         this.bgAmbiguous = new DevExpress.CodeRush.Core.BigFeedback(this.components);
         this.bgMemberNotFound = new DevExpress.CodeRush.Core.BigFeedback(this.components);
         this.bgDestinationNotFound = new DevExpress.CodeRush.Core.BigFeedback(this.components);
         ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.actStepIntoMember)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         // 
         // actStepIntoMember
         // 
         this.actStepIntoMember.ActionName = "StepIntoMember";
         this.actStepIntoMember.ButtonText = "Step Into Member";
         this.actStepIntoMember.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
         this.actStepIntoMember.Description = "Steps into the member at the caret.";
         this.actStepIntoMember.ImageBackColor = System.Drawing.Color.Empty;
         this.actStepIntoMember.Position = -1;
         this.actStepIntoMember.RegisterInVS = true;
         this.actStepIntoMember.RegisterMenuButton = false;
         this.actStepIntoMember.ToolbarItem.ButtonIsPressed = false;
         this.actStepIntoMember.ToolbarItem.Caption = "Step Into Member";
         this.actStepIntoMember.ToolbarItem.Image = null;
         this.actStepIntoMember.ToolbarItem.ImageIndex = 453;
         this.actStepIntoMember.ToolbarItem.Index = 4;
         this.actStepIntoMember.ToolbarItem.PlaceIntoToolbar = true;
         this.actStepIntoMember.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actStepIntoMember_Execute);
         this.actStepIntoMember.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actStepIntoMember_BeforeQueryStatus);
         this.actStepIntoMember.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actStepIntoMember_PositionMenuButton);
         // 
         // bgAmbiguous
         // 
         this.bgAmbiguous.Text = "Ambiguous \r\nMember \r\nReference";
         // 
         // bgMemberNotFound
         // 
         this.bgMemberNotFound.Text = "Member Code \r\nNot Found";
         // 
         // bgDestinationNotFound
         // 
         this.bgDestinationNotFound.Text = "Target\r\nStatement \r\nNot Found";
         // 
         // StepIntoMemberPlugIn
         // 
         this.DebuggerEnterBreakMode += new DevExpress.CodeRush.Core.DebuggerEnterBreakModeHandler(this.StepIntoMemberPlugIn_DebuggerEnterBreakMode);
         this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.StepIntoMemberPlugIn_CaretMoved);
         ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.actStepIntoMember)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

      }
      #endregion
      #region Private helper methods
      /// <summary>
      /// True only when the reference is exactly the left side of its enclosing assignment,
      /// compared by range: in `obj.Name = x` and `obj.Name += 1` it is, giving the setter; in `x =
      /// obj.Name` the left side's range differs, giving the getter.
      /// </summary>
      private bool ReferenceIsAssigned(ElementReferenceExpression reference) {
         if (reference == null) return false;
         Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
         if (assignment == null) return false;
         Expression leftSide = assignment.LeftSide;
         if (leftSide == null) return false;
         return leftSide.Range == reference.Range;
      }
      /// <summary>
      /// Matches the caret on the type name inside `new T(...)`; GetDeclaration then passes the
      /// creation expression on so its arguments can pick the constructor.
      /// </summary>
      private bool IsConstructorCall(LanguageElement active) {
         return active is TypeReferenceExpression && active.Parent is ObjectCreationExpression;
      }
      /// <summary>
      /// Any other kind of element at the caret makes Execute return without doing anything or
      /// showing feedback.
      /// </summary>
      private bool IsValidActiveElement(LanguageElement active) {
         if (active == null) return false;
         return active is ElementReferenceExpression || active is MethodCallExpression || active is MethodCall || active is MethodReferenceExpression || IsConstructorCall(active);
      }
      private bool IsValidMemberElement(IElement declaration) {
         if (declaration == null) return false;
         return declaration is IMethodElement || declaration is IPropertyElement || declaration is IEventElement;
      }
      /// <summary>
      /// Accessor.Setter gives the set accessor; every other value gives the get accessor.
      /// </summary>
      private IElement GetPropertyAccessor(IPropertyElement declaration, Accessor accessor) {
         if (declaration == null)
            return null;
         if (accessor == Accessor.Setter)
            return declaration.SetMethod;
         return declaration.GetMethod;
      }
      /// <summary>
      /// True only inside a `+=` assignment; any other operator, or no enclosing assignment, makes
      /// AdjustDeclaration choose the remove accessor.
      /// </summary>
      private bool EventIsAdded(ElementReferenceExpression reference) {
         Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
         if (assignment == null) return false;
         return assignment.AssignmentOperator == AssignmentOperatorType.AddAssign;
      }
      /// <summary>
      /// Accessor.Remover gives the remove accessor; every other value gives the add accessor.
      /// </summary>
      private IElement GetEventAccessor(IEventElement declaration, Accessor accessor) {
         if (declaration == null)
            return null;
         if (accessor == Accessor.Remover)
            return declaration.RemoveMethod;
         return declaration.AddMethod;
      }
      private void SetBreakpointForElement(IElement element) {
         SetBreakpointForElement(element, Accessor.None);
      }
      /// <summary>
      /// Sets a debugger breakpoint at the element's destination point in its source file; nothing
      /// is set when GetDestinationPoint finds no point.
      /// </summary>
      private void SetBreakpointForElement(LanguageElement languageElement) {
         SourcePoint sourcePoint = GetDestinationPoint(languageElement);
         if (sourcePoint.IsEmpty) return;
         // Add returns a collection of breakpoints, so each one returned is tagged for later
         // deletion.
         foreach(Breakpoint breakpoint in CodeRush.ApplicationObject.Debugger.Breakpoints.Add(string.Empty, languageElement.FileNode.Name, sourcePoint.Line, sourcePoint.Offset, string.Empty, dbgBreakpointConditionType.dbgBreakpointConditionTypeWhenTrue,
            string.Empty, string.Empty, 0, string.Empty, 0, dbgHitCountType.dbgHitCountTypeNone)) {
            breakpoint.Tag = STR_StepIntoMember;
         }
      }
      /// <summary>
      /// Accessor.None keeps the member itself; the other values narrow a property or event to that
      /// accessor, and when the element lacks it, for example a property without a setter, no
      /// breakpoint is set.
      /// </summary>
      private void SetBreakpointForElement(IElement element, Accessor accessor) {
         if (element == null) return;
         LanguageElement languageElement = LanguageElementRestorer.ConvertToLanguageElement(element);
         switch(accessor) {
            case Accessor.Getter:
            case Accessor.Setter:
               languageElement = GetPropertyAccessor(languageElement as IPropertyElement, accessor) as LanguageElement;
               break;
            case Accessor.Adder:
            case Accessor.Remover:
               languageElement = GetEventAccessor(languageElement as IEventElement, accessor) as LanguageElement;
               break;
         }
         if (languageElement == null) return;
         SetBreakpointForElement(languageElement);
      }
      #region Virtual/abstract members support 
      /// <summary>
      /// Sets breakpoints on the base member when it is virtual and on every override found in the
      /// active solution, so whichever implementation runs will stop. Properties pass the accessor
      /// on; all other members get breakpoints on the member itself. An empty search result clears
      /// _WeHaveCustomBreakpoints and sets no breakpoint at all.
      /// </summary>
      private void SetBreakpointsForAllOverrides(IMemberElement member, Accessor accessor) {
         // The search starts from the base member returned by GetBaseMemberDeclaration rather than
         // from the member at the caret.
         IMemberElement baseMember = GetBaseMemberDeclaration(member);
         if (baseMember == null) return;
         SolutionElement solution = CodeRush.Source.ActiveSolution;
         IElementCollection overrides;
         if (member is IPropertyElement)
            overrides = new OverridenPropertySearcher(new SourceTreeResolver(new SourceTreeResolverOptions())).Search(solution, baseMember);
         else
            overrides = new OverridenMethodSearcher(new SourceTreeResolver(new SourceTreeResolverOptions())).Search(solution, baseMember);
         if (overrides == null || overrides.Count == 0) {
            _WeHaveCustomBreakpoints = false;
            return;
         }
         int count = overrides.Count;
         if (member is IPropertyElement) {
            if (baseMember.IsVirtual)
               SetBreakpointForElement(baseMember, accessor);
            for (int i = 0; i < count; i++) {
               IElement overridenMember = overrides[i];
               SetBreakpointForElement(overridenMember, accessor);
            }
         } else {
            if (baseMember.IsVirtual)
               SetBreakpointForElement(baseMember);

            for (int i = 0; i < count; i++) {
               IElement overridenMember = overrides[i];
               SetBreakpointForElement(overridenMember);
            }
         }
      }
      #endregion
      /// <summary>
      /// Returns the element to step into, or null when breakpoints were set instead or nothing
      /// fits. A type becomes the constructor chosen by the call's arguments, a property its getter
      /// or setter, an event its adder or remover; virtual, abstract and override members get
      /// breakpoints on all overrides.
      /// </summary>
      private IElement AdjustDeclaration(IElement declaration, Expression reference) {
         if (declaration == null) return null;
         if (declaration is ITypeElement) {
            IObjectCreationExpression objCreation = reference as ObjectCreationExpression;
            if (objCreation != null) {
               IElementCollection constructors = ParserServices.SourceTreeResolver.FindConstructors(objCreation, objCreation.Arguments);
               if (constructors == null) return null;
               // When several constructors match, the right one is not known. Every
               // candidate gets a breakpoint, and execution simply continues.
               if (constructors.Count != 1) {
                  // With no matching constructor the flag is false, so Execute shows the not-found
                  // feedback; with two or more it is true, and Execute resumes execution to hit
                  // one of them.
                  _WeHaveCustomBreakpoints = constructors.Count > 0;
                  foreach (IElement element in constructors)
                     SetBreakpointForElement(element);
                  return null;
               } else
                  return constructors[0];
            }
         }
         ElementReferenceExpression elementRef = null;
         if (reference is ElementReferenceExpression)
            elementRef = reference as ElementReferenceExpression;
         IPropertyElement property = declaration as IPropertyElement;
         IEventElement eventElement = declaration as IEventElement;
         Accessor accessor;
         if (property != null) {
            // For example `obj.Name = value` selects Setter, while `var n = obj.Name` selects
            // Getter.
            if (ReferenceIsAssigned(elementRef))
               accessor = Accessor.Setter;
            else
               accessor = Accessor.Getter;
         } else if (eventElement != null) {
            if (EventIsAdded(elementRef))
               accessor = Accessor.Adder;
            else
               accessor = Accessor.Remover;
         } else
            accessor = Accessor.None;
         IMemberElement memberDeclaration = declaration as IMemberElement;
         // Checked before any accessor is returned, because the declared member may not be the
         // implementation that actually runs.
         if (memberDeclaration != null && (memberDeclaration.IsVirtual || memberDeclaration.IsAbstract || memberDeclaration.IsOverride)) {
            _WeHaveCustomBreakpoints = true;
            SetBreakpointsForAllOverrides(memberDeclaration, accessor);
            return null;
         }
         // Methods are returned unchanged; the accessor only matters for properties and events.
         if (declaration is IMethodElement) return declaration;
         if (accessor == Accessor.None) return null;
         if (property != null) return GetPropertyAccessor(property, accessor);
         if (eventElement != null) return GetEventAccessor(eventElement, accessor);
         return null;
      }
      /// <summary>
      /// For a constructor call the enclosing creation expression is handed to AdjustDeclaration,
      /// for methods, properties and events the caret element itself; any other declaration kind
      /// yields null, which Execute reports as member not found.
      /// </summary>
      private LanguageElement GetDeclaration(LanguageElement active) {
         IElement element = CodeRush.Source.GetDeclaration(active);
         LanguageElement reference;
         if (element is ITypeElement && IsConstructorCall(active)) reference = active.Parent;
         else if (IsValidMemberElement(element))
            reference = active;
         else
            return null;
         Expression expression = reference as Expression;
         element = AdjustDeclaration(element, expression);
         return LanguageElementRestorer.ConvertToLanguageElement(element);
      }
      /// <summary>
      /// Returns the first child that is a statement, an initialized variable or a constructor
      /// initializer such as `: base(x)`, skipping other child nodes; null when there is none.
      /// </summary>
      private LanguageElement GetFirstStatement(LanguageElement declaration) {
         if (declaration == null) return null;
         foreach (LanguageElement node in declaration.Nodes) {
            if (node is Statement || node is InitializedVariable || node is ConstructorInitializer)
               return node;
         }
         return null;
      }
      /// <summary>
      /// A childless block gives the point just after its opening delimiter, and a childless
      /// non-block gives Empty, which sends Execute to GetDestinationPointForInterfaceMethod.
      /// Otherwise the start of the first statement is used, falling back to the first child node.
      /// </summary>
      private SourcePoint GetDestinationPoint(LanguageElement declaration) {
         if (declaration == null) return SourcePoint.Empty;
         if (declaration.NodeCount == 0) {
            DelimiterCapableBlock block = declaration as DelimiterCapableBlock;
            if (block != null) return block.BlockStart.End;
            return SourcePoint.Empty;
         }
         LanguageElement le = GetFirstStatement(declaration);
         if (le == null) le = (LanguageElement) declaration.Nodes[0];
         return le.Range.Start;
      }


      /// <summary>
      /// Does nothing when the caret is already inside the current statement marker.
      /// </summary>
      private void RunToCursor() {
         if(CodeRush.Caret.InCurrentStatementMarker())
            return;
         CodeRush.ApplicationObject.Debugger.RunToCursor(true);
      }
      /// <summary>
      /// Evaluates the expression in the debugger with a 300 ms timeout; an exception, invalid
      /// value or empty type string yields null, otherwise the type string is passed through
      /// ExtractType.
      /// </summary>
      private string GetExpressionType(string expression) {
         EnvDTE.Expression evaluation = null;
         try{ evaluation = CodeRush.ApplicationObject.Debugger.GetExpression(expression, false, 300);}
         catch {evaluation = null;}
         if (evaluation == null || !evaluation.IsValidValue) return null;
         string expressionType = evaluation.Type;
         if (String.IsNullOrEmpty(expressionType)) return null;
         return ExtractType(expressionType);
      }
      /// <summary>
      /// Used for interface members: takes the qualifier text, such as `svc` in `svc.Run()`, asks
      /// the debugger for its runtime type, finds that type in source and looks up the matching
      /// member there. Returns Empty when the declaration is not inside an interface, there is no
      /// qualifier, or the type is unknown or itself an interface.
      /// </summary>
      private SourcePoint GetDestinationPointForInterfaceMethod(LanguageElement active, LanguageElement declaration) {
         if(active == null || declaration == null) return SourcePoint.Empty;
         if(!(declaration.Parent is Interface)) return SourcePoint.Empty;
         TextDocument document = CodeRush.Documents.ActiveTextDocument;
         if(document == null) return SourcePoint.Empty;
         IMemberElement member = declaration as IMemberElement;
         if(member == null) return SourcePoint.Empty;
         IHasQualifier hasQualifier = active as IHasQualifier;
         if(hasQualifier == null) return SourcePoint.Empty;
         Expression qualifierExp = hasQualifier.Qualifier;
         if(qualifierExp == null) return SourcePoint.Empty;
         string qualifier = document.GetText(qualifierExp.Range);
         if(string.IsNullOrEmpty(qualifier)) return SourcePoint.Empty;
         // The debugger is first run to the caret's statement, so the qualifier is evaluated
         // there.
         RunToCursor();
         string expressionType = GetExpressionType(qualifier);
         if(string.IsNullOrEmpty(expressionType)) return SourcePoint.Empty;
         ITypeElement typeDecl = CodeRush.Source.FindType(expressionType, active);
         if(typeDecl == null || typeDecl is IInterfaceElement) return SourcePoint.Empty;
         SourceTreeResolver sourceTreeResolver = new SourceTreeResolver(new SourceTreeResolverOptions());
         IElementCollection children = new IElementCollection();
         children.AddRange(typeDecl.Members);
         IElement matchingMember = sourceTreeResolver.FindMatchingMember(children, member);
         if(matchingMember == null) return SourcePoint.Empty;
         return GetDestinationPoint(matchingMember.ToLanguageElement());
      }

      /// <summary>
      /// Returns the text between the first `{` and the following `}`, e.g. "IService
      /// {App.Service}" gives "App.Service"; a string without both braces gives an empty string,
      /// which the caller treats as no type.
      /// </summary>
      private string ExtractType(string type) {
         if(String.IsNullOrEmpty(type)) return string.Empty;
         int openBrace = type.IndexOf("{");
         if (openBrace < 0) return string.Empty;
         int closeBrace = type.IndexOf("}", openBrace);
         if (openBrace < 0 || closeBrace < 0) return string.Empty;
         return type.Substring(openBrace + 1, closeBrace - openBrace - 1);

      }
      /// <summary>
      /// Activates the declaration's file, by its document name when the document is open and valid
      /// and by its source file name otherwise, then puts the caret on the destination and scrolls
      /// the declaration into view; Execute's Debug.RunToCursor depends on that caret position.
      /// </summary>
      private void MoveToDeclaration(LanguageElement declaration, SourcePoint destination) {
         if (declaration == null || destination.IsEmpty) return;
         TextDocument doc = (TextDocument)declaration.Document;
         if (doc == null || doc.IsDisposed || CodeRush.StrUtil.IsNullOrEmpty(doc.FullName)) {
            SourceFile sf = declaration.FileNode;
            if (sf == null || CodeRush.StrUtil.IsNullOrEmpty(sf.Name)) return;
            CodeRush.File.Activate(sf.Name);
         } else if (CodeRush.Documents.ActiveTextDocument != doc)
            CodeRush.File.Activate(doc.FullName);
         TextView activeView = CodeRush.Documents.ActiveTextView;
         if (activeView == null) return;
         activeView.Caret.MoveTo(destination);
         activeView.MakeVisible(declaration.Range);
      }
      #endregion
      #region Execute
      private void Execute() {
         LanguageElement active = CodeRush.Source.Active;
         if (!IsValidActiveElement(active)) return;

         // Runs before GetDeclaration, which may set new tagged breakpoints, so the flag checked
         // below reflects only this attempt.
         RemoveCustomBreakpoints();
         LanguageElement declaration = GetDeclaration(active);
         if (declaration == null) {
            // A null declaration with the flag set means breakpoints were placed on candidate
            // members, so execution resumes until one is hit.
            if (_WeHaveCustomBreakpoints) {
               CodeRush.Command.Execute("Debug.Start");
               return;
            }
            bgMemberNotFound.Show();
            return;
         }

         SourcePoint destination = GetDestinationPoint(declaration);
         // An Empty point from a bodiless declaration is retried by resolving the call's runtime
         // type.
         if(destination.IsEmpty) destination = GetDestinationPointForInterfaceMethod(active, declaration);
         if (destination.IsEmpty) {
            bgDestinationNotFound.Show();
            return;
         }

         MoveToDeclaration(declaration, destination);
         CodeRush.Command.Execute("Debug.RunToCursor");
      }
      /// <summary>
      /// True when a tagged breakpoint lies in the active file on the caret's line; only the line
      /// is compared, not the column.
      /// </summary>
      private bool LandedOnOurBreakpoint() {
         TextDocument document = CodeRush.Documents.ActiveTextDocument;
         if (document == null) return false;
         LanguageElement file = document.FileNode;
         if (file == null) return false;
         string filename = file.Name;
         SourcePoint sourcePoint = CodeRush.Caret.SourcePoint;
         int caretLine = sourcePoint.Line;

         foreach (Breakpoint breakpoint in CodeRush.ApplicationObject.Debugger.Breakpoints) {
            if (breakpoint.FileLine == caretLine && breakpoint.Tag == STR_StepIntoMember && breakpoint.File == filename)
               return true;
         }
         return false;
      }
      /// <summary>
      /// Deletes every tagged breakpoint and clears the flag; while the flag is false nothing is
      /// deleted.
      /// </summary>
      private void RemoveCustomBreakpoints() {
         if (!_WeHaveCustomBreakpoints) return;
         _WeHaveCustomBreakpoints = false;
         foreach (Breakpoint breakpoint in CodeRush.ApplicationObject.Debugger.Breakpoints) {
            if (breakpoint.Tag == STR_StepIntoMember)
               breakpoint.Delete();
         }
      }
      #endregion

      /// <summary>
      /// Returns the member itself when it is not an override or when the resolver finds no base
      /// member.
      /// </summary>
      public static IMemberElement GetBaseMemberDeclaration(IMemberElement member) {
         if (!member.IsOverride) return member;
         IMemberElement result = new SourceTreeResolver(new SourceTreeResolverOptions()).GetBaseMember(member);
         if (result == null) return member;
         return result;
      }

      /// <summary>
      /// If the caret is not yet on a tagged breakpoint, _WaitingForCaretMove repeats the check
      /// once on the next caret move.
      /// </summary>
      private void StepIntoMemberPlugIn_DebuggerEnterBreakMode(DevExpress.CodeRush.Core.DebuggerEnterBreakModeEventArgs ea) {
         _WaitingForCaretMove = _WeHaveCustomBreakpoints;
         if (_WeHaveCustomBreakpoints && LandedOnOurBreakpoint())
            RemoveCustomBreakpoints();
      }

      /// <summary>
      /// One-shot check: the first caret move after break mode ends the waiting whether or not a
      /// tagged breakpoint was found.
      /// </summary>
      private void StepIntoMemberPlugIn_CaretMoved(DevExpress.CodeRush.Core.CaretMovedEventArgs ea) {
         if (!_WaitingForCaretMove) return;
         if (LandedOnOurBreakpoint())
            RemoveCustomBreakpoints();
         _WaitingForCaretMove = false;
      }

      /// <summary>
      /// Places the button just after the first menu control whose command has the GUID and ID from
      /// the constants; if that move throws, the button takes the control's own index instead.
      /// </summary>
      private void actStepIntoMember_PositionMenuButton(DevExpress.CodeRush.Core.PositionMenuButtonEventArgs ea) {
         foreach (IMenuControl menuControl in ea.Container) {
            Command c = menuControl.Command;
            if (c != null && c.Guid == STR_DebugStepIntoGuid && c.ID == INT_DebugStepIntoID) {
               try {
                  int index = menuControl.Index + 1;
                  ea.Button.MoveTo(index);
               } catch {
                  ea.Button.MoveTo(menuControl.Index);
               }
               return;
            }
         }
      }

      /// <summary>
      /// Keeps the action hidden and disabled unless the debugger is in break mode.
      /// </summary>
      private void actStepIntoMember_BeforeQueryStatus(DevExpress.CodeRush.Core.QueryStatusEventArgs ea) {
         if (CodeRush.Debugger.InBreakMode) {
            ea.Action.Invisible = false;
            ea.Action.Enabled = true;
         } else {
            ea.Action.Invisible = true;
            ea.Action.Enabled = false;
         }
      }

      private void actStepIntoMember_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea) {
         Execute();
      }

      private void VisualizeButton_Click(object sender, MenuButtonClickEventArgs e) {
         Execute();
      }
   }
}
