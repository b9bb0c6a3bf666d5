using System;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using EnvDTE;
using DevExpress.ZenmeRix.TextBuffers;
using UI = DevExpress.Refactor.Core.UI;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace Refactor_Formatting
{
    public class RemoveEmptyEventHandler : StandardPlugIn
    {
        private const string STR_Aspx = ".aspx";
        private const string STR_NotImplementedException = "System.NotImplementedException";
        private const string STR_ExceptionMessage = "\"The method or operation is not implemented.\"";

        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveHandler;

        public RemoveEmptyEventHandler()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        private System.ComponentModel.IContainer components = null;

        public void LoadUserInterfaceText()
        {
            // These replace the placeholder texts set in InitializeComponent, so this must run
            // after it.
            rpRemoveHandler.ActionHintText = DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.ActionHintText;
            rpRemoveHandler.Description = DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.Description;
            rpRemoveHandler.DisplayName = DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.Name;
            rpRemoveHandler.CodeIssueMessage = "Empty event handler";
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Reference searches need a parsed solution, so availability waits for this event.
            // FinalizePlugIn unsubscribes it again.
            EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
        }

        public override void FinalizePlugIn()
        {
            EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.rpRemoveHandler = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveHandler)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveHandler
            // 
            this.rpRemoveHandler.ActionHintText = "$Remove Handler";
            this.rpRemoveHandler.AutoActivate = true;
            this.rpRemoveHandler.AutoUndo = false;
            this.rpRemoveHandler.Description = "$Removes active event handler.";
            this.rpRemoveHandler.ProviderName = "Remove Event Handler";
            this.rpRemoveHandler.Register = true;
            this.rpRemoveHandler.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveHandler_CheckAvailability);
            this.rpRemoveHandler.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveHandler_PreparePreview);
            this.rpRemoveHandler.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveHandler_Apply);
            // 
            // RemoveEmptyEventHandler
            // 
            this.AfterClosingSolution += new DefaultHandler(this.RemoveEmptyEventHandler_AfterClosingSolution);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveHandler)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Helper Methods

        #region AspxVS2005TextDocument(TextDocument document)
        /// <summary>
        /// Determines whether or not a given <see cref="TextDocument"/> object
        /// represents an ASPX file for a VS 2005 solution.
        /// </summary>
        /// <param name="document">A <see cref="TextDocument"/>.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool AspxVS2005TextDocument(TextDocument document)
        {
            if (document == null)
            {
                return false;
            }

            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.v80_2005))
            {
                return false;
            }

            // Only the last extension is stripped before the check, so "Default.aspx.cs" gives
            // "Default.aspx" and matches. "Default.aspx" gives "Default" and does not. This is
            // therefore true for code-behind documents, not for the markup file itself.
            return System.IO.Path.GetFileNameWithoutExtension(document.Name).ToLower().EndsWith(STR_Aspx);
        }
        #endregion
        #region CanRemoveEmptyAspxVS2005Handler(TextDocument document, Method method)
        /// <summary>
        /// Determines whether or not we can remove the empty event handler
        /// in a .ASPX file for a VS 2005 solution.
        /// </summary>
        /// <param name="document">A <see cref="TextDocument"/>.</param>
        /// <param name="method">A <see cref="Method"/>.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool CanRemoveEmptyAspxVS2005Handler(TextDocument document, Method method)
        {
            if (document == null || method == null)
            {
                return false;
            }

            return FindServerControlElement(document, method.Name) != null;
        }
        #endregion
        #region MethodBodyIsEmpty(NodeList nodes)
        /// <summary>
        /// Determines whether or not a given node list represents whitespace
        /// (a.k.a., the body of a method).
        /// </summary>
        /// <param name="nodes">A <see cref="NodeList"/>.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool MethodBodyIsEmpty(NodeList nodes)
        {
            if (nodes == null)
            {
                return false;
            }

            // An empty node list leaves this true, so a body with no statements counts as empty. A
            // body holding only comments counts as empty as well.
            bool bTextNodesFound = true;
            foreach(LanguageElement element in nodes)
            {
                if (!(element is Comment))
                {
                    bTextNodesFound = false;
                    break;
                }
            }

            if (bTextNodesFound)
            {
                return true;
            }

            // The only non-comment body accepted is exactly one statement, a throw. A comment next
            // to that throw makes the count 2 and rejects the body.
            if(nodes.Count != 1)
            {
                return false;
            }

            Throw throwStatement = nodes[0] as Throw;
            if(throwStatement == null)
            {
                return false;
            }

            if(!IsNotImplementedExceptionStatement(throwStatement))
            {
                return false;
            }

            return true;
        }
        #endregion
        #region MethodBodyIsEmpty(Method method)
        /// <summary>
        /// Determines whether or not a given <see cref="Method"/> object
        /// represents an empty method body.
        /// </summary>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool MethodBodyIsEmpty(Method method)
        {
            if (method == null)
            {
                return false;
            }

            SourceRange bodyRange = method.BlockCodeRange;
            // An empty block range means there is no body to inspect, as with an abstract or
            // extern declaration. Such a method is never empty.
            if (bodyRange.IsEmpty)
            {
                return false;
            }

            // The raw block text is tried first. Whitespace, or nothing at all, between the braces
            // is empty without looking at nodes. The text is read from the method's own document,
            // and only when that document is open.
            TextDocument bodyDocument = method.Document as TextDocument;
            if (bodyDocument != null)
            {
                string body = bodyDocument.GetText(bodyRange);
                if (CodeRush.StrUtil.IsNullOrEmpty(body.Trim()))
                {
                    return true;
                }
            }

            return MethodBodyIsEmpty(method.Nodes);
        }
        #endregion
        #region ValidASPEventAttribute(HtmlAttribute attribute)
        /// <summary>
        /// Determines whether or not a given <see cref="HtmlAttribute"/>
        /// object represents an event hookup attribute in an ASP.NET (ASPX) file.
        /// </summary>
        /// <param name="attribute">An <see cref="HtmlAttribute"/> instance.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool ValidASPEventAttribute(HtmlAttribute attribute)
        {
            if (attribute == null)
            {
                return false;
            }

            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.v80_2005))
            {
                return false;
            }

            string name = attribute.Name;
            // Only attributes whose names start with "On" are event hookups, such as OnClick. The
            // comparison is case-sensitive.
            if (name == null || !name.StartsWith("On"))
            {
                return false;
            }

            TextDocument document = (TextDocument)attribute.Document;
            if (document == null)
            {
                return false;
            }

            // Unlike AspxVS2005TextDocument, this checks the full file name, so it is true for the
            // markup file "Default.aspx" and not for "Default.aspx.cs".
            if (!System.IO.Path.GetFileName(document.Name).ToLower().EndsWith(STR_Aspx))
            {
                return false;
            }

            // The attribute is only accepted when the code-behind holds an event handler of that
            // name whose body is empty.
            string methodName = attribute.Value;
            return FindASPAttributeEventHandler((TextDocument)attribute.Document, methodName) != null;
        }
        #endregion
        #region IsValidSelection(Method method, SourceRange selectionRange, SourcePoint caret)
        /// <summary>
        /// Determines whether or not the given <see cref="Method"/> instance represents a
        /// valid selection that can be removed.
        /// </summary>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        /// <param name="selectionRange">A <see cref="SourceRange"/> struct.</param>
        /// <param name="caret">A <see cref="SourcePoint"/> struc.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool IsValidSelection(Method method, SourceRange selectionRange, SourcePoint caret)
        {
            if (method == null)
            {
                return false;
            }

            SourcePoint methodStart = method.Range.Start;
            SourcePoint methodEnd = method.Range.End;
            SourcePoint selectionStart = selectionRange.Start;
            SourcePoint selectionEnd = selectionRange.End;

            // An empty selection or a plain caret is always accepted. A real selection must lie
            // entirely within the method's range. The caret argument is not consulted.
            if (selectionRange.IsEmpty || selectionRange.IsPoint) return true;
            if (selectionStart < methodStart || selectionEnd > methodEnd) return false;

            return true;
        }
        #endregion
        #region ValidMethodAttributes(Method method)
        /// <summary>
        /// Determines whether or not a given <see cref="Method"/> instance represents a
        /// handler without any extra attributes.
        /// </summary>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool ValidMethodAttributes(Method method)
        {
            if (method == null)
            {
                return false;
            }

            // Any one of these modifiers means the method is not treated as a plain handler, so
            // the refactoring is offered only for ordinary instance methods.
            return !method.IsAbstract &&
                !method.IsActivatedGeneric &&
                !method.IsAuto &&
                !method.IsClassOperator &&
                !method.IsConst &&
                !method.IsConstructor &&
                !method.IsDefault &&
                !method.IsDestructor &&
                !method.IsExplicit &&
                !method.IsExplicitCast &&
                !method.IsExplicitInterfaceMember &&
                !method.IsExtern &&
                !method.IsFinalizer &&
                !method.IsFriend &&
                !method.IsGeneric &&
                !method.IsImplicitCast &&
                !method.IsInline &&
                !method.IsMutable &&
                !method.IsNew &&
                !method.IsOverloads &&
                !method.IsOverride &&
                !method.IsReadOnly &&
                !method.IsRegister &&
                !method.IsSealed &&
                !method.IsStatic &&
                !method.IsTypeDef &&
                !method.IsUnsafe &&
                !method.IsVirtual &&
                !method.IsVolatile &&
                !method.IsWithEvents &&
                !method.IsWriteOnly;
        }
        #endregion
        #region ValidMethodVisibility(Method method)
        /// <summary>
        /// Determines whether or not a given <see cref="Method"/> instance represents a
        /// private or protected handler.
        /// </summary>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool ValidMethodVisibility(Method method)
        {
            if (method == null)
            {
                return false;
            }

            // Only private or protected methods qualify. Internal and public methods are excluded.
            return
                method.Visibility == MemberVisibility.Private ||
                method.Visibility == MemberVisibility.Protected;
        }
        #endregion
        #region IsNotImplementedExceptionStatement(IThrowStatement statement)
        /// <summary>
        /// Accepts a throw of a new object in two ways. The first is a single primitive argument
        /// equal to the default NotImplementedException message. The constant keeps its surrounding
        /// quote characters, so it is compared with the literal as it appears in the source. The
        /// second is a type that resolves to System.NotImplementedException.
        /// </summary>
        private bool IsNotImplementedExceptionStatement(IThrowStatement statement)
        {
            if (statement == null)
            {
                return false;
            }

            IObjectCreationExpression expr = statement.Expression as IObjectCreationExpression;
            if (expr == null)
            {
                return false;
            }

            IExpressionCollection args = expr.Arguments;
            if (args != null && args.Count == 1)
            {
                IPrimitiveExpression primitive = args[0] as IPrimitiveExpression;
                // A single argument that is not a primitive value, such as a variable or a call,
                // rejects the statement outright. The type check is not tried.
                if (primitive == null || primitive.Value == null)
                {
                    return false;
                }

                if (primitive.Value as string == STR_ExceptionMessage)
                {
                    return true;
                }
            }

            ITypeReferenceExpression typeReferenceExpr = expr.ObjectType;
            if (typeReferenceExpr != null)
            {
                // Without a resolver or a resolvable declaration the type cannot be confirmed, and
                // the statement is not treated as empty.
                ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                if (resolver != null)
                {
                    ITypeElement declaration = resolver.GetDeclaration(typeReferenceExpr) as ITypeElement;
                    if (declaration != null)
                    {
                        if (declaration.FullName == STR_NotImplementedException)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region GetAvailability(CheckAvailabilityEventArgs ea)
        /// <summary>
        /// Determines the availability of the remove event handler refactoring.
        /// </summary>
        /// <param name="ea">A <see cref="CheckAvailabilityEventArgs"/> instance.</param>
        /// <returns>A <see cref="RefactoringAvailability"/> value.</returns>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            // A caret on a markup event attribute has no enclosing method. That case is judged on
            // the attribute alone.
            Method activeMethod = GetActiveMethod(ea.Element);
            if (activeMethod == null)
            {
                if(ea.Element is HtmlAttribute && ValidASPEventAttribute(ea.Element as HtmlAttribute))
                {
                    return RefactoringAvailability.Available;
                }
                else
                {
                    return RefactoringAvailability.NotAvailable;
                }
            }

            // The checks go from cheapest to most expensive. Visibility and modifiers come first,
            // then the body text, and the reference search over the project runs last.
            if (!ValidMethodVisibility(activeMethod))
            {
                return RefactoringAvailability.NotAvailable;
            }

            if (!ValidMethodAttributes(activeMethod))
            {
                return RefactoringAvailability.NotAvailable;
            }

            if (!MethodBodyIsEmpty(activeMethod))
            {
                return RefactoringAvailability.NotAvailable;
            }

            if (!IsValidSelection(activeMethod, ea.SelectionRange, ea.Caret))
            {
                return RefactoringAvailability.NotAvailable;
            }

            // A Handles clause carries the subscription on the method itself, so deleting the
            // method removes it and no separate assignment is needed.
            if (activeMethod.Handles != null && activeMethod.Handles.Count > 0)
            {
                return RefactoringAvailability.Available;
            }

            // In a code-behind file the hookup may live only as a markup attribute with no code
            // reference. Finding a control whose attribute names this method is enough here.
            if (AspxVS2005TextDocument(ea.TextDocument) && CanRemoveEmptyAspxVS2005Handler(ea.TextDocument, activeMethod))
            {
                return RefactoringAvailability.Available;
            }

            IElement eventHandlerReference = GetEventReference(activeMethod);
            if (eventHandlerReference == null)
            {
                return RefactoringAvailability.NotAvailable;
            }

            // A reference whose parent is a variable declared by a markup tag is a markup
            // subscription, and no assignment is looked for.
            if (IsAspxEventSubscription(eventHandlerReference))
            {
                return RefactoringAvailability.Available;
            }

            LanguageElement reference = eventHandlerReference.ToLanguageElement();
            if (reference == null)
            {
                return RefactoringAvailability.NotAvailable;
            }

            // The single reference must sit inside a "+=" assignment that names this method. Any
            // other use, such as a call or a delegate passed elsewhere, leaves the refactoring
            // unavailable.
            Assignment assignment = GetEventAssignment(reference, activeMethod.Name);
            if (assignment == null)
            {
                return RefactoringAvailability.NotAvailable;
            }

            return RefactoringAvailability.Available;
        }
        #endregion
        #region AttributesContainEventHookup(ServerControlElement element, string methodName)
        /// <summary>
        /// Determines whether or not the attributes of a given control contains a named
        /// event hookup attribute.
        /// </summary>
        /// <param name="element">
        /// A <see cref="ServerControlElement"/> representing a control of some time.
        /// </param>
        /// <param name="methodName">
        /// A <see cref="System.String"/> representing the name of the method to find.
        /// </param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool AttributesContainEventHookup(ServerControlElement element, string methodName)
        {
            if (element == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return false;
            }

            // Matches on attribute values only, whatever the attribute name, so any attribute
            // whose value equals the method name counts.
            foreach (HtmlAttribute attr in element.Attributes)
            {
                if (attr.Value == methodName)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
        #region FindProjectItem(SourceFile fileNode)
        /// <summary>
        /// Find a project item from a given <see cref="SourceFile"/> instance.
        /// </summary>
        /// <param name="fileNode">A <see cref="SourceFile"/> instance.</param>
        /// <returns>A <see cref="ProjectItem"/> instance.</returns>
        private ProjectItem FindProjectItem(SourceFile fileNode)
        {
            if (fileNode == null)
            {
                return null;
            }

            return CodeRush.Solution.Active.FindProjectItem(fileNode.Name);
        }
        #endregion
        #region FindASPAttributeEventHandler(TextDocument document, string methodName)
        /// <summary>
        /// Find the definition of an event hookup method from an .aspx page.
        /// </summary>
        /// <param name="document">The current text document instance.</param>
        /// <param name="methodName">The name of the method to find.</param>
        /// <returns>A <see cref="Method"/> instance.</returns>
        private Method FindASPAttributeEventHandler(TextDocument document, string methodName)
        {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return null;
            }

            string codeBehindDocPath = GetCodeBehindDocumentPath(document);
            if (CodeRush.StrUtil.IsNullOrEmpty(codeBehindDocPath))
            {
                return null;
            }

            SourceFile codeBehindSourceFile = GetCodeBehindSourceFile(document, codeBehindDocPath);
            if (codeBehindSourceFile == null)
            {
                return null;
            }

            return FindASPAttributeEventHandlerInFile(codeBehindSourceFile, methodName);
        }
        #endregion
        #region FindASPAttributeEventHandlerInFile(SourceFile codeBehindFile, string methodName)
        /// <summary>
        /// Find a given named event hookup method from an .aspx.cs file.
        /// </summary>
        /// <param name="codeBehindFile">
        /// A <see cref="SourceFile"/> representing a given .aspx.cs file.
        /// </param>
        /// <param name="methodName">
        /// A <see cref="System.String"/> representing the name of the method to find.
        /// </param>
        /// <returns>A <see cref="Method"/> instance.</returns>
        private Method FindASPAttributeEventHandlerInFile(SourceFile codeBehindFile, string methodName)
        {
            if (codeBehindFile == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return null;
            }

            return FindASPAttributeEventHandlerInFileInNodes(codeBehindFile.Nodes, methodName);
        }
        #endregion
        #region FindASPAttributeEventHandlerInFileInNodes(NodeList nodes, string methodName)
        /// <summary>
        /// A depth-first search through nested types and members. The first match wins, and it must
        /// have the given name, be an event handler and have an empty body. Non-empty overloads
        /// with the same name are passed over.
        /// </summary>
        Method FindASPAttributeEventHandlerInFileInNodes(NodeList nodes, string methodName)
        {
            if (nodes == null || nodes.Count == 0 || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return null;
            }

            for (int i = 0; i < nodes.Count; ++i)
            {
                LanguageElement element = (LanguageElement)nodes[i];
                Method method = element as Method;
                if(method != null)
                {
                    if (method.Name == methodName && method.IsEventHandler() && MethodBodyIsEmpty(method))
                    {
                        return method;
                    }
                }

                Method foundMethod = FindASPAttributeEventHandlerInFileInNodes(element.Nodes, methodName);
                if(foundMethod != null)
                {
                    return foundMethod;
                }
            }

            return null;
        }
        #endregion
        #region FindServerControlElement(TextDocument document, string methodName)
        /// <summary>
        /// Find a server control element from a .aspx file.
        /// </summary>
        /// <param name="document">The current text document instance.</param>
        /// <param name="methodName">The name of the method to find.</param>
        /// <returns>A <see cref="ServerControlElement"/> instance.</returns>
        private ServerControlElement FindServerControlElement(TextDocument document, string methodName)
        {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return null;
            }

            string markupDocPath = GetMarkupDocumentPath(document);
            if (CodeRush.StrUtil.IsNullOrEmpty(markupDocPath))
            {
                return null;
            }

            SourceFile markupSourceFile = GetMarkupSourceFile(document, markupDocPath);
            if (markupSourceFile == null)
            {
                return null;
            }

            return FindServerControlElementInFile(markupSourceFile, methodName);
        }
        #endregion
        #region FindServerControlElementInFile(SourceFile markupFile, string methodName)
        /// <summary>
        /// Find a given named server control element.
        /// </summary>
        /// <param name="markupFile">
        /// A <see cref="SourceFile"/> representing a given file on disk.
        /// </param>
        /// <param name="methodName">
        /// A <see cref="System.String"/> representing the name of the method to find.
        /// </param>
        /// <returns>A <see cref="ServerControlElement"/> instance.</returns>
        private ServerControlElement FindServerControlElementInFile(SourceFile markupFile, string methodName)
        {
            if (markupFile == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return null;
            }

            return FindServerControlElementInNodes(markupFile.Nodes, methodName);
        }
        #endregion
        #region FindServerControlElementInNodes(NodeList nodes, string methodName)
        /// <summary>
        /// A depth-first search through both child nodes and detail nodes, since a server control
        /// can sit in either list. The first control carrying the hookup is returned.
        /// </summary>
        private ServerControlElement FindServerControlElementInNodes(NodeList nodes, string methodName)
        {
            if (nodes == null || nodes.Count == 0 || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return null;
            }

            for (int i = 0; i < nodes.Count; ++i)
            {
                LanguageElement element = (LanguageElement)nodes[i];
                if (element is ServerControlElement)
                {
                    if (AttributesContainEventHookup((ServerControlElement)element, methodName))
                    {
                        return (ServerControlElement)element;
                    }
                }

                ServerControlElement foundControl = FindServerControlElementInNodes(element.Nodes, methodName);
                if (foundControl != null)
                {
                    return foundControl;
                }

                foundControl = FindServerControlElementInNodes(element.DetailNodes, methodName);
                if (foundControl != null)
                {
                    return foundControl;
                }
            }

            return null;
        }
        #endregion
        #region GetActiveMethod()
        /// <summary>
        /// Gets the active <see cref="Method" /> instance from the current element.
        /// </summary>
        /// <returns>A <see cref="Method"/> instance.</returns>
        private Method GetActiveMethod(LanguageElement element)
        {
            if (element == null)
            {
                return null;
            }

            Method method = element as Method;
            if (method == null)
            {
                // A caret anywhere inside a method, such as on a statement or a parameter,
                // resolves to that method.
                method = element.GetParent(LanguageElementType.Method) as Method;
            }

            return method;
        }
        #endregion
        #region IsAspxEventSubscription(IElement reference)
        /// <summary>
        /// Determines whether or not a given reference is part of an event
        /// subscription in a .aspx file.
        /// </summary>
        /// <param name="reference">An <see cref="IElement"/> instance.</param>
        /// <returns>A <see cref="System.Boolean"/> value.</returns>
        private bool IsAspxEventSubscription(IElement reference)
        {
            if (reference == null)
            {
                return false;
            }

            IBaseVariable variable = reference.Parent as IBaseVariable;
            return variable != null && variable.IsAspxTag;
        }
        #endregion
        #region GetAspxEventSubsciption(IElement reference)
        /// <summary>
        /// Gets an event handler definition in a .aspx file.
        /// </summary>
        /// <param name="reference">An <see cref="IElement"/> representing an event handler definition in a .aspx file.</param>
        /// <returns>A <see cref="LanguageElement"/> instance.</returns>
        private LanguageElement GetAspxEventSubsciption(IElement reference)
        {
            // A fake node has no real source position to remove, so it yields nothing.
            if (reference == null || reference.IsFakeNode)
            {
                return null;
            }

            IBaseVariable variable = reference.Parent as IBaseVariable;
            if (variable != null && variable.IsAspxTag)
            {
                ISourceFile fileNode = reference.FirstFile;
                if (fileNode != null)
                {
                    SourceFile sourceFile = fileNode.ToLanguageElement() as SourceFile;
                    if (sourceFile != null)
                    {
                        // Returns the markup node found at the start of the reference's name in
                        // its own file, not the reference itself.
                        return sourceFile.GetNodeAt(reference.FirstNameRange.Start);
                    }
                }
            }

            return null;
        }
        #endregion
        #region GetCodeBehindDocumentPath(TextDocument document)
        /// <summary>
        /// Gets the code behind file path for a given markup file.
        /// </summary>
        /// <param name="document">The current text document instance.</param>
        /// <returns>A <see cref="string"/> value.</returns>
        private string GetCodeBehindDocumentPath(TextDocument document)
        {
            if (document == null)
            {
                return string.Empty;
            }

            // docPath selects the code-behind that belongs to this markup document.
            string docPath = document.FullName;
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
            {
                project = document.ProjectElement;
            }

            if (project == null)
            {
                return string.Empty;
            }

            // Returns the first project file whose name, minus its last extension, ends with
            // ".aspx", while the full name does not, as in "Page.aspx.cs" or "Page.aspx.vb".
            // The file's path minus its last extension must equal the document's full path. The
            // length test rules out a name with no extension.
            foreach (SourceFile file in project.AllFiles)
            {
                string supposedCodeBehindFilePath = file.Name;
                string currentFileName = System.IO.Path.GetFileName(supposedCodeBehindFilePath);
                string supposedFileName = System.IO.Path.GetFileNameWithoutExtension(supposedCodeBehindFilePath);
                if(!currentFileName.EndsWith(STR_Aspx) && supposedFileName.EndsWith(STR_Aspx)
                    && supposedFileName.Length < currentFileName.Length
                    && string.Compare(System.IO.Path.ChangeExtension(supposedCodeBehindFilePath, null), docPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return supposedCodeBehindFilePath;
                }
            }

            return string.Empty;
        }
        #endregion
        #region GetCodeBehindSourceFile(TextDocument document, string codeBehindDocPath)
        /// <summary>
        /// Gets the .aspx.cs <see cref="SourceFile" /> instance from a given .aspx
        /// <see cref="TextDocument" /> object.
        /// </summary>
        /// <param name="document">
        /// A <see cref="TextDocument" /> object representing a .aspx file.
        /// </param>
        /// <param name="codeBehindDocPath">The code behind document path.</param>
        /// <returns></returns>
        private SourceFile GetCodeBehindSourceFile(TextDocument document, string codeBehindDocPath)
        {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(codeBehindDocPath))
            {
                return null;
            }

            // The active project is preferred, and the document's project is used only when there
            // is none.
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
            {
                project = document.ProjectElement;
            }

            if (project == null)
            {
                return null;
            }

            return project.FindDiskFile(codeBehindDocPath);
        }
        #endregion
        #region GetEventAssignment(LanguageElement reference)
        /// <summary>
        /// Gets an event assignment from a given reference.
        /// </summary>
        /// <param name="reference">A <see cref="LanguageElement" /> instance.</param>
        /// <returns>An <see cref="Assignment" /> instance.</returns>
        private Assignment GetEventAssignment(LanguageElement reference)
        {
            return GetEventAssignment(reference, String.Empty, false);
        }

        /// <summary>
        /// Gets an event assignment from a given reference.
        /// </summary>
        /// <param name="reference">A <see cref="LanguageElement" /> instance.</param>
        /// <param name="methodName">The name of the method to find.</param>
        /// <returns>An <see cref="Assignment" /> instance.</returns>
        private Assignment GetEventAssignment(LanguageElement reference, string methodName)
        {
            return GetEventAssignment(reference, methodName, true);
        }

        /// <summary>
        /// Gets an event assignment from a given reference.
        /// </summary>
        /// <param name="reference">A <see cref="LanguageElement" /> instance.</param>
        /// <param name="methodName">The name of the method to find.</param>
        /// <param name="validate">Identifies whether or not we should validate the assignment (false only on first check).</param>
        /// <returns>An <see cref="Assignment" /> instance.</returns>
        private Assignment GetEventAssignment(LanguageElement reference, string methodName, bool validate)
        {
            if (reference == null)
            {
                return null;
            }

            Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null)
            {
                return null;
            }

            if (!validate)
            {
                return assignment;
            }

            return ValidateAssignment(assignment, methodName);
        }
        #endregion
        #region GetEventNameExpression(ExpressionCollection arguments)
        /// <summary>
        /// Gets the event name expression from a given event hookup expression.
        /// </summary>
        /// <param name="arguments">An <see cref="ExpressionCollection"/> instance.</param>
        /// <returns>An <see cref="Expression"/> instance.</returns>
        private Expression GetEventNameExpression(ExpressionCollection arguments)
        {
            // Finds the argument of a delegate creation that names the handler. In C# it is the
            // single argument, as in new EventHandler(Button1_Click). In C++ it is the second of
            // two, as in gcnew EventHandler(this, &Form1::Button1_Click). Any other language or
            // argument count gives null.
            if (arguments == null || arguments.Count < 1)
            {
                return null;
            }

            int eventNameIndex = -1;
            if (CodeRush.Language.IsCSharp && arguments.Count == 1)
            {
                eventNameIndex = 0;
            }
            else if (CodeRush.Language.IsCPlusPlus && arguments.Count == 2)
            {
                eventNameIndex = 1;
            }

            if (eventNameIndex == -1)
            {
                return null;
            }

            return arguments[eventNameIndex];
        }
        #endregion
        #region GetEventReference(Method method)
        /// <summary>
        /// Gets the event reference for a given method.
        /// </summary>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        /// <returns>A <see cref="LanguageElement"/> instance.</returns>
        private IElement GetEventReference(Method method)
        {
            if (method == null)
            {
                return null;
            }

            // References are searched across the method's whole project. Exactly one reference is
            // required. None means nothing is subscribed, and more than one would leave it unclear
            // which subscription to remove, so both give null.
            ReferenceSearcher searcher = new ReferenceSearcher();
            LanguageElement active = method.Project as LanguageElement;
            IElementCollection references = searcher.FindLiteReferences(active, method);
            if(references == null || references.Count != 1)
            {
                return null;
            }

            return references[0];
        }
        #endregion
        #region GetHookupAttributeRange(ServerControlElement controlElement, string methodName)
        /// <summary>
        /// Gets a hookup attribute range for a given (named) method.
        /// </summary>
        /// <param name="controlElement">A <see cref="ServerControlElement"/> instance.</param>
        /// <param name="methodName">The name of the method to find.</param>
        /// <returns>A <see cref="SourceRange"/> struct.</returns>
        private SourceRange GetHookupAttributeRange(ServerControlElement controlElement, string methodName)
        {
            if (controlElement == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return SourceRange.Empty;
            }

            foreach (HtmlAttribute attribute in controlElement.Attributes)
            {
                if(attribute.Value == methodName)
                {
                    return attribute.Range;
                }
            }

            return SourceRange.Empty;
        }
        #endregion
        #region GetMarkupDocumentPath(TextDocument document)
        /// <summary>
        /// Gets the markup file path for a given code-behind file.
        /// </summary>
        /// <param name="document">The current text document instance.</param>
        /// <returns>A <see cref="string"/> value.</returns>
        private string GetMarkupDocumentPath(TextDocument document)
        {
            if(document == null)
            {
                return string.Empty;
            }

            // Drops the last extension to go from code-behind to markup. For example,
            // "C:\Site\Default.aspx.cs" gives "C:\Site\Default.aspx". A path with no extension
            // comes back unchanged.
            string docPath = document.FullName;
            string directory = System.IO.Path.GetDirectoryName(docPath);
            string filename = System.IO.Path.GetFileNameWithoutExtension(docPath);
            return System.IO.Path.Combine(directory, filename);
        }
        #endregion
        #region GetMarkupSourceFile(TextDocument document, string markupDocPath)
        /// <summary>
        /// Gets the .aspx <see cref="SourceFile" /> instance from a given .aspx.cs
        /// <see cref="TextDocument" /> object.
        /// </summary>
        /// <param name="document">
        /// A <see cref="TextDocument" /> object representing a .aspx.cs file.
        /// </param>
        /// <param name="markupDocPath">The markup document path.</param>
        /// <returns>
        /// A <see cref="SourceFile" /> object representing the .aspx file for the
        /// given .aspx.cs file.
        /// </returns>
        private SourceFile GetMarkupSourceFile(TextDocument document, string markupDocPath)
        {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(markupDocPath))
            {
                return null;
            }

            // Unlike GetCodeBehindSourceFile, there is no fallback to the document's own project.
            // Without an active project no markup file is found.
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
            {
                return null;
            }

            return project.FindDiskFile(markupDocPath);
        }
        #endregion
        #region GetEventHandlerRemoveRange(Method method)
        /// <summary>
        /// Gets a remove range for an event handler given its method definition.
        /// </summary>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        /// <returns>
        /// A <see cref="SourceRange"/> struct.
        /// </returns>
        private SourceRange GetEventHandlerRemoveRange(Method method)
        {
            if(method != null)
            {
                // The full block cut range takes in the method's surrounding lines as well as its
                // braces, so no blank gap is left behind.
                return method.GetFullBlockCutRange();
            }

            return SourceRange.Empty;
        }
        #endregion
        #region MakeFileWritableIfNeeded(string path)
        /// <summary>
        /// Makes a given file writable if it isn't already.
        /// </summary>
        /// <param name="path">The path to the file to inspect.</param>
        private void MakeFileWritableIfNeeded(string path)
        {
            FileInfo file = new FileInfo(path);
            // Only the read-only bit is cleared, and all other attributes are kept. Refresh
            // re-reads the file's state after the change.
            if((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                file.Attributes = file.Attributes & ~FileAttributes.ReadOnly;
                file.Refresh();
            }
        }
        #endregion
        #region ValidateAssignment(Assignment assignment, string methodName)
        /// <summary>
        /// Validates an assignment.
        /// </summary>
        /// <param name="assignment">An <see cref="Assignment" /> instance.</param>
        /// <param name="methodName">A <see cref="System.String" /> containing the method name to validate.</param>
        /// <returns>An <see cref="Assignment" /> instance.</returns>
        private Assignment ValidateAssignment(Assignment assignment, string methodName)
        {
            if (assignment == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return null;
            }

            // Only "+=" counts as a subscription. "-=" and "=" are rejected, so an unsubscribe is
            // never removed in place of the hookup.
            if (assignment.AssignmentOperator != AssignmentOperatorType.PlusAssignment)
            {
                return null;
            }

            Expression nameExpr = null;
            Expression assignmentExpr = assignment.Expression;
            // A delegate creation supplies the handler name through its arguments. A plain method
            // reference, as in "x.Click += Button1_Click", is the name itself.
            if (assignmentExpr is ObjectCreationExpression)
            {
                nameExpr = GetEventNameExpression(((ObjectCreationExpression)assignmentExpr).Arguments);
            }
            else if (assignmentExpr is ElementReferenceExpression)
            {
                nameExpr = assignmentExpr;
            }

            // An address-of wrapper, as produced by C++ "&Form1::Button1_Click", is unwrapped to
            // the referenced name.
            if (nameExpr is AddressOfExpression)
            {
                nameExpr = ((AddressOfExpression)(nameExpr as AddressOfExpression)).Expression;
            }

            if (nameExpr == null)
            {
                return null;
            }

            string eventName = nameExpr.Name;
            if (eventName == methodName)
            {
                return assignment;
            }

            // A C++ qualified name such as "Form1::Button1_Click" does not equal the plain method
            // name, so a suffix match is accepted for it only.
            if (nameExpr is CppQualifiedElementReference)
            {
                if (eventName.EndsWith(methodName))
                {
                    return assignment;
                }
            }

            return null;
        }
        #endregion

        #region ReplaceServerControlElement(TextDocument document, ServerControlElement controlElement, string methodName)
        /// <summary>
        /// Replaces a given server control element to not contain a specific event
        /// hookup.
        /// </summary>
        /// <param name="document">The current text document instance.</param>
        /// <param name="controlElement">A <see cref="ServerControlElement"/> instance.</param>
        /// <param name="methodName">The name of the method to find.</param>
        private void ReplaceServerControlElement(TextDocument document, ServerControlElement controlElement, string methodName)
        {
            if (document == null || controlElement == null || CodeRush.StrUtil.IsNullOrEmpty(methodName))
            {
                return;
            }

            // The clone is edited so the parsed element is left alone until its text is replaced.
            // The break is required because removing from the collection inside foreach would
            // otherwise invalidate the enumerator. Only the first attribute whose value matches is
            // removed.
            ServerControlElement clone = (ServerControlElement)controlElement.Clone();

            foreach (HtmlAttribute attribute in clone.Attributes)
            {
                if (attribute.Value == methodName)
                {
                    clone.Attributes.Remove(attribute);
                    break;
                }
            }

            // The range is cloned before the delete, because deleting text may move the element's
            // own range.
            SourceRange removalRange = controlElement.Range.Clone();
            string htmlToGenerate = CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(clone));
            document.DeleteText(removalRange);
            document.InsertText(removalRange.Start, htmlToGenerate);
        }
        #endregion
        #region RemoveAspxVS2005HookupAttribute(TextDocument document, Method method)
        /// <summary>
        /// Removes a hookup attribute from a given .aspx file.
        /// </summary>
        /// <param name="document">The current text document instance.</param>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        private void RemoveAspxVS2005HookupAttribute(TextDocument document, Method method)
        {
            if (document == null || method == null)
            {
                return;
            }

            string reference = GetMarkupDocumentPath(document);
            SourceFile markupFile = GetMarkupSourceFile(document, reference);
            ServerControlElement controlElement = FindServerControlElementInFile(markupFile, method.Name);
            if(controlElement == null)
            {
                return;
            }

            // The range is taken from the parsed markup before any document is opened. If no
            // attribute matches, it is empty.
            SourceRange removeRange = GetHookupAttributeRange(controlElement, method.Name);
            TextDocument controlElementDocument = (TextDocument)controlElement.Document;

            // The control's markup file is not open. It is opened in HTML view, made writable,
            // edited, and then invalidated so it gets parsed again with the attribute gone.
            if(controlElementDocument == null)
            {
                CodeRush.File.ActivateHtmlView(markupFile.Name);
                controlElementDocument = CodeRush.Documents.GetTextDocument(markupFile.Name);
                
                if(controlElementDocument == null)
                {
                    return;
                }
                
                MakeFileWritableIfNeeded(markupFile.Name);

                controlElementDocument.DeleteText(removeRange);
                markupFile.Invalidate();
            }
            else
            {
                controlElementDocument.DeleteText(removeRange);
            }
        }
        #endregion
        #region RemoveAssignmentFromDocument(TextDocument document, Assignment assignment)
        /// <summary>
        /// Removes an <see cref="Assignment"/> instance from a given <see cref="TextDocument"/>.
        /// </summary>
        /// <param name="document">A <see cref="TextDocument"/> instance.</param>
        /// <param name="assignment">An <see cref="Assignment"/> instance.</param>
        private void RemoveAssignmentFromDocument(TextDocument document, Assignment assignment)
        {
            if (document == null || assignment == null)
            {
                return;
            }

            // An empty cut range means there is nothing to delete, and the document is left
            // unchanged.
            SourceRange cutRange = assignment.GetFullBlockCutRange();
            if (cutRange.IsEmpty)
            {
                return;
            }

            document.DeleteText(cutRange);
        }
        #endregion
        #region RemoveEventAssignment(TextDocument document, Method method, IElement reference)
        /// <summary>
        /// Removes the event assignment from a given <see cref="Method"/>.
        /// </summary>
        /// <param name="document">A <see cref="TextDocument"/> instance.</param>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        /// <param name="reference">An <see cref="IElement"/> instance.</param>
        private void RemoveEventAssignment(TextDocument document, Method method, IElement reference)
        {
            LanguageElement active = null;
            if(reference != null)
            {
                active = reference.ToLanguageElement();
            }

            if(active == null && AspxVS2005TextDocument(document))
            {
                RemoveAspxVS2005HookupAttribute(document, method);
                return;
            }

            if(reference == null)
            {
                return;
            }

            // The reference was already validated as a "+=" naming the method during availability,
            // so the unvalidated overload is used here.
            Assignment eventAssignment = GetEventAssignment(active);
            if(eventAssignment == null)
            {
                return;
            }

            // An assignment in the active document is deleted there. One in another file, such as
            // a designer partial file, goes through that file's document, or through its text
            // buffer when the file is not open.
            if (eventAssignment.Document == TextDocument)
            {
                RemoveEventAssignmentFromCurrentType(eventAssignment);
            }
            else
            {
                RemoveEventAssignmentFromPartialType(eventAssignment);
            }
        }
        #endregion
        #region RemoveEventAssignmentFromCurrentType(Assignment assignment)
        /// <summary>
        /// Removes an event assignment from within the current type.
        /// </summary>
        /// <param name="assignment">A <see cref="Assignment"/> instance.</param>
        private void RemoveEventAssignmentFromCurrentType(Assignment assignment)
        {
            if(assignment == null)
            {
                return;
            }

            RemoveAssignmentFromDocument(TextDocument, assignment);
        }
        #endregion
        #region RemoveEventAssignmentFromFileOnDisk(SourceFile fileNode, SourceRange range)
        /// <summary>
        /// Removes an event assignment from a text buffer instance on disk.
        /// </summary>
        /// <param name="fileNode">A <see cref="SourceFile"/> instance representing the file to remove the text in.</param>
        /// <param name="range">The <see cref="SourceRange"/> to remove.</param>
        private void RemoveEventAssignmentFromFileOnDisk(SourceFile fileNode, SourceRange range)
        {
            string filename = fileNode.Name;
            // An open buffer is reused. Otherwise the file is opened into a buffer, and if that
            // fails nothing is removed.
            ITextBuffer buffer = CodeRush.TextBuffers[filename];
            if (buffer == null)
            {
                buffer = CodeRush.TextBuffers.Open(filename);
            }

            if(buffer == null)
            {
                return;
            }

            buffer.SetText(range, string.Empty);
        }
        #endregion
        #region RemoveEventAssignmentFromPartialType(Assignment assignment)
        /// <summary>
        /// Removes an event assignment from a partial type in another open document.
        /// </summary>
        /// <param name="assignment">A <see cref="Assignment"/> instance.</param>
        private void RemoveEventAssignmentFromPartialType(Assignment assignment)
        {
            if(assignment == null)
            {
                return;
            }

            TextDocument document = (TextDocument)assignment.Document;
            if(document == null)
            {
                RemoveEventAssignmentFromFileOnDisk(assignment.FileNode, assignment.GetFullBlockCutRange());
                return;
            }

            RemoveAssignmentFromDocument(document, assignment);
        }
        #endregion
        #region RemoveEventHandler(Method method)
        /// <summary>
        /// Removes an event handler from the associated type.
        /// </summary>
        /// <param name="method">A <see cref="Method"/> instance.</param>
        private void RemoveEventHandler(Method method)
        {
            if(method == null)
            {
                return;
            }

            SourceRange removeRange = GetEventHandlerRemoveRange(method);
            TextDocument.DeleteText(removeRange);
        }
        #endregion
        #region RemoveEventHandlerFromASPAttribute(TextDocument document, HtmlAttribute attribute)
        /// <summary>
        /// Removes an event handler from an associated .asp.cs
        /// given an ASP event attribute.
        /// </summary>
        /// <param name="document">The current text document instance.</param>
        /// <param name="attribute">An <see cref="HtmlAttribute"/> instance.</param>
        private void RemoveEventHandlerFromASPAttribute(TextDocument document, HtmlAttribute attribute)
        {
            if (document == null || attribute == null)
            {
                return;
            }

            string reference = GetCodeBehindDocumentPath(document);
            SourceFile source = GetCodeBehindSourceFile(document, reference);
            Method method = FindASPAttributeEventHandlerInFile(source, attribute.Value);
            if(method == null)
            {
                return;
            }

            SourceRange removeRange = GetEventHandlerRemoveRange(method);
            TextDocument methodDocument = (TextDocument)method.Document;
            // The code-behind is not open. It is activated, made writable, edited and invalidated
            // so the method disappears from the parsed tree. The attribute itself is deleted from
            // the markup document afterwards.
            if(methodDocument == null)
            {
                CodeRush.File.Activate(source.Name);
                methodDocument = CodeRush.Documents.GetTextDocument(source.Name);
                if(methodDocument == null)
                {
                    return;
                }

                MakeFileWritableIfNeeded(source.Name);

                methodDocument.DeleteText(removeRange);
                source.Invalidate();
            }
            else
            {
                methodDocument.DeleteText(removeRange);
            }

            ((TextDocument)attribute.Document).DeleteText(attribute.Range);
        }
        #endregion
        #region RemoveAspxEventSubscription(LanguageElement aspxEventSubscription):
        /// <summary>
        /// Removes an event subscription in a .aspx file.
        /// </summary>
        /// <param name="aspxEventSubscription">A <see cref="LanguageElement"/> instance.</param>
        private void RemoveAspxEventSubscription(LanguageElement aspxEventSubscription)
        {
            if (aspxEventSubscription == null)
            {
                return;
            }

            // The subscription is deleted through a file change, so it works whether or not the
            // markup file is open in an editor.
            CodeRush.File.ChangeFile(aspxEventSubscription.FileNode, new SourceRange[] { aspxEventSubscription.Range }, string.Empty);
        }
        #endregion
        #region ApplyRefactoring(TextDocument document, LanguageElement active)
        /// <summary>
        /// Applies the remove event handler refactoring in a given document from
        /// a given language element.
        /// </summary>
        /// <param name="document">A <see cref="TextDocument"/> instance.</param>
        /// <param name="active">A <see cref="LanguageElement"/> instance.</param>
        private void ApplyRefactoring(TextDocument document, LanguageElement active)
        {
            if (document == null || active == null)
            {
                return;
            }

            // Every edit below, across the code file, code-behind and markup, is grouped into one
            // multi-file action so it undoes as a single step. AutoUndo is off for this provider.
            // The finally block closes the group even if an edit throws.
            ICompoundAction compound = CodeRush.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.RemoveEmptyEventHandler.Name, true);
            try
            {
                Method activeMethod = GetActiveMethod(active);

                // A markup event attribute has no enclosing method, so the handler is found by
                // name in the code-behind. Afterwards activeMethod is still null, so every call
                // below returns without editing.
                if(activeMethod == null && active is HtmlAttribute)
                {
                    RemoveEventHandlerFromASPAttribute(document, active as HtmlAttribute);
                }

                // With a null method, GetEventReference returns null, and so does everything
                // derived from it.
                IElement eventReference = GetEventReference(activeMethod);
                LanguageElement eventSubscription = GetAspxEventSubsciption(eventReference);
                if (eventSubscription != null)
                {
                    RemoveAspxEventSubscription(eventSubscription);
                }

                // The subscription is removed before the handler itself. RemoveEventHandler
                // deletes text by range in the active document.
                RemoveEventAssignment(document, activeMethod, eventReference);
                RemoveEventHandler(activeMethod);
            }
            finally
            {
                compound.Close();
            }
        }
        #endregion
        #endregion

        #region Active Text Document ManIP

        private TextDocument _TextDocument;

        private TextDocument TextDocument
        {
            get { return _TextDocument; }
        }

        /// <summary>
        /// The document is held only for the length of one provider callback and is cleared right
        /// after.
        /// </summary>
        private void InitializeFields(TextDocument textDocument)
        {
            _TextDocument = textDocument;
        }

        private void ClearFields()
        {
            _TextDocument = null;
        }
        #endregion

        #region remove handler computation start/stop
        private bool _CanStartRefactoring;

        private void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }

        private void RemoveEmptyEventHandler_AfterClosingSolution()
        {
            _CanStartRefactoring = false;
        }
        #endregion

        #region rpRemoveHandler Event Handlers
        /// <summary>
        /// Availability stays unchanged until the solution has been parsed at least once, because
        /// reference searches need the parsed solution. The field is set before that check so
        /// GetAvailability sees the current document.
        /// </summary>
        private void rpRemoveHandler_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            InitializeFields(ea.TextDocument);
            if (!_CanStartRefactoring) return;
            ea.Availability = GetAvailability(ea);
            ClearFields();
        }

        /// <summary>
        /// The active document is stored for the whole apply. RemoveEventHandler reads it
        /// through the TextDocument property rather than taking a parameter.
        /// </summary>
        private void rpRemoveHandler_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            InitializeFields(ea.TextDocument);
            ApplyRefactoring(ea.TextDocument, ea.Element);
            ClearFields();
        }

        /// <summary>
        /// Builds the strike-through preview. With no enclosing method, the element itself, such as
        /// a markup attribute, is struck through. Otherwise the method is struck through, and its
        /// event assignment too when that assignment sits in the same file as the method.
        /// </summary>
        private void rpRemoveHandler_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            SourceRange assignmentRange = SourceRange.Empty;
            SourceRange previewRange = SourceRange.Empty;

            Method activeMethod = GetActiveMethod(ea.Element);
            if (activeMethod == null)
            {
                previewRange = ea.Element.Range;
            }
            else
            {
                IElement eventReference = GetEventReference(activeMethod);
                LanguageElement reference = eventReference != null ? eventReference.ToLanguageElement() : null;
                // This uses the unvalidated overload, so any assignment enclosing the single
                // reference is shown, whatever its operator.
                Assignment a = GetEventAssignment(reference);
                // The assignment is only struck through when both file nodes exist and their names
                // match. An assignment in another partial-class file is removed on apply but never
                // shown here.
                if (a != null && activeMethod.FileNode != null && a.FileNode != null && activeMethod.FileNode.Name == a.FileNode.Name)
                {
                    assignmentRange = a.Range;
                }
                previewRange = activeMethod.Range;

            }

            if (!previewRange.IsEmpty)
            {
                ea.AddStrikethrough(previewRange);
            }

            if (!assignmentRange.IsEmpty)
            {
                ea.AddStrikethrough(assignmentRange);
            }
        }

        #endregion
    }
}
