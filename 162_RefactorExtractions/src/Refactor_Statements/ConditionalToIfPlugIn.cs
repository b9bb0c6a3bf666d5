namespace Refactor_Statements
{
    #region Using

    using System;


    using System.Drawing;


    using System.ComponentModel;

    using DevExpress.CodeRush.Core;

    using DevExpress.Refactor.Core;

    using DevExpress.CodeRush.Common;

    using static DevExpress.Refactor.Core.UI;

    using DevExpress.CodeRush.PlugInCore;

    using DevExpress.CodeRush.StructuralParser;
    
    #endregion

    /// <summary>
    /// Defines a plugin that converts ternaty expression to if statement
    /// </summary>
    public partial class ConditionalToIfPlugIn : StandardPlugIn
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
        #region Constructors and destructors

        /// <summary>
        /// Creates a new instance of the expand ternary expression plugin 
        /// </summary>
        public ConditionalToIfPlugIn()
        {
            InitializeComponent();
            // The localized texts replace the placeholder strings set up in InitializeComponent,
            // so this call has to come after it.
            LoadUserInterfaceText();
        }
        #endregion

        #region Private Fields
        private const string STR_Object = "object";
        private const string STR_DefauldVariableName = "condition";

        private System.ComponentModel.IContainer components = null;
        private SourceTreeResolver _Resolver = null;
        private string _NewVariableName;
        private DevExpress.Refactor.Core.RefactoringProvider rpConditionalToIf;
        #endregion

        #region Helpers

        private void LoadUserInterfaceText()
        {
            rpConditionalToIf.Description = ExpandTernaryExpression.Description;
            rpConditionalToIf.DisplayName = ExpandTernaryExpression.Name;
            rpConditionalToIf.ActionHintText = ExpandTernaryExpression.ActionHintText;
        }
        /// <summary>
        /// Initializes a new instance of the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalToIfPlugIn));
            this.rpConditionalToIf = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConditionalToIf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConditionalToIfStatement
            // 
            this.rpConditionalToIf.ActionHintText = "$Expand Ternary";
            this.rpConditionalToIf.AutoActivate = true;
            this.rpConditionalToIf.AutoUndo = true;
            this.rpConditionalToIf.CodeIssueMessage = null;
            this.rpConditionalToIf.Description = "$Expands active ternary expression to the if statement.";
            this.rpConditionalToIf.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpConditionalToIf.Image")));
            this.rpConditionalToIf.NeedsSelection = false;
            this.rpConditionalToIf.ProviderName = "Expand Ternary Expression";
            this.rpConditionalToIf.Register = true;
            this.rpConditionalToIf.RequiresSubMenuChoice = false;
            this.rpConditionalToIf.SupportsAsyncMode = false;
            this.rpConditionalToIf.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConditionalToIfStatement_CheckAvailability);
            this.rpConditionalToIf.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConditionalToIf_LanguageSupported);
            this.rpConditionalToIf.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConditionalToIfStatement_Apply);
            this.rpConditionalToIf.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConditionalToIfStatement_PreparePreview);
            // 
            // ConditionalToIfPlugIn
            // 
            ((System.ComponentModel.ISupportInitialize)(this.rpConditionalToIf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Checks if the is at the right place to be executed
        /// </summary>
        /// <param name="iifMethodCall">the iif method call</param>
        /// <param name="selection">the active selection</param>
        /// <param name="caretPos">the caret position</param>
        /// <returns>true if the refactoring is able to be executed, false otherwise</returns>
        private bool IsValidIIfSelection(LanguageElement iifMethodCall, TextViewSelection selection, SourcePoint caretPos)
        {

            if (iifMethodCall == null || selection == null)
            {
                return false;
            }

            if (selection.Exists)
            {
                // With a selection, only an exact match of the whole IIf call is accepted; without
                // one, the caret has to be on the method name.
                return (iifMethodCall.Range == selection.LogicalRange);
            }
            else if (iifMethodCall.NameRange.Contains(caretPos))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Checks if the is at the right place to be executed
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <param name="selection">the active selection</param>
        /// <param name="caretPos">the caret position</param>
        /// <returns>true if the refactoring is able to be executed, false otherwise</returns>
        private bool IsValidSelection(ConditionalExpression conditional, TextViewSelection selection, SourcePoint caretPos)
        {
       
            if (conditional == null || selection == null || caretPos == SourcePoint.Empty)
            {
                return false;
            }
            SourceRange conditionalRange = conditional.Range;
        
            if (selection.Exists)
            {
                SourceRange logicalRange = selection.LogicalRange;
                if (logicalRange == conditionalRange)
                {
                    return true;
                }
                // A selection that covers only the parentheses around the conditional still
                // counts, at any depth of nesting.
                for (LanguageElement parenExp = conditional.Parent; (parenExp is ParenthesizedExpression); parenExp = parenExp.Parent)
                {
                    if (parenExp.Range == logicalRange)
                    {
                        return true;
                    }
                }
            }
            
            else if (GetAvailableRange(conditional).Contains(caretPos))
            {
                return true;
            }
         
            return false;
        }
        
        /// <summary>
        /// Gets the available range of a conditional expression
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>the available range of the conditional expression</returns>
        private SourceRange GetAvailableRange(ConditionalExpression conditional)
        {
            if (conditional == null)
            {
                return SourceRange.Empty;
            }

            Expression condition = conditional.Condition;
           
            if (condition == null)
            {
                return SourceRange.Empty;
            }
            SourcePoint conditionEnd = condition.Range.End;
          
            // For assignments, returns and declarations, the caret is accepted from the start of
            // the statement through the end of the condition, not only inside the ternary.
            if(conditional.GetParent(LanguageElementType.Assignment) is Assignment)
            {
                return new SourceRange((conditional.GetParent(LanguageElementType.Assignment) as Assignment).LeftSide.Range.Start,
                 conditionEnd);
            }
            if(conditional.GetParent(LanguageElementType.Return) is Return)
            {
                return new SourceRange((conditional.GetParent(LanguageElementType.Return) as Return).Range.Start,
                 conditionEnd);
            }
            if (conditional.GetParent(LanguageElementType.Variable) is InitializedVariable)
            {
                return new SourceRange((conditional.GetParent(LanguageElementType.Variable) as InitializedVariable).NameRange.Start,
                 conditionEnd);
            }
            return conditional.Range;
        }

        /// <summary>
        /// Finds an ConditionalExpression instance in the given instances
        /// </summary>
        /// <param name="nodes">the node list </param>
        /// <returns>an conditional expression if it exists in nodes, null otherwise</returns>
        private ConditionalExpression GetConditionalExpressionFromNodes(NodeList nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return null;
            }

            // Depth-first search that returns the first conditional found; regular nodes are
            // searched before detail nodes.
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = nodes[i] as LanguageElement;
                if (node == null)
                {
                    continue;
                }
                if (node is ConditionalExpression)
                {
                    return node as ConditionalExpression;
                }
                ConditionalExpression conditional = GetConditionalExpressionFromNodes(node);
                if (conditional != null)
                {
                    return conditional;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds an ConditionalExpression instance in the given instances
        /// </summary>
        /// <param name="element">the active language element </param>
        /// <returns>an conditional expression if it exists in nodes, null otherwise</returns>
        private ConditionalExpression GetConditionalExpressionFromNodes(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }

            ConditionalExpression conditional = GetConditionalExpressionFromNodes(element.Nodes);
            if (conditional != null)
            {
                return conditional;
            }

            return GetConditionalExpressionFromNodes(element.DetailNodes);
        }

        /// <summary>
        /// Gets an ConditionalExpression instance for the caret location
        /// </summary>
        /// <param name="element">the active language element </param>
        /// <returns>the active conditional expression</returns>
        private ConditionalExpression GetConditionalExpression(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }

            if (element is ConditionalExpression)
            {
                return (element as ConditionalExpression);
            }
            ConditionalExpression conditional = element.GetParent(LanguageElementType.ConditionalExpression) as ConditionalExpression;

            if (conditional != null)
            {
                return conditional;
            }
            LanguageElement parent = element.Parent;
            // When the caret is on a child of an assignment, call, variable or return, the search
            // widens to that parent so a ternary in a sibling subtree is still found.
            LanguageElement el = (parent is Assignment || parent is MethodCall || parent is Variable || parent is Return) ? parent : element;
            return GetConditionalExpressionFromNodes(el);
        }


        /// <summary>
        /// Gets an MethodCallExpression instance for the caret location
        /// </summary>
        /// <param name="element">the active language element</param>
        /// <returns>the active MethodCallExpression instance</returns>
        private MethodCallExpression GetMethodCallExpression(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }

            if (element is MethodCallExpression)
            {
                return (element as MethodCallExpression);
            }

            if (element is MethodReferenceExpression)
            {
                return (element.Parent as MethodCallExpression);
            }

            return null;
        }
        
        /// <summary>
        /// Checks if the methodCall parameter instanceof IIf method call
        /// </summary>
        /// <param name="element">the active language element</param>
        /// <param name="selection">the selection</param>
        /// <param name="caretPos">the caret position</param>
        /// <returns>true if the method call is IIf()</returns>
        private bool AvailableOnIIfMethodCall(LanguageElement element, TextViewSelection selection, SourcePoint caretPos)
        {
            if (element == null || selection == null)
            {
                return false;
            }
            MethodCallExpression methodCall = GetMethodCallExpression(element);
            if (methodCall == null)
            {
                return false;
            }
            IMemberElement memberElement = methodCall.GetDeclaration() as IMemberElement;
            if (memberElement == null)
            {
                return false;
            }

            // Matching is on the full name and ignores case, as fits the case-insensitive language
            // VB is.
            if (string.Compare(memberElement.FullName, "Microsoft.VisualBasic.Interaction.IIf", StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }
            
            return IsValidIIfSelection(methodCall, selection, caretPos);
        }

      
        /// <summary>
        /// Verifies if the conditional belongs to an razor expression
        /// </summary>
        /// <param name="conditional">A conditional expression</param>
        /// <returns>true if the conditional expression belongs to an output expression, false otherwise</returns>
        private bool IsPartOfRazorOutputExpression(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return false;
            }
            
            LanguageElement parent = conditional.Parent;
            while (parent != null)
            {
                // Reaching a statement first means the conditional sits inside ordinary code
                // rather than directly in an embedded output block.
                if (parent is Statement)
                {
                    return false;
                }
                else if (parent is AspCodeEmbedding)
                {
                    return true;
                }
                parent = parent.Parent;
            }

            return false;
        }
        /// <summary>
        /// Adds an variable to the element builder
        /// </summary>
        /// <param name="elementBuilder">the element builder which will be populated</param>
        /// <param name="memberType">the variable type</param>
        /// <param name="name">the name of the variable</param>
        /// <param name="defaultValue">the value of a variable if it exists</param>
        private void AddVariableToConditional(ElementBuilder elementBuilder, string memberType, string name, string defaultValue)
        {
            if (elementBuilder == null || name == null)
            {
                return;
            }

            // An empty type gives an implicit declaration, for example var in C#; a non-empty
            // default value gives an initialized declaration.
            if (DevExpress.CodeRush.Core.CodeRush.StrUtil.IsNullOrEmpty(memberType))
            {
                elementBuilder.AddImplicitVariable(null, name, defaultValue);
                return;
            }

            if (string.IsNullOrEmpty(defaultValue))
            {
                elementBuilder.AddVariable(null, memberType, name);
                return;
            }
            elementBuilder.AddInitializedVariable(null, memberType, name, defaultValue);        
        }

        /// <summary>
        /// Adds an if statement
        /// </summary>
        /// <param name="elementBuilder">the element builder</param>
        /// <param name="conditional">the conditional expression which will be used for building the if condition</param>
        /// <param name="expression">the expression to which the conditional expression will be assigned</param>
        /// <param name="operatorType">the asignment operator type</param>
        private void AddIfStatement( ElementBuilder elementBuilder, LanguageElement conditional, Expression expression, AssignmentOperatorType operatorType)
        {
            Expression condition = GetConditionExpression(conditional);
         
            If o = elementBuilder.AddIf(null,condition);
            o.AddNode(elementBuilder.BuildAssignment(expression, GetTrueExpression(conditional), operatorType));
        }

        /// <summary>
        /// Adds an else statement
        /// </summary>
        /// <param name="elementBuilder">the element builder</param>
        /// <param name="conditional">the conditional expression which will be used for building the if condition</param>
        /// <param name="expression">the expression to which the conditional expression will be assigned</param>
        /// <param name="operatorType">the asignment operator type</param>
        private void AddElseStatement(ElementBuilder elementBuilder, LanguageElement conditional, Expression expression, AssignmentOperatorType operatorType)
        {
            Else o = elementBuilder.AddElse(null);
            o.AddNode(elementBuilder.BuildAssignment(expression, GetFalseExpression(conditional), operatorType));
        }

        /// <summary>
        /// Creates an if statement
        /// </summary>
        /// <param name="elementBuilder">the element builder</param>
        /// <param name="conditional">the conditional expression</param>
        /// <param name="expression">the expression to which the conditional expression will be assigned</param>
        /// <param name="operatorType">the asignment operator type</param>
        private void  CreateIfStatement(ElementBuilder elementBuilder, LanguageElement conditional, Expression expression, AssignmentOperatorType operatorType)
        {
            AddIfStatement(elementBuilder, conditional, expression, operatorType);
            AddElseStatement(elementBuilder, conditional, expression, operatorType);
        }

        #endregion

        #region Formatters
       /// <summary>
       /// Converts a conditional expression to if statement
       /// </summary>
       /// <param name="conditional">the active conditional expression</param>
       /// <param name="parent">the parent of the conditional expression</param>
       /// <returns>converts the active conditional expression to an if statement</returns>
        private string ConditionalToIfStatement(LanguageElement conditional, LanguageElement parent)
        {
            if (conditional == null || parent == null)
            {
                return string.Empty;
            }

            if (parent is Assignment)
            {
                return GetIfStatementFromAssignment(conditional, (parent as Assignment));
            }
            else if (parent is InitializedVariable && !parent.IsDetailNode)
            {
                return GetIfStatementFromVariable(conditional, (parent as InitializedVariable));
            }
            else if (parent is Return)
            {
                return GetIfStatementFromReturn(conditional, (parent as Return));
            }
            else if (parent is MethodCall)
            {
                return GetIfStatementFromMethodCall(conditional, (parent as MethodCall));
            }
            else
            {
                return GetIfStatementFromOthers(conditional);
            }
        }

        #endregion

        /// <summary>
        /// Gets a deletion range for the specified conditional expression
        /// It covers the cases where the conditional is enclosed beween parentheses
        /// </summary>
        /// <param name="conditional">the conditional expression </param>
        /// <returns>the deletion range for the conditional expression</returns>
        private SourceRange GetConditionalDeletionRange(LanguageElement conditional)
        {
            SourceRange rangeToDelete = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
            
            if (conditional == null)
            {
                return rangeToDelete;
            }
            rangeToDelete = conditional.Range;
            for (LanguageElement parent = conditional.Parent; (parent is ParenthesizedExpression); parent = parent.Parent)
            {
                rangeToDelete = parent.Range;
            }
            return rangeToDelete;
        }

        /// <summary>
        /// Gets an abstract conditional expression
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>an expression type instance</returns>
        private Expression GetExpression(LanguageElement conditional)
        {
            Expression expression = null;
            if (conditional is ConditionalExpression)
            {
                ConditionalExpression conditionalExp = conditional as ConditionalExpression;
                // With exactly two detail nodes the conditional appears to be the two-operand
                // form, so the if condition becomes "Condition IsNot null" built on a clone,
                // leaving the live tree untouched.
                if (conditionalExp.DetailNodeCount == 2)
                {
                    expression = new IsNot(conditionalExp.Condition.Clone() as Expression, DevExpress.CodeRush.Core.CodeRush.Language.GetNullReferenceExpression());
                    
                }
                else
                {
                    expression = conditionalExp.Condition;
                }
            }
            else if (conditional is MethodCallExpression)
            {
                // For an IIf call, detail nodes 0, 1 and 2 hold the condition, true part and false
                // part; GetTrueExpression and GetFalseExpression read indexes 1 and 2 under the
                // same layout.
                expression = conditional.DetailNodes[0] as Expression;
            }
            return expression;
        }

        /// <summary>
        /// Gets the true expression of the conditional expression
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>the true expression</returns>
        private Expression GetTrueExpression(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return null;
            }
            if (conditional is ConditionalExpression)
            {
                Expression trueExpression = (conditional as ConditionalExpression).TrueExpression;
                if (trueExpression == null)
                {
                    // Paired with the two-operand case: when no true branch exists, the tested
                    // value itself becomes the assigned value.
                    trueExpression = (conditional as ConditionalExpression).Condition;
                }
                return trueExpression;
            }
            if (conditional is MethodCallExpression)
            {
                return (conditional).DetailNodes[1] as Expression;
            }
            return null;
            
        }

        /// <summary>
        /// Gets the false expression of the conditional expression
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>the false expression</returns>
        private Expression GetFalseExpression(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return null;
            }
            if (conditional is ConditionalExpression)
            {
                return (conditional as ConditionalExpression).FalseExpression;
            }
          
            if (conditional is MethodCallExpression)
            {
                return (conditional).DetailNodes[2] as Expression;
            }

            return null;
            
        }
        /// <summary>
        /// Gets the condition expression 
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>an expression by breaking the parentheses is possible</returns>
        private Expression GetConditionExpression(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return null;
            }

            Expression expression = GetExpression(conditional);
            
            // All nested parentheses are removed from the condition, for example ((a > b)) becomes
            // a > b, because the if statement supplies its own.
            if (expression is ParenthesizedExpression)
            {
                while (expression is ParenthesizedExpression)
                {
                    expression = (expression as ParenthesizedExpression).Expression;
                }
            }

            return  expression.Clone() as Expression;
           
        }

        /// <summary>
        /// Gets a name for a variable that will be used to replace the conditional expression
        /// </summary>
        /// <param name="conditional">the active conditonal expression</param>
        /// <returns>a name for the variable</returns>
        private string GetVariableName(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return string.Empty;
            }
            string variableName = STR_DefauldVariableName;
            // The base name goes through the language's local-name format and is then made unique
            // within the enclosing member, so it cannot clash with an existing local.
            variableName = DevExpress.CodeRush.Core.CodeRush.Strings.Get("FormatLocalName", variableName);
            variableName = NameCollision.GetUniqueNameInsideScope(conditional.GetParentMethodOrPropertyOrEvent() as IElement, variableName);
            // Wrapped as a linked field, so that renaming one occurrence renames all of them.
            return DevExpress.ZenmeRix.Constants.TextCommands.Link(variableName);
        
        }
        /// <summary>
        /// Gets the variable type
        /// </summary>
        /// <param name="trueExpression">the true expression</param>
        /// <param name="falseExpression">the false expression</param>
        /// <returns>a string representing the variable type</returns>
        private string GetVariableType(Expression trueExpression, Expression falseExpression)
        {
            if (trueExpression == null || falseExpression == null)
            {
                return STR_Object;
            }

            IElement element = null;
            // The type comes from the true branch when it resolves and otherwise from the false
            // branch; when neither resolves, the type falls back to object.
            element = trueExpression.Resolve(Resolver) as IElement;
           
            if (element == null)
            {
                element = falseExpression.Resolve(Resolver) as IElement;
            }
      
            if (element == null)
            {
                return STR_Object;
            }

            return DevExpress.CodeRush.Core.CodeRush.Language.GetSimpleTypeName(element.FullName);
            
        }

       
        private string GetMethodCallName(MethodCall parent)
        {
            string methodName = string.Empty;
            if (parent == null)
            {
                return methodName;
            }

            methodName = parent.Name;

            ReferenceExpressionBase temp = parent.Qualifier as ReferenceExpressionBase;
            
            while (temp != null)
            {
                // Method-reference qualifiers are skipped and only the names of types and objects
                // are prefixed, joined with the language's access operator.
                if (!(temp is IMethodReferenceExpression))
                {
                    methodName = temp.Name + DevExpress.CodeRush.Core.CodeRush.Language.TypeAccessOperator + methodName;
                }

                temp = temp.Qualifier as ReferenceExpressionBase;
            }

            return methodName;
            
        }
       
        /// <summary>
        /// Generates the if statement from an assignment expression
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <param name="assignment">the active assignment expression</param>
        /// <returns>a string representing an if statement</returns>
        private string GetIfStatementFromAssignment(LanguageElement conditional, Assignment assignment)
        {
            if (conditional == null || assignment == null)
            {
                return string.Empty;
            }
            ElementBuilder eb = ElementBuilder;
            CreateIfStatement(eb, conditional, assignment.LeftSide, assignment.AssignmentOperator);
          
            return DevExpress.ZenmeRix.Constants.TextCommands.Caret + eb.GenerateCode();
        }
      
        /// <summary>
        /// Generates the if statement from an initialized variable
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <param name="variable">the active initialized variable</param>
        /// <returns>a string representing an if statement</returns>
        private string GetIfStatementFromVariable(LanguageElement conditional, InitializedVariable variable)
        {
            if (conditional == null || variable == null)
            {
                return string.Empty;
            }
            ElementBuilder eb = ElementBuilder;
            ITypeElement variableType = ParserServices.SourceTreeResolver.ResolveElementType(variable) as ITypeElement;
            // The declaration is emitted without an initializer, since both branches assign the
            // variable afterwards.
            string defaultValue = string.Empty;
            AddVariableToConditional(eb, GetMemberType(variable, variableType), variable.Name, defaultValue);

            // A caret marker goes between the declaration and the if, fixing where the caret ends
            // up after insertion.
            eb.AddNode(null, new SnippetCodeElement(DevExpress.ZenmeRix.Constants.TextCommands.Caret));
            CreateIfStatement(eb, conditional, new ElementReferenceExpression(variable.Name), AssignmentOperatorType.Equals);
          
            return eb.GenerateCode();
        }

        /// <summary>
        /// Gets the variable type
        /// </summary>
        /// <param name="variable">the active initialized variable</param>
        /// <param name="variableType">the active type element</param>
        /// <returns>a string representing the variable type</returns>
        private string GetMemberType(InitializedVariable variable, ITypeElement variableType)
        {
            // An explicitly written type is kept as is, and VB always keeps the declared form; an
            // implicit C# declaration gets its resolved type written out in simplified form.
            if (!string.IsNullOrEmpty(variable.MemberType) || DevExpress.CodeRush.Core.CodeRush.Language.IsBasic)
            {
                return variable.MemberType;
            }
         
            TypeReferenceExpression typeRef = SourceModelUtils.CreateTypeReference(variableType) as TypeReferenceExpression;
            // Parenting the type reference to the variable is what allows simplification to take
            // the surrounding usings and scope into account.
            typeRef.SetParent(variable);

            LanguageElement convert = SourceModelUtils.SimplifyTypeReference(variable.FileNode, typeRef);
            string text = DevExpress.CodeRush.Core.CodeRush.Language.GenerateElement(convert);
            
            return DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(text);
        }
        /// <summary>
        /// Generates an if statements from any kind of statements
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>an if statement</returns>
        private string GetIfStatementFromOthers(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return string.Empty;
            }
            
            ElementBuilder eb = ElementBuilder;
            string variableType = GetVariableType(GetTrueExpression(conditional), GetFalseExpression(conditional));
            string variableName = GetVariableName(conditional);
            // Caret and block-anchor markers around the name select it after insertion;
            // ReplaceOtherConditions reads this field, so it must be set before that method runs.
            _NewVariableName = DevExpress.ZenmeRix.Constants.TextCommands.Caret  + variableName + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;
            AddVariableToConditional(eb, variableType, variableName, string.Empty);
            CreateIfStatement(eb, conditional, new ElementReferenceExpression(variableName), AssignmentOperatorType.Equals);
            return eb.GenerateCode();
            
        }

        /// <summary>
        /// Generates the if statement from an return statement
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <param name="returnStatement">the active return statement</param>
        /// <returns>a string representing an if statement</returns>
        private string GetIfStatementFromReturn(LanguageElement conditional, Return returnStatement)
        {
            if (conditional == null || returnStatement == null)
            {
                return string.Empty;
            }

            ElementBuilder eb = ElementBuilder;

            Expression expression = GetExpression(conditional);
            
            If ifStatement = eb.AddIf(null, expression);
            ifStatement.AddNode(eb.BuildReturn(GetTrueExpression(conditional)));
            Else elseStatement = eb.AddElse(null);
            elseStatement.AddNode(eb.BuildReturn(GetFalseExpression(conditional)));
       
            return DevExpress.ZenmeRix.Constants.TextCommands.Caret + eb.GenerateCode();

        }

        /// <summary>
        /// Checks if two language elements are equals
        /// </summary>
        /// <param name="el1">language element</param>
        /// <param name="el2">language element</param>
        /// <returns>true if the language elements are equals, false otherwise</returns>
        private bool ElementsAreEquals(LanguageElement el1, LanguageElement el2)
        {
            if (el1 == null || el2 == null)
            {
                return false;
            }
            if (el1 == el2)
            {
                return true;
            }

            // Comparison is structural: element type, name and child counts must match, and then
            // every regular child and detail child is compared recursively.
            if (el1.ElementType != el2.ElementType ||
                el1.Name != el2.Name ||
                el1.NodeCount != el2.NodeCount ||
                el1.DetailNodeCount != el2.DetailNodeCount)
            {
                return false;
            }

            for (int i = 0; i < el1.NodeCount; i++)
            {
                if (!ElementsAreEquals(el1.Nodes[i] as LanguageElement, el2.Nodes[i] as LanguageElement))
                {
                    return false;
                }
            }
            for (int i = 0; i < el1.DetailNodeCount; i++)
            {
                if (!ElementsAreEquals(el1.DetailNodes[i] as LanguageElement, el2.DetailNodes[i] as LanguageElement))
                {
                    return false;
                }
            }

            return true;
        }
       
        /// <summary>
        /// Generates the if statement from an method call 
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <param name="parent">the active method call</param>
        /// <returns>a string representing an if statement</returns>
        private string GetIfStatementFromMethodCall(LanguageElement conditional, MethodCall parent)
        {
            if (conditional == null || parent == null)
            {
                return string.Empty;
            }

            string methodName = GetMethodCallName(parent);

            ElementBuilder eb = ElementBuilder;

            Expression exp = GetExpression(conditional);
    
            // GetExpression is called again instead of reusing exp, so the If holds its own node
            // while exp stays free for the comparisons in the loop below.
            If ifStatement = eb.AddIf(null, GetExpression(conditional));

            // Each branch gets its own clone with the arguments removed, keeping the call target
            // and qualifier while the loop rebuilds the argument list.
            MethodCall ifMethodCall = parent.Clone() as MethodCall;
            ifMethodCall.Arguments.Clear();

            Else elseStatement = eb.AddElse(null);
            MethodCall elseMethodCall = parent.Clone() as MethodCall;
            elseMethodCall.Arguments.Clear();

            for (int i = 0; i < parent.ArgumentsCount; i++)
            {
                Expression argument = parent.Arguments[i];
                Expression argExp = GetExpression(argument);
                // An argument is split only if its own condition matches the governing one
                // structurally; every other argument is cloned unchanged into both calls.
                bool isEquals = (argExp !=null && ElementsAreEquals(exp, argExp));
                // Example: for Foo(a, c ? x : y) this yields Foo(a, x) in the if branch and Foo(a,
                // y) in the else branch.
                ifMethodCall.Arguments.Add(isEquals ? GetTrueExpression(argument) : argument.Clone() as Expression);
                elseMethodCall.Arguments.Add(isEquals ? GetFalseExpression(argument) : argument.Clone() as Expression);
            }
            
            ifStatement.AddNode(ifMethodCall);
            elseStatement.AddNode(elseMethodCall);
            
            return DevExpress.ZenmeRix.Constants.TextCommands.Caret + eb.GenerateCode();

        }


        /// <summary>
        /// Gets the parent statement for the specified conditional expression
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>the parent statement</returns>
        private LanguageElement GetParentStatement(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return null;
            }
            LanguageElement parent = conditional.GetParentStatementOrVariable();

            // Climbs until it reaches a node that sits directly in a block and is not a detail
            // node, so that later insertion above it lands between statements.
            while(parent.IsDetailNode ||  !(parent.Parent is IHasBlock))
            {
                parent = parent.Parent;
            }

            return parent;
        }

        /// <summary>
        /// Replaces the original conditional expression
        /// </summary>
        /// <param name="document">the active document</param>
        /// <param name="ifStatement">the if statement generated from the conditional expression</param>
        /// <param name="parent">the conditional expression parent</param>
        private void ReplaceStatement(TextDocument document, string ifStatement, LanguageElement parent)
        {
            if (document == null || ifStatement == null || parent == null)
            {
                return;
            }
            // The range is cloned before deletion, so its start point still holds the insertion
            // position after the text has changed.
            SourceRange parentRange = parent.Range.Clone();
            document.DeleteText(parentRange);
      
            string ifStatementWithoutLastLineTerminator = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(ifStatement);
            DevExpress.CodeRush.Core.CodeRush.TextExpansions.Insert(document, parentRange.Start, ifStatementWithoutLastLineTerminator, false, true);

        }

        /// <summary>
        /// replaces other conditions
        /// </summary>
        /// <param name="document">the active document</param>
        /// <param name="conditional">the active conditional expression</param>
        /// <param name="ifStatement">the if statement generated from the conditional expression</param>
        private void ReplaceOtherConditions(TextDocument document, LanguageElement conditional, string ifStatement)
        {
            if (document == null || conditional == null || ifStatement  == null)
            {
                return;
            }
            LanguageElement parent = GetParentStatement(conditional);
            SourceRange rangeToDelete = GetConditionalDeletionRange(conditional);
            // The deletion includes any wrapping parentheses, so no empty "()" is left around the
            // inserted variable name.
            document.DeleteText(rangeToDelete);

            // Two insertion points are used: the new variable name replaces the deleted
            // conditional, and the if/else goes above the enclosing statement.
            SourcePoint[] sp = { rangeToDelete.Start, parent.Range.Top };
            
            if (!(DevExpress.CodeRush.Core.CodeRush.StrUtil.EndsWithLineTerminator(ifStatement)))
            {
                // The expansion placed above the statement must end in a line break, or the
                // statement would be joined onto the generated else's last line.
                ifStatement += "\r\n";
            }
            // The order of these expansions must match the order of the points in sp.
            string[] expansions = { _NewVariableName, ifStatement};
            DevExpress.CodeRush.Core.CodeRush.TextExpansions.Insert(document, sp, expansions, false, true);
        }

        /// <summary>
        /// Replaces the conditional expression with an if statement
        /// </summary>
        /// <param name="document">the active document</param>
        /// <param name="conditional">the active conditional expression</param>
        /// <param name="ifStatement">the if statement generated from the conditional expression</param>
        /// <param name="parent">the conditional expression parent</param>
        private void ReplaceConditional(DevExpress.CodeRush.Core.TextDocument document, LanguageElement conditional, string ifStatement, LanguageElement parent)
        {
            if (document == null || conditional == null || ifStatement == null || parent == null)
            {
                return;
            }

            // This test has to agree with the dispatch in ConditionalToIfStatement: these parent
            // kinds produce a full statement that replaces the parent, while all others produce a
            // variable plus an if/else inserted above.
            if((parent is Assignment) || (parent is InitializedVariable && !parent.IsDetailNode) || (parent is Return) || (parent is MethodCall))
            {
                ReplaceStatement(document, ifStatement, parent);
                return;
            }
            ReplaceOtherConditions(document, conditional, ifStatement);
        }

        /// <summary>
        /// Verifies if an initialized variable has next or prev variables
        /// </summary>
        /// <param name="variable">the active initialized variable</param>
        /// <returns>true if the variable is the the last or first variable declared in that scope, false otherwise</returns>
        private bool HasNextOrPrevVariable(InitializedVariable variable)
        {
            if (variable == null)
            {
                return false;
            }
            return variable.NextVariable != null || variable.PreviousVariable != null;
        }


        /// <summary>
        /// Gets the conditional expression parent
        /// </summary>
        /// <param name="conditional">the active conditional expression</param>
        /// <returns>the parent of the conditional expression</returns>
        private LanguageElement GetConditionalParent(LanguageElement conditional)
        {
            if (conditional == null)
            {
                return null;
            }
            LanguageElement parent = conditional.Parent;
            while (parent is ParenthesizedExpression)
            {
                parent = parent.Parent;
            }
            return parent;
        }
        
        /// <summary>
        /// Applies the refactoring
        /// </summary>
        /// <param name="document">the active document</param>
        /// <param name="conditional">the active conditional expression</param>
        private void ApplyRefactoring(DevExpress.CodeRush.Core.TextDocument document, LanguageElement conditional)
        {
            if (document == null || conditional == null)
            {
                return;
            }
            
            LanguageElement conditionalParent = GetConditionalParent(conditional);
            
            string ifStatement = ConditionalToIfStatement(conditional, conditionalParent);

            ReplaceConditional(document, conditional, ifStatement, conditionalParent);

        }

       

        private void InitializeFields()
        {
            _Resolver = null;

            _NewVariableName = string.Empty;
        }

        #region ZenmeRix / Refactor! Event Handlers
        private void rpConditionalToIfStatement_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // The cached resolver and pending variable name are reset on every availability check,
            // so nothing left over from an earlier invocation is reused.
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }
  
        private void rpConditionalToIfStatement_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            LanguageElement conditional = GetConditionalExpression(ea.Element);
            if (conditional == null)
            {
                conditional = GetMethodCallExpression(ea.Element) as LanguageElement;
            }
            if (conditional == null)
            {
                return;
            }

            ApplyRefactoring(ea.TextDocument, conditional);

        }
        private void rpConditionalToIfStatement_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            ConditionalExpression conditional = GetConditionalExpression(ea.Element);

            if (conditional == null)
            {
                return;
            }

           
            if (conditional == null)
            {
                return;
            }
            // The preview highlights the condition, the true part and the false part separately;
            // it is reached only for a ternary, never for an IIf call.
            ea.AddBrushStrokeHighlighter(conditional.Condition.Range);
            if (conditional.TrueExpression != null)
            {
                ea.AddBrushStrokeHighlighter(conditional.TrueExpression.Range);
            }
            ea.AddBrushStrokeHighlighter(conditional.FalseExpression.Range);
        }

        #endregion

        #region Source Tree Resolver
        private SourceTreeResolver Resolver
        {
            get
            {
                // Created lazily once per availability check, because InitializeFields sets it
                // back to null.
                if (_Resolver == null)
                {
                    _Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
                }

                return _Resolver;
            }
        }

        private ElementBuilder ElementBuilder
        {
            get
            {
                // A builder is obtained for the active language on every access, so each
                // generation method starts with a fresh builder.
                return DevExpress.CodeRush.Core.CodeRush.Language.GetActiveElementBuilder();
            }
        }
        #endregion

        #region  LanguageSupported Event Handler
        private void rpConditionalToIf_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Availability is decided by the product manager for this provider name and language.
            ea.Handled = ProductManager.IsLanguageSupported(rpConditionalToIf.ProviderName, ea.LanguageID);
        }
        #endregion
    }
       
}
