/*
 * Turns a selected expression into a new private read-only property and replaces the selection
 * with a reference to that property. CheckAvailability decides whether the selection qualifies.
 * Execute then records the text view, the enclosing member and the selection in shared fields, and
 * either inserts the code at once into an ASP server script block or starts a modal target picker.
 * When a target is picked, ApplyRefactoring wraps Refactor in one compound action, and Refactor
 * builds a text expansion that replaces the selection. The shared fields are filled before the
 * picker starts and cleared on completion or cancel; PreparePreview fills them again for its own
 * preview.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Diagnostics;
using System.Text;
using DevExpress.CodeRush.Extensions;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace Refactor_Extractions
{
    public class ExtractPropertyPlugIn : StandardPlugIn
    {

        /// <summary>
        /// Base name handed to the name-collision helper; it is returned unchanged when no
        /// expression was found, so no collision check happens in that case.
        /// </summary>
        private const string STR_DefaultName = "MyProperty";

        /// <summary>
        /// Modal picker where the user chooses the declaration location; its TargetSelected and
        /// Canceled events, wired in InitializeComponent, carry the operation to completion or
        /// cancellation.
        /// </summary>
        BlockTargetPicker tpPicker;
        ActionHint actExtractProperty;
        RefactoringProvider rpExtractProperty;
        ShortcutsHint keyHntExtractProperty;
        BigFeedback fdBkExtractPropertyCancelled;
        IContainer components = null;

        /// <summary>
        /// LoadUserInterfaceText writes to components created by InitializeComponent, so it must
        /// run second; before that call those fields are still null.
        /// </summary>
        public ExtractPropertyPlugIn()
        {
            // required for Windows.Forms Class Composition Designer support
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the "$"-prefixed design-time strings with UI text; each first argument to
        /// ChangeBehaviorDescription must match the ActionName of a shortcut row built in
        /// InitializeComponent, or that row keeps its design-time text.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpExtractProperty.Description = global::DevExpress.Refactor.Core.UI.ExtractProperty.Description;
            rpExtractProperty.DisplayName = global::DevExpress.Refactor.Core.UI.ExtractProperty.Name;
            actExtractProperty.Feature = global::DevExpress.Refactor.Core.SharedText.Refactoring;
            actExtractProperty.Text = global::DevExpress.Refactor.Core.UI.ExtractProperty.Name;
            keyHntExtractProperty.ChangeBehaviorDescription("Refactor Target Move Up", global::DevExpress.Refactor.Core.SharedText.MoveTargetPickerUp);
            keyHntExtractProperty.ChangeBehaviorDescription("Refactor Target Move Down", global::DevExpress.Refactor.Core.SharedText.MoveTargetPickerDown);
            keyHntExtractProperty.ChangeBehaviorDescription("Refactor Accept", global::DevExpress.Refactor.Core.UI.ExtractProperty.DeclareAtTarget);
            keyHntExtractProperty.ChangeBehaviorDescription("Refactor Cancel", global::DevExpress.Refactor.Core.SharedText.CancelThisRefactoring);
            keyHntExtractProperty.Key = global::DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntExtractProperty.Behavior = global::DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntExtractProperty.UndefinedText = global::DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntExtractProperty.OrText = global::DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
            keyHntExtractProperty.Title = global::DevExpress.Refactor.Core.UI.ExtractProperty.TargetingTitle;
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
        /// Creates every component inside the container and hooks all event handlers; the picker's
        /// ShortcutsHint is the same instance whose four rows are built here, so those rows show
        /// while targeting.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractPropertyPlugIn));
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.actExtractProperty = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.tpPicker = new DevExpress.CodeRush.PlugInCore.BlockTargetPicker(this.components);
            this.keyHntExtractProperty = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.rpExtractProperty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.fdBkExtractPropertyCancelled = new DevExpress.CodeRush.Core.BigFeedback(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actExtractProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actExtractProperty
            // 
            this.actExtractProperty.Color = System.Drawing.Color.Red;
            this.actExtractProperty.Feature = "$Refactoring";
            this.actExtractProperty.OptionsPath = null;
            this.actExtractProperty.ResetDisplayCountOnStartup = false;
            this.actExtractProperty.Text = "$Extract Property";
            // 
            // tpPicker
            // 
            this.tpPicker.AcceptOnAlphaChar = true;
            this.tpPicker.BigHint = null;
            this.tpPicker.Code = null;
            this.tpPicker.ConstraintRange = ((DevExpress.CodeRush.StructuralParser.SourceRange)(resources.GetObject("tpPicker.ConstraintRange")));
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = ((byte)(30));
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = ((byte)(200));
            this.tpPicker.InsertionPoint = insertionPoint1;
            this.tpPicker.IsModalMode = true;
            this.tpPicker.IterationMode = DevExpress.CodeRush.PlugInCore.IterationMode.None;
            this.tpPicker.ShortcutsHint = this.keyHntExtractProperty;
            this.tpPicker.ShowHint = true;
            this.tpPicker.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPicker_TargetSelected);
            this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
            // 
            // keyHntExtractProperty
            // 
            this.keyHntExtractProperty.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Fast;
            this.keyHntExtractProperty.Behavior = "Behavior";
            this.keyHntExtractProperty.FeatureDetail = null;
            this.keyHntExtractProperty.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Up";
            shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Key1;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Key1;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Shaded;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "$<b>Declare the new property</b> at the target location.";
            shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Key2;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Key3;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Warning;
            this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntExtractProperty.Title = "$Extract Property - Targeting";
            this.keyHntExtractProperty.UserGuidePage = null;
            // 
            // rpExtractProperty
            // 
            this.rpExtractProperty.ActionHintText = "";
            this.rpExtractProperty.ApplicationSphere.CodeMoving = true;
            this.rpExtractProperty.ApplicationSphere.CodeSimplification = true;
            this.rpExtractProperty.ApplicationSphere.MemberSignature = false;
            this.rpExtractProperty.AutoActivate = true;
            this.rpExtractProperty.AutoUndo = false;
            this.rpExtractProperty.CodeIssueMessage = null;
            this.rpExtractProperty.Description = "$Creates a new property from the selected code block. The selection is replaced wit" +
                "h appropriate code to reference the newly-declared property.";
            this.rpExtractProperty.NeedsSelection = false;
            this.rpExtractProperty.ParentMenu = null;
            this.rpExtractProperty.ProviderName = "Extract Property";
            this.rpExtractProperty.Register = true;
            this.rpExtractProperty.RequiresSubMenuChoice = false;
            this.rpExtractProperty.SupportsAsyncMode = false;
            this.rpExtractProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractProperty_CheckAvailability);
            this.rpExtractProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractProperty_Execute);
            this.rpExtractProperty.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpExtractProperty_Cancel);
            this.rpExtractProperty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractProperty_PreparePreview);
            // 
            // fdBkExtractPropertyCancelled
            // 
            this.fdBkExtractPropertyCancelled.Text = "$Extract Property\r\nCancelled";
            // 
            // ExtractPropertyPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ExtractPropertyPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.actExtractProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// With an expression, the result is a name based on the default that does not collide
        /// inside the type declaration containing the expression.
        /// </summary>
        private string SuggestPropertyName(Expression expression)
        {
            if (expression == null)
                return STR_DefaultName;
            return NameCollision.GetUniqueNameInsideScope(expression.GetParentTypeDeclaration(), STR_DefaultName);
        }

        private string GetExpressionType(Expression expression)
        {
            return SourceUtils.GetExpressionTypeName(expression);
        }

        /// <summary>
        /// Returns an empty string for a null element or a document that is not a text document;
        /// the range need not be the element's own, since BuildProperty passes the selection range
        /// when no expression was found.
        /// </summary>
        string GetElementCode(LanguageElement element, SourceRange range)
        {
            if (element == null)
                return string.Empty;
            if (!(element.Document is TextDocument))
                return string.Empty;
            return ((TextDocument)element.Document).GetText(range);
        }

        /// <summary>
        /// Reads the stored target and selection fields rather than arguments, so the result
        /// depends on what was last stored; a null or non-Member target yields defaults with
        /// IsStatic false.
        /// </summary>
        AccessSpecifiers GetAccessSpecifiers()
        {
            AccessSpecifiers result = new AccessSpecifiers();
            result.IsStatic = false;
            if (TargetCodeBlock == null || (!(TargetCodeBlock is Member)))
                return result;

            Member member = (Member)TargetCodeBlock;
            result.IsStatic = member.IsStatic;
            result.IsUnsafe = member.IsUnsafe;
            // The property is also marked unsafe when the selection start lies inside an unsafe
            // context, even if the member itself is not declared unsafe.
            if (SourceModelUtils.IsInsideUnsafe(member, _SelectionRange.Start))
                result.IsUnsafe = true;
            return result;
        }

        /// <summary>
        /// Every extracted property is private.
        /// </summary>
        MemberVisibility GetMemberVisibility()
        {
            return MemberVisibility.Private;
        }

        /// <summary>
        /// With an expression, the getter returns the expression's own source text; without one,
        /// the selected text becomes the getter body verbatim as a snippet statement. No setter is
        /// passed, so the property is read-only. With EmbedInParens on, "a + b" becomes "(a + b)"
        /// before it is wrapped in the return.
        /// </summary>
        private Property BuildProperty(LanguageElement target, Expression expression, SourceRange range)
        {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            string propertyName = SuggestPropertyName(expression);
            string propertyType = GetExpressionType(expression);
            string expressionText = String.Empty;
            if (expression != null) {
                expressionText = GetElementCode(expression, expression.Range);
            }else{
                expressionText = GetElementCode(target, range);
            }
            if (Options.EmbedInParens && expression != null)
                expressionText = String.Format("({0})", expressionText);
            Statement returnStatement = null;
            if (expression != null)
            {
                // The return is built from the copied text as a snippet, so the original source
                // text is kept as written rather than regenerated from the parsed node.
                Expression expr = builder.BuildSnippetExpression(expressionText);
                returnStatement = builder.BuildReturn(expr);
            }
            else
                returnStatement = builder.BuildSnippetStatement(expressionText);
            Get get = null;
            if (returnStatement != null)
            {
                get = new Get();
                get.AddNode(returnStatement);
            }
            Property prop = builder.AddProperty(null, propertyType, propertyName, get, null);
            prop.Visibility = GetMemberVisibility();
            prop.AccessSpecifiers = GetAccessSpecifiers();
            // The member type reference is rebuilt from the type name string with an empty range.
            prop.MemberTypeReference = new TypeReferenceExpression(propertyType, SourceRange.Empty);
            return prop;
        }

        private string BuildExpansion(TargetPickerLocation location, LanguageElement target, SourceRange range)
        {
            return BuildExpansion(location, target, range, false);
        }

        /// <summary>
        /// Produces a text-expansion script in two parts: first the reference that replaces the
        /// selection, then a jump to the stored insertion point followed by the declaration. The
        /// declaration name gets the caret and block anchor and the same Link wrapping as the
        /// reference.
        /// </summary>
        private string BuildExpansion(TargetPickerLocation location, LanguageElement target, SourceRange range, bool isScript)
        {
            Expression expression = SourceUtils.GetSelectedExpression(target, range);
            // The expression is attached so BuildProperty can walk its parents, such as the
            // containing type; the finally detaches it even when building throws.
            SourceUtils.AttachToSourceTree(expression);
            try
            {
                StringBuilder builder = new StringBuilder(String.Empty);
                Property prop = BuildProperty(target, expression, range);
                string name = TextCommands.Link(prop.Name);
                prop.Name = TextCommands.Caret + name + TextCommands.BlockAnchor;
                builder.Append(TextCommands.BeginFormat);
                builder.Append(TextCommands.Marker);
                // A selected expression is replaced by the bare name; a non-expression selection
                // is replaced by a generated statement holding the name, so the language's
                // statement form is produced.
                if (expression != null)
                {
                    builder.Append(name);
                }
                else
                {
                    Statement statement = new SnippetCodeStatement(name);
                    builder.Append(CodeRush.Language.GenerateElement(statement));
                }
                builder.Append(TextCommands.EndFormat);
                builder.Append(TextCommands.GotoInsertionPoint);
                builder.Append(TextCommands.BeginFormat);
                string code = CodeRush.Language.GenerateElement(prop);
                // The final line terminator is stripped from the generated declaration before the
                // chosen location adjusts it.
                code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
                if (location != null)
                    code = location.AdjustExpansion(code);
                // For ASP files outside a script block, the declaration is wrapped in a server
                // script element, and the closing format command is issued with explicit arguments
                // instead of the plain EndFormat.
                if(isScript) {
                    builder.Append("<script runat=\"server\">" + Environment.NewLine);
                }
                builder.Append(code);
                if (isScript) {
                    builder.Append("</script>" + Environment.NewLine);
                    builder.Append(CodeRush.TextCommands.Format("EndFormat", "true", "true"));
                }else{
                    builder.Append(TextCommands.EndFormat);
                }
                return builder.ToString();
            }
            finally
            {
                SourceUtils.DetachFromSourceTree(expression);
            }
        }

        /// <summary>
        /// The view is stored per operation; a null argument is ignored, so an earlier stored view
        /// stays in place.
        /// </summary>
        private TextView _ActiveView;
        private void StoreActiveTextView(TextView activeView)
        {
            if (activeView == null) return;
            _ActiveView = activeView;
        }
        private void CleanUpActiveTextView()
        {
            _ActiveView = null;
        }

        LanguageElement _TargetCodeBlock;
        /// <summary>
        /// Resolves the method, property or event that contains the active code. It returns
        /// silently when there is no active code, but throws when that code has no such parent; on
        /// the Execute path the throw is caught and logged.
        /// </summary>
        private void InitializeTarget()
        {
            LanguageElement value = CodeRush.Source.CodeActive;
            if (value == null)
                return;
            value = value.GetParentMethodOrPropertyOrEvent();
            if (value == null)
                throw new Exception("Active method or property accessor is null!");
            _TargetCodeBlock = value;
        }
        
        private void CleanUpTarget()
        {
            _TargetCodeBlock = null;
        }

        SourceRange _SelectionRange;
        /// <summary>
        /// Does nothing until a view is stored, so StoreActiveTextView must run first.
        /// </summary>
        private void StoreSelection()
        {
            if (ActiveView == null)
                return;
            _SelectionRange = ActiveView.Selection.LogicalRange;
        }
        private void RestoreSelection()
        {
            if (ActiveView == null)
                return;
            ActiveView.Selection.Set(_SelectionRange, true);
        }

        ExtractPropertyOptions _Options;
        /// <summary>
        /// Loaded lazily on first use and replaced whenever the OptionsChanged handler fires.
        /// </summary>
        private ExtractPropertyOptions Options
        {
            get
            {
                if (_Options == null)
                    _Options = LoadOptions();
                return _Options;
            }
        }

        private ExtractPropertyOptions LoadOptions()
        {
            ExtractPropertyOptions result = new ExtractPropertyOptions();
            result.Load(OptExtractProperty.Storage);
            return result;
        }

        /// <summary>
        /// Resets the iteration mode and constraint range before cancelling an active picker; any
        /// exception is logged and swallowed so the provider's cancel handler never throws.
        /// </summary>
        private void CancelTargetPicker()
        {
            try
            {
                if (tpPicker != null && tpPicker.IsActive){
                    tpPicker.IterationMode = IterationMode.None;
                    tpPicker.ConstraintRange = SourceRange.Empty;
                    tpPicker.Cancel();
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Deactivate sits in finally so the provider is released even if restoring the selection
        /// fails.
        /// </summary>
        private void CancelRefactoring()
        {
            try
            {
                RestoreSelection();
                CleanUpTarget();
                CleanUpActiveTextView();
            }
            finally
            {
                rpExtractProperty.Deactivate();
            }
        }

        private bool IsNativeType(TypeDeclaration parentType)
        {
            return CodeRush.Language.IsNativeType(parentType);
        }

        private void Refactor(TargetPickerLocation location)
        {
            Refactor(location, false);
        }

        /// <summary>
        /// Fills in the target and the view lazily when they were not stored earlier, and returns
        /// without editing if either is still missing. The stored selection is deleted and the
        /// expansion inserted inside BeginUpdate/EndUpdate, and linked identifiers are invalidated
        /// afterwards even if insertion throws.
        /// </summary>
        private void Refactor(TargetPickerLocation location, bool isScript)
        {
            if (TargetCodeBlock == null)
                InitializeTarget();
            if (ActiveView == null)
            {
                StoreActiveTextView(CodeRush.TextViews.Active);
                StoreSelection();
            }
            if (TargetCodeBlock == null || ActiveView == null)
                return;
            Log.SendMsg("Target:{0} {1}", new object[] { TargetCodeBlock.Name, TargetCodeBlock.Range.ToString() });
            string expansionText = BuildExpansion(location, TargetCodeBlock, SelectionRange, isScript);
            if (expansionText == string.Empty)
                return;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            // The selection is set again to the stored range before its text is deleted.
            ActiveView.Selection.Set(SelectionRange);
            CodeRush.Source.BeginUpdate();
            try
            {
                document.DeleteText(SelectionRange);
                CodeRush.TextExpansions.Insert(expansionText);
            }
            finally
            {
                CodeRush.Source.EndUpdate();
                TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
                CodeRush.LinkedIdentifiers.Invalidate(textDocument);
            }
        }

        private void ApplyRefactoring(TargetPickerLocation location)
        {
            // Every edit goes into one compound action named after the refactoring, so a single
            // undo reverses it; the action is closed and the target cleared even when Refactor
            // throws.
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction CA = CodeRush.Documents.ActiveTextDocument.NewCompoundAction(rpExtractProperty.DisplayName, true);
            try
            {
                Refactor(location);
            }
            finally
            {
                CA.Close();
                CleanUpTarget();
            }
        }
        /// <summary>
        /// Checks run in order, and any failure makes the refactoring unavailable. The selection
        /// must match an expression's range exactly: in "x = a + b;", selecting "a + b" passes, but
        /// "a +" does not. Expressions that reference locals are rejected. A trial property is
        /// built to reject pin pointers and anonymous types.
        /// </summary>
        private bool CheckAvailabilityForExpression(CheckAvailabilityEventArgs ea)
        {
            if (ea.TextView == null || ea.CodeActive == null)
                return false;
            if (!ea.TextView.Selection.Exists)
                return false;
            LanguageElement codeBlock = ea.CodeActive.GetParentMethodOrAccessor();
            if (codeBlock == null)
                return false;
            TypeDeclaration parentType = codeBlock.GetParentTypeDeclaration() as TypeDeclaration;
            if (parentType == null)
                return false;
            if (IsNativeType(parentType))
                return false;
            SourceRange selRange = ea.TextView.Selection.Range.LogicalRange;
            // Rejects selections with no enclosing method or accessor, selections in a native
            // type, and selections with no expression.
            Expression expr = SourceUtils.GetSelectedExpression(codeBlock, selRange);
            if (expr == null)
                return false;
            SourceUtils.AttachToSourceTree(expr);
            try
            {
                if (expr.Range != selRange)
                    return false;
                if (!ExtractionUtils.ExpressionCanBeExtracted(expr))
                    return false;
                if (ExtractionUtils.IsEnclosedInWith(expr, selRange))
                    return false;
                LanguageElement statement = expr.GetParentStatementOrVariable();
                if (statement == null)
                    return false;
                if (statement is Assignment)
                {
                    Expression assignee = ((Assignment)statement).LeftSide;
                    if (assignee == null)
                        return false;
                    // Rejects the assignment target itself and anything inside it: in "x.y = 1",
                    // selecting "x" or "x.y" fails.
                    if (assignee == expr || assignee.Parents(expr))
                        return false;
                }
                if (ParametersHelper.ContainsLocalReferences(codeBlock, expr.Range))
                    return false;
                Property prop = BuildProperty(codeBlock, expr, selRange);
                if (ParametersHelper.HasPinPtrPointers(prop))
                    return false;
                if (CodeRush.Source.ContainsAnonymousType(prop))
                    return false;
                return true;
            }
            finally
            {
                SourceUtils.DetachFromSourceTree(expr);
            }
        }

        private void rpExtractProperty_Cancel(object sender, RefactoringCancelledEventArgs e)
        {
            CancelTargetPicker();
        }

        /// <summary>
        /// Availability starts at None, so every early return leaves the refactoring unavailable;
        /// Razor views are always excluded.
        /// </summary>
        private void rpExtractProperty_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.None;
            if(CodeRush.Language.IsRazorView) {
                return;
            }
            if (!CheckAvailabilityForExpression(ea))
                return;
            ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// StoreSelection needs the view, so the view is stored first. The ASP path inserts at once
        /// and deactivates; otherwise the provider stays active until the picker's TargetSelected
        /// or Canceled handler finishes. Any exception is logged and the provider is deactivated.
        /// </summary>
        private void rpExtractProperty_Execute(object sender, ApplyRefactoringEventArgs ea)
        {
            try
            {
                rpExtractProperty.Activate();
                StoreActiveTextView(ea.TextView);
                InitializeTarget();
                StoreSelection();
                TextView activeView = ea.TextView;
                if(NeedToAddScript(_TargetCodeBlock)) {
                    InsertAspScriptCode(ea.Element);
                    rpExtractProperty.Deactivate();
                }else{
                    InsertCode insertPropertyWhere = SourceUtils.GetInsertCodeOption(Options.InsertCode);
                    InsertCode option = insertPropertyWhere;
                    // The picker is constrained around the target and selection before it starts,
                    // and the stored InsertCode option chooses its initial placement.
                    SourceUtils.SetConstraintRange(tpPicker, TargetCodeBlock, _SelectionRange);
                    tpPicker.Start(activeView, TargetCodeBlock, option);
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                rpExtractProperty.Deactivate();
            }
        }

        /// <summary>
        /// True only when the node belongs to an ASP file and has no Script ancestor; a null node
        /// or file node gives false.
        /// </summary>
        private bool NeedToAddScript(LanguageElement node) {
            if (node == null || node.FileNode == null) {
                return false;
            }
            SourceFile fileNode = node.FileNode;
            return fileNode != null && fileNode.IsAspFile && node.GetParent(LanguageElementType.Script) == null;
        }

        /// <summary>
        /// An HTML element is replaced by its parent before the drop location is computed. The
        /// insertion point is stored at that location so the expansion's GotoInsertionPoint lands
        /// there. The target is cleared in finally.
        /// </summary>
        private void InsertAspScriptCode(LanguageElement active) {
            try {
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                LanguageElement element = active;
                if(element is HtmlElement) {
                    element = element.Parent;
                }
                TargetPickerOptions tpo = new TargetPickerOptions();
                var targetLocation = new TargetPickerLocation(element, tpo);
                var editPoint = targetLocation.DropTargetEditPoint(document);
                document.StoreInsertionPoint(new SourcePoint(editPoint.Line, editPoint.LineCharOffset));
                Refactor(targetLocation, true);
            }finally{
                CleanUpTarget();
            }
        }

        /// <summary>
        /// The shortcuts hint is hidden before editing, and the provider is deactivated even if
        /// applying fails.
        /// </summary>
        private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            try
            {
                CodeRush.Hints.HideShortcutsHint();
                ApplyRefactoring(ea.Location);
            }
            finally
            {
                rpExtractProperty.Deactivate();
            }
        }

        private void tpPicker_Canceled(object sender, EventArgs e)
        {
            CancelRefactoring();
        }

        TextView ActiveView { get { return _ActiveView; } }

        LanguageElement TargetCodeBlock { get { return _TargetCodeBlock; } }
        SourceRange SelectionRange { get { return _SelectionRange; } }

        private void ExtractPropertyPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            _Options = LoadOptions();
        }

        /// <summary>
        /// Stores fresh state from the event args, so it overwrites the shared fields. It returns
        /// with no preview when there is no target or the selection is empty. Otherwise the
        /// selection is struck through and the suggested name is previewed at its top, with the
        /// expression attached only while the name is computed.
        /// </summary>
        private void rpExtractProperty_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            InitializeTarget();
            StoreActiveTextView(ea.TextView);
            StoreSelection();
            if (TargetCodeBlock == null || SelectionRange.IsEmpty)
                return;
            ea.AddInsertSymbol(SelectionRange.Top);
            ea.AddStrikethrough(SelectionRange);
            Expression expression = SourceUtils.GetSelectedExpression(TargetCodeBlock, SelectionRange);
            string name;
            SourceUtils.AttachToSourceTree(expression);
            try
            {
                name = SuggestPropertyName(expression);
            }
            finally
            {
                SourceUtils.DetachFromSourceTree(expression);
            }
            ea.AddCodePreview(SelectionRange.Top, name);
        }
    }
}
