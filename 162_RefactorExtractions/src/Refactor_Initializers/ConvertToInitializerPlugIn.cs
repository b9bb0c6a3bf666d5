/*
 * Turns a declaration or assignment that creates an object, together with the member assignments
 * or With-block assignments that directly follow it, into one statement with an object
 * initializer. The availability check finds the active declaration or assignment, checks the caret
 * or selection, collects the following run of initializer statements and rejects runs that set a
 * member twice. Preview and apply share the same steps: clone the target, fill a cloned creation
 * expression's initializer, and generate its code. Preview strikes out the old code, while apply
 * deletes it back to front and then inserts the generated text at the old start. The handlers are
 * wired up in InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Initializers
{
    [UserLevel(UserLevel.NewUser)]
    public partial class ConvertToInitializerPlugIn : StandardPlugIn
    {
        #region Constructor

        public ConvertToInitializerPlugIn()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();

            // Must run after InitializeComponent, because it writes to rpConvertToInitilizer,
            // which InitializeComponent creates.
            LoadUserInterfaceText();
        }
        #endregion

        #region Localization

        /// <summary>
        /// Replaces the designer's placeholder description and action hint with the UI strings, and
        /// also sets the display name and the code-issue message.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConvertToInitilizer.DisplayName = DevExpress.Refactor.Core.UI.ConvertToInitializer.Name;
            rpConvertToInitilizer.Description = DevExpress.Refactor.Core.UI.ConvertToInitializer.Description;

            rpConvertToInitilizer.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToInitializer.ActionHintText;
            rpConvertToInitilizer.CodeIssueMessage = "Initializer can be used";
        }
        #endregion

        #region Overridden methods

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        { 
            base.FinalizePlugIn();
        }
        protected override void Dispose(bool disposing)
        {
            // components owns the provider built in InitializeComponent, so disposing it also
            // releases the provider; this happens only on an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// With a selection, it must match exactly either the name range or the whole element.
        /// Without one, the caret may be at the element start, anywhere from the name to the end,
        /// on the declared type, or on the left side of a following same-name assignment.
        /// </summary>
        private bool IsValidSelection(LanguageElement activeElement, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (activeElement == null)
                return false;

            // Stays Empty only for elements that are neither Variable nor Assignment;
            // GetActiveVariableOrAssignment returns only those two kinds.
            SourceRange variableNameRange = SourceRange.Empty;
            if (activeElement is Variable)
                variableNameRange = (activeElement as Variable).NameRange;
            else if (activeElement is Assignment)
                variableNameRange = (activeElement as Assignment).LeftSide.NameRange;

            if (selectionExists)
                return selectionRange == variableNameRange || selectionRange == activeElement.Range;
            else
            {
                if (activeElement.Range.Start == caret)
                    return true;

                // For "Point p = new Point();" this range covers "p = new Point();", so the type
                // part is handled by the TypeRange check below.
                if (new SourceRange(variableNameRange.Start, activeElement.Range.End).Contains(caret))
                    return true;

                if (activeElement is Variable)
                {
                    SourceRange typeReferenceRange = (activeElement as Variable).TypeRange;
                    if (!typeReferenceRange.IsEmpty && typeReferenceRange.Contains(caret))
                        return true;
                }

                // For a bare "Point p;" followed by "p = new Point();", a caret on the second
                // line's left side also counts, since both lines are replaced together.
                Assignment nextAssignment = activeElement.NextCodeSibling as Assignment;
                if (!(activeElement is InitializedVariable) && nextAssignment != null && nextAssignment.LeftSide.Name == activeElement.Name)
                {
                    if (nextAssignment.LeftSide.Range.Contains(caret))
                        return true;
                }
            }

            return false;
        }
        /// <summary>
        /// False when nothing follows to merge, or when two initializers name the same member: "p.X
        /// = 1; p.X = 2;" fails because an initializer cannot set X twice. The method calls are not
        /// needed here.
        /// </summary>
        private bool IsValidInitializers(LanguageElement activeVar)
        {
            LanguageElementCollection methodCalls;

            LanguageElementCollection initializers = CollectInitializers(activeVar, out methodCalls);
            if (initializers == null || initializers.Count == 0)
                return false;

            List<string> memberNames = new List<string>(initializers.Count);
            foreach (LanguageElement initializer in initializers)
            {
                MemberInitializerExpression memberInitializer = ConvertToMemberInitializer(initializer as Assignment);
                if (memberInitializer != null)
                {
                    if (memberNames.Contains(memberInitializer.Name))
                        return false;

                    memberNames.Add(memberInitializer.Name);
                }
            }

            return true;
        }

        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            // The initializer syntax requires at least the IDE version named by VS2008, so older
            // versions never offer the refactoring.
            if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
                return false;

            LanguageElement activeVar = GetActiveVariableOrAssignment(ea.Element);
            if (activeVar == null)
                return false;

            if (!IsValidSelection(activeVar, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;

            if (!CodeRush.Content.IsAvailable(rpConvertToInitilizer, activeVar))
                return false;

            LanguageElement clone = null;
            // The clone is thrown away; this call only checks whether the creation already has an
            // initializer, which turns the action into "Move to Initializer".
            ObjectCreationExpression initializerExpression = GetInitializerObjectCreationExpression(activeVar, ref clone);
            if (initializerExpression != null && initializerExpression.ObjectInitializer != null)
                ea.MenuCaption = "Move to Initializer";

            // Runs last, after the caption change, so the caption is set even on the path that
            // then returns false.
            if (!IsValidInitializers(activeVar))
                return false;
            
            return true;
        }
        
        /// <summary>
        /// Ignores a null collection and skips duplicates. A duplicate arises when several
        /// assignments share a With block whose whole range is used, so the block is not deleted
        /// twice.
        /// </summary>
        private void AddInitializerSourceRange(SourceRangeCollection ranges, SourceRange range)
        {
            if (ranges == null)
                return;

            if (!ranges.Contains(range))
                ranges.Add(range);
        }
        /// <summary>
        /// comments is always a fresh, non-null collection, even when the inputs are null. It
        /// collects only the comments that could not be attached inside the initializer.
        /// </summary>
        private void AddInitializersToExpression(ObjectInitializerExpression initExp, LanguageElementCollection initializers, out CommentCollection comments)
        {
            comments = new CommentCollection();

            if (initExp == null || initializers == null)
                return;

            foreach (LanguageElement lElem in initializers)
            {
                Assignment assignment = lElem as Assignment;
                if (assignment == null)
                    continue;

                IWithSource withSource = assignment.LeftSide as IWithSource;
                // An assignment whose left side reports no source object names no member of the
                // created object, so it adds nothing to the initializer.
                if (withSource != null && withSource.Source == null)
                    continue;

                MemberInitializerExpression memberInitializer = ConvertToMemberInitializer(assignment);
                if (memberInitializer != null)
                {
                    AttachCommentsIfPossible(assignment, memberInitializer, comments);

                    // If the creation already has an initializer for this member, that entry is
                    // replaced; otherwise the new entry is appended and registered as a detail
                    // node of the initializer.
                    if (!ConvertExistingInitializer(initExp, memberInitializer))
                    {
                        initExp.Initializers.Add(memberInitializer);
                        initExp.AddDetailNode(memberInitializer);
                    }
                }
            }
        }

        /// <summary>
        /// Comments are cloned so the original tree stays unchanged. In non-Basic languages that
        /// support multi-line comments, they become multi-line detail comments inside the
        /// initializer; otherwise they are returned for GetElementCode to place before the
        /// statement.
        /// </summary>
        private void AttachCommentsIfPossible(Assignment assignment, MemberInitializerExpression memberInitializer, CommentCollection comments)
        {
            if (assignment == null || memberInitializer == null)
                return;

            if (assignment.CommentCount > 0)
            {
                foreach (object o in assignment.Comments)
                {
                    Comment comment = (o as Comment).Clone() as Comment;

                    if (CodeRush.Language.SupportsMultiLineComments() && !CodeRush.Language.IsBasic)
                    {
                        comment.CommentType = CommentType.MultiLine;
                        comment.IsDetailNode = true;
                        comment.SetTarget(memberInitializer);

                        memberInitializer.AddCommentNode(comment);
                    }
                    else
                        comments.Add(comment);
                }
            }
        }

        /// <summary>
        /// Walks the following code siblings while each one is a matching assignment or a With
        /// block on the active name, and stops at the first other statement. Example: "var p = new
        /// Point(); p.X = 1; p.Y = 2; Draw(p);" yields [p.X = 1, p.Y = 2].
        /// </summary>
        private LanguageElementCollection CollectInitializers(LanguageElement activeElement, out LanguageElementCollection methodCalls)
        {
            // methodCalls stays null when no With block is met; otherwise each With block
            // overwrites it, so it holds the calls of the last one reached.
            methodCalls = null;
            LanguageElementCollection initializers = new LanguageElementCollection();

            if (activeElement == null)
                return initializers;

            LanguageElement sibling = activeElement.NextCodeSibling;
            // For a declaration that is a detail node of a using statement, the run starts at the
            // first node of the using body instead of at a next sibling.
            if (activeElement.Parent is UsingStatement && activeElement.IsDetailNode && activeElement.Parent.NodeCount > 0)
                sibling = (LanguageElement)activeElement.Parent.Nodes[0];
            while (sibling != null)
            {
                if (IsValidAssignmentInitializer(sibling, activeElement))
                {
                    Assignment assignment = sibling as Assignment;
                    // Event subscriptions with += and assignments inside an #if block pass the
                    // loop test but are not added, so they are stepped over without ending the
                    // run.
                    if (assignment != null && assignment.AssignmentOperator == AssignmentOperatorType.Assignment && !IsStatementInsideIfDirective(assignment))
                        initializers.Add(sibling);
                    sibling = sibling.NextCodeSibling;
                }
                else if (IsValidWithStatementInitializer(sibling, activeElement))
                {
                    initializers.AddRange(GetWithStatementInitializers(sibling, out methodCalls));
                    sibling = sibling.NextCodeSibling;
                }
                else
                    break;
            }

            return initializers;
        }

        private bool IsStatementInsideIfDirective(Assignment assignment)
        {
            if (assignment == null)
                return false;

            SourceFile file = assignment.GetSourceFile();
            if (file == null)
                return false;

            List<Tuple<IfDirective, EndIfDirective>> directiveBlocks = GetDirectiveBlocks(file);
            for (int i = 0; i < directiveBlocks.Count; i++)
            {
                // True only when the assignment lies strictly between a paired #if and its #endif;
                // such statements stay outside the initializer so their conditional compilation is
                // kept.
                if (assignment.Range.StartsAfter(directiveBlocks[i].Item1.Range))
                    if (assignment.Range.EndsBefore(directiveBlocks[i].Item2.Range))
                        return true;
            }
            
            return false;
        }

        /// <summary>
        /// Pairs each #if with its #endif using a stack, so nested blocks match innermost first.
        /// "#if A, #if B, #endif, #endif" yields (B, first #endif) and then (A, second #endif). An
        /// #endif with an empty stack and an unclosed #if are both dropped.
        /// </summary>
        private List<Tuple<IfDirective, EndIfDirective>> GetDirectiveBlocks(SourceFile file)
        {
            if (file == null)
                return null;

            List<Tuple<IfDirective, EndIfDirective>> directiveBlocks = new List<Tuple<IfDirective, EndIfDirective>>();

            Stack<IfDirective> stack = new Stack<IfDirective>();

            for (int i = 0; i < file.CompilerDirectives.Count; i++)
            {
                // Only IfDirective and EndIfDirective are looked at; #else, #elif and other
                // directives fall through both casts without effect.
                IfDirective ifDirective = file.CompilerDirectives[i] as IfDirective;
                if (ifDirective != null)
                    stack.Push(ifDirective);
                else if (stack.Count != 0)
                {
                    EndIfDirective endIfDirective = file.CompilerDirectives[i] as EndIfDirective;
                    if (endIfDirective != null)
                    {
                        ifDirective = stack.Pop();
                        directiveBlocks.Add(new Tuple<IfDirective, EndIfDirective>(ifDirective, endIfDirective));
                    }
                }
            }

            return directiveBlocks;
        }

        /// <summary>
        /// Handles a member already in the initializer. With "new Point { X = 1 }" followed by "p.X
        /// = 5", the entry becomes X = 5, so the later statement wins, as it would at run time.
        /// Only the first match is replaced, and false tells the caller to append.
        /// </summary>
        private bool ConvertExistingInitializer(ObjectInitializerExpression initExp, MemberInitializerExpression memberInitializer)
        {
            if (initExp == null || memberInitializer == null)
                return false;

            for (int i = 0; i<initExp.Initializers.Count; i++)
            {
                MemberInitializerExpression currentMemberInitializer = initExp.Initializers[i] as MemberInitializerExpression;
                if (currentMemberInitializer != null && currentMemberInitializer.Name == memberInitializer.Name)
                {
                    // The entry is replaced by an edited clone rather than changed in place.
                    currentMemberInitializer = currentMemberInitializer.Clone() as MemberInitializerExpression;
                    currentMemberInitializer.Value = memberInitializer.Value;

                    initExp.Initializers[i] = currentMemberInitializer;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null if the assignment, its left side or its right side is missing.
        /// </summary>
        private MemberInitializerExpression ConvertToMemberInitializer(Assignment assignment)
        {
            if (assignment == null)
                return null;

            if (assignment.LeftSide == null)
                return null;

            if (assignment.Expression == null)
                return null;

            MemberInitializerExpression memberInitializer = new MemberInitializerExpression();
            memberInitializer.Name = assignment.LeftSide.Name;
            // The value is cloned so the generated initializer does not share nodes with the
            // document's tree.
            memberInitializer.Value = assignment.Expression.Clone() as Expression;

            return memberInitializer;
        }

        /// <summary>
        /// The declaration or assignment the element stands in whose object creation takes the
        /// initializers: a variable initialized with a creation, an assignment of a creation (or,
        /// when it assigns a variable declared bare just before it, that declaration), or a bare
        /// declaration. Null for anything else.
        /// </summary>
        private LanguageElement GetActiveVariableOrAssignment(LanguageElement element)
        {
            // The climb stops at any Member that is not a Variable, so it never leaves the
            // enclosing method. Any other statement met on the way ends the search with null.
            for (LanguageElement current = element; current != null && (!(current is Member) || current is Variable); current = current.Parent)
            {
                InitializedVariable initializedVariable = current as InitializedVariable;
                if (initializedVariable != null)
                    return initializedVariable.Expression is ObjectCreationExpression ? initializedVariable : null;
                if (current is Variable)
                    return current;
                Assignment assignment = current as Assignment;
                if (assignment != null)
                {
                    if (!(assignment.Expression is ObjectCreationExpression) || assignment.LeftSide == null)
                        return null;
                    // With "Point p;" then "p = new Point();", a caret on the assignment returns
                    // the declaration, so both lines are rewritten as one.
                    Variable declaration = assignment.PreviousCodeSibling as Variable;
                    if (declaration != null && !(declaration is InitializedVariable) && declaration.Name == assignment.LeftSide.Name)
                        return declaration;
                    return assignment;
                }
                if (current is Statement)
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the name that the qualifiers of the following statements must match, or an empty
        /// string for other elements.
        /// </summary>
        private string GetActiveElementName(LanguageElement activeElement)
        {
            if (activeElement is Variable)
                return activeElement.Name;
            else
            {
                Assignment activeAssignment = activeElement as Assignment;
                if (activeAssignment != null)
                    return activeAssignment.LeftSide.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// The element's own code comes first. The With-block method calls are appended after it,
        /// and the collected comments are put in front of it. The trailing line terminator is
        /// removed before the text is inserted or previewed.
        /// </summary>
        private string GetElementCode(LanguageElement element, LanguageElementCollection methodCalls, CommentCollection comments)
        {
            string code = CodeRush.Language.GenerateElement(element);

            if (methodCalls != null)
            {
                string name;
                if (element is Assignment)
                    name = (element as Assignment).LeftSide.Name;
                else
                    name = element.Name;

                // The clone's name carries the caret text command, so the tags are removed before
                // the name is used as a call prefix.
                CodeRush.StrUtil.RemoveTagsForPreview(ref name);

                foreach (LanguageElement method in methodCalls)
                {
                    MethodCall methodCallClone = (method as LanguageElement).Clone() as MethodCall;
                    MethodReferenceExpression methodMehopd = methodCallClone.Qualifier as MethodReferenceExpression;

                    string methodCode = CodeRush.Language.GenerateElement(methodCallClone);
                    // A call whose qualifier chain contains member access depends on the With
                    // block. Prefixing it with the variable's name keeps it valid once the block
                    // is removed.
                    if (HasMemberAccessExpressionQualifier(methodMehopd))
                        methodCode = name + methodCode;

                    code += methodCode;
                }
            }

            if (comments != null && comments.Count > 0)
            {
                string commentsCode = string.Empty;
                foreach (Comment comment in comments)
                    commentsCode += CodeRush.Language.GenerateElement(comment);

                code = commentsCode + code;
            }

            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }

        /// <summary>
        /// Apply uses full-block cut ranges so whole lines are removed, while preview uses the bare
        /// element ranges for strikethrough. The bare "p = new ..." assignment is included too,
        /// because its creation now lives in the new statement.
        /// </summary>
        private SourceRangeCollection GetInitializersRanges(LanguageElementCollection initializers, bool isPreview)
        {
            SourceRangeCollection collection = new SourceRangeCollection();

            if (initializers == null)
                return collection;

            foreach (LanguageElement initializer in initializers)
            {
                Assignment assignment = initializer as Assignment;
                LanguageElement parent = assignment.Parent;

                if (!(parent is With))
                    AddInitializerSourceRange(collection, isPreview ? assignment.Range : assignment.GetFullBlockCutRange());
                else
                {
                    // The whole With block is removed when all its assignments are member-access
                    // ones. Its method calls go with it, which works because GetElementCode emits
                    // them again after the new statement.
                    if (WithStatementContainsOnlyInitializers(parent as With))
                        AddInitializerSourceRange(collection, isPreview ? parent.Range : parent.GetFullBlockCutRange());
                    else
                        AddInitializerSourceRange(collection, isPreview ? assignment.Range : assignment.GetFullBlockCutRange());
                }
            }

            return collection;
        }
        /// <summary>
        /// Clones the target and its creation, reuses or creates the initializer, fills it, and
        /// installs the creation as the clone's expression. For a bare declaration the clone is an
        /// InitializedVariable, so "Point p; p.X = 1;" becomes one initialized declaration. Returns
        /// null, with comments null, when no creation can be built.
        /// </summary>
        private LanguageElement GetElementWithInitializers(LanguageElement activeElement, LanguageElementCollection initializers, out CommentCollection comments)
        {
            comments = null;
            if (activeElement == null || initializers == null)
                return null;

            LanguageElement clone = null;
            ObjectCreationExpression initializerExpression = GetInitializerObjectCreationExpression(activeElement, ref clone);
            if (initializerExpression == null || clone == null)
                return null;

            ObjectInitializerExpression initExp = initializerExpression.ObjectInitializer;
            // A creation without an initializer gets an empty one; an existing initializer is kept
            // and extended.
            if (initExp == null)
                initExp = new ObjectInitializerExpression();

            AddInitializersToExpression(initExp, initializers, out comments);

            initializerExpression.ObjectInitializer = initExp;

            if (clone is Assignment)
                (clone as Assignment).Expression = initializerExpression;
            else if (clone is InitializedVariable)
                (clone as InitializedVariable).Expression = initializerExpression;

            return clone;
        }
        /// <summary>
        /// Everything is cloned, so the document tree is untouched until the text edits. The caret
        /// text command is put before the name so inserting the text places the caret there. For
        /// other element kinds, clone stays null and the result is null.
        /// </summary>
        private static ObjectCreationExpression GetInitializerObjectCreationExpression(LanguageElement activeElement, ref LanguageElement clone)
        {
            ObjectCreationExpression initializerExpression = null;

            if (activeElement is InitializedVariable)
            {
                InitializedVariable initializedVariable = activeElement as InitializedVariable;

                clone = initializedVariable.Clone() as InitializedVariable;
                clone.Name = TextCommands.Caret + clone.Name;

                initializerExpression = (initializedVariable.Expression as ObjectCreationExpression).Clone() as ObjectCreationExpression;
            }
            else if (activeElement is Variable)
            {
                Variable variable = activeElement.Clone() as Variable;
                clone = new InitializedVariable(TextCommands.Caret + activeElement.Name);
                (clone as InitializedVariable).MemberTypeReference = (variable.MemberTypeReference.Clone() as TypeReferenceExpression);

                Assignment assignment = activeElement.NextCodeSibling as Assignment;
                // A bare declaration takes its creation from the directly following same-name
                // "new" assignment. Otherwise a creation with the default constructor of the
                // declared type is built.
                if (assignment != null && assignment.LeftSide.Name == activeElement.Name && assignment.Expression is ObjectCreationExpression)
                    initializerExpression = (assignment.Expression.Clone() as ObjectCreationExpression);
                else
                    initializerExpression = new ObjectCreationExpression((variable.MemberTypeReference.Clone() as TypeReferenceExpression));
            }
            else if (activeElement is Assignment)
            {
                Assignment assignment = activeElement as Assignment;

                clone = new Assignment();
                (clone as Assignment).LeftSide = (assignment.LeftSide.Clone() as Expression);
                (clone as Assignment).LeftSide.Name = TextCommands.Caret + assignment.LeftSide.Name;

                initializerExpression = (assignment.Expression.Clone() as ObjectCreationExpression);
            }

            return initializerExpression;
        }

        /// <summary>
        /// Looks only at the direct nodes of the With block. Assignments whose left side is
        /// qualified by member access become initializers, method calls are gathered separately,
        /// and anything else is ignored. Both collections are always non-null.
        /// </summary>
        private LanguageElementCollection GetWithStatementInitializers(LanguageElement nextCodeSibling, out LanguageElementCollection methodCalls)
        {
            methodCalls = new LanguageElementCollection();
            LanguageElementCollection result = new LanguageElementCollection();

            if (nextCodeSibling == null)
                return result;

            With withStatement = nextCodeSibling as With;
            if (withStatement == null)
                return result;

            for (int i = 0; i < withStatement.NodeCount; i++)
            {
                LanguageElement innerElement = withStatement.Nodes[i] as LanguageElement;

                if (innerElement is Assignment)
                {
                    Assignment assignment = innerElement as Assignment;
                    IHasQualifier qualifiedExpresion = assignment.LeftSide as IHasQualifier;

                    if (qualifiedExpresion != null && qualifiedExpresion.Qualifier is MemberAccessExpression)
                        result.Add(assignment);
                }
                else if (innerElement is MethodCall)
                {
                    methodCalls.Add(innerElement);
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up the qualifier chain and returns true at the first member-access qualifier at
        /// any depth.
        /// </summary>
        private bool HasMemberAccessExpressionQualifier(MethodReferenceExpression methodReference)
        {
            if (methodReference == null)
                return false;

            IHasQualifier hasQualifier = methodReference;
            while (hasQualifier != null)
            {
                if (hasQualifier.Qualifier is MemberAccessExpression)
                    return true;

                hasQualifier = hasQualifier.Qualifier as IHasQualifier;
            }

            return false;
        }

        /// <summary>
        /// Accepts only a += whose left side resolves to a delegate element, so += on a number or
        /// string is not taken as an initializer. A new resolver is created on each call.
        /// </summary>
        private bool IsEventSubscribing(Assignment assignment)
        {
            if (assignment == null || assignment.AssignmentOperator != AssignmentOperatorType.PlusEquals)
                return false;

            IExpression leftSide = assignment.LeftSide;
            if (leftSide == null)
                return false;

            SourceTreeResolver resolver = new SourceTreeResolver();
            IElement resolvedElement = leftSide.Resolve(resolver);
            if (resolvedElement == null)
                return false;

            return resolvedElement is IDelegateElement;
        }

        /// <summary>
        /// The left side must be qualified by exactly the active name with no further qualifier.
        /// "p.X = 1" passes, while "p.A.B = 1" fails because its qualifier is named A. Operators
        /// other than = pass only as event subscriptions.
        /// </summary>
        private bool IsValidAssignmentInitializer(LanguageElement nextCodeSibling, LanguageElement activeVar)
        {
            if (nextCodeSibling == null || activeVar == null)
                return false;

            Assignment assignment = nextCodeSibling as Assignment;
            if (assignment == null)
                return false;

            if (assignment.AssignmentOperator != AssignmentOperatorType.Assignment && !IsEventSubscribing(assignment))
                return false;

            IHasQualifier leftSide = assignment.LeftSide as IHasQualifier;
            if (leftSide == null)
                return false;

            string activeElementName = GetActiveElementName(activeVar);

            if (leftSide.Qualifier != null && leftSide.Qualifier.Name == activeElementName && ((IHasQualifier)leftSide.Qualifier).Qualifier == null)
                return true;

            // This also accepts the bare "name = new ..." right after an uninitialized
            // declaration. That assignment supplies the creation expression; a later one creates
            // another object and ends the run.
            if (activeVar is Variable && !(activeVar is InitializedVariable) && activeVar.NextCodeSibling == nextCodeSibling && leftSide.Qualifier == null && assignment.LeftSide.Name == activeElementName && assignment.Expression is ObjectCreationExpression)
                return true;

            return false;
        }

        /// <summary>
        /// Only the With block's expression name is compared to the active name; its contents are
        /// checked later, by GetWithStatementInitializers.
        /// </summary>
        private bool IsValidWithStatementInitializer(LanguageElement nextCodeSibling, LanguageElement activeVar)
        {
            if (nextCodeSibling == null || activeVar == null)
                return false;

            With withStatement = nextCodeSibling as With;
            if (withStatement == null)
                return false;

            Expression expression = withStatement.Expression;
            if (expression == null)
                return false;

            string activeElementName = GetActiveElementName(activeVar);
            if (expression.Name != activeElementName)
                return false;

            return true;
        }

        private void RemoveVariableAndInitializers(TextDocument document, LanguageElement activeElement, SourceRangeCollection initializersRanges)
        {
            if (document == null || activeElement == null || initializersRanges == null)
                return;

            SourceRange varRange = activeElement.Range.Clone();

            // Deleting from the last range to the first keeps the positions still waiting from
            // being shifted. This relies on the ranges being in document order, which is how
            // CollectInitializers adds them.
            for (int i = initializersRanges.Count - 1; i >= 0; i--)
                document.DeleteText(initializersRanges[i]);

            // The declaration is deleted last. It comes before every initializer, so the deletions
            // after it have not moved it.
            document.DeleteText(varRange);
        }

        /// <summary>
        /// Non-assignment nodes such as method calls do not count against the block; any assignment
        /// without a member-access qualifier keeps the block.
        /// </summary>
        private bool WithStatementContainsOnlyInitializers(With withStatement)
        {
            if (withStatement == null)
                return false;

            for (int i = 0; i < withStatement.NodeCount; i++)
            {
                Assignment assignment = withStatement.Nodes[i] as Assignment;
                if (assignment != null)
                {
                    IHasQualifier leftSide = assignment.LeftSide as IHasQualifier;
                    if (leftSide != null && !(leftSide.Qualifier is MemberAccessExpression))
                            return false;
                }
            }

            return true;
        }
        /// <summary>
        /// The ranges and the new code are computed from the tree before any text changes, because
        /// deleting text makes the tree's positions stale. The insertion point is captured first
        /// for the same reason.
        /// </summary>
        private void ConvertToInitializer(TextDocument document, LanguageElement activeVar, LanguageElementCollection initializers, LanguageElementCollection methodCalls)
        {
            if (document == null || activeVar == null || initializers == null)
                return;

            CommentCollection comments;
            SourcePoint previousInsertionPoint = activeVar.Range.Start;

            SourceRangeCollection initializersRanges = GetInitializersRanges(initializers, false);

            LanguageElement elementWithInitializers = GetElementWithInitializers(activeVar, initializers, out comments);
            string newElementCode = GetElementCode(elementWithInitializers, methodCalls, comments);

            RemoveVariableAndInitializers(document, activeVar, initializersRanges);

            // Inserted as a text expansion, so the caret text command in the name is applied
            // rather than written out.
            CodeRush.TextExpansions.Insert(document, previousInsertionPoint, newElementCode, false, true);
        }

        #endregion

        #region Refactoring methods

        private void ApplyRefactoring(TextDocument document, LanguageElement activeVar)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (activeVar == null)
            {
                Log.SendErrorWithStackTrace("Active Variable or Assignment is null.");
                return;
            }

            LanguageElementCollection methodCalls;
            LanguageElementCollection initializers = CollectInitializers(activeVar, out methodCalls);
            if (initializers == null)
            {
                Log.SendErrorWithStackTrace("Can't find type initalizers.");
                return;
            }

            ConvertToInitializer(document, activeVar, initializers, methodCalls);
        }
        #endregion

        #region Event handlers

        private void rpConvertToInitilizer_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the Basic and CSharp language IDs are supported; the With-block handling
            // applies to Basic code.
            ea.Handled = ea.LanguageID == "Basic" || ea.LanguageID == "CSharp";
        }

        private void rpConvertToInitilizer_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        private void rpConvertToInitilizer_Apply(object sender, ApplyContentEventArgs ea)
        {
            // The active element is found again from the event element rather than reused from the
            // availability check.
            LanguageElement activeVar = GetActiveVariableOrAssignment(ea.Element);
            ApplyRefactoring(ea.TextDocument, activeVar);
        }

        private void rpConvertToInitilizer_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement activeVar = GetActiveVariableOrAssignment(ea.Element);
            if (activeVar == null)
                return;

            CommentCollection comments;
            LanguageElementCollection methodCalls;
            LanguageElementCollection initializers = CollectInitializers(activeVar, out methodCalls);

            LanguageElement elementWithInitializers = GetElementWithInitializers(activeVar, initializers, out comments);

            string codePreview = GetElementCode(elementWithInitializers, methodCalls, comments);
            // The caret command is meant only for insertion, so it is removed from the preview
            // text.
            codePreview = codePreview.Replace(TextCommands.Caret, string.Empty);

            SourceRangeCollection strikethroughRanges = GetInitializersRanges(initializers, true);
            // The declaration's own range is struck through along with the initializers, because
            // the preview replaces both.
            strikethroughRanges.Add(activeVar.Range.Clone());

            ea.AddCodePreview(activeVar.Range.Start, codePreview);
            foreach (SourceRange range in strikethroughRanges)
                ea.AddStrikethrough(range);
        }

        #endregion
    }
}
