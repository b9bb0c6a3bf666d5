/*
 * Registers two CodeRush providers and the handler that links them. The "Initialize" code provider
 * finds a declaration, assignment or bare reference at the caret and replaces it with a form that
 * carries an initializer for the member's type. The availability check finds the target through
 * IsAvailable and SetDeclaration and stores it in shared fields. Preview and Apply then read those
 * fields, so they depend on that check having run first. The completion provider offers values for
 * arguments of an object creation, and the global commit handler adds any expansion text in front
 * of the enclosing statement.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Code_Creation
{
  public class CreateDefaultInitializerPlugIn : StandardPlugIn
  {
    /// <summary>
    /// Designer container; Dispose releases it along with the components created with it.
    /// </summary>
    private IContainer components;
    /// <summary>
    /// Code provider whose availability, apply and preview events are wired to the handlers below
    /// in InitializeComponent.
    /// </summary>
    private CodeProvider cpCreateDefaultInitializer;
    /// <summary>
    /// Its ProviderName does three jobs: it names the completion sets, it identifies text fields
    /// owned by this provider on commit, and it is passed as the second argument when initializers
    /// are fetched.
    /// </summary>
    private IntellisenseCompletionProvider compIntellisense;

    public CreateDefaultInitializerPlugIn()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Releases the container only on an explicit dispose, not when called from a finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    #region InitializeComponent
    /// <summary>
    /// Each component is configured between BeginInit and EndInit, so settings and event handlers
    /// are all in place before the components finish initializing.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      this.cpCreateDefaultInitializer = new CodeProvider(this.components);
      this.compIntellisense = new IntellisenseCompletionProvider();
      ((ISupportInitialize)(this.cpCreateDefaultInitializer)).BeginInit();
      ((ISupportInitialize)(this.compIntellisense)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();
      // 
      // cpCreateDefaultInitializer
      // 
      this.cpCreateDefaultInitializer.ActionHintText = "Initialize";
      this.cpCreateDefaultInitializer.ApplicationSphere.CodeMoving = false;
      this.cpCreateDefaultInitializer.ApplicationSphere.CodeSimplification = false;
      this.cpCreateDefaultInitializer.ApplicationSphere.MemberSignature = false;
      this.cpCreateDefaultInitializer.AutoActivate = true;
      this.cpCreateDefaultInitializer.AutoUndo = true;
      this.cpCreateDefaultInitializer.CodeIssueMessage = null;
      this.cpCreateDefaultInitializer.Description = "Initialize this variable, field or property.";
      this.cpCreateDefaultInitializer.Image = null;
      this.cpCreateDefaultInitializer.NeedsSelection = false;
      this.cpCreateDefaultInitializer.ParentMenu = null;
      this.cpCreateDefaultInitializer.ProviderName = "Initialize";
      this.cpCreateDefaultInitializer.Register = true;
      this.cpCreateDefaultInitializer.RequiresSubMenuChoice = false;
      this.cpCreateDefaultInitializer.SupportsAsyncMode = true;
      this.cpCreateDefaultInitializer.CheckAvailability += new CheckAvailabilityEventHandler(this.cpCreateDefaultInitializer_CheckAvailability);
      this.cpCreateDefaultInitializer.Apply += new ApplyRefactoringEventHandler(this.cpCreateDefaultInitializer_Apply);
      this.cpCreateDefaultInitializer.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.cpCreateDefaultInitializer_PreparePreview);
      // 
      // compIntellisense
      // 
      this.compIntellisense.Description = "Collects completions for textfields";
      this.compIntellisense.ProviderName = "DefaultInitializerTextFields";
      this.compIntellisense.Register = true;
      this.compIntellisense.LanguageSupported += new LanguageSupportedEventHandler(this.compIntellisense_LanguageSupported);
      this.compIntellisense.CheckAvailability += new CheckCompletionProviderAvailabilityEventHandler(this.compIntellisense_CheckAvailability);
      this.compIntellisense.CollectCompletions += new CollectCompletionsEventHandler(this.compIntellisense_CollectCompletions);
      ((ISupportInitialize)(this.cpCreateDefaultInitializer)).EndInit();
      ((ISupportInitialize)(this.compIntellisense)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }
    #endregion

    /// <summary>
    /// The commit event is global, so it is subscribed here and removed in FinalizePlugIn; without
    /// the removal the handler would keep firing after the plug-in is unloaded.
    /// </summary>
    public override void InitializePlugIn() {
      base.InitializePlugIn();
      EventNexus.IntellisenseCompletionCommit += EventNexus_IntellisenseCompletionCommit;
    }

    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
      EventNexus.IntellisenseCompletionCommit -= EventNexus_IntellisenseCompletionCommit;
    }

    /// <summary>
    /// Start and end markers of field-start tags, which are stripped from preview text in addition
    /// to the standard preview tags.
    /// </summary>
    const string STR_FieldStartStart = "«FieldStart";
    const string STR_FieldStartEnd = "»";
    /// <summary>
    /// Name of the registered action that AcceptActiveField looks up and runs.
    /// </summary>
    const string STR_FieldAcceptActionName = "FieldAccept";
    /// <summary>
    /// Index into Images16x16.Images; every completion added here uses this icon.
    /// </summary>
    const int INT_DefaultIntellisenseIconIndex = 179;

    /// <summary>
    /// Text range that Apply deletes and replaces and that the preview strikes through.
    /// </summary>
    SourceRange _ActiveElementRange;
    /// <summary>
    /// Element whose name becomes the target of the generated code; when it is a Variable, a full
    /// declaration is generated instead of an assignment.
    /// </summary>
    LanguageElement _ActiveElement;
    /// <summary>
    /// Member whose type reference selects the initializers and whose access specifiers and
    /// visibility are copied into a rebuilt declaration.
    /// </summary>
    Member _Declaration;
    /// <summary>
    /// Set only when exactly one initializer exists; a submenu selection takes precedence over it
    /// in GetInitializer.
    /// </summary>
    string _DefaultInitializer;

    #region Ring 4 - Apply Default Initializer
    #region RemoveTagsForPreview
    /// <summary>
    /// Strips the standard preview tags first, then any tag opened by the field-start marker and
    /// closed by "»".
    /// </summary>
    void RemoveTagsForPreview(ref string str)
    {
      CodeRush.StrUtil.RemoveTagsForPreview(ref str);
      CodeRush.StrUtil.RemoveTextTags(ref str, STR_FieldStartStart, STR_FieldStartEnd, true);
    }
    #endregion

    #region Clear
    /// <summary>
    /// Resets all shared state so that a failed availability check does not leave data from an
    /// earlier caret position behind.
    /// </summary>
    void Clear()
    {
      _DefaultInitializer = null;
      _Declaration = null;
      _ActiveElement = null;
      _ActiveElementRange = SourceRange.Empty;
    }
    #endregion
    #region IsAvailable
    /// <summary>
    /// Tests the element itself first. Only container elements (method, property accessor, lambda
    /// or type) go on to a scan of their child nodes up to the caret.
    /// </summary>
    bool IsAvailable(TextDocument document, LanguageElement element, SourcePoint caret)
    {
      if (element == null)
        return false;
      // Only C# and Visual Basic are supported.
      if (!CodeRush.Language.IsBasic && !CodeRush.Language.IsCSharp)
        return false;
      if (IsValidDeclaration(element, caret))
        return true;
      if (!(element is Method || element is PropertyAccessor || element is LambdaExpression || element is ITypeElement))
        return false;
      if (!IsValidDeclarationInNodes(element.Nodes, document, caret))
        return false;
      // When the match comes from a child node, the range is extended to the caret so the
      // whitespace between that node's end and the caret is replaced too.
      _ActiveElementRange = new SourceRange(_ActiveElementRange.Start, caret);
      return true;
    }
    #endregion

    #region IsValidDeclarationInNodes
    /// <summary>
    /// Walks the child nodes in order and stops with false at the first node that ends past the
    /// caret. A node is tested only when nothing but whitespace lies between its end and the caret,
    /// which means the node must end just before the caret. An empty or null list returns false.
    /// </summary>
    bool IsValidDeclarationInNodes(NodeList nodes, TextDocument document, SourcePoint caret)
    {
      //Till the caret
      if (nodes == null || nodes.Count == 0 || document == null)
        return false;
      int count = nodes.Count;
      for (int i = 0; i < count; i++)
      {
        LanguageElement element = nodes[i] as LanguageElement;
        if (element == null)
          continue;
        if (element.Range.End > caret)
          return false;//Passing the caret
        string text = document.GetText(element.Range.End, caret).Trim();
        if (!string.IsNullOrEmpty(text))
          continue; //Read text is not empty. Visitor not on target. Skip the current node
        // Unwraps a statement or assignment chain so the validity checks see the actual
        // assignment.
        element = CorrectElement(element);
        if (IsValidDeclaration(element, caret))
          return true;
      }
      return false;
    }
    #endregion
    #region CorrectElement
    /// <summary>
    /// A plain Statement (the exact type, not a subclass) becomes its SourceExpression, and an
    /// Assignment wrapping an AssignmentExpression becomes that expression. A chain is then
    /// followed down its right sides. For "a = b = c = d", the Assignment yields "b = (c = d)", the
    /// loop moves to "c = d", and that innermost assignment is returned.
    /// </summary>
    LanguageElement CorrectElement(LanguageElement element)
    {
      LanguageElement result = element;
      if (result.GetType() == typeof(Statement))
        result = ((Statement)result).SourceExpression;
      Assignment assignment = result as Assignment;
      if (assignment != null && assignment.Expression is AssignmentExpression)
        result = assignment.Expression;
      AssignmentExpression assignmentExpression = result as AssignmentExpression;
      while (assignmentExpression != null && assignmentExpression.RightSide is AssignmentExpression)
        assignmentExpression = assignmentExpression.RightSide as AssignmentExpression;
      if (assignmentExpression != null)
        result = assignmentExpression;
      return result;
    }
    #endregion
    #region SetDeclaration
    /// <summary>
    /// Stores all three fields or none. A null member, a member without a type reference, a null
    /// element or an empty range returns false and leaves the previous state untouched.
    /// </summary>
    bool SetDeclaration(Member member, LanguageElement activeElement, SourceRange range)
    {
      if (member == null || member.MemberTypeReference == null || activeElement == null || range.IsEmpty)
        return false;
      _Declaration = member;
      _ActiveElement = activeElement;
      _ActiveElementRange = range;
      return true;
    }
    #endregion
    #region IsValidDeclaration
    /// <summary>
    /// The caret must be on a line inside the element's line span. The checks run in a fixed order
    /// and the first success wins; since every success stores state through SetDeclaration, this
    /// order decides which declaration and range are used.
    /// </summary>
    bool IsValidDeclaration(LanguageElement element, SourcePoint caret)
    {
      if ((caret.Line > element.Range.End.Line) || (caret.Line < element.Range.Start.Line))
        return false;
      if (IsValidElementReference(element))
        return true;
      if (IsValidAssignment(element, caret))
        return true;
      if (IsValidVariable(element, caret))
        return true;
      if (IsValidTypeReference(element, caret))
        return true;
      if (IsValidInitializedVariable(element, caret))
        return true;
      return false;
    }
    #endregion
    #region IsValidInitializedVariable
    /// <summary>
    /// Accepts an initialized variable whose declared type resolves to a type element. Its right
    /// side must pass IsValidStatementExpression, or the variable must qualify through
    /// IsValidField.
    /// </summary>
    bool IsValidInitializedVariable(LanguageElement element, SourcePoint caret)
    {
      InitializedVariable handled = element as InitializedVariable;
      if (handled == null || handled.MemberTypeReference == null)
        return false;
      // The caret must be at or before the start of the existing right-hand expression.
      if (handled.Expression == null || handled.Expression.Range.Start < caret)
        return false;
      ITypeElement declaration = handled.MemberTypeReference.GetDeclaration() as ITypeElement;
      if (declaration == null)
        return false;
      if (!IsValidStatementExpression(handled.Expression, declaration) && !IsValidField(handled))
        return false;
      // Only the part from the declaration's start through the assignment operator is recorded as
      // the range to replace.
      if (!SetDeclaration(handled, handled, new SourceRange(handled.Range.Start, handled.OperatorRange.End)))
        return false;
      return true;
    }
    #endregion
    #region IsValidField
    /// <summary>
    /// Accepts only a type member whose initializer names a type: either a type reference, or an
    /// element reference that resolves to a type.
    /// </summary>
    bool IsValidField(InitializedVariable initVariable)
    {
      if (!(initVariable.Parent is ITypeElement))
        return false;
      if (initVariable.Expression is TypeReferenceExpression)
        return true;
      ElementReferenceExpression eleRef = initVariable.Expression as ElementReferenceExpression;
      if (eleRef != null && eleRef.GetDeclaration() is ITypeElement)
        return true;
      return false;
    }
    #endregion
    #region IsValidTypeReference
    /// <summary>
    /// Resolves the reference's name inside its parent method. A resolved member whose own range
    /// encloses the reference is rejected. When nothing resolves, the decision passes to the parent
    /// element through a recursive IsValidDeclaration call; otherwise the resolved member is stored
    /// together with the type reference's range.
    /// </summary>
    bool IsValidTypeReference(LanguageElement element, SourcePoint caret)
    {
      TypeReferenceExpression typeRef = element as TypeReferenceExpression;
      if (typeRef == null)
        return false;
      Member member = ParserServices.SourceTreeResolver.ResolveFirst(element.GetParentMethod(), element.Name) as Member;
      if (member != null && member.Range.Contains(typeRef.Range))
        return false;
      if (member == null && IsValidDeclaration(typeRef.Parent, caret))
        return true;
      return SetDeclaration(member, typeRef, typeRef.Range);
    }
    #endregion
    #region IsValidVariable
    bool IsValidVariable(LanguageElement element, SourcePoint caret)
    {
      // An exact type check, so subclasses such as InitializedVariable are left to
      // IsValidInitializedVariable.
      if (element.GetType() != typeof(Variable))
        return false;
      Variable handled = element as Variable;
      // Catch and foreach variables are excluded from being given an initializer.
      if (handled.Parent is Catch)
        return false;
      if (handled.Parent is ForEach)
        return false;
      if (!SetDeclaration(handled, handled, handled.Range))
        return false;
      return true;
    }
    #endregion
    #region IsValidAssignment
    /// <summary>
    /// Reads the left side, right side and operator range from either an Assignment statement or an
    /// AssignmentExpression.
    /// </summary>
    bool IsValidAssignment(LanguageElement element, SourcePoint caret)
    {
      Expression leftSideExpr = null;
      Expression rightSideExpr = null;
      SourceRange operatorRange = SourceRange.Empty;
      Assignment assignment = element as Assignment;
      if (assignment != null)
      {
        leftSideExpr = assignment.LeftSide;
        rightSideExpr = assignment.Expression;
        operatorRange = assignment.Operator.Range;
      }
      AssignmentExpression assignmentExpr = element as AssignmentExpression;
      if (assignmentExpr != null)
      {
        leftSideExpr = assignmentExpr.LeftSide;
        rightSideExpr = assignmentExpr.RightSide;
        operatorRange = assignmentExpr.OperatorRange;
      }
      if (leftSideExpr == null)
        return false;
      // With no right side yet, the whole element range is replaced, using the member the left
      // side resolves to.
      if (rightSideExpr == null)
        return SetDeclaration(leftSideExpr.GetDeclaration() as Member, leftSideExpr, element.Range);
      // Same caret rule as for initialized variables: the caret must be at or before the right
      // side.
      if (rightSideExpr.Range.Start < caret)
        return false;
      Member leftSideMember = leftSideExpr.GetDeclaration() as Member;
      if (leftSideMember == null)
        return false;
      ITypeElement leftSideTypeElement = leftSideMember.MemberTypeReference.GetDeclaration() as ITypeElement;
      if (leftSideTypeElement == null)
        return false;
      if (!IsValidStatementExpression(rightSideExpr, leftSideTypeElement))
        return false;
      // The range runs from the assignment's start to the end of its operator, so the existing
      // right side stays after the inserted text.
      if (!SetDeclaration(leftSideMember, leftSideExpr, new SourceRange(element.Range.Start, operatorRange.End)))
        return false;
      return true;
    }
    #endregion
    #region IsValidStatementExpression
    /// <summary>
    /// Returns true in two cases: a method call whose declared return type Is the target type, or
    /// an assignment expression whose left-side member's type is not the target type. Every other
    /// expression returns false.
    /// </summary>
    bool IsValidStatementExpression(Expression expression, ITypeElement leftSideTypeElement)
    {
      if (expression == null || leftSideTypeElement == null)
        return false;
      MethodCallExpression methodCallExpr = expression as MethodCallExpression;
      if (methodCallExpr != null)
      {
        Member rightSideMember = methodCallExpr.GetDeclaration() as Member;
        if (rightSideMember != null)
        {
          TypeReferenceExpression rightSideTypeRef = rightSideMember.MemberTypeReference;
          if (rightSideTypeRef != null)
          {
            if (rightSideTypeRef.Is(leftSideTypeElement))
              return true;
          }
        }
      }
      AssignmentExpression assignmentExpr = expression as AssignmentExpression;
      if (assignmentExpr != null && assignmentExpr.LeftSide != null)
      {
        Member rightSideMember = assignmentExpr.LeftSide.GetDeclaration() as Member;
        if (rightSideMember != null)
        {
          if (!rightSideMember.MemberTypeReference.Is(leftSideTypeElement))
            return true;
        }
      }
      return false;
    }
    #endregion
    #region IsValidElementReferenceParent
    /// <summary>
    /// Accepts a reference directly inside a method, property accessor or lambda, or inside a plain
    /// Statement whose own parent qualifies (checked recursively). It also accepts a reference that
    /// sits in an assignment anywhere other than its right side.
    /// </summary>
    bool IsValidElementReferenceParent(LanguageElement element)
    {
      if (element == null)
        return false;
      LanguageElement parent = element.Parent;
      if (parent == null)
        return false;
      if (parent.GetType() == typeof(Statement))
      {
        if (IsValidElementReferenceParent(parent))
          return true;
      }
      if (parent is Method || parent is PropertyAccessor || parent is LambdaExpression)
        return true;
      Assignment assignment = parent as Assignment;
      if (assignment != null && element != assignment.Expression)
        return true;
      AssignmentExpression assignmentExpr = parent as AssignmentExpression;
      if (assignmentExpr != null && element != assignmentExpr.RightSide)
        return true;
      return false;
    }
    #endregion
    #region IsValidElementReference
    /// <summary>
    /// Accepts a bare member reference, or the left side of an assignment that has no right side
    /// yet. The member must resolve and must not be an event, and a property must have a setter
    /// available at this point.
    /// </summary>
    bool IsValidElementReference(LanguageElement element)
    {
      ElementReferenceExpression elementReference = element as ElementReferenceExpression;
      if (elementReference == null)
        return false;
      if (!IsValidElementReferenceParent(elementReference))
        return false;
      Assignment assignment = elementReference.Parent as Assignment;
      AssignmentExpression assignmentExpression = elementReference.Parent as AssignmentExpression;
      if (assignment != null && assignment.Expression != null || assignmentExpression != null && assignmentExpression.RightSide != null)
        return false;
      Method method = element.GetParentMethod();
      bool isInConstructor = method != null && method.IsConstructor;
      Member member = elementReference.GetDeclaration() as Member;
      if (member == null)
        return false;
      if (member is Event)
        return false;
      // A read-only member is allowed only inside a constructor of the type that declares it, for
      // example a readonly field assigned in its own class's constructor.
      if (member.IsReadOnly && !(isInConstructor && element.GetParentClassInterfaceStructOrModule() == member.GetParentClassInterfaceStructOrModule()))
        return false;
      Property property = member as Property;
      if (property != null)
      {
        if (!property.HasSetter)
          return false;
        SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
        if (resolver != null && !resolver.IsAvailablePropertySetMethod(elementReference))
          return false;
      }
      // The parent's range is stored, so the whole surrounding statement or assignment is
      // replaced.
      return SetDeclaration(member, elementReference, element.Parent.Range);
    }
    #endregion
    #endregion

    #region Completion Commit
    #region EventNexus_IntellisenseCompletionCommit
    /// <summary>
    /// Fires for every completion commit, but acts only when the caret sits in a text field owned
    /// by this completion provider. The field is accepted before any expansion text is inserted.
    /// </summary>
    void EventNexus_IntellisenseCompletionCommit(IntellisenseCompletionCommitEventArgs ea)
    {
      if (ea.TextView == null)
        return;
      TextDocument document = ea.TextView.TextDocument;
      if (document == null)
        return;
      TextField field = document.TextFields.GetFieldAt(CodeRush.Caret.SourcePoint);
      if (field == null)
        return;
      if (field.IntellisenseProviderName != compIntellisense.ProviderName)
        return;
      AcceptActiveField();
      InsertExpansionTextIfNeeded(document, ea.Completion);
    }
    #endregion
    #region InsertExpansionTextIfNeeded
    /// <summary>
    /// Inserts the completion's expansion text at the start of the enclosing statement or variable.
    /// AddInitializedVariableCompletions assigns ExpansionText explicitly, which lets a chosen
    /// declaration land ahead of the statement that uses it; the other completion builders here do
    /// not assign it.
    /// </summary>
    void InsertExpansionTextIfNeeded(TextDocument document, Completion completion)
    {
      if (completion == null || string.IsNullOrEmpty(completion.ExpansionText))
        return;
      LanguageElement activeElement = CodeRush.Source.Active;
      if (activeElement == null)
        return;
      LanguageElement statement = activeElement.GetParentStatementOrVariable();
      if (statement == null)
        return;
      CodeRush.TextExpansions.Insert(document, statement.Range.Start, completion.ExpansionText, false, false);
    }
    #endregion
    #region AcceptActiveField
    /// <summary>
    /// Runs the field-accept action when it is registered and does nothing otherwise.
    /// </summary>
    void AcceptActiveField()
    {
      DevExpress.CodeRush.Core.Action fieldAccept = CodeRush.Actions[STR_FieldAcceptActionName];
      if (fieldAccept != null)
        fieldAccept.DoExecute();
    }
    #endregion
    #endregion

    #region Ring 3 - DeclareDefaultInitializer

    #region Providers
    #region compIntellisense_LanguageSupported
    void compIntellisense_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      // The completion provider answers only for the "CSharp" and "Basic" language ids.
      ea.Handled = (ea.LanguageID == "CSharp") || (ea.LanguageID == "Basic");
    }
    #endregion
    #region compIntellisense_CheckAvailability
    void compIntellisense_CheckAvailability(object sender, CheckCompletionProviderAvailabilityEventArgs ea)
    {
      ea.Available = IsAvailable(ea);
    }
    #endregion
    #region IsAvailable
    /// <summary>
    /// Available only for this provider's name, and only when the active element is a direct
    /// argument of an object creation.
    /// </summary>
    bool IsAvailable(CheckCompletionProviderAvailabilityEventArgs ea)
    {
      if (ea.ProviderName != compIntellisense.ProviderName)
        return false;
      if (GetParentObjectCreation(ea.ActiveElement) == null)
        return false;
      return true;
    }
    #endregion
    #region compIntellisense_CollectCompletions
    /// <summary>
    /// Adds one completion set, covering the argument's range, when any candidates were found.
    /// </summary>
    void compIntellisense_CollectCompletions(object sender, IntellisenseCollectingCompletionsEventArgs ea)
    {
      if (GetParentObjectCreation(ea.ActiveElement) == null)
        return;
      List<Completion> completions;
      SourceRange applicableTo;
      if (!GetCompletionSet(ea.ActiveElement, out completions, out applicableTo))
        return;
      ea.AddCompletionSet(compIntellisense.ProviderName, (IList<Completion>)completions, applicableTo);
    }
    #region GetParentObjectCreation
    /// <summary>
    /// The active element must be an Expression whose direct parent is an ObjectCreationExpression
    /// listing it among its arguments; an element nested deeper returns null.
    /// </summary>
    ObjectCreationExpression GetParentObjectCreation(LanguageElement activeElement)
    {
      if (activeElement == null)
        return null;
      Expression argument = activeElement as Expression;
      if (argument == null || argument.Parent == null)
        return null;
      ObjectCreationExpression objectCreation = argument.Parent as ObjectCreationExpression;
      if (objectCreation == null || !objectCreation.Arguments.Contains(argument))
        return null;
      return objectCreation;
    }
    #endregion
    #region GetCompletionSet
    /// <summary>
    /// Resolves the created type and gathers its constructors. Only constructors whose parameter
    /// count equals the argument count are used, and the parameter at the argument's index gives
    /// the expected type. For example, with arguments (x, y), the caret on y, and constructors
    /// taking two values or one, only the two-parameter constructor contributes, through its
    /// parameter at index 1.
    /// </summary>
    bool GetCompletionSet(LanguageElement argument, out List<Completion> completions, out SourceRange applicableTo)
    {
      completions = null;
      applicableTo = SourceRange.Empty;
      if (argument == null || argument.Parent == null)
        return false;
      Expression exp = argument as Expression;
      if (exp == null)
        return false;
      ObjectCreationExpression objectCreation = GetParentObjectCreation(argument);
      if (objectCreation == null)
        return false;
      int argumentIndex = objectCreation.Arguments.IndexOf(exp);
      if (argumentIndex < 0)
        return false;
      ITypeElement type = ParserServices.SourceTreeResolver.Resolve(objectCreation) as ITypeElement;
      if (type == null)
        return false;
      IMemberElementCollection constructors = type.FindMembers(type.Name, ElementFilters.Constructor, false) as IMemberElementCollection;
      if (constructors == null || constructors.Count == 0)
        return false;
      List<Completion> comletion = new List<Completion>();
      foreach (IMethodElement constructor in constructors)
        if (constructor.Parameters.Count == objectCreation.Arguments.Count)
          CollectCompletions(comletion, argument, constructor.Parameters[argumentIndex].Type.ToLanguageElement() as TypeReferenceExpression);
      if (comletion.Count == 0)
        return false;
      completions = comletion;
      // The argument's own range is what a chosen completion replaces.
      applicableTo = argument.Range;
      return true;
    }
    #region CollectCompletions
    /// <summary>
    /// Fetches the initializers for the parameter type and strips their preview tags. It then adds,
    /// in this order, new variable declarations, the bare initializer expressions, and existing
    /// locals of that type. Returns early when there is no enclosing method, property or event
    /// scope.
    /// </summary>
    void CollectCompletions(List<Completion> completions, LanguageElement argument, TypeReferenceExpression typeRef)
    {
      if (completions == null || argument == null || typeRef == null)
        return;
      LanguageElement scope = argument.GetParentMethodOrPropertyOrEvent();
      if (scope == null)
        return;
      List<string> initializers = CodeRush.TypeInitializers.GetAllInitializers(typeRef);
      List<string> preparedInitializers = new List<string>();
      for (int i = 0; i < initializers.Count; i++)
      {
        string prepInitializer = initializers[i];
        CodeRush.StrUtil.RemoveTagsForPreview(ref prepInitializer);
        preparedInitializers.Add(prepInitializer);
      }
      // Reuses the argument's text as the variable name, made unique within the enclosing scope.
      string argumentName = NameCollision.GetUniqueNameInsideScope(scope, argument.Name);
      AddInitializedVariableCompletions(completions, CodeRush.Language.GetSimpleTypeName(typeRef.Name), argumentName, preparedInitializers);
      AddObjectReferenceCompletions(completions, preparedInitializers);
      AddReferencesCompletions(completions, scope, argument, typeRef);
    }
    #endregion
    #region AddInitializedVariableCompletions
    /// <summary>
    /// Builds a declaration such as "Type name = initializer" for each initializer. Typing the
    /// completion inserts the variable name, the list shows the generated declaration, and the full
    /// code is kept as ExpansionText for the commit handler to insert before the statement.
    /// </summary>
    void AddInitializedVariableCompletions(List<Completion> completions, string typeName, string argumentName, List<string> initializers)
    {
      ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
      if (initializers == null || initializers.Count == 0)
        return;
      for (int i = 0; i < initializers.Count; i++)
      {
        InitializedVariable variable = builder.BuildInitializedVariable(typeName, argumentName, initializers[i]);
        string initializer = CodeRush.CodeMod.GenerateCode(variable, false);
        Completion completion = new Completion(variable.Name);
        completion.DisplayText = initializer.TrimEnd();
        completion.ExpansionText = initializer;
        completion.IconSource = Images16x16.Images[INT_DefaultIntellisenseIconIndex];
        if (ContainsCompletion(completions, completion))
          continue;
        completions.Add(completion);
      }
    }
    #endregion
    #region AddObjectReferenceCompletions
    /// <summary>
    /// Offers each initializer's text directly as the argument value.
    /// </summary>
    void AddObjectReferenceCompletions(List<Completion> completions, List<string> initializers)
    {
      if (initializers == null || initializers.Count == 0)
        return;
      for (int i = 0; i < initializers.Count; i++)
      {
        Completion completion = new Completion(initializers[i]);
        completion.IconSource = Images16x16.Images[INT_DefaultIntellisenseIconIndex];
        if (ContainsCompletion(completions, completion))
          continue;
        completions.Add(completion);
      }
    }
    #endregion
    #region AddReferencesCompletions
    /// <summary>
    /// Offers locals whose declaration ends before the argument and whose type Is the parameter's
    /// type. Returns early when the parameter type does not resolve to a type element.
    /// </summary>
    void AddReferencesCompletions(List<Completion> completions, LanguageElement scope, LanguageElement argument, TypeReferenceExpression typeRef)
    {
      ITypeElement typeElement = typeRef.GetDeclaration() as ITypeElement;
      if (typeElement == null)
        return;
      LanguageElementCollection localDeclarations = CodeRush.Refactoring.FindAllLocalDeclarations(scope);
      if (localDeclarations == null)
        return;
      for (int i = 0; i < localDeclarations.Count; i++)
      {
        BaseVariable variable = localDeclarations[i] as BaseVariable;
        if (variable == null)
          continue;
        if (!variable.Range.EndsBefore(argument.Range) || !variable.MemberTypeReference.Is(typeElement))
          continue;
        Completion completion = new Completion(variable.Name);
        completion.IconSource = Images16x16.Images[INT_DefaultIntellisenseIconIndex];
        if (ContainsCompletion(completions, completion))
          continue;
        completions.Add(completion);
      }
    }
    #endregion
    #region ContainsCompletion
    /// <summary>
    /// A completion counts as a duplicate only when its insertion, display and expansion texts all
    /// match an existing entry; the check is a linear scan.
    /// </summary>
    bool ContainsCompletion(List<Completion> completions, Completion completion)
    {
      if (completions == null || completions.Count == 0)
        return false;
      if (completion == null)
        return false;
      foreach (Completion cur in completions)
      {
        if (cur.InsertionText != completion.InsertionText)
          continue;
        if (cur.DisplayText != completion.DisplayText)
          continue;
        if (cur.ExpansionText != completion.ExpansionText)
          continue;
        return true;
      }
      return false;
    }
    #endregion
    #endregion
    #endregion
    #endregion
    #endregion

    #region Apply Default Initializer

    #region cpCreateDefaultInitializer_PreparePreview
    /// <summary>
    /// Waits for a submenu choice when the provider has submenu items. It then builds the same
    /// expansion that Apply would insert, strips its tags, shows it at the top of the range and
    /// strikes through the text it replaces.
    /// </summary>
    void cpCreateDefaultInitializer_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
    {
      CodeProvider cpDefaultIntializer = sender as CodeProvider;
      if (cpDefaultIntializer == null)
        return;
      if (cpDefaultIntializer.HasSubMenuItems && ea.SelectedSubMenuItem == null)
        return;
      Expression initializer = GetInitializer(ea.SelectedSubMenuItem);
      string codeExpansion = GetCodeExpansion(initializer);
      RemoveTagsForPreview(ref codeExpansion);
      ea.AddCodePreview(_ActiveElementRange.Top, codeExpansion);
      ea.AddStrikethrough(_ActiveElementRange);
    }
    #endregion
    #region cpCreateDefaultInitializer_CheckAvailability
    /// <summary>
    /// Starts each check from cleared state and fills the shared fields that Preview and Apply
    /// later read.
    /// </summary>
    void cpCreateDefaultInitializer_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
    {
      Clear();
      ea.Available = IsAvailable(ea.TextDocument, ea.Element, ea.Caret);
      if (!ea.Available)
        return;
      if (_Declaration == null || _Declaration.MemberTypeReference == null)
        return;
      // No initializers makes the provider unavailable, one becomes the default with no submenu,
      // and more than one produces a submenu entry for each.
      List<string> initalizers = CodeRush.TypeInitializers.GetAllInitializers(_Declaration.MemberTypeReference, compIntellisense.ProviderName);
      if (initalizers == null || initalizers.Count == 0)
      {
        ea.Available = false;
        return;
      }
      if (initalizers.Count == 1)
      {
        _DefaultInitializer = initalizers[0];
        return;
      }
      foreach (string initalizer in initalizers)
      {
        string initalizerText = initalizer;
        RemoveTagsForPreview(ref initalizerText);
        // The submenu shows tag-stripped text, while Tag keeps the raw initializer for
        // GetInitializer to build from.
        SubMenuItem subMenuItem = new SubMenuItem(initalizerText);
        subMenuItem.Tag = initalizer;
        ea.AddSubMenuItem(subMenuItem);
      }
    }
    #endregion
    #region cpCreateDefaultInitializer_Apply
    void cpCreateDefaultInitializer_Apply(object sender, ApplyContentEventArgs ea)
    {
      ApplyCodeProvider(ea);
    }
    #region ApplyCodeProvider
    /// <summary>
    /// Relies on the state stored by the last availability check. It deletes the recorded range,
    /// inserts the generated code at that range's start and reparses, so that SetCaretIfNeeded sees
    /// the new elements.
    /// </summary>
    void ApplyCodeProvider(ApplyContentEventArgs ea)
    {
      if (_Declaration == null || _Declaration.MemberTypeReference == null || _ActiveElementRange.IsEmpty)
        return;
      Expression initializer = GetInitializer(ea.SelectedSubMenuItem);
      if (initializer == null)
        return;
      string codeExpansion = GetCodeExpansion(initializer);
      if (!_ActiveElementRange.IsEmpty)
        ea.TextDocument.DeleteText(_ActiveElementRange);
      CodeRush.TextExpansions.Insert(ea.TextDocument, _ActiveElementRange.Start, codeExpansion, false, false);
      CodeRush.Source.ParseIfTextChanged();
      SetCaretIfNeeded();
    }
    #region SetCaretIfNeeded
    /// <summary>
    /// When the resulting statement is a declaration or assignment whose value is an object
    /// creation with at least one argument, the caret moves to the end of the first argument;
    /// otherwise it stays where it is.
    /// </summary>
    void SetCaretIfNeeded()
    {
      LanguageElement activeElement = CodeRush.Source.Active;
      if (activeElement == null)
        return;
      LanguageElement statement = activeElement.GetParentStatementOrVariable();
      if (statement == null)
        return;
      ObjectCreationExpression objectCreation = null;

      if (statement is InitializedVariable)
        objectCreation = (statement as InitializedVariable).Expression as ObjectCreationExpression;
      else if (statement is Assignment)
        objectCreation = (statement as Assignment).Expression as ObjectCreationExpression;

      if (objectCreation == null)
        return;
      if (objectCreation.Arguments == null || objectCreation.Arguments.Count < 1 || objectCreation.Arguments[0] == null)
        return;

      CodeRush.Caret.MoveTo(objectCreation.Arguments[0].Range.End);
    }
    #endregion
    #endregion
    #region Helpers
    #region GetInitializer
    /// <summary>
    /// Prefers the selected submenu item's raw text and falls back to the single default
    /// initializer. With neither, it returns null, and Apply then does nothing.
    /// </summary>
    Expression GetInitializer(SubMenuItem selectedItem)
    {
      string initializerName = selectedItem != null ? (string)selectedItem.Tag : _DefaultInitializer;
      if (string.IsNullOrEmpty(initializerName))
        return null;
      return ParserServices.LanguageService.GetActiveElementBuilder().BuildSnippetExpression(initializerName);
    }
    #endregion
    #region GetCodeExpansion
    /// <summary>
    /// For a Variable it rebuilds a declaration with a cloned type, the original access specifiers
    /// and any non-default visibility. It also clones the neighbouring variables, so a
    /// multi-variable declaration keeps its siblings. Any other target becomes an assignment of the
    /// form "name = initializer".
    /// </summary>
    string GetCodeExpansion(Expression initializer)
    {
      if (initializer == null)
        return null;
      string name = GetName();
      ElementBuilder eleBuilder = CodeRush.Language.GetActiveElementBuilder();
      Variable variable = _ActiveElement as Variable;
      if (variable != null)
      {
        InitializedVariable constructedVariable = eleBuilder.BuildInitializedVariable(
            _Declaration.MemberTypeReference.Clone() as TypeReferenceExpression,
            name,
            initializer);
        constructedVariable.AccessSpecifiers = _Declaration.AccessSpecifiers;
        // If this declaration has custom visibility, we need to keep it.
        if (!_Declaration.IsDefaultVisibility)
          constructedVariable.Visibility = _Declaration.Visibility;
        if (variable.NextVariable != null)
          constructedVariable.SetNextVariable(variable.NextVariable.Clone() as Variable);
        if (variable.PreviousVariable != null)
          constructedVariable.SetPreviousVariable(variable.PreviousVariable.Clone() as Variable);
        return CodeRush.CodeMod.GenerateCode(constructedVariable, true);
      }
      else
      {
        Assignment constructedAssignment = eleBuilder.BuildAssignment(name, initializer);
        return CodeRush.CodeMod.GenerateCode(constructedAssignment, true);
      }
    }
    #endregion
    #region GetName
    /// <summary>
    /// A qualified reference is regenerated as code so the qualifier is kept in the target; other
    /// elements use their plain name.
    /// </summary>
    string GetName()
    {
      if (_ActiveElement is QualifiedElementReference)
        return CodeRush.CodeMod.GenerateCode(_ActiveElement, true);
      else
        return _ActiveElement.Name;
    }
    #endregion
    #endregion
    #endregion
    #endregion
  }
}
