/*
 * Offers a refactoring that gives an implicitly typed local variable an explicit type name, in C#
 * or Basic. The provider built in InitializeComponent raises the events handled here.
 * CheckAvailability runs the chain of filters in GetAvailability. PreparePreview and Apply both
 * call GetTypeCode, so the preview and the edit share one target range and one type text.
 * GetVariableType takes that type from the initializer's expression type or, for a foreach
 * variable with no initializer, from the collection being enumerated.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using C = DevExpress.CodeRush.Core;
using DevExpress.CodeRush.VSCore;

namespace Refactor_AnonymousTypes
{
    public class MakeExplicitPlugIn : StandardPlugIn
    {
        // UI related components
        private DevExpress.Refactor.Core.RefactoringProvider rpMakeExplicit;
        private System.ComponentModel.IContainer components;

        public MakeExplicitPlugIn()
        {
            InitializeComponent();

            // Needs rpMakeExplicit, which the call above creates. The designer's placeholder texts
            // are then replaced with the values held by the MakeExplicit UI class.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            rpMakeExplicit.DisplayName = DevExpress.Refactor.Core.UI.MakeExplicit.Name;
            rpMakeExplicit.Description = DevExpress.Refactor.Core.UI.MakeExplicit.Description;
            rpMakeExplicit.ActionHintText = DevExpress.Refactor.Core.UI.MakeExplicit.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        // Required by the Visual Studio Component designer.

        //component initialization
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpMakeExplicit = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeExplicit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMakeExplicit
            // 
            this.rpMakeExplicit.ActionHintText = "$Make Explicit";
            this.rpMakeExplicit.AutoActivate = true;
            this.rpMakeExplicit.AutoUndo = true;
            this.rpMakeExplicit.Description = "$Converts the implicitly-typed local variable to a variable with an explicit typ" +
                "e.";
            this.rpMakeExplicit.ProviderName = "Make Explicit";
            this.rpMakeExplicit.Register = true;
            this.rpMakeExplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeExplicit_CheckAvailability);
            this.rpMakeExplicit.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeExplicit_PreparePreview);
            this.rpMakeExplicit.LanguageSupported += new LanguageSupportedEventHandler(this.rpMakeExplicit_LanguageSupported);
            this.rpMakeExplicit.Apply += new ApplyRefactoringEventHandler(this.rpMakeExplicit_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeExplicit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
        #region Refactoring Implementation
        /// <summary>
        /// A variable without an initializer passes only as a foreach iteration variable, whose
        /// type comes from the collection; lambda initializers are rejected.
        /// </summary>
        bool IsValidExpression(ImplicitVariable variable) {
            if (variable == null)
                return false;
            Expression initExpression = variable.Expression;
            if (initExpression == null)
                return variable.Parent is ForEach;
            if (initExpression is LambdaExpression)
                return false;
            return true;
        }
        bool IsValidParent(LanguageElement variable) {
            if (variable == null)
                return false;
            return true;
        }
        /// <summary>
        /// Each failed check returns Unavailable at once. The checks run in this order: Visual
        /// Studio 2010 or later, an implicit variable at the element, a selection and caret that
        /// VariableHelper accepts, an acceptable initializer, then a resolvable type. A type
        /// containing an anonymous type is rejected last, since it has no name to write.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.Unavailable;
            if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010) == false)
                return RefactoringAvailability.Unavailable;
            ImplicitVariable variable = VariableHelper.GetImplicitVariable(ea.Element);
            if (variable == null)
                return RefactoringAvailability.Unavailable;
            if (VariableHelper.IsValidSelection(variable, ea.TextView.Selection, ea.Caret) == false)
                return RefactoringAvailability.Unavailable;
            if (IsValidParent(variable) == false)
                return RefactoringAvailability.Unavailable;
            if (IsValidExpression(variable) == false)
                return RefactoringAvailability.Unavailable;
            // A variable that shares a declaration list with others is allowed only when its
            // parent is a using statement.
            if (variable.IsInDeclarationList)
                if (!(variable.Parent is UsingStatement))
            return RefactoringAvailability.Unavailable;
            TypeReferenceExpression variableExplicitType = GetVariableType(variable);
            if (variableExplicitType == null)
                return RefactoringAvailability.Unavailable;
            if (CodeRush.Source.ContainsAnonymousType(variableExplicitType))
                return RefactoringAvailability.Unavailable;
            return RefactoringAvailability.Available;
        }
        string GetVariableName(InitializedVariable variable) {
            return VariableHelper.GetVariableName(variable);
        }
        /// <summary>
        /// The expression's type name is stripped of its namespace (System.String becomes String)
        /// and passed through GetBaseTypeName before being wrapped in a new type reference.
        /// </summary>
        TypeReferenceExpression GetVariableType(InitializedVariable variable) {
            if (variable == null)
                return null;
            Expression initExpression = variable.Expression;
            if (initExpression == null)
                return GetVariableTypeFromForEach(variable);
            string type = CodeRush.Refactoring.GetExpressionTypeName(initExpression);
            string typeName = CodeRush.Source.StripNamespace(type);
            typeName = CodeRush.Language.GetBaseTypeName(typeName);
            return new TypeReferenceExpression(typeName);
        }

        /// <summary>
        /// Tries, in order: the element type of a generic IEnumerable the collection type
        /// implements; the element type of an array; a non-empty string looked up under
        /// EnumerableType for the collection's generated code; and last the collection type itself,
        /// simplified against the file. A null or anonymous collection type gives null.
        /// </summary>
        TypeReferenceExpression GetVariableTypeFromForEach(InitializedVariable variable) {
            if (variable == null)
                return null;
            ForEach typeStatement = variable.Parent as ForEach;
            if (typeStatement == null)
                return null;
            Expression expression = typeStatement.Expression;
            IElement enumerableType = CodeRush.Refactoring.GetExpressionType(expression);
            if (enumerableType == null || CodeRush.Source.ContainsAnonymousType(enumerableType))
                return null;
            ITypeElement typeElement = enumerableType as ITypeElement;
            if (typeElement != null && typeElement.Is("System.Collections.Generic.IEnumerable`1")) {
                TypeReferenceExpression trr = GetTypeFromGenericExpression(typeElement);
                if (trr != null) {
                    // Attaching the new reference to the foreach statement places it in the source
                    // tree before it is simplified against the file.
                    trr.SetParent(typeStatement);
                    return SourceModelUtils.SimplifyTypeReference(variable.FileNode, trr);
                }
            }
            TypeReferenceExpression enumeratedTypeExpression = SourceModelUtils.CreateTypeReferenceExpression(enumerableType);
            if (enumeratedTypeExpression == null)
                return null;
            enumeratedTypeExpression.SetParent(typeStatement);
            // For a collection such as int[], the element type int is used as the iteration type.
            if (enumeratedTypeExpression.IsArrayType) {
                enumeratedTypeExpression = enumeratedTypeExpression.BaseType;
                return SourceModelUtils.SimplifyTypeReference(variable.FileNode, enumeratedTypeExpression);
            }
            string elementType = CodeRush.Strings.Get("EnumerableType", CodeRush.Language.GenerateExpressionCode(enumeratedTypeExpression));
            if (!CodeRush.StrUtil.IsNullOrEmpty(elementType))
                return new TypeReferenceExpression(CodeRush.Source.StripNamespace(elementType));
            return SourceModelUtils.SimplifyTypeReference(variable.FileNode, enumeratedTypeExpression);
        }
        /// <summary>
        /// Matches only on the exact full name of generic IEnumerable; the nongeneric IEnumerable
        /// has a different name.
        /// </summary>
        bool IsGenericEnumerableType(ITypeElement type) { return type != null && type.FullName == "System.Collections.Generic.IEnumerable`1"; }
        /// <summary>
        /// Succeeds only when there is exactly one type parameter whose activated type resolves.
        /// For IEnumerable of int this yields a reference to int. Any null along the way returns
        /// null.
        /// </summary>
        TypeReferenceExpression GetFirstTypeArgument(ITypeElement type) {
            IGenericElement generic = type;
            if (generic == null)
                return null;
            ITypeParameterCollection parameters = generic.TypeParameters;
            if (parameters == null || parameters.Count != 1)
                return null;
            ITypeParameter parameter = parameters[0];
            if (parameter == null)
                return null;
            ITypeReferenceExpression parameterReference = parameter.ActivatedType;
            if (parameterReference == null)
                return null;
            IElement baseType = ParserServices.SourceTreeResolver.ResolveExpression(parameterReference);
            if (baseType == null)
                return null;
            return SourceModelUtils.CreateTypeReferenceExpression(baseType);
        }
        /// <summary>
        /// Checks the type itself first, then each resolved base type in order, and returns the
        /// argument of the first generic IEnumerable found. For example, a List of string reaches
        /// string through its base types.
        /// </summary>
        TypeReferenceExpression GetTypeFromGenericExpression(ITypeElement typeElement) {
            if (typeElement == null)
                return null;
            if (IsGenericEnumerableType(typeElement))
                return GetFirstTypeArgument(typeElement);
            ITypeElement[] allBaseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(typeElement);
            if (allBaseTypes == null || allBaseTypes.Length == 0)
                return null;
            foreach (ITypeElement baseTypeElement in allBaseTypes) {
                if (IsGenericEnumerableType(baseTypeElement))
                    return GetFirstTypeArgument(baseTypeElement);
            }
            return null;
        }
        /// <summary>
        /// Copies the initializer's source text verbatim from the document, so the expression stays
        /// exactly as written.
        /// </summary>
        Expression GetVariableExpr(TextDocument document, InitializedVariable variable, TypeReferenceExpression variableExplicitType) {
            if (document == null || variable == null)
                return null;
            if (variable.Expression == null)
                return null;
            Expression expression = variable.Expression;
            return new SnippetExpression(document.GetText(expression.Range));
        }
        /// <summary>
        /// Returns true whenever the declared type or the target is missing, the target is a
        /// literal, or either side fails to resolve. Only when both resolve does the answer depend
        /// on an implicit conversion from the target's type to the declared type.
        /// </summary>
        static bool CanRemoveExpressionTypeCast(TypeReferenceExpression variableExplicitType, Expression targetExpression) {
            if (variableExplicitType == null)
                return true;
            if (targetExpression == null)
                return true;
            if (targetExpression is PrimitiveExpression)
                return true;

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            if (resolver.ResolveExpression(variableExplicitType) == null)
                return true;
            IElement targetExpressionType = resolver.ResolveExpression(targetExpression);
            if (targetExpressionType == null)
                return true;
            return DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.HasImplicitConversion(resolver, targetExpressionType, variableExplicitType);
        }
        bool IsOptionStrictOn(InitializedVariable variable) {
            if (variable == null)
                return false;
            if (CodeRush.Language.IsBasic) {
                ProjectElement project = variable.Project as ProjectElement;
                if (project != null && project.OptionStrict == OptionStrict.Off)
                    return true;
                SourceFile file = variable.FileNode;
                if (file != null && file.OptionStrict == OptionStrict.Off)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Combines the name, the derived type and the copied initializer into the explicit
        /// declaration text. Returns an empty string when document or variable is null.
        /// </summary>
        string MakeExplicit(TextDocument document, ImplicitVariable variable) {
            if (document == null || variable == null)
                return string.Empty;
            string variableName = GetVariableName(variable);
            TypeReferenceExpression variableExplicitType = GetVariableType(variable);
            Expression variableExpr = GetVariableExpr(document, variable, variableExplicitType);
            return VariableHelper.MakeExplicit(variable, variableName, variableExplicitType, variableExpr);
        }
        /// <summary>
        /// Deletes the old type text when the target range has length, then inserts the generated
        /// type at its start. A point range, as used for Basic, is only inserted into. Its text
        /// gets one trailing space so it stays apart from what follows, as in turning Dim x = 5
        /// into Dim x As Integer = 5.
        /// </summary>
        void ApplyRefactoring(TextDocument document, ImplicitVariable variable) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (variable == null) {
                Log.SendErrorWithStackTrace("Active ImplicitVariable is null.");
                return;
            }
            SourceRange typeNamePhysicalRange;
            string typeCode = GetTypeCode(variable, out typeNamePhysicalRange);
            // The autoformat style-adjust rule is switched off through the rule changer while the
            // edit runs, scoped by this using block.
            using (DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting.IRuleChanger formattingRuleChanger = CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(document.Language))) {
                formattingRuleChanger.AddRuleValue("Adjust code style on autoformat", false);
                if (typeNamePhysicalRange.IsPoint) {
                    typeCode = typeCode.TrimEnd() + " ";
                }
                else
                document.DeleteText(typeNamePhysicalRange);
                CodeRush.TextExpansions.Insert(document, typeNamePhysicalRange.Start, typeCode, false, false);
            }
        }
        #endregion
        #region Event Handlers
        void rpMakeExplicit_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Only C# and Basic documents get this provider.
            ea.Handled = (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic");
        }
        void rpMakeExplicit_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }
        private void rpMakeExplicit_Apply(object sender, ApplyRefactoringEventArgs ea) {
            // The variable is looked up again from the event's element; nothing is carried over
            // from the availability check.
            ImplicitVariable variable = VariableHelper.GetImplicitVariable(ea.Element);
            ApplyRefactoring(ea.TextDocument, variable);
        }

        private string GetTypeCode(ImplicitVariable variable, out SourceRange typeNamePhysicalRange)
        {
            typeNamePhysicalRange = variable.TypeRange;
            if (CodeRush.Language.IsBasic)
            {
                if (variable.HasArrayNameModifiers)
                {
                    SourceRange maximumRange = SourceRange.Empty;
                    foreach (LanguageElement modifier in variable.ArrayNameModifiers)
                    {
                        // Only end positions are compared, so the modifier ending last wins
                        // regardless of where it starts.
                        if (maximumRange.End < modifier.Range.End)
                            maximumRange = modifier.Range;
                    }
                    typeNamePhysicalRange = new SourceRange(maximumRange.End.Line, maximumRange.End.Offset + 1);
                }
                else
                    typeNamePhysicalRange = new SourceRange(variable.NameRange.End.Line, variable.NameRange.End.Offset + 1);
            }
            if (typeNamePhysicalRange.IsEmpty)
                typeNamePhysicalRange = CodeRush.Source.GetStartWordRange(variable);
            TypeReferenceExpression variableExpression = GetVariableType(variable);
            string typeCode = CodeRush.Language.GenerateElement(variableExpression);
            // Drops a trailing line terminator so the text fits inline within the declaration.
            typeCode = CodeRush.StrUtil.RemoveLastLineTerminator(typeCode);
            if (CodeRush.Language.IsBasic)
                typeCode = "As " + typeCode;
            return typeCode;
        }

        private void rpMakeExplicit_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            ImplicitVariable variable = VariableHelper.GetImplicitVariable(ea.Element);
            if (variable == null) 
                return;
            SourceRange typeNamePhysicalRange;
            string typeCode = GetTypeCode(variable, out typeNamePhysicalRange);
            // The preview places the new type text at the range's top line and strikes out the old
            // range.
            ea.AddCodePreview(typeNamePhysicalRange.Top, typeCode);
            ea.AddStrikethrough(typeNamePhysicalRange);
        }
        #endregion      
    }
}
