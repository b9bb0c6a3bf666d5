/*
 * Offers a refactoring that turns an explicitly typed variable declaration into an implicitly
 * typed one, for C# and Visual Basic. A single refactoring provider is created in
 * InitializeComponent, and its four event handlers are the only entry points. CheckAvailability
 * runs a chain of checks, PreparePreview strikes out the declared type, and Apply builds the new
 * declaration and writes it into the document. Before writing, Apply may wrap foreach-variable
 * references in casts, and it may pull the variable out of a multi-variable declaration. The
 * constructor must call InitializeComponent before LoadUserInterfaceText, because the provider is
 * null until the first call creates it.
 */
using System;
using System.ComponentModel;

using System.Xml;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.VSCore;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using EnvDTE;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace Refactor_AnonymousTypes
{
    public class MakeImplicitPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        /// <summary>
        /// The one refactoring provider, owned by components; every user-visible action of the
        /// plug-in arrives through its events.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpMakeImplicit;
        private System.ComponentModel.IContainer components;

        public MakeImplicitPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the "$"-prefixed designer texts with the strings from UI.MakeImplicit; only the
        /// code issue message stays a fixed literal.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpMakeImplicit.DisplayName = UI.MakeImplicit.Name;
            rpMakeImplicit.Description = UI.MakeImplicit.Description;
            rpMakeImplicit.ActionHintText = UI.MakeImplicit.Name;
            rpMakeImplicit.CodeIssueMessage = "Implicit variable can be used";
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
        /// Designer-style setup: BeginInit and EndInit bracket the property assignments, and the
        /// four subscriptions made here connect the provider to this class.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpMakeImplicit = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeImplicit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMakeImplicit
            // 
            this.rpMakeImplicit.ActionHintText = "$Make Implicit";
            this.rpMakeImplicit.AutoActivate = true;
            this.rpMakeImplicit.AutoUndo = true;
            this.rpMakeImplicit.Description = "$Converts an explicitly-typed variable declaration to an implicit one.";
            this.rpMakeImplicit.ProviderName = "Make Implicit";
            this.rpMakeImplicit.Register = true;
            this.rpMakeImplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeImplicit_CheckAvailability);
            this.rpMakeImplicit.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeImplicit_PreparePreview);
            this.rpMakeImplicit.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMakeImplicit_LanguageSupported);
            this.rpMakeImplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeImplicit_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeImplicit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Always true outside Visual Basic. For Visual Basic it needs Option Infer On, and it also
        /// refuses an InitializedValue with no expression when Option Strict is Off, e.g. "Dim x As
        /// Integer" under Strict Off returns false.
        /// </summary>
        private bool AreValidCompilerOptions(Variable variable)
        {
            if (CodeRush.Language.IsBasic)
            {
                bool inferEnabled = false;
                bool optionStrictOff = false;
                
                // Without a file node, both options count as off, so the Option Infer rule below
                // refuses.
                SourceFile file = variable.FileNode;
                if (file != null)
                {
                    inferEnabled = (file.OptionInfer == OptionInfer.On);
                    optionStrictOff = (file.OptionStrict == OptionStrict.Off);
                }

                // With Option Infer off, Visual Basic would not infer the type from the initializer,
                // so the refactoring is not offered.
                if (!inferEnabled)
                {
                    return false;
                }

                if (optionStrictOff && variable is InitializedValue && ((InitializedValue)variable).Expression == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each check returns None on failure, in this order: host version at least Visual Studio
        /// 2010, an active variable at the element, a valid selection and caret, and the compiler
        /// options; only then is the final answer asked for.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VisualStudio2010))
            {
                return RefactoringAvailability.None;
            }

            var activeVariable = VariableHelper.GetActiveVariable(ea.Element);
            if (activeVariable == null)
            {
                return RefactoringAvailability.None;
            }

            if (!VariableHelper.IsValidSelection(activeVariable, ea.TextView.Selection, ea.Caret))
            {
                return RefactoringAvailability.None;
            }

            if (!AreValidCompilerOptions(activeVariable))
                return RefactoringAvailability.None;

            // The last word goes to the content check registered under the provider name "Make
            // Implicit".
            if (CodeRush.Content.IsAvailable(rpMakeImplicit.ProviderName, activeVariable))
                return RefactoringAvailability.Active;

            return RefactoringAvailability.None;
        }

        private string GetVariableName(Variable variable)
        {
            return VariableHelper.GetVariableName(variable);
        }

        /// <summary>
        /// Yields null for a null document or a variable that fails the helper check. Otherwise it
        /// first tries an initializer rewritten for the declared type and falls back to a snippet
        /// holding the initializer's source text verbatim.
        /// </summary>
        private Expression GetVariableExpr(TextDocument document, InitializedVariable variable)
        {
            if (document == null)
                return null;

            if (!VariableHelper.IsValidVariable(variable))
                return null;

            Expression expr = SourceModelUtils.MakeImplicitGetCorrectExpression(variable.Expression, variable.MemberTypeReference);
            if (expr == null)
                expr = new SnippetExpression(document.GetText(variable.Expression.Range));

            return expr;
        }

        /// <summary>
        /// True only when the variable, its initializer and its declared type are all non-null.
        /// </summary>
        private bool IsValidVariable(InitializedVariable variable)
        {
            if (variable == null)
                return false;

            if (variable.Expression == null)
                return false;

            if (variable.MemberTypeReference == null)
                return false;

            return true;
        }

        /// <summary>
        /// Resolves the declared type and matches its full name against System.Xml.XmlNode; an
        /// unresolvable type gives false.
        /// </summary>
        private bool IsXmlNode(Variable variable)
        {
            if (variable == null)
                return false;

            TypeReferenceExpression typeRef = variable.MemberTypeReference;
            if (typeRef == null)
                return false;

            ITypeElement type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            return type != null && type.FullName == "System.Xml.XmlNode";
        }

        /// <summary>
        /// Finds every reference to the variable inside its enclosing method or accessor and
        /// rewrites each expression reference as a parenthesized cast to the declared type. This
        /// keeps the old type at each use once the declaration becomes implicit.
        /// </summary>
        private static void ReplaceVariableReferencesInLoop(TextDocument document, Variable variable)
        {
            ReferenceSearcher referenceSearcher = new ReferenceSearcher();
            LanguageElementCollection loopInstances = referenceSearcher.FindReferences(variable.GetParentMethodOrAccessor(), variable);
            // One clone of the declared type serves as the type node of every cast built below.
            TypeReferenceExpression typeRef = variable.MemberTypeReference.Clone() as TypeReferenceExpression;

            // Walks from the last reference to the first, so each edit only shifts text after
            // references that are already rewritten.
            for (int i = loopInstances.Count - 1; i >= 0; i--)
            {
                Expression variableReference = loopInstances[i] as Expression;
                if (variableReference != null)
                {
                    ParenthesizedExpression expr = new ParenthesizedExpression(new TypeCastExpression(typeRef, variableReference.Clone() as Expression));
                    SourceRange variRange = variableReference.Range.Clone();
                    document.DeleteText(variRange);
                    document.InsertText(variRange.Start, CodeRush.Language.GenerateExpressionCode(expr));
                }
            }
        }

        /// <summary>
        /// True only when the variable is this foreach's loop variable and its declared type
        /// differs from the collection's element type without being a base of it. E.g. "foreach
        /// (string s in objects)" with element type object gives true, while "foreach (object o in
        /// strings)" gives false because string descends from object.
        /// </summary>
        private bool NeedToReplaceReferences(ForEach forEachStatement, Variable variable)
        {
            if (forEachStatement.LoopVariable != variable)
            {
                return false;
            }

            if (forEachStatement == null
                || forEachStatement.Expression == null)
            {
                return false;
            }

            if (variable == null
                || variable.MemberTypeReference == null)
            {
                return false;
            }

            SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            IElement elementInForLoop = forEachStatement.Expression.Resolve(resolver);
            if (elementInForLoop == null)
            {
                return false;
            }

            ITypeElement baseType = resolver.ResolveIterationElementType(elementInForLoop) as ITypeElement;
            if (baseType == null)
            {
                return false;
            }

            ITypeElement mainType = variable.MemberTypeReference.Resolve(resolver) as ITypeElement;
            if (mainType == null)
            {
                return false;
            }

            // The same type, matched by reference or by full name, needs no cast.
            if (mainType == baseType || mainType.FullName == baseType.FullName)
                return false;

            if (baseType.DescendsFrom(mainType))
                return false;
            return true;
        }

        /// <summary>
        /// Returns the source text of an implicit declaration with the same name, or an empty
        /// string for a null document or variable. The initializer is attached only for an
        /// InitializedVariable.
        /// </summary>
        private string MakeImplicit(TextDocument document, Variable variable)
        {
            if (document == null
                || variable == null)
            {
                return string.Empty;
            }

            string variableName = GetVariableName(variable);
            Expression expr = GetVariableExpr(document, variable as InitializedVariable);
            ImplicitVariable newVariable = new ImplicitVariable(variableName);
            if (variable is InitializedVariable)
            {
                newVariable.Expression = expr;
            }

            // Inside a C# for statement the new node keeps its default detail-node flag;
            // everywhere else it copies the original's.
            if (!(variable.Parent is For) || !CodeRush.Language.IsCSharp)
                ((LanguageElement)newVariable).IsDetailNode = variable.IsDetailNode;

            return VariableHelper.GetVariableCode(newVariable);
        }

        /// <summary>
        /// Builds the new declaration text first, then casts the loop references if needed, and
        /// only then replaces the declaration, so the replaced range must survive the earlier
        /// edits.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, Variable variable)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            
            if (variable == null)
            {
                Log.SendErrorWithStackTrace("Active Variable is null.");
                return;
            }

            string makeImplicitVar = MakeImplicit(document, variable);

            bool replaceReferences = variable.Parent is ForEach &&
                                     NeedToReplaceReferences(variable.Parent as ForEach, variable) &&
                                     CodeRush.Language.IsCSharp;

            // The range is cloned before any edit; when references are rewritten, binding it lets
            // it follow those edits, and the bindings are dropped at the end.
            SourceRange variableRange = variable.Range.Clone();
            if (replaceReferences)
            {
                variableRange.BindToCode(document);
                ReplaceVariableReferencesInLoop(document, variable);
            }

            // A declaration without an initializer comes back ending in " = ", and the three
            // characters are cut, e.g. "var x = " becomes "var x".
            if (variable != null && !(variable is InitializedVariable) &&
                makeImplicitVar.EndsWith(" = "))
            {
                // Hand-craft code for non-initialized implicit variables.
                makeImplicitVar = makeImplicitVar.Substring(0, makeImplicitVar.Length - 3);
            }

            // For a list such as "int a = 1, b = 2;", the variable leaves the list and its new
            // declaration goes after the list instead of replacing text in place.
            if (variable.IsInDeclarationList)
            {
                RemoveFromMultiVariableDeclaration(document, variable, makeImplicitVar);
            }
            else
            {
                VariableHelper.ReplaceDeclaration(document, variableRange, makeImplicitVar);
            }

            variableRange.RemoveAllBindings();
        }

        /// <summary>
        /// Records the end of the list's last variable and binds it so it stays correct after the
        /// variable is deleted from the list. The new declaration is then inserted there on its own
        /// line and the inserted range is formatted. The finally block drops the binding even when
        /// deletion or insertion throws.
        /// </summary>
        private void RemoveFromMultiVariableDeclaration(TextDocument document, Variable variable, string newVariable)
        {
            SourcePoint last;
            SourceRange lastRange = variable.LastVariable.Range;
            last = lastRange.End.Clone();
            newVariable = "\r\n" + newVariable;
            last.BindToCode(document);
            try
            {
                ElementDeletion.RemoveVariableFromMultipleDeclaration(variable);
                SourceRange range = CodeRush.TextExpansions.Insert(document, last, newVariable, false, true);
                document.Format(range);
            }
            finally
            {
                if (last.IsBoundToCode)
                    last.RemoveBinding();
            }
        }

        #region Refactoring Provider Registration

        private void rpMakeImplicit_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the C# and Visual Basic language IDs are handled.
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic";
        }

        private void rpMakeImplicit_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Looks up the active variable again from the element; ApplyRefactoring logs and stops
        /// when the document or variable is null.
        /// </summary>
        private void rpMakeImplicit_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            Variable currentVariable = VariableHelper.GetActiveVariable(ea.Element);
            ApplyRefactoring(ea.TextDocument, currentVariable);
        }

        /// <summary>
        /// Strikes out the declared type. For Visual Basic the range runs from the end of the name
        /// to the end of the type, covering the "As" clause. An empty range falls back to the
        /// declaration's first word, and only C# shows "var" at the range's top.
        /// </summary>
        private void rpMakeImplicit_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Variable edit = VariableHelper.GetActiveVariable(ea.Element);

            if (edit == null)
                return;

            SourceRange previewRange = edit.TypeRange;
            if (CodeRush.Language.IsBasic)
            {
                previewRange = new SourceRange(edit.NameRange.End, previewRange.End);
            }

            if (previewRange.IsEmpty)
            {
                previewRange = CodeRush.Source.GetStartWordRange(edit);
            }

            SourceRange range = previewRange.Clone();
            
            if (!CodeRush.Language.IsBasic)
                ea.AddCodePreview(range.Top, "var");
            
            ea.AddStrikethrough(range);
        }

        #endregion
    }

}
