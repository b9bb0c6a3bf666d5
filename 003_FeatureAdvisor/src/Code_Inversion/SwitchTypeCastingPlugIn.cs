/*
 * Offers two code providers that switch between an explicit cast "(T)x" and an "as" expression "x
 * as T". Each provider's availability, apply and preview handlers pass a UseTypeCast mode to
 * shared helpers. GetValidActiveElement finds the cast of the source form at the caret, and
 * IsAvailable adds selection and type checks. ConvertTypeCast builds the replacement text,
 * SwitchTypeCast swaps it into the document, and PreparePreview shows it without editing. Explicit
 * mode turns an "as" expression into a cast, and Implicit mode turns a cast into an "as"
 * expression.
 */
using System;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.UserControls;

namespace Code_Inversion
{
    public class SwitchTypeCastingPlugIn : StandardPlugIn
    {
        #region Fields
        /// <summary>
        /// Each value names the form the code is converted to. The source form is the other one.
        /// </summary>
        private enum UseTypeCast { Explicit, Implicit }

        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.CodeProvider cpUserExplitTypeCast;
        private DevExpress.CodeRush.Core.CodeProvider cpUseImplicitTypecast;
        #endregion

        public SwitchTypeCastingPlugIn()
        {
            InitializeComponent();
        }

        //ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();


        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region GetValidActiveElement
        /// <summary>
        /// Returns the cast of the source form, either the element itself or its nearest parent of
        /// that kind. It returns null for null input, for a reinterpret cast, or when no such cast
        /// encloses the element.
        /// </summary>
        private LanguageElement GetValidActiveElement(LanguageElement element, UseTypeCast useTypeCast)
        {
            if (element == null) return null;

            if (element is ReinterpretCastExpression) return null;

            LanguageElement TypeCastElement = null;
            if (useTypeCast == UseTypeCast.Explicit)
            {
                TypeCastElement = element as ConditionalTypeCast;
                // The parent search means a caret on the inner "x" of "x as Foo" still finds the
                // whole "as" expression.
                if (TypeCastElement == null) TypeCastElement = element.GetParent(LanguageElementType.ConditionalTypeCast);
            }
            else if (useTypeCast == UseTypeCast.Implicit)
            {
                TypeCastElement = element as TypeCastExpression;
                if (TypeCastElement == null) TypeCastElement = element.GetParent(LanguageElementType.TypeCastExpression);
            }

            return TypeCastElement;
        }
        #endregion
        #region IsValidSelection
        /// <summary>
        /// With a selection, the selection's logical range must equal the element's range exactly;
        /// without one, the caret only has to fall inside the element.
        /// </summary>
        private bool IsValidSelection(LanguageElement element, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (element == null) return false;
            SourceRange elementRange = element.Range;
            if (selectionExists)
                return elementRange == selectionRange.LogicalRange;
            return elementRange.Contains(caret);
        }
        #endregion
        #region IsAvailable
        /// <summary>
        /// All three checks must pass. Apply and preview find the element again with the same
        /// GetValidActiveElement call rather than keeping this result.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea, UseTypeCast useTypeCast)
        {
            var ActiveElement = GetValidActiveElement(ea.Element, useTypeCast);
            if (ActiveElement == null) return false;
            if (!IsValidSelection(ActiveElement, ea.SelectionExists, ea.SelectionRange, ea.Caret)) return false;
            if (!IsValidTypeReference(ActiveElement)) return false;

            return true;
        }
        #endregion

