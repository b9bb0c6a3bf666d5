/*
 * Converts a foreach loop into an indexed for loop, offered as a refactoring with a preview. The
 * availability check resolves the collection's type and accepts arrays, or types with a Count or
 * Length property and a single-int indexer. Apply and preview both build a list of text changes
 * through ConvertForEachToFor. That call swaps the loop header for a generated for header and
 * rewrites each use of the loop variable in the body as an indexer expression. Fields cache the
 * active document, the element builder and two type flags. Because of that state, a check resets
 * them, GetLengthExpression must run before the body is rewritten, and the preview keeps a cloned
 * loop until it is hidden.
 */
namespace Refactor_Loops
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Generic;
    using DevExpress.Refactor.Core;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Core.Replacement;    
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.UserControls;
    using DevExpress.ZenmeRix.Constants;
    using DevExpress.ZenmeRix.TextBuffers;

    /// <summary>
    /// Connects the RefactoringProvider's events to helpers that validate the loop and emit
    /// FileChanges. The FileChanges are applied as one undoable action.
    /// </summary>
    public class ForEachToForPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        private const string STR_IEnumerable = "System.Collections.IEnumerable";
        private const string STR_SystemInt32 = "System.Int32";
        private const string STR_DefaultIteratorVarName = "iVar";
        private const string STR_Count = "Count";
        private const string STR_Length = "Length";
        /// <summary>
        /// Candidate iterator names, tried in order. Once all five are taken in scope, numbered
        /// names "i1", "i2", … follow.
        /// </summary>
        private readonly string[] STR_IteratorVarNames = { "i", "j", "k", "l", "m" };

		#region Private members
		private RefactoringProvider rpForEach;
		private IContainer components;
        /// <summary>
        /// Cached by the TextDocument property. Cleared on each availability check and overwritten
        /// by the Apply handler.
        /// </summary>
        private TextDocument _TextDocument;
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Cloned loop used only while a preview is shown; HidePreview sets it back to null.
        /// </summary>
        private ForEach _ActiveForEach;
        /// <summary>
        /// Set by GetLengthExpression when the collection is an array. IsValidArrayType falls back
        /// to it when the declared element type cannot be compared.
        /// </summary>
        private bool _IsArrayType;
        /// <summary>
        /// Set during the availability check from the resolved collection type. When true, the loop
        /// variable is assigned from the indexer without a cast.
        /// </summary>
        private bool _IsGeneric;
		#endregion

		public ForEachToForPlugIn()
        {
			// Must run first: it creates rpForEach, which LoadUserInterfaceText then writes to.
			InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Overwrites the designer's "$"-prefixed placeholder strings with the text held by the
            // UI ForEachToFor class.
            rpForEach.ActionHintText = DevExpress.Refactor.Core.UI.ForEachToFor.Name;
            rpForEach.Description = DevExpress.Refactor.Core.UI.ForEachToFor.Description;
            rpForEach.DisplayName = DevExpress.Refactor.Core.UI.ForEachToFor.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();            
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();            
        }

        #region InitializeComponent
        void InitializeComponent()
        {
			components = new System.ComponentModel.Container();
			rpForEach = new DevExpress.Refactor.Core.RefactoringProvider(components);
			((System.ComponentModel.ISupportInitialize)(rpForEach)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpForEach
			// 
			this.rpForEach.ActionHintText = "$ForEach to For";
			this.rpForEach.AutoActivate = true;
			this.rpForEach.AutoUndo = true;
			this.rpForEach.Description = "$Converts ForEach loop to standard For loop.\r\nCaution -- In rare cases this re" +
    "factoring may change a program\'s external behavior if the IEnumerator implement" +
    "ation includes important side effects, or if any of the IEnumerator members beha" +
    "ve in a non-standard manner.";
			this.rpForEach.ProviderName = "ForEach to For";
			this.rpForEach.Register = true;

			this.rpForEach.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpForEach_CheckAvailability);
			this.rpForEach.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpForEach_PreparePreview);
			this.rpForEach.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpForEach_HidePreview);
			this.rpForEach.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpForEach_Apply);
			((System.ComponentModel.ISupportInitialize)(rpForEach)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
        #endregion

		#region Helpers

        /// <summary>
        /// True only when the type declares a member with this name and that member is a property.
        /// A field called Count or a non-type element gives false.
        /// </summary>
        private bool PropertyExist(IElement expressionType, string nameProperty)
        {
            if (expressionType == null)
                return false;
            ITypeElement type = expressionType as ITypeElement;
            if (type == null)
                return false;
            IMemberElement property = type.FindMember(nameProperty);

            return property is IPropertyElement;
        }

        //	Possible selections:
        //		- foreach
        //			_
        //			_|keyword
        //			_|(var in e)
        //			_|{body}
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, ForEach forEach)
        {
            // The caret must sit from the start of the foreach up to, but not including, the start
            // of its first detail node (the loop variable). Any active selection disables the
            // refactoring.
            if (selection == null || caretPos == SourcePoint.Empty || forEach == null || forEach.FirstDetail == null)
                return false;
            if (selection.Exists)
                return false;
            // Despite its name, this is the start of the first detail, so the accepted range ends
            // where the loop variable begins. For `foreach (var x in items)`, a caret on "foreach"
            // or just before "(" qualifies, and a caret right at "var" does not.
            SourcePoint firstDetailEnd = forEach.FirstDetail.Range.Start;
            SourceRange firstDetailRange = new SourceRange(forEach.Range.Start, firstDetailEnd);
            return firstDetailRange.Contains(caretPos) && caretPos != firstDetailEnd;
        }

        /// <summary>
        /// Accepts a collection only if it can be indexed by position. It rejects interfaces
        /// without an int indexer, the enumerable interfaces and Dictionary by full name, and types
        /// lacking Count/Length with an int indexer. Arrays pass once any alias has been unwrapped.
        /// </summary>
        private bool IsValidForEachExpressionType(Expression expression)
        {
            if (expression == null)
                return false;
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
            IElement expressionType = expression.Resolve(resolver);

            if (expressionType == null)
                return false;
            if (expressionType is IInterfaceElement && !HasIndexerProperty(
                                     expressionType as IInterfaceElement))
                return false;

            // Side effect: records whether the resolved type is generic, for use when the loop
            // variable's initializer is generated later.
            if (expressionType is IGenericElement)
                _IsGeneric = ((IGenericElement)expressionType).IsGeneric;

            if (expressionType is ITypeElement)
            {
                string fullName = (expressionType as ITypeElement).FullName;
                if (fullName == STR_IEnumerable)
                    return false;
                if (fullName == "System.Collections.Generic.IEnumerable`1")
                    return false;
                if (fullName == "System.Collections.Generic.Dictionary`2")
                    return false;
            }
            ITypeReferenceExpression baseType = expressionType as ITypeReferenceExpression;

            // Follows alias references to the aliased type. For example, a `using L = List<int>;`
            // reference becomes List<int> before the array and property checks.
            while (baseType != null && baseType.TypeReferenceType == TypeReferenceType.Alias)
            {
                baseType = baseType.BaseType;
                if (baseType != null)
                    expressionType = baseType;
            }

            if (expressionType is ITypeReferenceExpression)
            {
                ITypeReferenceExpression type = (ITypeReferenceExpression)expressionType;
                if ((type.IsArrayType) || (type.FullSignature == "array`1"))
                    return true;
                // Non-array type references are turned into their declaring type, so the
                // Count/Length lookup below searches real members.
                expressionType = type.Resolve(ParserServices.SourceTreeResolver);
            }

            if (PropertyExist(expressionType, STR_Count) || PropertyExist(expressionType, STR_Length))
            {
                // Having Count or Length is not enough for a class or struct: it also needs an
                // indexer taking System.Int32 somewhere in its base chain.
                if (expressionType is ITypeElement)
                    if (!HasIndexerProperty(expressionType as ITypeElement))
                        return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches properties for an indexer with exactly one System.Int32 parameter, then
        /// recurses up GetBaseType until a match is found or the chain ends at null.
        /// </summary>
        private bool HasIndexerProperty(ITypeElement type)
        {
            if (type == null)
                return false;
            IElementFilter filter = ElementFilters.Property;
            foreach (IElement element in SourceModelUtils.GetElementEnumerator(type, filter))
            {
                IPropertyElement property = element as IPropertyElement;

                if (property != null && property.IsIndexed)
                    if (property.Parameters.Count == 1 && property.Parameters[0] != null && property.Parameters[0].Type != null)
                    {
                        ITypeElement parameterType = property.Parameters[0].Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                        if (parameterType != null && parameterType.FullName == STR_SystemInt32)
                            return true;
                    }
            }
            ITypeElement baseType = type.GetBaseType();

            if (baseType != null)
                return HasIndexerProperty(baseType);
            return false;
        }

        /// <summary>
        /// Returns Available only when the element is a ForEach, the caret is on its header before
        /// the loop variable, and the collection type passes IsValidForEachExpressionType.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;
            ForEach forEach = ea.Element as ForEach;

            if (forEach == null)
                return RefactoringAvailability.None;

            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, forEach))
                return RefactoringAvailability.None;

            if (!IsValidForEachExpressionType(forEach.Expression))
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Clears cached state so each availability check resolves the document, the builder and
        /// the type flags afresh.
        /// </summary>
        private void InitializeFields()
        {
            _TextDocument = null;
            _ElementBuilder = null;
            _IsArrayType = false;
            _IsGeneric = false;
        }

        private string GetDocumentText(SourceRange textRange)
        {
            return TextDocument.GetText(textRange);
        }

        /// <summary>
        /// Picks the member used in the end condition. Arrays give "Length" and set _IsArrayType.
        /// Other types, after alias unwrapping and resolution, give "Count" if present, else
        /// "Length", else an empty string.
        /// </summary>
        private string GetLengthExpression(Expression expression)
        {
            if (expression == null)
                return string.Empty;
            IElement expressionType = expression.Resolve(ParserServices.SourceTreeResolver);

            if (expressionType == null)
                return string.Empty;
            ITypeReferenceExpression type = expressionType as ITypeReferenceExpression;

            if (type != null)
            {
                if (type.IsArrayType || type.FullSignature == "array`1")
                {
                    _IsArrayType = true;
                    return STR_Length;
                }
                while (type != null && type.TypeReferenceType == TypeReferenceType.Alias)
                {
                    type = type.BaseType;
                    if (type != null)
                        expressionType = type;
                }
            }
            if (expressionType is ITypeReferenceExpression)
                expressionType = ((ITypeReferenceExpression)expressionType).Resolve(ParserServices.SourceTreeResolver);
            if (PropertyExist(expressionType, STR_Count))
                return STR_Count;
            if (PropertyExist(expressionType, STR_Length))
                return STR_Length;
            return string.Empty;
        }

        /// <summary>
        /// Maps an index to a candidate name. Indices 0–4 give "i" to "m"; for example, index 5
        /// gives "i" + (5 - 5 + 1) = "i1" and index 6 gives "i2".
        /// </summary>
        private string GetNextIteratorVarNameByIndex(int index)
        {
            int nameCount = STR_IteratorVarNames.Length;

            if (index < nameCount)
                return STR_IteratorVarNames[index];
            return string.Format("{0}{1}", STR_IteratorVarNames[0], index - nameCount + 1);
        }

        /// <summary>
        /// Scans every variable of the enclosing member for each candidate. On a clash it moves to
        /// the next index and rescans from the start. If "i" and "j" exist, the passes reject "i",
        /// then "j", and return "k".
        /// </summary>
        private string GetNextIteratorVarNameInScope(AccessSpecifiedElement scope)
        {
            if (scope == null)
                return STR_DefaultIteratorVarName;
            int index = 0;
            string varName;
            bool nameIsFree;

            do
            {
                nameIsFree = true;
                varName = GetNextIteratorVarNameByIndex(index);
                foreach (var item in scope.AllVariables)
                    if (((Variable)item).Name == varName)
                    {
                        nameIsFree = false;
                        index++;
                        break;
                    }
            }
            while (!nameIsFree);
            return varName;
        }

        /// <summary>
        /// Uses the enclosing method or accessor as the naming scope. Without one, the fixed name
        /// "iVar" is returned unchecked.
        /// </summary>
        private string GetForLoopIteratorVarName(ForEach activeForEach)
        {
            if (activeForEach == null)
                return STR_DefaultIteratorVarName;
            AccessSpecifiedElement methodOrPropertyAccessor = activeForEach.GetParentMethodOrAccessor() as AccessSpecifiedElement;

            if (methodOrPropertyAccessor == null)
                return STR_DefaultIteratorVarName;
            return GetNextIteratorVarNameInScope(methodOrPropertyAccessor);
        }

        /// <summary>
        /// Copies the collection expression's source text. Anything other than a plain reference,
        /// qualified reference, indexer, parenthesized expression or call gets parentheses, so
        /// appended ".Count" and "[i]" bind to the whole expression. For example, `a ?? b` becomes
        /// `(a ?? b)`.
        /// </summary>
        private string GetExpressionName(Expression expression)
        {
            if (expression == null)
                return string.Empty;
            string text = GetDocumentText(expression.Range);
            if (expression is ElementReferenceExpression || expression is QualifiedElementReference ||
                expression is IndexerExpression || expression is ParenthesizedExpression || expression is MethodCallExpression)
                return text;
            return "(" + text + ")";
        }

        private SourceRange GetForEachCodeRange(ForEach activeForEach)
        {
            SourceRange forEachCodeRange = SourceRange.Empty;

            if (activeForEach == null)
                return forEachCodeRange;
            return activeForEach.BlockCodeRange;
        }

        /// <summary>
        /// Returns the first detail node that is not a comment, which is the loop variable or a
        /// reference to it. Returns null when the details are all comments.
        /// </summary>
        private LanguageElement GetInitializerNode(ForEach activeForEach)
        {
            if (activeForEach == null)
                return null;
            LanguageElement node = activeForEach.FirstDetail;

            if (node is Comment) // Skip preceding comments.
            {
                if (activeForEach.DetailNodeCount > 1)
                    for (int i = 1; i < activeForEach.DetailNodeCount; i++)
                    {
                        LanguageElement item = (LanguageElement)activeForEach.DetailNodes[i];

                        if (!(item is Comment))
                            return item;
                    }
                return null;
            }
            return node;
        }

        /// <summary>
        /// Returns the loop variable: either the one declared in the foreach header, or, when the
        /// header only references a variable, its local declaration elsewhere.
        /// </summary>
        private Variable GetForEachVariable(ForEach activeForEach)
        {
            if (activeForEach == null)
                return null;
            LanguageElement node = GetInitializerNode(activeForEach);

            if (node is Variable)
                return (Variable)node;
            if (node is ElementReferenceExpression)
                return CodeRush.Refactoring.FindLocalDeclaration(node) as Variable;
            return null;
        }

        /// <summary>
        /// Builds `expr.Count`, joined with the language's member-access operator, and `i &lt;
        /// expr.Count`. For Basic it instead returns `expr.Count - 1`, which GenerateForLoop uses
        /// as the loop's To bound.
        /// </summary>
        private Expression GetForLoopEndCondition(string initializer, string expressionName, string lengthExpression)
        {
            if (initializer == null || expressionName == null || lengthExpression == null)
                return null;
            Expression expressionReference = ElementBuilder.BuildElementReference(expressionName + CodeRush.Language.PointerAccessOperator + lengthExpression);
            Expression relationalOperation = ElementBuilder.BuildRelationalOperation(initializer, RelationalOperator.LessThan, expressionReference);

            if (CodeRush.Language.IsBasic)
                return new BinaryOperatorExpression(expressionReference, BinaryOperatorType.Subtract, new SnippetExpression("1"));
            return relationalOperation;
        }

        /// <summary>
        /// Builds `expressionName[initializer]` from raw text snippets. Both strings are emitted as
        /// written, so expressionName must already be parenthesized where needed.
        /// </summary>
        private IndexerExpression GetIndexerExpression(string expressionName, string initializer)
        {
            IndexerExpression indexerExpression = new IndexerExpression(new SnippetExpression(expressionName));
            ExpressionCollection arguments = new ExpressionCollection();

            arguments.Add(new SnippetExpression(initializer));
            indexerExpression.Arguments = arguments;
            return indexerExpression;
        }

        /// <summary>
        /// Looks for any reference to the declaration within the enclosing member whose range falls
        /// outside the foreach.
        /// </summary>
        private bool HasIteratorReferenceOutsideForEach(ForEach activeForEach, LanguageElement declaration)
        {
            if (activeForEach == null)
                return false;
            LanguageElement parentMethodOrPropertyAccessor = activeForEach.GetParentMethodOrPropertyAccessor();

            if (parentMethodOrPropertyAccessor == null)
                return false;
            IElementCollection references = declaration.FindAllReferences(parentMethodOrPropertyAccessor);

            if (references == null || references.Count == 0)
                return false;
            SourceRange forEachRange = activeForEach.Range;

            foreach (IElement reference in references)
                if (reference != null)
                {
                    LanguageElement element = reference.ToLanguageElement();

                    if (element != null && !forEachRange.Contains(element.Range))
                        return true;
                }
            return false;
        }

        /// <summary>
        /// Applies when the foreach header reuses a variable declared elsewhere. Returns that
        /// declaration's cut range only when no reference to it lies outside the loop, so
        /// ApplyRefactoring can delete it. Otherwise it returns an empty range and the declaration
        /// stays.
        /// </summary>
        private SourceRange GetIteratorVarRange(ForEach activeForEach)
        {
            if (activeForEach == null)
                return SourceRange.Empty;
            ElementReferenceExpression node = activeForEach.FirstDetail as ElementReferenceExpression;

            if (node == null)
                return SourceRange.Empty;
            LanguageElement declaration = CodeRush.Refactoring.FindLocalDeclaration(node);

            if (declaration == null)
                return SourceRange.Empty;
            if (HasIteratorReferenceOutsideForEach(activeForEach, declaration))
                return SourceRange.Empty;
            return declaration.GetFullBlockCutRange();
        }

        /// <summary>
        /// Decides whether the collection's own indexer already yields the loop variable's type, so
        /// no cast is needed. Without a declared type it returns true; if either type cannot be
        /// resolved it returns false.
        /// </summary>
        private bool IndexerHasValidType(Expression expression, TypeReferenceExpression varType)
        {
            if (expression == null)
                return false;
            if (varType == null)
                return true;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            ITypeElement type = expression.Resolve(resolver) as ITypeElement;
            if (type == null)
                return false;
            if (varType != null && !(varType.Resolve(resolver) is ITypeElement))
                return false;
            foreach (var item in type.Members)
            {
                if (item is IPropertyElement)
                {
                    IPropertyElement property = (IPropertyElement)item;

                    if (property.IsIndexed && property.Parameters.Count == 1)
                    {
                        IParameterElement parameter = property.Parameters[0];

                        if (parameter != null && parameter.Type != null)
                        {
                            ITypeElement parameterType = parameter.Type.Resolve(resolver) as ITypeElement;

                            // The cast can be dropped only if the type has a single-parameter
                            // indexer taking System.Int32 and returning the loop variable's type.
                            // A null varType returns true earlier, so no cast is needed without a
                            // declared type.
                            if (parameterType != null && parameterType.FullName == STR_SystemInt32)
                            {
                                // The indexer's return type must be the declared element type or
                                // derive from it, as checked by Is. An indexer returning object
                                // fails against a string loop variable, and the caller then adds a
                                // cast.
                                ITypeElement propertyType = property.Type == null ? null : property.Type.Resolve(resolver) as ITypeElement;
                                if (propertyType != null && propertyType.Is(varType.Resolve(resolver) as ITypeElement))
                                    return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Produces the replacement for each use of the loop variable: `expr[i]` when the element
        /// type is known to match, otherwise `(T)expr[i]` with the variable's declared type T. It
        /// returns null if any input is missing or empty.
        /// </summary>
        private Expression GetVariableInitializationExpression(ForEach activeForEach, Variable forEachVariable, string expressionName, string iteratorVarName)
        {
            if (activeForEach == null || forEachVariable == null || expressionName == null || expressionName.Length == 0 ||
                iteratorVarName == null || iteratorVarName.Length == 0 )
                return null;
            IndexerExpression indexerExpression = GetIndexerExpression(expressionName, iteratorVarName);
            Expression initializationExpression;

            // The cast is skipped when any of these holds: the array's element type fits the
            // declared type, the collection type is generic, the collection is a `new` expression,
            // or the indexer returns a compatible type.
            if (IsValidArrayType(activeForEach.Expression, forEachVariable.MemberTypeReference) ||
                _IsGeneric || (activeForEach.Expression is ObjectCreationExpression) ||
                IndexerHasValidType(activeForEach.Expression, forEachVariable.MemberTypeReference))
                    initializationExpression = indexerExpression;
            else
            {                    
                // Clones the type reference so the generated cast owns its own node instead of
                // sharing the variable's declaration node.
                initializationExpression = new TypeCastExpression((forEachVariable.MemberTypeReference.Clone() as TypeReferenceExpression), indexerExpression);
            }
            return initializationExpression;
        }

        /// <summary>
        /// Resolves the collection's declaration to its element type. If that type is an array and
        /// its element type resolves, it returns whether that element type is the declared loop
        /// type. In every other case it returns the _IsArrayType flag left by GetLengthExpression.
        /// </summary>
        private bool IsValidArrayType(Expression expression, TypeReferenceExpression varType)
        {
            if (expression == null)
                return false;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            IElement exprType = resolver.GetDeclaration(expression);

            if (exprType != null)
            {
                ITypeReferenceExpression unaliasType = resolver.ResolveElementType(exprType) as ITypeReferenceExpression;

                if (unaliasType == null)
                    return _IsArrayType;
                if (unaliasType.IsArrayType && unaliasType.BaseType != null)
                {
                    ITypeElement unaliasBaseType = unaliasType.BaseType.Resolve(resolver) as ITypeElement;

                    if (unaliasBaseType == null)
                        return false;
                    if (varType != null)
                    {
                        ITypeElement annotatedItemType = varType.Resolve(resolver) as ITypeElement;

                        if (annotatedItemType == null)
                            return false;
                        return unaliasBaseType.Is(annotatedItemType);
                    }
                }
            }
            return _IsArrayType;
        }

        /// <summary>
        /// Adjusts the replacement to its context. A cast used as the qualifier of a member access
        /// is parenthesized, so `x.Name` becomes `((T)list[i]).Name` instead of casting `.Name`. A
        /// cast already inside a cast loses its inner cast, so `(U)x` becomes `(U)list[i]`.
        /// </summary>
        private Expression GetNewExpression(LanguageElement parent, Expression expression, string varName)
        {
            if (parent == null || expression == null || CodeRush.StrUtil.IsNullOrEmpty(varName))
                return null;
            Expression newExpression = expression;

            if (expression is TypeCastExpression && parent is QualifiedElementReference &&
                ((QualifiedElementReference)parent).Qualifier != null &&
                        ((QualifiedElementReference)parent).Qualifier.Name == varName)
                newExpression = new ParenthesizedExpression(expression);
            else if (parent is TypeCastExpression && expression is TypeCastExpression)
                newExpression = ((TypeCastExpression)expression).Target;
            return newExpression;
        }

        private void ReplaceForNode(LanguageElement node, string varName, Expression expression, FileChangeCollection changes)
        {
            if (node == null || varName == null || expression == null)
                return;
            LanguageElement parent = node.Parent;

            if (parent == null)
                return;
            Expression newExpression = GetNewExpression(parent, expression, varName);

            if (newExpression == null)
                return;
            // Records a change replacing only the reference's own range with the generated
            // expression; the surrounding text is left as it is.
            changes.Add(new FileChange(node.FileNode.FilePath, node.Range, CodeRush.Language.GenerateElement(newExpression)));
        }

        /// <summary>
        /// Walks the loop body depth-first through child and detail nodes. It matches references by
        /// name alone and does not descend into a matched reference.
        /// </summary>
        private void ReplaceForNodes(NodeList nodes, string varName, Expression expression, FileChangeCollection changes)
        {
            if (nodes == null || nodes.Count == 0 || CodeRush.StrUtil.IsNullOrEmpty(varName) || expression == null)
                return;
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = (LanguageElement)nodes[i];

                if (node is ElementReferenceExpression && node.Name == varName)
                    ReplaceForNode(node, varName, expression, changes);
                else
                {
                    ReplaceForNodes(node.Nodes, varName, expression, changes);
                    ReplaceForNodes(node.DetailNodes, varName, expression, changes);
                }
            }
        }

        private void AddVariableInitialization(ForEach activeForEach, For newFor, Variable forEachVariable, string expressionName, string iteratorVarName)
        {
            if (activeForEach == null || newFor == null || forEachVariable == null || expressionName == null || iteratorVarName == null)
                return;
            Expression varInitExpression = GetVariableInitializationExpression(activeForEach, forEachVariable, expressionName, iteratorVarName);
            ElementBuilder.AddInitializedVariable(newFor, forEachVariable.MemberType, forEachVariable.Name, varInitExpression);
        }

        private void AddVariableValueChecking(For newFor, Variable forEachVariable)
        {
            if (newFor == null || forEachVariable == null)
                return;
            string defaultValue = DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.GenerateDefaultValueForType(forEachVariable.MemberTypeReference.FullSignature);
            RelationalOperation isNotNullOccurrence = ElementBuilder.BuildRelationalOperation(forEachVariable.Name, RelationalOperator.Equality, defaultValue);
            If nextIfBlock = ElementBuilder.AddIf(newFor, isNotNullOccurrence);

            ElementBuilder.AddContinue(nextIfBlock);
        }

        /// <summary>
        /// Leaves the body text in place and only rewrites each reference to the loop variable, so
        /// comments and formatting in the body survive.
        /// </summary>
        private void AddForEachCodeToForLoop(ForEach activeForEach, Variable forEachVariable, string expressionName, string iteratorVarName, FileChangeCollection changes)
        {
            if (activeForEach == null || forEachVariable == null || CodeRush.StrUtil.IsNullOrEmpty(expressionName) || CodeRush.StrUtil.IsNullOrEmpty(iteratorVarName))
                return;
            NodeList forEachNodes = activeForEach.Nodes;
            Expression expression = GetVariableInitializationExpression(activeForEach, forEachVariable, expressionName, iteratorVarName);
            ReplaceForNodes(forEachNodes, forEachVariable.Name, expression, changes);
        }

        private void AddForEachBody(ForEach activeForEach, Variable forEachVariable, string iteratorVarName, string expressionName, FileChangeCollection changes)
        {
            if (activeForEach == null || forEachVariable == null || iteratorVarName == null)
                return;
            AddForEachCodeToForLoop(activeForEach, forEachVariable, expressionName, iteratorVarName, changes);
        }

        /// <summary>
        /// Generates only the new loop header and replaces the old foreach header with it. The body
        /// is then rewritten in place, so both changes must go into the same collection.
        /// </summary>
        private void GenerateForLoop(ForEach activeForEach, Variable forEachVariable, string iteratorVarName, string expressionName, string lengthExpression, FileChangeCollection changes)
        {
            if (activeForEach == null || forEachVariable == null || iteratorVarName == null || expressionName == null || lengthExpression == null)
                return;
            Expression endCondition = GetForLoopEndCondition(iteratorVarName, expressionName, lengthExpression);
            // The for loop is built with the chosen iterator name and end condition; its block is
            // turned off on the next line, so only the header is produced.
            For newFor = ElementBuilder.AddFor(null, iteratorVarName, endCondition);

            newFor.HasBlock = false;

            // For C-like languages the replaced text runs from the foreach keyword to the end of
            // its parentheses.
            SourcePoint newForEnd = activeForEach.ParensRange.End;

            if (CodeRush.Language.IsBasic)
            {
                // Basic loops use a To bound, so the `expr.Count - 1` value becomes the upper
                // limit.
                newFor.ToExpression = endCondition;
                SourceRange blockStart = activeForEach.BlockStart;
                int line = blockStart.Start.Line;
                // For Basic, the replaced range ends at the line length plus one on the line where
                // the block starts, so the whole For Each header line is covered.
                int length = TextDocument.GetLineLength(blockStart.Start.Line) + 1;
                newForEnd = new SourcePoint(line, length);
            }
            // Keeps only the first line of the generated code, which is the for header.
            string forLoop = CodeRush.StrUtil.SplitLines(ElementBuilder.GenerateCode())[0];
            changes.Add(new FileChange(activeForEach.FileNode.FilePath, new SourceRange(activeForEach.Range.Start, newForEnd), forLoop));
            AddForEachBody(activeForEach, forEachVariable, iteratorVarName, expressionName, changes);
        }

        /// <summary>
        /// Gathers the names and types needed for conversion and adds the header and body changes
        /// to `changes`. The length expression is computed before the body is rewritten because it
        /// sets _IsArrayType, which IsValidArrayType reads.
        /// </summary>
        private void ConvertForEachToFor(ForEach activeForEach, FileChangeCollection changes)
        {
            if (activeForEach == null)
                return;
            // MultiLink wraps the iterator name so that every place it is inserted becomes a
            // linked identifier, which the user can rename together after applying.
            string iteratorVarName = TextCommands.MultiLink(GetForLoopIteratorVarName(activeForEach));
            string lengthExpression = GetLengthExpression(activeForEach.Expression);
            string expressionName = GetExpressionName(activeForEach.Expression);
            Variable forEachVariable = GetForEachVariable(activeForEach);

            GenerateForLoop(activeForEach, forEachVariable, iteratorVarName, expressionName, lengthExpression, changes);
        }

        private void InsertForLoop(SourcePoint forEachStart, string forLoop)
        {
            if (forEachStart == SourcePoint.Empty || forLoop == null)
                return;
            CodeRush.TextExpansions.Insert(TextDocument, forEachStart, forLoop, false, true);
            CodeRush.Caret.MoveTo(forEachStart);
        }

        private void ApplyRefactoring(ForEach activeForEach)
        {
            if (activeForEach == null)
                return;
            // All edits are collected first and applied together, so offsets recorded from the
            // unchanged tree stay valid.
            FileChangeCollection changes = new FileChangeCollection();            

            ConvertForEachToFor(activeForEach, changes);

            // Convert used var to use the for variable
            SourceRange iteratorVarRange = GetIteratorVarRange(activeForEach);

            // Deletes the separate declaration of a reused loop variable when it is used only
            // inside the loop.
            if (!iteratorVarRange.IsEmpty)
                changes.Add(new FileChange(activeForEach.FileNode.FilePath, iteratorVarRange, string.Empty));
            // Groups all edits into one compound action named after the refactoring, so a single
            // undo reverts them.
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpForEach.DisplayName, true);
            IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                CodeRush.File.ApplyChanges(changes, false, true);
            }
            finally
            {
                if (group != null)
                    group.Close();
                // After the edits, selects the first linked identifier found in the loop's range,
                // which puts the user on the new iterator name. This runs in finally, so it
                // happens even if applying throws.
                ILinkedIdentifier[] identifiers = CodeRush.LinkedIdentifiers.Find(_TextDocument, activeForEach.Range);

                if (identifiers != null && identifiers.Length > 0)
                    CodeRush.Selection.SelectRange(identifiers[0].Range);
                if (compoundAction != null)
                    compoundAction.Close();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Lazily caches the active document. The Apply handler sets the field directly to the
        /// document supplied by the event, and ApplyRefactoring reads the field.
        /// </summary>
        public TextDocument TextDocument
        {
            get
            {
                if (_TextDocument == null)
                    _TextDocument = CodeRush.Documents.ActiveTextDocument;
                return _TextDocument;
            }
        }

        /// <summary>
        /// Lazily caches the active language's element builder until the next availability check
        /// clears it.
        /// </summary>
        ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = DevExpress.CodeRush.Core.CodeRush.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }
        #endregion

        #region Event handlers
        private void rpForEach_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            // Invoked when CodeRush/ZenmeRix checks whether the refactoring is available.
            InitializeFields();
            // Resetting first keeps flags such as _IsGeneric from a previous loop out of this
            // loop's evaluation.
            ea.Availability = GetAvailability(ea);
        }

        private void rpForEach_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            // Invoked when CodeRush/ZenmeRix applies the refactoring.
            _TextDocument = ea.TextDocument;
            ApplyRefactoring(ea.Element as ForEach);
        }

        /// <summary>
        /// Builds the same changes that Apply would produce, but from the cloned loop, and hands
        /// them to the preview instead of applying them.
        /// </summary>
        private void CreateCodePreviewWindows(PrepareContentPreviewEventArgs ea)
        {
            if (_ActiveForEach == null || _ActiveForEach.Expression == null)
                return;
            FileChangeCollection newChanges = new FileChangeCollection();

            ConvertForEachToFor(_ActiveForEach, newChanges);
            ea.AddPreviewForChanges(newChanges);
        }

        private void rpForEach_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            _ActiveForEach = ea.Element as ForEach;
            // Works on a clone so that building the preview does not touch the live syntax tree.
            _ActiveForEach = _ActiveForEach.Clone() as ForEach;

            // Gives the clone the original's enclosing method, property or event as parent.
            // Iterator naming and the Basic line lookups walk up from the loop.
            _ActiveForEach.SetParent(ea.Element.GetParentMethodOrPropertyOrEvent());
            CreateCodePreviewWindows(ea);
            SourcePoint expEnd = _ActiveForEach.Expression.Range.End;
            // Strikes through from the foreach keyword to one character past the end of the
            // collection expression, marking the header that will be replaced.
            ea.AddStrikethrough(new SourceRange(_ActiveForEach.Range.Start, new SourcePoint(expEnd.Line, expEnd.Offset + 1)));
        }

        private void rpForEach_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            // Drops the cloned loop so CreateCodePreviewWindows does nothing until the next
            // preview.
            _ActiveForEach = null;
        }
        #endregion
    }
}
