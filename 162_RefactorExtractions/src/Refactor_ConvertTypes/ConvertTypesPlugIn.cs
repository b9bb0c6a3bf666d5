/*
 * Offers two refactorings that swap a primitive type reference between its built-in keyword
 * spelling and its system type name, in whichever direction the CodeRush code style allows. For
 * each provider, CheckAvailability goes to IsAvailable, Apply to ApplyRefactoring and
 * PreparePreview to PreparePreview. All three first call GetBaseTypeReference on the element and
 * then GetBuiltInTypeName or GetFullTypeName to build the replacement text. The providers are
 * created by InitializeComponent, which has to run before LoadUserInterfaceText sets their display
 * texts.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_ConvertTypes
{
    public partial class ConvertTypesPlugIn : StandardPlugIn
    {
        #region - PlugIn Lifetime -
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region - Private Methods -
        /// <summary>
        /// Lists three System types that are left alone even though they may pass the primitive
        /// check in IsAvailable; a null or empty name is never excluded.
        /// </summary>
        private bool IsExclusionType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return false;

            return fullName == "System.DateTime"
              || fullName == "System.DBNull"
              || fullName == "System.Void"
              ;
        }

        /// <summary>
        /// With a selection, it must match exactly either the whole reference or its last qualified
        /// part, so in "System.Int32" selecting "Int32" or the whole text counts but selecting
        /// "System" does not. Without a selection, the caret only has to lie inside either range.
        /// </summary>
        private bool IsValidSelection(ReferenceExpressionBase typeRef, TextViewSelection selection, SourcePoint caret)
        {
            if ((typeRef == null) || (selection == null))
                return false;

            ReferenceExpressionBase end = QualifiedExpressionHelper.GetEndElement(typeRef) as ReferenceExpressionBase;
            if (end == null)
                end = typeRef;

            if (end == null)
                return false;

            SourceRange range = typeRef.Range;
            SourceRange endRange = end.Range;
            if (selection.Exists)
                return (range == selection.LogicalRange || endRange == selection.LogicalRange);

            return endRange.Contains(caret) || range.Contains(caret);
        }

        /// <summary>
        /// Only a TypeReferenceExpression can carry the nullable flag; any other reference kind
        /// counts as not nullable.
        /// </summary>
        private bool IsNullable(ReferenceExpressionBase refExpr)
        {
            TypeReferenceExpression typeRef = refExpr as TypeReferenceExpression;
            if (typeRef == null)
                return false;

            return typeRef.IsNullable;
        }

        /// <summary>
        /// Runs a chain of cheap and then costlier rejections and returns true only if every check
        /// passes.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea, ConvertToEnum convertTo)
        {
            // Each direction is offered only when it matches the style setting: BuiltInType only
            // when UseBuiltInTypes is true, SystemType only when it is false, so at most one
            // provider is available at a time.
            if (CodeRush.CodeStyle.UseBuiltInTypes != (convertTo == ConvertToEnum.BuiltInType))
                return false;

            if (CodeRush.Language.IsJavaScript)
                return false;

            ReferenceExpressionBase typeRef = GetBaseTypeReference(ea.Element);
            if (typeRef == null)
                return false;

            // For a nullable reference such as int?, the remaining checks use the underlying type,
            // so the declaration and the typed text belong to that type.
            if (IsNullable(typeRef))
                typeRef = (typeRef as TypeReferenceExpression).BaseType;

            IElement declaration = GetDeclaration(typeRef);
            if (declaration == null)
                return false;

            if (!IsValidSelection(typeRef, ea.TextView.Selection, ea.Caret))
                return false;

            // The declaration's full name must be a primitive type for PrimitiveTypeUtils, and it
            // must not be one of the excluded names.
            string fullName = declaration.FullName;
            if (!PrimitiveTypeUtils.IsPrimitiveType(fullName))
                return false;

            if (IsExclusionType(declaration.FullName))
                return false;

            // builtInName is the language's simple name for the type, typedName is the text as
            // written and strippedName is that text without its namespace; the two directions
            // compare these.
            string builtInName = CodeRush.Language.GetSimpleTypeName(fullName);               
            string typedName = CodeRush.Language.GenerateExpressionCode(typeRef);
            string strippedName = CodeRush.Source.StripNamespace(typedName);

            if (convertTo == ConvertToEnum.BuiltInType)
            {
                // The text is already in built-in form, either as written or once the namespace is
                // removed, so there is nothing to convert.
                if (builtInName == typedName || builtInName == strippedName)
                    return false;
                                               
                if (CodeRush.Language.IsKeyword(typedName))
                    return false;

                if (typeRef is FunctionPointerTypeReference)
                    return false;
            }
            else
            {
                // Converting to the system type needs the reference to be written in built-in form
                // now, and it is skipped when the text already equals what GetFullTypeName would
                // produce.
                if (builtInName != typedName && builtInName != strippedName)
                    return false;

                string fullTypeName = GetFullTypeName(declaration, typeRef);
                if (typedName == fullTypeName)
                    return false;

                // In C++, projects with native compile options are excluded from this direction.
                if (CodeRush.Language.IsCPlusPlus)
                {
                    ProjectElement proj = CodeRush.Source.ActiveProject;
                    if ((proj != null) && proj.HasNativeCompileOptions)
                        return false;
                }                
            }
              
            return true;
        }

        /// <summary>
        /// Rebuilds the reference from the given name and copies the nullable flag, so the
        /// replacement keeps the "?" of the range it replaces.
        /// </summary>
        private string GenerateTypeReference(ReferenceExpressionBase typeRef, string result)
        {
            TypeReferenceExpression newRef = new TypeReferenceExpression(result);
            newRef.IsNullable = IsNullable(typeRef);
            return CodeRush.Language.GenerateExpressionCode(newRef);
        }

        /// <summary>
        /// Returns an empty string when the reference is null or does not resolve; ConvertType then
        /// makes no edit.
        /// </summary>
        private string GetBuiltInTypeName(ReferenceExpressionBase typeRef)
        {
            if (typeRef == null)
                return string.Empty;

            IElement declaration = GetDeclaration(typeRef);
            if (declaration == null)
                return string.Empty;

            string result = CodeRush.Language.GetSimpleTypeName(declaration.FullName);
            return GenerateTypeReference(typeRef, result);                
        }

        /// <summary>
        /// Tries a plain declaration lookup first, then in C++ the source tree resolver, and if
        /// both fail on a nullable reference it recurses into the base type.
        /// </summary>
        private IElement GetDeclaration(ReferenceExpressionBase typeRef)
        {
            IElement result = null;

            if (typeRef == null)
                return result;

            result = typeRef.GetDeclaration(false);            
            if ((result == null) && (CodeRush.Language.IsCPlusPlus))
                result = typeRef.Resolve(ParserServices.SourceTreeResolver);

            if ((result == null) && IsNullable(typeRef))
                return GetDeclaration((typeRef as TypeReferenceExpression).BaseType);
            
            return result;
        }

        private string GetFullTypeName(ReferenceExpressionBase typeRef)
        {           
            if (typeRef == null)
                return string.Empty;

            IElement declaration = GetDeclaration(typeRef);
            return GetFullTypeName(declaration, typeRef);
        }

        /// <summary>
        /// Only a type declaration yields a name; any other declaration or null gives an empty
        /// string. The name comes from StripNamespace on the type element and is then rebuilt with
        /// the original nullability.
        /// </summary>
        private string GetFullTypeName(IElement declaration, ReferenceExpressionBase typeRef)
        {
            if (declaration == null)
                return string.Empty;

            ITypeElement typeElement = declaration as ITypeElement;
            if (typeElement == null)
                return string.Empty;

            string result = CodeRush.Source.StripNamespace(typeElement, false);        

            return GenerateTypeReference(typeRef, result);
        }

        /// <summary>
        /// Returns the TypeReferenceExpression for the element, or an unqualified
        /// ElementReferenceExpression, or null if neither fits.
        /// </summary>
        private ReferenceExpressionBase GetBaseTypeReference(LanguageElement element)
        {
            if (element == null)
                return null;

            TypeReferenceExpression typeRef = element as TypeReferenceExpression;
            if (typeRef == null)
            {
                // When the element is a global alias qualifier, its parent type reference is used.
                IQualifiedAliasExpression alias = element as IQualifiedAliasExpression;
                typeRef = ((alias != null) && alias.IsGlobal && (alias.Parent is TypeReferenceExpression)) ? alias.Parent as TypeReferenceExpression : null;
            }

            if ((typeRef == null) && (CodeRush.Language.IsCPlusPlus))
            { 
                // In C++ this searches type and element references from the element and takes the
                // first one whose range contains the caret; if that first match is not a
                // TypeReferenceExpression, typeRef stays null.
                LanguageElementCollection typeRefs = CodeRush.Refactoring.FindAllLanguageElements(element, LanguageElementType.TypeReference | LanguageElementType.ElementReference, true);
                if (typeRefs != null)
                {
                    SourcePoint caret = CodeRush.Caret.SourcePoint;
                    foreach (LanguageElement le in typeRefs) 
                    { 
                        if (le.Range.Contains(caret)) 
                        { 
                            typeRef = le as TypeReferenceExpression;
                            break; 
                        } 
                    } 
                } 
            }

            if (typeRef == null)
            {
                // As a fallback, only an unqualified element reference is accepted, so a qualified
                // identifier gives null.
                ElementReferenceExpression elemRef = element as ElementReferenceExpression;
                return ((elemRef != null) && (elemRef.Qualifier == null)) ? elemRef : null;
            }

            // Walks from the last part of a qualified chain towards lower levels and returns the
            // first part whose reference type is Normal; if none is Normal, the reference as found
            // is returned.
            TypeReferenceExpression end = QualifiedExpressionHelper.GetEndElement(typeRef) as TypeReferenceExpression;
            while (end != null)
            {
                if (end.TypeReferenceType == TypeReferenceType.Normal)
                    return typeRef = end;

                end = QualifiedExpressionHelper.GetByLevel(end, end.Level - 1) as TypeReferenceExpression;
            }
           
            return typeRef;
        }

        /// <summary>
        /// Returns before deleting when the new text is empty, so a failed name lookup leaves the
        /// code unchanged.
        /// </summary>
        private void ConvertType(TextDocument document, SourceRange typeRange, string type)
        {
            if ((document == null) || String.IsNullOrEmpty(type))
                return;

            SourcePoint startPoint = typeRange.Start;
            document.DeleteText(typeRange);
            // The start point is saved before the deletion. The Caret text command placed before
            // the type makes the expansion put the caret at the start of the inserted name.
            string caretText = TextCommands.Caret + type;
            CodeRush.TextExpansions.Insert(document, startPoint, caretText, false, true);
        }

        /// <summary>
        /// Replaces the whole range of the reference found for the element, which for a nullable
        /// type includes its "?". If no reference is found, it logs an error with a stack trace and
        /// makes no change.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active, ConvertToEnum convertTo)
        {
            ReferenceExpressionBase typeRef = GetBaseTypeReference(active);
            if (typeRef == null)
            {
                Log.SendErrorWithStackTrace("Active TypeReferenceExpression is null.");
                return;
            }

            string changeToText;
            if (convertTo == ConvertToEnum.BuiltInType)
                changeToText = GetBuiltInTypeName(typeRef);
            else
                changeToText = GetFullTypeName(typeRef);

            ConvertType(document, typeRef.Range, changeToText);
        }
        #endregion

        #region - Eventhandlers -
        /// <summary>
        /// Each handler passes its event arguments to the shared method with a fixed direction, so
        /// the two providers differ only in the ConvertToEnum value.
        /// </summary>
        private void rpConvertToBuiltInType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, ConvertToEnum.BuiltInType);
        }

        private void rpConvertToBuiltInType_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertToEnum.BuiltInType);
        }

        private void rpConvertToSystemType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, ConvertToEnum.SystemType);
        }

        private void rpConvertToSystemType_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertToEnum.SystemType);
        }

        private void rpConvertToBuiltInType_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, ConvertToEnum.BuiltInType);
        }

        private void rpConvertToSystemType_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, ConvertToEnum.SystemType);
        }

        /// <summary>
        /// Builds the same replacement text as ApplyRefactoring, shows it at the top of a cloned
        /// copy of the reference range and strikes through the text that would be replaced.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, ConvertToEnum convertTo)
        {
            ReferenceExpressionBase typeRef = GetBaseTypeReference(ea.Element);
            if (typeRef == null)
                return;

            string result;
            if (convertTo == ConvertToEnum.BuiltInType)
                result = GetBuiltInTypeName(typeRef);
            else
                result = GetFullTypeName(typeRef);

            SourceRange range = typeRef.Range.Clone();                     
            ea.AddCodePreview(range.Top, result);
            ea.AddStrikethrough(range);
        }
        #endregion

        #region - FormStartup -
        /// <summary>
        /// InitializeComponent must run first because LoadUserInterfaceText writes to the providers
        /// it creates.
        /// </summary>
        public ConvertTypesPlugIn()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer's Description and ActionHintText and sets DisplayName on both
        /// providers, taking the texts from the ConvertToBuiltInType and ConvertToSystemType
        /// members.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpConvertToBuiltInType.DisplayName = ConvertToBuiltInType.Name;
            this.rpConvertToBuiltInType.Description = ConvertToBuiltInType.Description;
            this.rpConvertToBuiltInType.ActionHintText = ConvertToBuiltInType.ActionHintText;

            this.rpConvertToSystemType.DisplayName = ConvertToSystemType.Name;
            this.rpConvertToSystemType.Description = ConvertToSystemType.Description;
            this.rpConvertToSystemType.ActionHintText = ConvertToSystemType.ActionHintText;
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Both refactoring providers were created with the components container, so disposing
            // it releases them too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