        #region IsValidTypeReference
        /// <summary>
        /// Only explicit casts are filtered here; an "as" expression is not a TypeCastExpression,
        /// so it always yields true.
        /// </summary>
        private bool IsValidTypeReference(LanguageElement active)
        {
            TypeCastExpression typeCast = active as TypeCastExpression;

            if (typeCast != null)
            {
                // don't process resolved anonymous methods
                if (typeCast.Target is AnonymousMethodExpression) return false;

                TypeReferenceExpression typeRef = typeCast.TypeReference;

                if (typeRef != null)
                {
                    // don't process resolved type parameter
                    var resolvedType = typeRef.Resolve(ParserServices.SourceTreeResolver);
                    // C# rejects "as" with an unconstrained type parameter. Types found under a
                    // type parameter declaration are rejected too.
                    if (resolvedType is ITypeParameter || (resolvedType != null && resolvedType.GetParent(LanguageElementType.TypeParameter) != null))
                        return false;

                    // where resolvedType is an ITypeElement, don't process delegates (an as operator on a lambda/anonymous method is specifically not allowed)
                    var type = resolvedType as ITypeElement;
                    // An exact match covers the non-generic delegate, and the backtick prefix
                    // covers generic arities, such as "System.Action`2" for Action<T1, T2>.
                    if (type != null && (type.FullName == ("System.Action") || type.FullName.StartsWith("System.Action`"))) return false;
                    if (type != null && (type.FullName == ("System.Func") || type.FullName.StartsWith("System.Func`"))) return false;

                    // don't process for valuetypes (we don't have an `is` generator for this yet)
                    if (type != null && DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.IsValueType(type)) return false;

                    // don't process converting a valuetype to another type or to objects (boxing instead of unboxing)
                    if (typeCast.Target != null)
                    {
                        // If the target resolves to something with a declared type, such as a
                        // variable, that type is used instead. For example, "int i; (object)i" is
                        // rejected because the target is a value type.
                        var targetResolved = typeCast.Target.Resolve(ParserServices.SourceTreeResolver);
                        var targetType = targetResolved as ITypeElement;
                        if (targetType == null)
                        {
                            var hasType = targetResolved as IHasType;
                            if (hasType != null)
                            {
                                targetType = hasType.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                            }
                        }
                        if (targetType != null && DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.IsValueType(targetType)) return false;
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Builds new expression nodes from a clone of the element and returns their generated
        /// code, prefixed with a caret command.
        /// </summary>
        private string ConvertTypeCast(LanguageElement element)
        {
            Expression expression = null;
            if (element is TypeCastExpression)
            {
                TypeCastExpression typeCast = element as TypeCastExpression;
                if (typeCast != null)
                {
                    typeCast = typeCast.Clone() as TypeCastExpression;
                    expression = new ConditionalTypeCast(typeCast.Target, typeCast.TypeReference);

                    // "as" binds more loosely than a cast or a binary operator, so "(Foo)x + y"
                    // must become "(x as Foo) + y" and not "x as Foo + y".
                    if (element.Parent is TypeCastExpression || element.Parent is BinaryOperatorExpression)
                        expression = new ParenthesizedExpression(expression);
                }
            }

            else if (element is ConditionalTypeCast)
            {
                ConditionalTypeCast conditionalType = element as ConditionalTypeCast;
                if (conditionalType != null)
                {
                    conditionalType = conditionalType.Clone() as ConditionalTypeCast;
                    // In an "as" expression the left side is the value and the right side is the
                    // type, so they map to the cast's target and type.
                    expression = new TypeCastExpression(conditionalType.RightSide as TypeReferenceExpression, conditionalType.LeftSide);
                }
            }

            return TextCommands.Caret + CodeRush.Language.GenerateExpressionCode(expression);
        }

        private void SwitchTypeCast(TextDocument document, LanguageElement element)
        {
            if (document == null || element == null) return;

            // Text is generated before deletion while the element still describes the current
            // code. A copy of the range keeps the original start point for the insert.
            SourceRange sourceRange = element.Range.Clone();
            string textDelete = ConvertTypeCast(element);

            // The old text is removed first, then the new text is inserted as a text expansion at
            // the same start, so the caret command is processed.
            document.DeleteText(sourceRange);
            CodeRush.TextExpansions.Insert(document, sourceRange.Start, textDelete, false, true);
        }

        #region Explicit UI Event Handlers
        private void cpUseExplicitTypecast_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, UseTypeCast.Explicit);
        }

        private void cpUseExplicitTypecast_Apply(object sender, ApplyContentEventArgs ea)
        {
            // If no matching element is found, SwitchTypeCast receives null and returns without
            // editing.
            var activeElement = GetValidActiveElement(ea.Element, UseTypeCast.Explicit);

            SwitchTypeCast(ea.TextDocument, activeElement);
        }

        private void cpUseExplicitTypecast_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {

            PreparePreview(ea, UseTypeCast.Explicit);
        }
        #endregion

        #region Implicit UI Event Handlers
        private void cpUseImplicitTypecast_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, UseTypeCast.Implicit);
        }

