/*
 * Decides whether an empty event handler can be removed. IsAvailable accepts only a private or
 * public method with none of the modifiers ValidMethodAttributes rejects, whose body is empty or
 * holds only throws of NotImplementedException. It then succeeds at once if the method has a
 * Handles clause; otherwise the method's single reference must sit in a += assignment that names
 * the method. The other helpers pair a source file with its markup or code-behind file by name
 * within the same project, and search those files' element trees depth-first for a server control
 * or an empty method of a given name.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia 
{
	/// <summary>
	/// GetElementReferences and HasCode, used below, are inherited rather than declared here.
	/// </summary>
	class RemoveEventHandlerHelper : ContentAvailabilityHelperBase
	{
		/// <summary>
		/// Compared case-sensitively in GetCodeBehindDocumentPath, but against a lower-cased name
		/// in IsAspxSourceFile and ValidASPEventAttribute.
		/// </summary>
		private const string STR_Aspx = ".aspx";
		private const string STR_NotImplementedException = "System.NotImplementedException";
		/// <summary>
		/// The quotation marks are part of the constant, so a match needs the primitive value's
		/// string to contain them as well.
		/// </summary>
		private const string STR_ExceptionMessage = "\"The method or operation is not implemented.\"";
		/// <summary>
		/// The cheap modifier checks run before the body is inspected and before any reference
		/// search.
		/// </summary>
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
		{
			IMethodElement method = element as IMethodElement;
			if (method == null)
				return false;

			//
			// See if the method has attributes that we support.
			//
			if (!ValidMethodVisibility(method))
				return false;

			if (!ValidMethodAttributes(method))
				return false;

			//
			// Verify that the method body is empty.
			//
			if (!MethodBodyIsEmpty(resolveResult, method, true))
				return false;

			//
			// See if this is a simple Handles clause or an assignment to Handles
			// later in the code that can be removed.
			//
			if ((method.HandlesExpressions != null) && (method.HandlesExpressions.Count > 0))
				return true;

			//
			// Otherwise, get the method's reference and see if it has a reference from
			// the Designer file that we can remove.
			//
			IElement reference = GetEventReference(resolveResult, method);
			// GetEventReference returns null for zero or several references, so a handler
			// referenced from more than one place is not offered.
			if (reference == null)
				return false;

			// The reference must lie inside a += assignment whose right side names this method,
			// e.g. button1.Click += new EventHandler(button1_Click) for a method named
			// button1_Click.
			return GetEventAssignment(reference, method.Name) != null;
		}
		/// <summary>
		/// With ignoreThrow true, a body counts as empty when it has no statements or when every
		/// statement is a throw that IsNotImplementedExceptionStatement accepts.
		/// </summary>
		private bool MethodBodyIsEmpty(ScopeResolveResult resolveResult, IElement element, bool ignoreThrow)
		{
			if (element == null)
				return false;

			IElementCollection statements = element.CodeChildren;
			if ((statements == null) || (statements.Count == 0))
				return true;

			foreach (IElement statement in statements)
			{
				IThrowStatement throwStatement = statement as IThrowStatement;
				// Any statement that is not a throw, or any throw at all when ignoreThrow is
				// false, makes the body non-empty.
				if ((throwStatement == null) || (!ignoreThrow))
					return false;

				// Is this a NotImplementedException?
				if (!IsNotImplementedExceptionStatement(resolveResult, throwStatement))
					return false;
			}

			// Example: a body of two qualifying throws passes both loop checks and reaches here,
			// so it still counts as empty.
			return true;
		}
		/// <summary>
		/// Accepts a thrown object creation by either of two routes: a single string argument equal
		/// to the default message, or a created type that resolves to
		/// System.NotImplementedException.
		/// </summary>
		private bool IsNotImplementedExceptionStatement(ScopeResolveResult resolveResult, IThrowStatement statement)
		{
			if (statement == null)
				return false;

			IObjectCreationExpression objCreation = statement.Expression as IObjectCreationExpression;
			if (objCreation == null)
				return false;

			IExpressionCollection args = objCreation.Arguments;
			// With exactly one argument, a non-primitive or null-valued argument rejects the throw
			// at once, without the type check below.
			if ((args != null) && (args.Count == 1))
			{
				IPrimitiveExpression primExpression = args[0] as IPrimitiveExpression;
				if (primExpression == null)
					return false;

				if (primExpression.Value == null)
					return false;

				string strExpr = primExpression.Value as string;
				if (strExpr == STR_ExceptionMessage)
					return true;
			}

			// Reached with no arguments, more than one argument, or a one-argument message that
			// differs from the default.
			ITypeReferenceExpression typeRef = objCreation.ObjectType;
			if (typeRef != null)
			{
				// Uses the resolver of the current resolve result when there is one, otherwise the
				// global source tree resolver.
				ISourceTreeResolver resolver = (resolveResult != null) ? resolveResult.Resolver : ParserServices.SourceTreeResolver;
				if (resolver != null)
				{
					ITypeElement refType = resolver.GetDeclaration(typeRef) as ITypeElement;
					if (refType != null)
					{
						string name = refType.FullName;
						if (name == STR_NotImplementedException)
							return true;
					}
				}
			}

			return false;
		}
		private bool AttributesContainEventHookup(ServerControlElement element, string methodName)
		{
			if (element != null)
				if (!CodeRush.StrUtil.IsNullOrEmpty(methodName))
				{
				}

			return false;
		}
		private bool CanRemoveEmptyAspxVS2005Handler(ISourceFile file, IMethodElement method)
		{
			if ((file == null) || (method == null))
				return false;

			//
			// See if there is a server control that hooks up this event.
			//
			ServerControlElement serverControlElement = FindServerControlElement(file, method.Name);
			return serverControlElement != null;
		}
		/// <summary>
		/// Goes from a page file to its code-behind path, then to the project's source file for
		/// that path, then searches that file; any missing step yields null.
		/// </summary>
		private IMethodElement FindASPAttributeEventHandler(ISourceFile file, string methodName)
		{
			if ((file == null) || (CodeRush.StrUtil.IsNullOrEmpty(methodName)))
				return null;

			string codeBehindDocPath = GetCodeBehindDocumentPath(file);
			if (CodeRush.StrUtil.IsNullOrEmpty(codeBehindDocPath))
				return null;

			ISourceFile codeBehindFile = GetCodeBehindSourceFile(file, codeBehindDocPath);
			if (codeBehindFile == null)
				return null;

			return FindASPAttributeEventHandlerInFile(codeBehindFile, methodName);
		}
		private IMethodElement FindASPAttributeEventHandlerInFile(ISourceFile codeBehindFile, string methodName)
		{
			if ((codeBehindFile == null) || (CodeRush.StrUtil.IsNullOrEmpty(methodName)))
				return null;

			return FindASPAttributeEventHandlerInFileInNodes(codeBehindFile.Children, methodName);
		}
		/// <summary>
		/// Depth-first in document order, returning the first match; a method with the right name
		/// that has code is skipped, and its children are still searched.
		/// </summary>
		private IMethodElement FindASPAttributeEventHandlerInFileInNodes(IElementCollection nodes, string methodName)
		{
			if ((nodes == null) || (nodes.Count == 0) || (CodeRush.StrUtil.IsNullOrEmpty(methodName)))
				return null;

			for (int i = 0; i < nodes.Count; i++)
			{
				IElement element = nodes[i];
				IMethodElement method = element as IMethodElement;

				//
				// OK. See if this element is our method.
				//
				if ((method != null) && (method.Name == methodName) && (!HasCode(method)))
					return method;

				//
				// Check the children.
				//
				IMethodElement methodx = FindASPAttributeEventHandlerInFileInNodes(element.Children, methodName);
				if (methodx != null)
					return methodx;
			}

			return null;
		}
		/// <summary>
		/// Pairs the source file with its markup file through GetMarkupDocumentPath and searches
		/// that file's tree; a missing path or file yields null.
		/// </summary>
		private ServerControlElement FindServerControlElement(ISourceFile file, string methodName)
		{
			if ((file == null) || (CodeRush.StrUtil.IsNullOrEmpty(methodName)))
				return null;

			string markupDocPath = GetMarkupDocumentPath(file);
			if (CodeRush.StrUtil.IsNullOrEmpty(markupDocPath))
				return null;

			ISourceFile markupFile = GetMarkupSourceFile(file, markupDocPath);
			if (markupFile == null)
				return null;

			return FindServerControlElementInFile(markupFile, methodName);
		}
		private ServerControlElement FindServerControlElementInFile(ISourceFile markupFile, string methodName)
		{
			if ((markupFile == null) || (CodeRush.StrUtil.IsNullOrEmpty(methodName)))
				return null;

			return FindServerControlElementInNodes(markupFile.Children, methodName);
		}
		/// <summary>
		/// For each node, CodeChildren are searched before Children, and the first hit in either is
		/// returned.
		/// </summary>
		private ServerControlElement FindServerControlElementInNodes(IElementCollection nodes, string methodName)
		{
			if ((nodes == null) || (nodes.Count == 0) || (CodeRush.StrUtil.IsNullOrEmpty(methodName)))
				return null;

			for (int i = 0; i < nodes.Count; i++)
			{
				IElement element = nodes[i];

				if ((element is ServerControlElement) && (AttributesContainEventHookup((ServerControlElement)element, methodName)))
					return (ServerControlElement)element;

				ServerControlElement serverControlx = FindServerControlElementInNodes(element.CodeChildren, methodName);
				if (serverControlx != null)
				{
					return serverControlx;
				}

				serverControlx = FindServerControlElementInNodes(element.Children, methodName);
				if (serverControlx != null)
				{
					return serverControlx;
				}
			}

			return null;
		}
		/// <summary>
		/// Example: for a page named Default.aspx, a project file named Default.aspx.cs qualifies,
		/// since Default.aspx ends in .aspx and is shorter than Default.aspx.cs; the first
		/// qualifying file in project order wins, and an empty string means none.
		/// </summary>
		private string GetCodeBehindDocumentPath(ISourceFile file)
		{
			if (file == null)
				return string.Empty;

			string fileName = file.Name;
			IProjectElement parentProject = file.Project;
			if (parentProject == null)
				return string.Empty;

			foreach (SourceFile aspSource in parentProject.GetAllFiles())
			{
				string docPath = aspSource.Name;
				string baseName = Path.GetFileName(docPath);
				string noExtBaseName = Path.GetFileNameWithoutExtension(docPath);

				// Matches a file like "Default.aspx.cs", whose name without extension ends in
				// ".aspx" but whose full name does not. Only the file whose name without extension
				// equals the given page's file name is returned. The comparison is case-sensitive.
				if ((!baseName.EndsWith(STR_Aspx)) && (noExtBaseName.EndsWith(STR_Aspx)) && (noExtBaseName.Length < baseName.Length) && (noExtBaseName == Path.GetFileName(fileName)))
					return docPath;
			}

			return string.Empty;
		}
		private ISourceFile GetCodeBehindSourceFile(ISourceFile file, string codeBehindDocPath)
		{
			if ((file == null) || (CodeRush.StrUtil.IsNullOrEmpty(codeBehindDocPath)))
				return null;

			IProjectElement parentProject = file.Project;
			if (parentProject == null)
				return null;

			// Returns whatever FindDiskFile gives for the path, so null when the project has no
			// such file.
			return parentProject.FindDiskFile(codeBehindDocPath);
		}
		/// <summary>
		/// Returns the enclosing assignment without checking its operator or right side.
		/// </summary>
		private IAssignmentStatement GetEventAssignment(IElement reference)
		{
			return GetEventAssignment(reference, string.Empty, false);
		}
		/// <summary>
		/// Same lookup, but the assignment must pass ValidateAssignment for methodName.
		/// </summary>
		private IAssignmentStatement GetEventAssignment(IElement reference, string methodName)
		{
			return GetEventAssignment(reference, methodName, true);
		}
		private IAssignmentStatement GetEventAssignment(IElement reference, string methodName, bool validate)
		{
			if (reference == null)
				return null;

			// Takes the nearest enclosing assignment of the reference; a reference outside any
			// assignment gives null.
			IAssignmentStatement assignment = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
			if (assignment == null)
				return null;

			if (!validate)
				return assignment;

			return ValidateAssignment(assignment, methodName);
		}
		/// <summary>
		/// Picks the delegate constructor argument that names the handler: in C# the only argument,
		/// as in new EventHandler(OnClick); in C++ the second of two, after the target object.
		/// </summary>
		private IExpression GetEventNameExpression(IExpressionCollection arguments)
		{
			if ((arguments == null) || (arguments.Count < 1))
				return null;

			int expectedCount = -1;

			if ((ParserServices.LanguageService.IsCSharp) && (arguments.Count == 1))
				expectedCount = 0;
			else if ((ParserServices.LanguageService.IsCPlusPlus) && (arguments.Count == 2))
				expectedCount = 1;

			// Any other language or argument count, such as two arguments in C#, gives no name.
			if (expectedCount == -1)
				return null;

			return arguments[expectedCount];
		}
		/// <summary>
		/// Requires exactly one reference to the method, which IsAvailable then treats as the event
		/// hookup.
		/// </summary>
		private IElement GetEventReference(ScopeResolveResult resolveResult, IMethodElement method)
		{
			if (method == null)
				return null;

			IElementCollection references = GetElementReferences(resolveResult, method);
			if ((references == null) || (references.Count != 1))
				return null;

			return references[0];
		}
		private string GetMarkupDocumentPath(ISourceFile file)
		{
			if (file == null)
				return string.Empty;

			//
			// Take the file name itself and then strip off the ".cs"
			// or the ".vb". That's what we want.
			//
			string srcFullPath = file.Name;
			string fileName = Path.GetFileNameWithoutExtension(srcFullPath);
			string directory = Path.GetDirectoryName(srcFullPath);
			// Example: C:\Site\Default.aspx.cs gives directory C:\Site and name Default.aspx, so
			// the result is C:\Site\Default.aspx.
			return Path.Combine(directory, fileName);
		}
		private ISourceFile GetMarkupSourceFile(ISourceFile file, string markupDocPath)
		{
			if ((file == null) || (CodeRush.StrUtil.IsNullOrEmpty(markupDocPath)))
				return null;

			IProjectElement project = file.Project;
			if (project == null)
				return null;

			return project.FindDiskFile(markupDocPath);
		}
		private bool IsAspxSourceFile(ISourceFile file)
		{
			if (file == null)
				return false;

			string fileName = Path.GetFileNameWithoutExtension(file.Name);
			// Lower-cases the name without its last extension, so Default.ASPX.cs also counts.
			return (fileName.ToLower().EndsWith(STR_Aspx));
		}
		/// <summary>
		/// Keeps only a += whose right side names methodName, either through a delegate constructor
		/// or as a direct method reference; any other case gives null.
		/// </summary>
		private IAssignmentStatement ValidateAssignment(IAssignmentStatement assignment, string methodName)
		{
			if ((assignment == null) || (string.IsNullOrEmpty(methodName)))
				return null;

			//
			// Check to make sure this is an assignment ("+="). We don't support
			// anything else at this time.
			//
			if (assignment.AssignmentOperator != AssignmentOperatorType.PlusEquals)
				return null;

			//
			// Get the right side of the assignment. For .NET, it should be a new
			// object instance creation expression. Otherwise, who cares?
			//
			IExpression evtName = null;
			// A right side that is neither an object creation nor an element reference leaves
			// evtName null.
			IExpression expRightSide = assignment.Expression;
			if (expRightSide is IObjectCreationExpression)
				evtName = GetEventNameExpression(((IObjectCreationExpression)expRightSide).Arguments);
			else if (expRightSide is IElementReferenceExpression)
				evtName = expRightSide;

			if (evtName == null)
				return null;

			//
			// Make sure that the name matches the name we're looking for.
			//
			if (evtName.Name != methodName)
				return null;

			// The name check just above is case-sensitive, so a reference written with different
			// casing is rejected.
			return assignment;
		}
		/// <summary>
		/// An attribute is removable when it names an event as On..., lives in a file ending in
		/// .aspx, and its value names a code-behind method that has no code.
		/// </summary>
		private bool ValidASPEventAttribute(IHtmlAttribute attribute)
		{
			if (attribute == null)
				return false;

			//
			// Must start with "On", as in "OnClick".
			//
			string name = attribute.Name;
			// The prefix check is case-sensitive, so onclick fails while OnClick passes.
			if ((name == null) || (!name.StartsWith("On")))
				return false;

			//
			// If we have the method declared in a backing file, we can remove it.
			//
			string methodName = attribute.Value;
			ISourceFile file = attribute.FirstFile;
			if (file == null)
				return false;

			string fileName = Path.GetFileName(file.Name);
			if (!fileName.ToLower().EndsWith(STR_Aspx))
				return false;

			return FindASPAttributeEventHandler(attribute.FirstFile, methodName) != null;
		}
		/// <summary>
		/// Any one of these flags rules the method out as a removable handler.
		/// </summary>
		private bool ValidMethodAttributes(IMethodElement method)
		{
			if (method == null)
				return false;

			return !(method.IsAbstract ||
				method.IsActivatedGeneric ||
				method.IsClassOperator ||
				method.IsConstructor ||
				method.IsDestructor ||
				method.IsExplicitCast ||
				method.IsExplicitInterfaceMember ||
				method.IsExtern ||
				method.IsGeneric ||
				method.IsImplicitCast ||
				method.IsNew ||
				method.IsOverride ||
				method.IsSealed ||
				method.IsStatic ||
				method.IsVirtual);
		}
		/// <summary>
		/// Protected, internal and other visibilities are rejected.
		/// </summary>
		private bool ValidMethodVisibility(IMethodElement method)
		{
			if (method == null)
				return false;

			MemberVisibility visibility = method.Visibility;
			return ((visibility == MemberVisibility.Private) || (visibility == MemberVisibility.Public));
		}
	}
}
