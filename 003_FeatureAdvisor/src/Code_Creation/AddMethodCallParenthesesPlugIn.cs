/*
 * Watches IntelliSense completion commits and, when the committed identifier names a method of the
 * resolved type, expands call parentheses after it. The handler runs InsertMethodCallParentheses,
 * which first applies its guards: the IntelliSense option, an untyped completion, an element
 * reference at the commit point, and not an argument at a delegate parameter position. It then
 * resolves the owning type with GetTypeDeclaration. NeedAddParens, NeedAddSemicolon and
 * NeedAddField then choose the generated text, which replaces the leftover tail inside one
 * compound action. The subscription made at initialization must be undone at finalization.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;

namespace Code_Creation
{
	public partial class AddMethodCallParenthesesPlugIn : StandardPlugIn
	{
		const string STR_AddMethodCallParentheses = "Add Method Call Parentheses";

		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			// Plug-in startup code
			EventNexus.IntellisenseCompletionCommit += new IntellisenseCompletionCommitEventHandler(EventNexus_IntellisenseCompletionCommit);
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			// Removes the handler added in InitializePlugIn, so no commit events reach a finalized
			// plug-in.
			EventNexus.IntellisenseCompletionCommit -= new IntellisenseCompletionCommitEventHandler(EventNexus_IntellisenseCompletionCommit);

			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// Inserts method call parentheses into incomplete code after intellisense completion commit.
		/// </summary>
		/// <param name="ea"></param>
		private void EventNexus_IntellisenseCompletionCommit(IntellisenseCompletionCommitEventArgs ea)
		{
			InsertMethodCallParentheses(ea);
		}

		/// <summary>
		/// Returns true as soon as any member found under that name is a method other than a
		/// constructor or destructor; null type or empty name gives false.
		/// </summary>
		private bool NeedAddParens(ITypeElement typeElement, string methodName)
		{
			if (typeElement == null || string.IsNullOrEmpty(methodName))
				return false;
			foreach (IMemberElement element in typeElement.FindMembers(methodName, true))
				if (element is IMethodElement method)
				{
					if (!method.IsConstructor && !method.IsDestructor)
						return true;
				}
			return false;
		}

		/// <summary>
		/// True only when nothing follows the identifier in its statement. The element reaches the
		/// caret, its parent and containing statement end at or before it, and the parent is not
		/// already a call. In that case a full call statement with semicolon is generated.
		/// </summary>
		private bool NeedAddSemicolon(SourcePoint caret, LanguageElement element)
		{
			if (element == null)
				return false;
			if (element.Parent == null)
				return false;
			if (element.Range.End < caret)
				return false;
			if (element.Parent.Range.End > caret)
				return false;
			if (element.Parent is MethodCall || element.Parent is MethodCallExpression)
				return false;
			LanguageElement containingStatement = element.GetParentStatementOrVariable();
			if (containingStatement == null)
				return false;
			if (containingStatement.Range.End > caret)
				return false;
			return true;
		}

		/// <summary>
		/// True if any method with this name takes parameters. For example, Foo() plus Foo(int)
		/// gives true, so an argument field is placed inside the parentheses.
		/// </summary>
		private bool NeedAddField(ITypeElement typeElement, string methodName)
		{
			if (typeElement == null || string.IsNullOrEmpty(methodName))
				return false;
			foreach (IMemberElement element in typeElement.FindMembers(methodName))
				if (element is IMethodElement method)
				{
					if (method.Parameters.Count > 0)
						return true;
				}
			return false;
		}
		private void InsertMethodCallParentheses(IntellisenseCompletionCommitEventArgs ea)
		{
			if (!CodeRush.Intellisense.AddMethodCallParentheses)
				return;
			// Only completions whose CompletionType is empty are expanded.
			if (!string.IsNullOrEmpty(ea.Completion.CompletionType))
				return;
			TextDocument doc = ea.TextView.TextDocument;
			// Reparses so GetNodeAt sees the just-committed text.
			CodeRush.Source.ParseIfTextChanged(doc);
			LanguageElement caretElement = doc.GetNodeAt(ea.ApplicableTo.Start);
			if (caretElement == null)
				return;

			string identifier = ea.Completion.InsertionText;
			LanguageElement owningStatement = caretElement.GetParentStatementOrVariable();
			if (owningStatement == null)
				return;
			// One space per column before the statement: a statement starting at offset 9 gives 8
			// spaces, wrapped in a SetLeadingWhiteSpace command for the expansion.
			string whiteSpace = new string(' ', owningStatement.Range.Start.Offset - 1);
			whiteSpace = "«SetLeadingWhiteSpace(" + whiteSpace + ")»";

			if (!(caretElement is ElementReferenceExpression reference))
				return;
			// Leaves identifiers passed to delegate-typed parameters as method groups, without
			// parentheses.
			if (IsDelegateParameterType(reference))
				return;
			ITypeElement typeElement = GetTypeDeclaration(reference);
			if (typeElement == null)
				return;
			if (!NeedAddParens(typeElement, identifier))
				return;
			bool addSemicolon = NeedAddSemicolon(ea.ApplicableTo.End, caretElement);
			bool addField = NeedAddField(typeElement, identifier);
			string parensCode = GetParensCode(addSemicolon, addField);
			if (string.IsNullOrEmpty(parensCode))
				return;
			// Without a field the expansion ends with a caret marker; with a field it ends with a
			// final-target marker instead.
			string postCaretCode = GetFinalCode(addField);
			string tail = string.Empty;
			// Spans from just after the inserted identifier to the end of the applicable range.
			// For example, with start offset 5 and "Foo", it starts at offset 8. This text is
			// deleted and re-inserted after the parentheses.
			SourceRange tailDeleteRange = new SourceRange(new SourcePoint(ea.ApplicableTo.Start.Line, ea.ApplicableTo.Start.Offset + ea.Completion.InsertionText.Length), ea.ApplicableTo.End);
			if (!tailDeleteRange.IsPoint)
				tail = doc.GetText(tailDeleteRange);
			// Order is leading-whitespace command, parentheses, old tail, then the caret or
			// final-target marker.
			string code = string.Format("{0}{1}{2}{3}", whiteSpace, parensCode, tail, postCaretCode);
			// Groups the deletion and insertion into one undo step; finally closes it even if
			// expansion fails.
			ICompoundAction compound = doc.NewCompoundAction(STR_AddMethodCallParentheses, true);
			try
			{
				if (!tailDeleteRange.IsPoint)
					doc.DeleteText(tailDeleteRange);
				CodeRush.TextExpansions.Insert(doc, tailDeleteRange.Start, code, true, false);
			}
			catch (Exception e)
			{
				// Exceptions are logged and not rethrown, so the completion commit itself
				// proceeds.
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendException(e);
			}
			finally
			{
				if (compound != null)
					compound.Close();
			}
		}

		private string GetFinalCode(bool addField)
		{
			if (!addField)
				return TextCommands.Caret;
			else
				return TextCommands.FinalTarget;
		}

		private string GetParensCode(bool addSemicolon, bool addField)
		{
			// Neither call built here gets a name or source. With addField the sole argument is a
			// caret followed by an empty field; otherwise the argument list is empty. A MethodCall
			// is built for statements and a MethodCallExpression for expressions.
			DevExpress.CodeRush.StructuralParser.ElementBuilder builder = DevExpress.CodeRush.StructuralParser.ParserServices.LanguageService.GetActiveElementBuilder();
			string expPattern = string.Format("{0}{1}{2}", TextCommands.Caret, TextCommands.FieldStart(), TextCommands.FieldEnd());
			Expression expression = builder.BuildPrimitive(expPattern);
			if (addSemicolon)
			{
				MethodCall buildCall = new MethodCall();
				if (addField)
					buildCall.AddArgument(expression);
				return CodeRush.CodeMod.GenerateCode(buildCall, true);
			}
			else
			{
				MethodCallExpression buildCall = new MethodCallExpression((Expression)null);
				if (addField)
					buildCall.AddArgument(expression);
				return CodeRush.CodeMod.GenerateCode(buildCall, true);
			}

		}

		/// <summary>
		/// Finds the type whose members the reference names. An unqualified reference uses the
		/// enclosing class, interface, struct or module, and a this-qualifier uses its declaration.
		/// Otherwise the qualifier's declaration is used if it is a type, or else the declared type
		/// of a member, so a field of type List yields List. Anything unresolved gives null.
		/// </summary>
		private ITypeElement GetTypeDeclaration(DevExpress.CodeRush.StructuralParser.ReferenceExpressionBase reference)
		{
			if (reference == null)
				return null;
			if (reference.Qualifier == null)
			{
				return reference.GetParentClassInterfaceStructOrModule() as ITypeElement;
			}
			else
			{
				if (reference.Qualifier is IThisReferenceExpression)
				{
					return reference.Qualifier.GetDeclaration() as ITypeElement;
				}
				else
				{
					IElement declaration = reference.Qualifier.GetDeclaration();
					if (declaration == null)
						return null;
					ITypeElement typeDeclaration = declaration as ITypeElement;
					if (typeDeclaration != null)
						return typeDeclaration;
					Member member = declaration.ToLanguageElement() as Member;
					if (member != null && member.MemberTypeReference != null)
						return member.MemberTypeReference.GetDeclaration() as ITypeElement;
				}
			}
			return null;
		}

		/// <summary>
		/// Requires the parent to be a call or qualified reference whose source is a method
		/// reference; true if that method has a delegate-typed parameter at this argument's
		/// position.
		/// </summary>
		private bool IsDelegateParameterType(DevExpress.CodeRush.StructuralParser.ReferenceExpressionBase elementReference)
		{
			if (elementReference == null)
				return false;
			if (elementReference.Parent == null)
				return false;
			if (!((elementReference.Parent is MethodCall) || (elementReference.Parent is MethodCallExpression) || (elementReference.Parent is QualifiedElementReference)))
				return false;
			IWithSource withSource = elementReference.Parent as IWithSource;
			if (withSource == null || withSource.Source == null)
				return false;
			MethodReferenceExpression methodReference = withSource.Source as MethodReferenceExpression;
			if (methodReference == null)
				return false;
			// The argument position is used as the parameter index in every overload of the called
			// method that has that many parameters.
			int index = elementReference.Parent.DetailNodes.IndexOf(elementReference);
			// A reference not found among the parent's detail nodes is not treated as an argument.
			if (index < 0)
				return false;
			ITypeElement typeElement = GetTypeDeclaration(methodReference);
			if (typeElement == null)
				return false;
			foreach (IMemberElement element in typeElement.FindMembers(methodReference.Name))
			{
				if (element is IMethodElement method)
				{
					// Overloads with too few parameters are skipped, which keeps the index in
					// range.
					if (index >= method.Parameters.Count)
						continue;
					IParameterElement param = method.Parameters[index];
					if (param != null)
						if (param.Type != null && param.Type.GetDeclaration() is IDelegateElement)
							return true;
				}
			}
			return false;
		}
	}
}