        private void cpUseImplicitTypecast_Apply(object sender, ApplyContentEventArgs ea)
        {
            var activeElement = GetValidActiveElement(ea.Element, UseTypeCast.Implicit);

            SwitchTypeCast(ea.TextDocument, activeElement);
        }

        private void cpUseImplicitTypecast_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {

            PreparePreview(ea, UseTypeCast.Implicit);
        }
        #endregion

        private void PreparePreview(PrepareContentPreviewEventArgs ea, UseTypeCast useTypeCast)
        {
            var activeElement = GetValidActiveElement(ea.Element, useTypeCast);
            string Code = ConvertTypeCast(activeElement);

            // Tags, such as the caret command, are stripped because the preview window shows plain
            // code.
            if (string.IsNullOrEmpty(Code)) return;
            CodeRush.StrUtil.RemoveTagsForPreview(ref Code);

            // The old code's range is marked, and the window with the new code is anchored at that
            // range's start.
            ea.AddPreviewRange(activeElement.Range);
            SourcePoint startPoint = activeElement.Range.Start;
            CodePreviewWindow preview = new DevExpress.CodeRush.UserControls.CodePreviewWindow(ea.TextView, startPoint);
            preview.AddCode(Code);
            preview.ShowPreview();
            ea.AddPreviewWindow(preview);
        }

        /// <summary>
        /// Both providers were created with this container, so disposing it also disposes them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Wires each provider to its handlers. cpUserExplitTypeCast gets the Explicit handlers and
        /// cpUseImplicitTypecast gets the Implicit ones, which is what decides the conversion
        /// direction for each action.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SwitchTypeCastingPlugIn));
            this.cpUserExplitTypeCast = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpUseImplicitTypecast = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpUserExplitTypeCast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseImplicitTypecast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpUserExplitTypeCast
            // 
            this.cpUserExplitTypeCast.ActionHintText = "Use Explicit Typecast";
            this.cpUserExplitTypeCast.AutoActivate = true;
            this.cpUserExplitTypeCast.AutoUndo = true;
            this.cpUserExplitTypeCast.Description = "Converts an \"as\" operator expression into an explicit typecast.";
            this.cpUserExplitTypeCast.NeedsSelection = false;
            this.cpUserExplitTypeCast.ProviderName = "Use Explicit Typecast";
            this.cpUserExplitTypeCast.Register = true;
            this.cpUserExplitTypeCast.SupportsAsyncMode = false;
            this.cpUserExplitTypeCast.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseExplicitTypecast_Apply);
            this.cpUserExplitTypeCast.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseExplicitTypecast_CheckAvailability);
            this.cpUserExplitTypeCast.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseExplicitTypecast_PreparePreview);
            // 
            // cpUseImplicitTypecast
            // 
            this.cpUseImplicitTypecast.ActionHintText = "Use Implicit Typecast";
            this.cpUseImplicitTypecast.AutoActivate = true;
            this.cpUseImplicitTypecast.AutoUndo = true;
            this.cpUseImplicitTypecast.Description = "Converts an explicit typecast into an \"as\" operator expression.";
            this.cpUseImplicitTypecast.NeedsSelection = false;
            this.cpUseImplicitTypecast.ProviderName = "Use Implicit Typecast";
            this.cpUseImplicitTypecast.Register = true;
            this.cpUseImplicitTypecast.SupportsAsyncMode = false;
            this.cpUseImplicitTypecast.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseImplicitTypecast_Apply);
            this.cpUseImplicitTypecast.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseImplicitTypecast_CheckAvailability);
            this.cpUseImplicitTypecast.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseImplicitTypecast_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpUserExplitTypeCast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseImplicitTypecast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
