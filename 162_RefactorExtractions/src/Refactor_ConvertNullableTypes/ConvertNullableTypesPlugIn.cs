/*
 * Offers two refactorings that rewrite a nullable type reference between the short form (int?) and
 * the explicit form (Nullable<int>). Each provider's availability, apply and preview handlers pass
 * a ConvertNullableTypes value into shared helpers. GetBaseTypeReference climbs from the element
 * under the caret to the outermost type reference, and IsAvailable checks that this reference
 * suits the target form. The notation builders produce the replacement text through the active
 * language's code generator. ApplyRefactoring swaps the reference's text for it, and
 * PreparePreview shows the same text over a strikethrough.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Extensions;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_ConvertNullableTypes
{
    public class ConvertNullableTypesPlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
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

        /// <summary>
        /// Full needs a reference carrying the question-mark flag. Short needs a reference named
        /// Nullable with exactly one type argument that resolves to System.Nullable`1, so a
        /// different type merely named Nullable is rejected.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea, ConvertNullableTypes convertTo)
        {
            TypeReferenceExpression baseTypeRef = GetBaseTypeReference(ea.Element);

            if (baseTypeRef == null)
                return false;

            if (convertTo == ConvertNullableTypes.Full && !baseTypeRef.IsNullable)
                // Full notation option is only valid for nullable types that use a question mark declaration(ex: int?).
                return false;

            if (convertTo == ConvertNullableTypes.Short)
            {
                if (baseTypeRef.Name != "Nullable")
                    // Short notation option is only valid for explicit nullable types.
                    return false;
                TypeReferenceExpressionCollection typeArgs = baseTypeRef.TypeArguments;
                if (typeArgs == null || typeArgs.Count != 1)
                    return false;
                // The outer reference itself is resolved to confirm it is the framework generic
                // type, not just a name match.
                ITypeElement typeArgElement = ParserServices.SourceTreeResolver.ResolveExpression(baseTypeRef) as ITypeElement;
                if (typeArgElement == null || typeArgElement.FullName != "System.Nullable`1")
                    return false;
            }

            // With no selection the check passes. With a selection it must match the outer
            // reference's range exactly, so selecting only the "int" in "int?" makes the
            // refactoring unavailable.
            return !ea.Selection.Exists || IsValidSelection(baseTypeRef, ea.SelectionRange);
        }

        private bool IsValidSelection(TypeReferenceExpression typeRef, SourceRange sr)
        {
            return typeRef.Range == sr;
        }

        /// <summary>
        /// Returns null unless the element itself is a type reference. Otherwise it keeps the last
        /// type-reference ancestor found before the first parent of another kind, giving the
        /// outermost reference in that chain.
        /// </summary>
        private TypeReferenceExpression GetBaseTypeReference(LanguageElement element)
        {
            if (element == null)
                return null;

            TypeReferenceExpression typeRef = element as TypeReferenceExpression;
            TypeReferenceExpression baseTypeRef = typeRef;
            while (typeRef != null)
            {
                typeRef = typeRef.Parent as TypeReferenceExpression;
                if (typeRef != null)
                    baseTypeRef = typeRef;
            }

            return baseTypeRef;
        }

        /// <summary>
        /// Builds a new reference named Nullable whose only type argument is the clone's last
        /// detail, and reuses the original range. Returns an empty string for null input, which
        /// later blocks any edit.
        /// </summary>
        private string GetFullNullableNotation(TypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return String.Empty;

            TypeReferenceExpressionCollection typeArgs = new TypeReferenceExpressionCollection();

            TypeReferenceExpression clonedTypeRef = typeRef.Clone() as TypeReferenceExpression;
            // clonedTypeRef may have its IsNullable flag on, but we won't write out the string version.
            // It's simpler to just add the last detail
            typeArgs.Add(clonedTypeRef.LastDetail);

            TypeReferenceExpression explicitNullable = new TypeReferenceExpression("Nullable", typeArgs, typeRef.Range);

            // Use our current language to get the correct notation
            return CodeRush.Language.GenerateElement(explicitNullable);
        }

        /// <summary>
        /// Returns an empty string unless there is exactly one non-null type argument. The argument
        /// is cloned, so setting IsNullable for generation leaves the parsed tree's node unchanged.
        /// </summary>
        private string GetShortNullableNotation(TypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return String.Empty;

            TypeReferenceExpressionCollection typeArgs = typeRef.TypeArguments;
            if (typeArgs == null || typeArgs.Count != 1)
                return String.Empty;

            TypeReferenceExpression typeArg = typeArgs[0];
            if (typeArg == null)
                return String.Empty;

            TypeReferenceExpression shortNullable = typeArg.Clone() as TypeReferenceExpression;
            shortNullable.IsNullable = true;

            // Use our current language to get the correct notation
            return CodeRush.Language.GenerateElement(shortNullable);
        }

        /// <summary>
        /// The start point is captured before deletion and used as the insertion point, so the new
        /// text lands where the old reference began. A null document or empty text leaves the
        /// document untouched, so a failed notation build never deletes the reference.
        /// </summary>
        private void ConvertType(TextDocument document, SourceRange typeRange, string type)
        {
            if (document == null || String.IsNullOrEmpty(type))
                return;

            SourcePoint start = typeRange.Start;
            document.DeleteText(typeRange);
            document.InsertText(start, type);
        }

        /// <summary>
        /// Rebuilds the outer reference from the caret element rather than reusing any result from
        /// the availability check, so both steps must resolve to the same reference.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active, ConvertNullableTypes convertTo)
        {
            TypeReferenceExpression baseTypeRef = GetBaseTypeReference(active);

            if (baseTypeRef == null)
                return;

            string nullableNotation;
            if (convertTo == ConvertNullableTypes.Full)
                nullableNotation = GetFullNullableNotation(baseTypeRef);
            else
                nullableNotation = GetShortNullableNotation(baseTypeRef);

            ConvertType(document, baseTypeRef.Range, nullableNotation);
        }

        private void rpConvertToFullNotation_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, ConvertNullableTypes.Full);
        }

        private void rpConvertToFullNotation_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertNullableTypes.Full);
        }

        private void rpConvertToFullNotation_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, ea.Element, ea.TextView, ConvertNullableTypes.Full);
        }

        private void rpConvertToShortNotation_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, ConvertNullableTypes.Short);
        }

        private void rpConvertToShortNotation_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertNullableTypes.Short);
        }

        private void rpConvertToShortNotation_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, ea.Element, ea.TextView, ConvertNullableTypes.Short);
        }

        /// <summary>
        /// Mirrors ApplyRefactoring's choice of notation. The range's top line gets the new text as
        /// a preview and the whole old range is struck through; nothing is shown when no text is
        /// produced.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, LanguageElement element, TextView textView, ConvertNullableTypes convertTo)
        {
            TypeReferenceExpression baseTypeRef = GetBaseTypeReference(element);
            if (baseTypeRef == null)
                return;

            string nullableNotation = String.Empty;
            if (convertTo == ConvertNullableTypes.Short)
                nullableNotation = GetShortNullableNotation(baseTypeRef);
            else
                nullableNotation = GetFullNullableNotation(baseTypeRef);

            if (String.IsNullOrEmpty(nullableNotation))
                return;

            SourceRange sr = baseTypeRef.Range.Clone();
            ea.AddCodePreview(sr.Top, nullableNotation);
            ea.AddStrikethrough(sr);
        }

        #region Constructor, InitializeComponent

        /// <summary>
        /// InitializeComponent must run first because LoadUserInterfaceText writes to the providers
        /// it creates.
        /// </summary>
        public ConvertNullableTypesPlugIn()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the names and descriptions set in InitializeComponent with the values from
        /// UseExplicitNotation and UseShortNotation.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConvertToFullNotation.DisplayName = UseExplicitNotation.Name;
            rpConvertToFullNotation.Description = UseExplicitNotation.Description;
            rpConvertToShortNotation.DisplayName = UseShortNotation.Name;
            rpConvertToShortNotation.Description = UseShortNotation.Description;
        }

        /// <summary>
        /// Disposing the container also disposes both providers registered in it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Container that owns both refactoring providers, created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Creates both providers inside the container and sets their properties between BeginInit
        /// and EndInit. It then hooks the availability, apply and preview handlers for each form.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpConvertToShortNotation = new DevExpress.Refactor.Core.RefactoringProvider(components);
            rpConvertToFullNotation = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(rpConvertToShortNotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rpConvertToFullNotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToShortNotation
            // 
            rpConvertToShortNotation.ActionHintText = "";
            rpConvertToShortNotation.AutoActivate = true;
            rpConvertToShortNotation.AutoUndo = true;
            rpConvertToShortNotation.Description = "Converts a nullable type declaration in explicit form (e.g. \"Nullable<int>\") to s" +
                "hort form (e.g., \"int?\"). ";
            rpConvertToShortNotation.ProviderName = "Use Short Notation";
            rpConvertToShortNotation.Register = true;
            rpConvertToShortNotation.SupportsAsyncMode = false;
            rpConvertToShortNotation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpConvertToShortNotation_Apply);
            rpConvertToShortNotation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpConvertToShortNotation_CheckAvailability);
            rpConvertToShortNotation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpConvertToShortNotation_PreparePreview);
            // 
            // rpConvertToFullNotation
            // 
            rpConvertToFullNotation.ActionHintText = "";
            rpConvertToFullNotation.AutoActivate = true;
            rpConvertToFullNotation.AutoUndo = true;
            rpConvertToFullNotation.Description = "Converts a nullable type declaration in short form (e.g. \"int?\") to its more expli" +
                "cit form (e.g., \"Nullable<int>\").";
            rpConvertToFullNotation.ProviderName = "Use Explicit Notation";
            rpConvertToFullNotation.Register = true;
            rpConvertToFullNotation.SupportsAsyncMode = false;
            rpConvertToFullNotation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpConvertToFullNotation_Apply);
            rpConvertToFullNotation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpConvertToFullNotation_CheckAvailability);
            rpConvertToFullNotation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpConvertToFullNotation_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(rpConvertToShortNotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rpConvertToFullNotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Each provider handles one conversion direction; its handlers pass the matching
        /// ConvertNullableTypes value to the shared helpers.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToShortNotation;
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToFullNotation;
    }
}
