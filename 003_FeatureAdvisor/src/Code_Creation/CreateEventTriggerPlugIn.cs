/*
 * Offers an editor action that, on an event declaration, generates a method that raises that event
 * and inserts it where the user chooses. The availability check accepts only a suitable event
 * under the caret or selection, and only when no trigger method exists yet. The preview builds the
 * same code as the real insertion. Applying stores the event in _ActiveEvent and starts a target
 * picker; TargetSelected then builds and inserts the method, and Canceled clears the field, so
 * Apply must run before either of them. Method generation runs in order: name, modifiers,
 * parameters, then body.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Diagnostics;
using DevExpress.ZenmeRix.Platform;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Constants;

namespace Code_Creation {
    public class CreateEventTriggerPlugIn : StandardPlugIn {
        /// <summary>
        /// Set by Apply and read later by TargetSelected, because the picker reports its choice
        /// through a separate event handler; it is cleared on cancel.
        /// </summary>
        private Event _ActiveEvent;

        #region PlugIn Infrastructure
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {

            base.FinalizePlugIn();
        }

        /// <summary>
        /// With a selection, it must match exactly either the whole event or just its name. Without
        /// one, the caret must fall between the start of the declaration and the end of the event
        /// name, so a caret on "event" or on the delegate type still qualifies.
        /// </summary>
        private bool IsValidSelection(Event activeEvent, bool selectionExists, SourceRange selectionRange, SourcePoint caret) {
            if (activeEvent == null) return false;

            if (selectionExists) {
                return (selectionRange == activeEvent.Range || selectionRange == activeEvent.NameRange);
            }

            SourceRange eventStatementRange = new SourceRange(activeEvent.Range.Start, activeEvent.NameRange.End);
            return eventStatementRange.Contains(caret);
        }

        /// <summary>
        /// Looks only in the event's own type, with the last FindMember flag false, for a method
        /// named like the trigger, e.g. "OnChanged" for event "Changed".
        /// </summary>
        private bool EventTriggerExist(Event activeEvent) {
            string eventTriggerName = GetEventTriggerName(activeEvent);
            if (string.IsNullOrEmpty(eventTriggerName)) return false;

            TypeDeclaration typeDeclaration = activeEvent.GetParentTypeDeclaration() as TypeDeclaration;
            if (typeDeclaration == null) return false;

            return typeDeclaration.FindMember(eventTriggerName, ElementFilters.Method, false) != null;
        }

        /// <summary>
        /// Checks run from cheapest to most costly; each returns false early, so the member lookup
        /// happens only for a valid, non-interface event.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
            Event activeEvent = GetActiveEventElement(ea.Element);
            if (activeEvent == null) return false;

            // In C#, an event with explicit add/remove accessors cannot be invoked by name, so
            // such events are excluded; Basic is not restricted here.
            if (!CodeRush.Language.IsBasic) {
                if (activeEvent.Adder != null || activeEvent.Remover != null) return false;
            }

            if (!IsValidSelection(activeEvent,
                                    ea.SelectionExists,
                                    ea.SelectionRange,
                                    ea.Caret))
                return false;

            // Interface events have no body in which to place a trigger.
            if (activeEvent.InsideInterface) {
                return false;
            }

            return !EventTriggerExist(activeEvent);
        }
        #endregion

        /// <summary>
        /// Parameters come from three sources in turn: the resolved delegate's signature, then a
        /// fallback pair when resolution fails, then, for events with no type reference, the
        /// event's own parameter list.
        /// </summary>
        private void AddEventTriggerMethodParameters(Method method, Event activeEvent) {
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            if (activeEvent == null) return;

            if (activeEvent.MemberTypeReference != null) {
                IDelegateElement src = activeEvent.MemberTypeReference.Resolve(resolver) as IDelegateElement;

                if (src != null) {
                    foreach (IParameterElement p in src.Parameters) {
                        Param param = new Param(p.Name);
                        TypeReferenceExpression typeExpression = SourceModelUtils.CreateTypeReferenceExpression(p.Type);
                        // Each parameter type is shortened for the event's file and then stripped
                        // of its namespace, so the signature reads as the user would write it.
                        typeExpression = SourceModelUtils.SimplifyTypeReference(activeEvent.FileNode, typeExpression);
                        string typeName = CodeRush.Source.StripNamespace(CodeRush.Language.GenerateExpressionCode(typeExpression));
                        param.MemberTypeReference = new TypeReferenceExpression(typeName);
                        method.AddParameter(param);
                    }
                }
                else {
                    // parameters couldn't be populated, add default ones...
                    Param param = new Param("sender");
                    // Fallback: object sender plus an EventArgs argument, the usual handler shape.
                    param.MemberTypeReference = CodeRush.Language.GetObjectTypeReferenceExpression();
                    method.Parameters.Add(param);
                    Param param2 = new Param("ea");
                    string typeName = CodeRush.Source.StripNamespace("System.EventArgs");
                    param2.MemberTypeReference = new TypeReferenceExpression(typeName);
                    method.AddParameter(param2);
                }
            }
            else if (activeEvent.ParameterCount > 0) {
                // Clones are added so the event's own parameter nodes are not moved into the new
                // method.
                foreach (Param p in activeEvent.Parameters) {
                    method.AddParameter(p.Clone() as Param);
                }
            }
        }

        /// <summary>
        /// Parameter names must already be on the method, because the call arguments are built from
        /// them.
        /// </summary>
        private void AddEventTriggerMethodBody(Method method, Event activeEvent) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            // Basic gets a single RaiseEvent statement, which needs no explicit null check.
            if (CodeRush.Language.IsBasic) {
                ExpressionCollection args = GetEventHandlerCallArguments(method);
                RaiseEvent raiseEvent = new RaiseEvent(builder.BuildMethodCallExpression(activeEvent.Name, args));
                method.AddNode(raiseEvent);
                return;
            }

            // Microsoft knowlage base recomendation:
            //http://msdn.microsoft.com/en-us/library/w369ty8x(VS.80).aspx
            string handlerLocalName = CodeRush.Strings.Get("FormatLocalName", "Handler");
            // The event is copied into a local first, so the null test and the call see the same
            // delegate even if a subscriber detaches in between.
            InitializedVariable handlerClone = builder.BuildInitializedVariable(activeEvent.MemberTypeReference.Clone() as TypeReferenceExpression, handlerLocalName, new SnippetExpression(activeEvent.Name));
            If ifHandlerIsNotNull = builder.BuildIf(builder.BuildRelationalOperation(handlerLocalName, RelationalOperator.IdentityInequality, CodeRush.Language.GetNullReferenceExpression()));
            ExpressionCollection args1 = GetEventHandlerCallArguments(method);
            MethodCall eventCall = builder.BuildMethodCall(handlerLocalName, args1, null);
            ifHandlerIsNotNull.AddNode(eventCall);
            method.AddNode(handlerClone);
            method.AddNode(ifHandlerIsNotNull);
        }

        /// <summary>
        /// Uses the same name lookup as EventTriggerExist, but with the last flag set to true, and
        /// a match counts only if that method is virtual.
        /// </summary>
        private bool AncestorsHaveTheSameEventTrigger(Event activeEvent){
            if (activeEvent == null) return false;
            string eventTriggerName = GetEventTriggerName(activeEvent);
            if (string.IsNullOrEmpty(eventTriggerName)) return false;

            TypeDeclaration typeDeclaration = activeEvent.GetParentTypeDeclaration() as TypeDeclaration;
            if (typeDeclaration == null) return false;

            IMemberElement member = typeDeclaration.FindMember(eventTriggerName, ElementFilters.Method, true);
            return member != null && member.IsVirtual;
        }

        private Event GetActiveEventElement(LanguageElement element) {
            if (element == null) return null;

            Event activeEventElement = element as Event;
            if (activeEventElement == null) {
                // Lets the action work when the caret is on a child of the event, such as its
                // name, by walking up to the enclosing event.
                activeEventElement = element.GetParent(LanguageElementType.Event) as Event;
            }
            return activeEventElement;
        }

        /// <summary>
        /// Arguments are passed by name as raw snippets, in parameter order.
        /// </summary>
        private ExpressionCollection GetEventHandlerCallArguments(Method method) {
            ExpressionCollection arguments = new ExpressionCollection();
            foreach (LanguageElement param in method.Parameters) {
                // We need this approach because we can modify parameter declaration type to simplify generated code
                arguments.Add(new SnippetExpression(param.Name));
            }
            return arguments;
        }

        /// <summary>
        /// Returns generated source text, used both for insertion and, after tag removal, for the
        /// preview.
        /// </summary>
        private string GetEventTriggerCode(Event activeEvent) {
            if (activeEvent == null) {
                return string.Empty;
            }
            // The name goes through TextCommands.SelectedLink, so the text carries expansion
            // markup rather than a plain name.
            Method method = new Method(TextCommands.SelectedLink(GetEventTriggerName(activeEvent)));
            SetEventTriggerMethodProperties(method, activeEvent);
            AddEventTriggerMethodParameters(method, activeEvent);
            AddEventTriggerMethodBody(method, activeEvent);
            return CodeRush.Language.GenerateElement(method);
        }

        private string GetEventTriggerName(Event activeEvent) {
            if (activeEvent == null) {
                return string.Empty;
            }
            // For example, event "Changed" gives "OnChanged".
            return "On" + activeEvent.Name;
        }

        /// <summary>
        /// The picker opens on the first method of the parent type whose name begins with "On", so
        /// it starts near any existing trigger methods; with none, it starts on the event itself.
        /// It returns null only when there is no event or parent type.
        /// </summary>
        private LanguageElement GetTargetPickerStartElement(Event activeEvent) {
            if (activeEvent == null) return null;
            TypeDeclaration parentType = activeEvent.GetParentTypeDeclaration() as TypeDeclaration;
            if (parentType == null) return null;
            foreach (LanguageElement methodElement in parentType.AllMethods) {
                if (methodElement.Name.StartsWith("On"))
                    return methodElement;
            }
            return activeEvent;
        }

        private void SetEventTriggerMethodProperties(Method method, Event activeEvent) {
            TypeDeclaration parentType = activeEvent.GetParentTypeDeclaration() as TypeDeclaration;
            bool parentIsStatic = parentType != null && ((AccessSpecifiedElement)parentType).IsStatic;
            bool parentIsSealed = parentType != null && parentType.IsSealed;
            // Static class or static event: the trigger is private static, since nothing can
            // override it.
            if (parentIsStatic || activeEvent.IsStatic) {
                method.IsStatic = true;
                method.Visibility = MemberVisibility.Private;
            }
            else {
                // Sealed class: default visibility and not virtual, because no subclass can
                // override it.
                if (parentIsSealed) {
                    method.Visibility = MemberVisibility.Default;
                } else {
                    // Otherwise the trigger is protected virtual, so subclasses can hook or
                    // replace the raising.
                    method.IsVirtual = true;
                    method.Visibility = MemberVisibility.Protected;
                }
            }
            method.MethodType = MethodTypeEnum.EventTrigger;
            // Marks the method new when an ancestor already has a virtual trigger of that name.
            method.IsNew = AncestorsHaveTheSameEventTrigger(activeEvent);
        }

        /// <summary>
        /// Both arguments are checked and logged rather than thrown, because this runs from an
        /// editor callback.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, Event activeEvent, TargetPickerLocation location) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (activeEvent == null) {
                Log.SendErrorWithStackTrace("Active event element is null.");
                return;
            }
            string eventTriggerCode = GetEventTriggerCode(activeEvent);
            if (eventTriggerCode == null) {
                Log.SendErrorWithStackTrace("Could not generate event trigger code.");
                return;
            }

            // expand the code
            ICompoundAction compoundAction = document.NewCompoundAction(cpCreateEventTrigger.DisplayName, true);
            // The compound action groups the marker drop and the insertion into one undo step, and
            // finally closes it even if the insertion throws.
            try {
                // The marker is left at the caret so the user can return there after the expansion
                // moves them.
                if (document != null && document.ActiveView != null && document.ActiveView.Caret != null)
                    CodeRush.Markers.Drop(document, document.ActiveView.Caret.SourcePoint, MarkerStyle.UserMarker, 0, false, true);
                CodeRush.TextExpansions.Insert(document, location.InsertionPoint, eventTriggerCode, false, true);
            }
            finally {
                compoundAction.Close();
            }
        }

        /// <summary>
        /// Called for each availability query; it only sets the Available flag.
        /// </summary>
        private void cpCreateEventTrigger_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }

        /// <summary>
        /// Does not insert anything; it records the event and hands control to the target picker,
        /// whose TargetSelected event performs the insertion.
        /// </summary>
        private void cpCreateEventTrigger_Apply(object sender, ApplyContentEventArgs ea) {
            _ActiveEvent = GetActiveEventElement(ea.Element);
            if (_ActiveEvent == null) {
                Log.SendErrorWithStackTrace("Active event element is null.");
                return;
            }
            LanguageElement targetPickerStartElement = GetTargetPickerStartElement(_ActiveEvent);
            if (targetPickerStartElement == null) {
                Log.SendErrorWithStackTrace("Could not get TargetPicker start element.");
                return;
            }
            // If the picker is cancelled, the Canceled handler clears _ActiveEvent.
            tpCreateEventTrigger.Start(ea.TextView, targetPickerStartElement);
        }

        /// <summary>
        /// Uses the caret's event, not _ActiveEvent, so a preview works before Apply has run.
        /// </summary>
        private void cpCreateEventTrigger_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            Event activeEvent = GetActiveEventElement(ea.Element);
            if (activeEvent == null) return;
            string previewText = GetEventTriggerCode(activeEvent);

            // Expansion markup is removed so the preview shows plain code.
            CodeRush.StrUtil.RemoveTagsForPreview(ref previewText);
            // The preview is anchored at the start of the event declaration.
            ea.AddCodePreview(activeEvent.Range.Start, previewText.Trim(), true);
        }

        /// <summary>
        /// Only C# and Basic are accepted; every other language ID leaves Handled false.
        /// </summary>
        private void cpCreateEventTrigger_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic";
        }

        /// <summary>
        /// Uses the currently active document together with the event saved by Apply.
        /// </summary>
        private void tpCreateEventTrigger_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            ApplyRefactoring(document, _ActiveEvent, ea.Location);
        }

        /// <summary>
        /// Clears the stored event so a later selection cannot act on a stale one.
        /// </summary>
        private void tpCreateEventTrigger_Canceled(object sender, EventArgs e) {
            _ActiveEvent = null;
        }

        public CreateEventTriggerPlugIn() {
            // ZenmeRix-generated code...
            this.InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container, and with it the code provider and target picker it
        /// owns.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
		/// Required designer variable.
		/// </summary>
        private IContainer components = null;
        private DevExpress.CodeRush.Core.CodeProvider cpCreateEventTrigger;
        private DevExpress.CodeRush.PlugInCore.TargetPicker tpCreateEventTrigger;

		/// <summary>
		/// Creates the code provider and the modal target picker, styles the picker's red insertion
		/// arrow, and subscribes every handler above. The BeginInit/EndInit pairs bracket this
		/// setup.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateEventTriggerPlugIn));
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			this.cpCreateEventTrigger = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.tpCreateEventTrigger = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpCreateEventTrigger)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateEventTrigger)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpCreateEventTrigger
			// 
			this.cpCreateEventTrigger.ActionHintText = "";
			this.cpCreateEventTrigger.AutoActivate = true;
			this.cpCreateEventTrigger.AutoUndo = false;
			this.cpCreateEventTrigger.CodeIssueMessage = null;
			this.cpCreateEventTrigger.Description = "Creates an event trigger for this event.";
			this.cpCreateEventTrigger.NeedsSelection = false;
			this.cpCreateEventTrigger.ProviderName = "Create Event Trigger";
			this.cpCreateEventTrigger.Register = true;
			this.cpCreateEventTrigger.SupportsAsyncMode = false;
			this.cpCreateEventTrigger.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpCreateEventTrigger_LanguageSupported);
			this.cpCreateEventTrigger.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateEventTrigger_Apply);
			this.cpCreateEventTrigger.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpCreateEventTrigger_CheckAvailability);
			this.cpCreateEventTrigger.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpCreateEventTrigger_PreparePreview);
			// 
			// tpCreateEventTrigger
			// 
			this.tpCreateEventTrigger.BigHint = null;
			this.tpCreateEventTrigger.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = 30;
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = 200;
			this.tpCreateEventTrigger.InsertionPoint = insertionPoint1;
			this.tpCreateEventTrigger.IsModalMode = true;
			this.tpCreateEventTrigger.ShortcutsHint = null;
			this.tpCreateEventTrigger.Canceled += new System.EventHandler(this.tpCreateEventTrigger_Canceled);
			this.tpCreateEventTrigger.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpCreateEventTrigger_TargetSelected);
			((System.ComponentModel.ISupportInitialize)(this.cpCreateEventTrigger)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateEventTrigger)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
	}
}
