/*
 * Offers a refactoring that rewrites two narrow shapes of foreach loop as a LINQ query expression.
 * The availability handler checks the element under the caret and requires a project targeting
 * .NET 3.5 or later. It then matches the loop against the first-match pattern and, failing that,
 * the list-building pattern, and stores which one matched in _Kind. The preview and apply handlers
 * read that stored kind, so availability must have run for the same loop first. Both handlers
 * build the replacement text through the same conversion methods. Apply deletes the old code,
 * inserts the generated statement, moves the caret and adds a System.Linq namespace reference.
 */
using System;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;


namespace Refactor_All.Refactor_Linq
{
	// The source model's names for the file node and the framework versions.
	using FileNode = DevExpress.CodeRush.StructuralParser.SourceFile;
	using DotNetFramework = DevExpress.CodeRush.StructuralParser.FrameworkVersion;
    class ForEachToLinqRefactoring : RefactoringProvider
    {
		#region Inner Classes

		/// <summary>
		/// Specification1 is a default-initialized declaration directly followed by a loop whose if
		/// assigns to it and breaks, rewritten with FirstOrDefault; Specification2 is a loop whose
		/// if adds the loop variable to an empty List, rewritten with ToList.
		/// </summary>
		private enum ForEachToLinqKind
		{
			Specification1,
			Specification2
		}

		#endregion


		#region Members
		
		/// <summary>
		/// Written only by GetAvalable during the availability check and read by the preview and
		/// apply handlers, so it always reflects the last loop that was checked.
		/// </summary>
		private ForEachToLinqKind _Kind;

		#endregion

		
		#region Constructors
		
		/// <summary>
		/// EndInit runs only after every property and handler above is set, which completes the
		/// ISupportInitialize sequence for the provider.
		/// </summary>
		public ForEachToLinqRefactoring()
		{
			ActionHintText = "ForEach to Linq";
			AutoActivate = true;
			AutoUndo = true;
			Description = "Converts the ForEach loop to a Linq expression.";
			ProviderName = "ForEach to Linq";
			Register = true;


			CheckAvailability += new CheckAvailabilityEventHandler(ForEachToLinqRefactoring_CheckAvailability);
			Apply += new ApplyRefactoringEventHandler(ContentProvider_Apply);
			PreparePreview += new PrepareRefactoringPreviewEventHandler(ContentProvider_PreparePreview);

			((System.ComponentModel.ISupportInitialize)this).EndInit();
		}

		#endregion

        #region EventHandlers

		/// <summary>
		/// Shows the same text Apply would insert, over the same range Apply would replace.
		/// </summary>
		private void ContentProvider_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
		{
			ForEach forEach = ea.Element as ForEach;
			if (forEach == null)
				return;

			LanguageElement previous = forEach.PreviousCodeSibling;
			if (previous == null)
				return;

            

			ForEach forEach1 = ea.Element as ForEach;
			if (forEach1 == null)
				return;

			SourceRange range = forEach.PreviousCodeSibling.Range;
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;

			switch (_Kind)
			{
				case ForEachToLinqKind.Specification1:
					string s = ConvertForEachToLinqSpec1(forEach1);
					s = s.Trim();
                    // Specification1 replaces the declaration and the loop together, because the
                    // generated statement is the declaration itself with a query as its
                    // initializer.
                    SourceRange sr = SourceRange.Union(previous.Range, forEach.Range);
					ea.AddPreviewForChange(sr, s);
					break;
				case ForEachToLinqKind.Specification2:
					s = ConvertForEachToLinqSpec2(forEach1);
					s = s.Trim();
					// Specification2 keeps the list declaration, so only the loop is replaced by
					// the assignment.
					ea.AddPreviewForChange(forEach.Range, s);
					break;
			}
		}

		/// <summary>
		/// The insertion point is captured before any text is deleted, because the deletion shifts
		/// and invalidates the element ranges.
		/// </summary>
		private void ContentProvider_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
		{
			ForEach forEach = ea.Element as ForEach;
			if (forEach == null)
				return;

			SourcePoint sourcePoint = forEach.PreviousCodeSibling != null ? forEach.PreviousCodeSibling.Range.Start : forEach.Range.Start;
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;

			string text = string.Empty;
			switch (_Kind)
			{
				case ForEachToLinqKind.Specification1:
					text = ConvertForEachToLinqSpec1(forEach).Trim();
					// Availability has already required the declaration to be the loop's previous
					// code sibling, so the union spans exactly from the declaration through the
					// end of the loop.
					textDocument.DeleteText(SourceRange.Union(forEach.PreviousCodeSibling.Range, forEach.Range));
					CodeRush.TextExpansions.Insert(textDocument, sourcePoint, text, false, true);
					CodeRush.Caret.MoveTo(sourcePoint);
					break;
				case ForEachToLinqKind.Specification2:
					text = ConvertForEachToLinqSpec2(forEach).Trim();
					// For Specification2 the insertion point is the loop start, since the
					// declaration before the loop stays in place.
					sourcePoint = forEach.Range.Start;
					textDocument.DeleteText(forEach.Range);
					CodeRush.TextExpansions.Insert(textDocument, sourcePoint, text, false, true);
					CodeRush.Caret.MoveTo(sourcePoint);
					break;
			}

			// FirstOrDefault and ToList are Enumerable extension methods in System.Linq, so the
			// generated code needs that namespace in scope.
			CodeRush.Source.DeclareNamespaceReference("System.Linq");
		}
        #endregion

		/// <summary>
		/// Clones the declaration and swaps in the query as its initializer, which keeps the
		/// declared name and type. For example, int found = 0; becomes int found = (from x in items
		/// where x &gt; 3 select x).FirstOrDefault();
		/// </summary>
		private string ConvertForEachToLinqSpec1(ForEach forEach)
		{
			InitializedValue iv = forEach.PreviousCodeSibling.Clone() as InitializedValue;
			iv.Expression = GetLinqExpressionSpec1(forEach);
			string comment = CodeRush.Language.GenerateElement(iv);
			return comment;
		}

		/// <summary>
		/// Builds a new plain assignment from the list reference to the query, for example list =
		/// (from x in items where x &gt; 3 select x).ToList();
		/// </summary>
		private string ConvertForEachToLinqSpec2(ForEach forEach)
		{
			Assignment assignment = new Assignment();

			assignment.LeftSide = GetLeftSide2(forEach);
			assignment.Expression = GetLinqExpressionSpec2(forEach);
			
			string comment = CodeRush.Language.GenerateElement(assignment);
			return comment;
		}

		private Expression GetLeftSide2(ForEach forEach)
		{
			// The call keeps what it calls, and that its qualifier, as parts of their own, not as child nodes.
			MethodCall addCall = forEach.GetFirstCodeChild(false).GetFirstCodeChild(false) as MethodCall;
			// For list.Add(x), the qualifier of the Add reference is list, which is cloned and
			// becomes the assignment target.
			return ((MethodReferenceExpression)addCall.Qualifier).Qualifier.Clone() as Expression;
		}

		/// <summary>
		/// Builds from/where/select from the loop variable, the collection, the if condition and
		/// the assigned value, then wraps the query in parentheses and calls FirstOrDefault on it.
		/// Returns null if the if body does not start with an assignment.
		/// </summary>
		private Expression GetLinqExpressionSpec1(ForEach forEach)
		{
			QueryExpression queryExpression = new QueryExpression();
			
            //from
			InExpression inExpression = new InExpression(new QueryIdent(forEach.LoopVariable.Name), forEach.Expression.Clone() as Expression);
			FromExpression fromExpression = new FromExpression();
			fromExpression.AddInExpression(inExpression);


            //where
			Expression conditionClone = (((forEach.GetFirstCodeChild(false)) as If).Condition).Clone() as Expression;
			WhereExpression whereExpression = new WhereExpression(conditionClone);

            //select
			SelectExpression selectExpression = new SelectExpression();
			Assignment assignment = (forEach.GetFirstCodeChild(false)).GetFirstCodeChild(false) as Assignment;
			if (assignment == null)
				return null;
            Expression exp = assignment.Expression;
			if (exp == null)
				return null;
			selectExpression.AddReturnedElement(exp.Clone() as LanguageElement);


			queryExpression.AddDetailNode(fromExpression);
			queryExpression.AddDetailNode(whereExpression);
			queryExpression.AddDetailNode(selectExpression);

			// The parentheses are needed because a method call cannot be applied directly to a
			// bare query expression.
			MethodReferenceExpression methodReferenceExpression = new MethodReferenceExpression(new ParenthesizedExpression(queryExpression), "FirstOrDefault");

            

			return new MethodCallExpression(methodReferenceExpression);
		}

		/// <summary>
		/// Same query construction as Specification1, except that the select uses the single Add
		/// argument, which availability has already tied to the loop variable, and the query ends
		/// with ToList.
		/// </summary>
		private Expression GetLinqExpressionSpec2(ForEach forEach)
		{
			QueryExpression queryExpression = new QueryExpression();
			
            //from
			InExpression inExpression = new InExpression(new QueryIdent(forEach.LoopVariable.Name), forEach.Expression.Clone() as Expression);
			FromExpression fromExpression = new FromExpression();
			fromExpression.AddInExpression(inExpression);


			//where
			Expression conditionClone = (((forEach.GetFirstCodeChild(false)) as If).Condition).Clone() as Expression;
			WhereExpression whereExpression = new WhereExpression(conditionClone);

            //select
			SelectExpression selectExpression = new SelectExpression();
			MethodCall methodCall = (forEach.GetFirstCodeChild(false)).GetFirstCodeChild(false) as MethodCall;
            if (methodCall == null)
				return null;

            Expression exp = methodCall.Arguments[0];
			if (exp == null)
				return null;
			selectExpression.AddReturnedElement(exp.Clone() as LanguageElement);

			queryExpression.AddDetailNode(fromExpression);
			queryExpression.AddDetailNode(whereExpression);
			queryExpression.AddDetailNode(selectExpression);

			MethodReferenceExpression methodReferenceExpression = new MethodReferenceExpression(new ParenthesizedExpression(queryExpression), "ToList");

			return new MethodCallExpression(methodReferenceExpression);
		}

		/// <summary>
		/// Runs before preview and apply; besides answering availability, it records the matched
		/// kind in _Kind as a side effect.
		/// </summary>
		private void ForEachToLinqRefactoring_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = GetAvalable(ea.Element);
		}

		#region Checks

		/// <summary>
		/// Rejects anything that is not a foreach in a file that belongs to a project. Query
		/// expressions need .NET 3.5, so older target frameworks are rejected too.
		/// </summary>
		private bool GetAvalable(LanguageElement element)
		{
			if (element == null || element.ElementType != LanguageElementType.ForEach)
				return false;
			if (element.FileNode == null || (element.FileNode as FileNode).Project == null)
				return false;
			if ((element.FileNode as FileNode).Project.TargetFramework < DotNetFramework.Framework35)
				return false;

			if (IsSimpleSpecification1(element as ForEach))
			{
				_Kind = ForEachToLinqKind.Specification1;
				return true;
			}
			else if (IsSimpleSpecificaton2(element as ForEach))
			{
				_Kind = ForEachToLinqKind.Specification2;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches a loop of the form: declaration with default value; foreach (...) { if (cond) {
		/// target = value; break; } }, where the declaration sits immediately before the loop.
		/// </summary>
		private bool IsSimpleSpecification1(ForEach forEach)
		{
			BaseVariable loopVariable = forEach.LoopVariable as BaseVariable;
			if (loopVariable == null)
				return false;
			TypeReferenceExpression variableType = GetVariableTypeFromForEach(loopVariable);
			// For an explicitly typed loop variable, the element type of the collection must be
			// the declared type or derive from it. If it did not, the loop's implicit cast would
			// disappear in the query. An implicitly typed one (var) takes the element type and
			// has no type reference.
			if (loopVariable.ElementType != LanguageElementType.ForEachControlVariable && !loopVariable.IsImplicit)
			{
				TypeReferenceExpression baseVariableType = loopVariable.MemberTypeReference;
				if (baseVariableType == null)
					return false;
				ITypeElement variableTypeElement = ParserServices.SourceTreeResolver.Resolve(variableType) as ITypeElement;
				ITypeElement baseVariableTypeElement = ParserServices.SourceTreeResolver.Resolve(baseVariableType) as ITypeElement;
				// If either type cannot be resolved, the loop is rejected, since compatibility
				// cannot be proved.
				if (variableTypeElement == null || baseVariableTypeElement == null)
					return false;
				if (!variableTypeElement.Is(baseVariableTypeElement))
					return false;
			}

			#region ForEach
			
			// The loop body must hold exactly one statement, the if, because the query has nowhere
			// to put any other statements.
			if (forEach.NodeCount != 1)
				return false;
			If ifStatement = forEach.Nodes[0] as If;
			if (ifStatement == null)
				return false;
			if (ifStatement.Expression == null)
				return false;
			if (ifStatement.HasElseStatement)
				return false;
			// The if body needs at least two statements: the assignment first and the break
			// second.
			if (ifStatement.NodeCount < 2)
				return false;

			#endregion

			#region If & Else

			Break breakStatement = ifStatement.Nodes[1] as Break;
			if (breakStatement == null)
				return false;
			// A node of Exit type passes only when its kind is Break; any other exit kind would
			// change the loop's behavior differently from FirstOrDefault.
			if (breakStatement.ElementType == LanguageElementType.Exit && ((LanguageElement)breakStatement as Exit).ExitKind != ExitKind.Break)
				return false;
			Assignment assignment = ifStatement.Nodes[0] as Assignment;
			if (assignment == null || assignment.LeftSide == null || assignment.Expression == null)
				return false;
			// Only =, += and concatenation assignments are accepted.
			if (assignment.AssignmentOperator != AssignmentOperatorType.Assign &&
				assignment.AssignmentOperator != AssignmentOperatorType.Concatenate &&
				assignment.AssignmentOperator != AssignmentOperatorType.Add)
				return false;

			#endregion

			#region Declaration/Initializer

			// The assignment target must resolve to a local declared with an initializer.
			IBaseVariable assignedVariable = ParserServices.SourceTreeResolver.GetDeclaration(assignment.LeftSide) as IBaseVariable;
			if (assignedVariable == null)
				return false;
			if (!(assignedVariable.ToLanguageElement() is InitializedValue))
				return false;
			InitializedValue varDeclaration = assignedVariable.ToLanguageElement() as InitializedValue;
			// The declaration must come right before the loop, because the two are replaced as one
			// contiguous span.
			if (!(varDeclaration.NextCodeSibling == forEach))
				return false;
			// FirstOrDefault yields the type's default when no element matches, so the original
			// initial value must equal that default for the result to stay the same. For example,
			// int found = 0; passes, because the default initializer for int is also 0, while int
			// found = -1; fails.
			Expression defaultExpression = DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(ParserServices.SourceTreeResolver.ResolveExpression(varDeclaration.Expression) as ITypeElement);

            // Both sides are simplified and rendered to code text, so the comparison is by
            // generated text rather than by tree identity.
            Expression defExp = varDeclaration.Expression.Simplify();
            defaultExpression = defaultExpression.Simplify();
            String variableInitializerText = CodeRush.Language.GenerateElement(defExp);
            String variableDefaultText = CodeRush.Language.GenerateElement(defaultExpression);

			if (variableDefaultText != variableInitializerText)
				return false;
			#endregion

			return true;
		}

		/// <summary>
		/// Matches foreach (...) { if (cond) list.Add(loopVar); }, where list is a freshly created,
		/// otherwise unused List.
		/// </summary>
		private bool IsSimpleSpecificaton2(ForEach forEach)
		{
			BaseVariable loopVariable = forEach.LoopVariable as BaseVariable;
			if (loopVariable == null)
				return false;
			TypeReferenceExpression variableType = GetVariableTypeFromForEach(loopVariable);
			// This is the same explicit-type compatibility check as in IsSimpleSpecification1.
			if (loopVariable.ElementType != LanguageElementType.ForEachControlVariable && !loopVariable.IsImplicit)
			{
				TypeReferenceExpression baseVariableType = loopVariable.MemberTypeReference;
				if (baseVariableType == null)
					return false;
				ITypeElement variableTypeElement = ParserServices.SourceTreeResolver.Resolve(variableType) as ITypeElement;
				ITypeElement baseVariableTypeElement = ParserServices.SourceTreeResolver.Resolve(baseVariableType) as ITypeElement;
				if (variableTypeElement == null || baseVariableTypeElement == null)
					return false;
				if (!variableTypeElement.Is(baseVariableTypeElement))
					return false;
			}

			#region ForEach

			if (forEach.NodeCount != 1)
				return false;
			If ifStatement = forEach.Nodes[0] as If;
			if (ifStatement == null)
				return false;
			if (ifStatement.Expression == null)
				return false;
			if (ifStatement.HasElseStatement)
				return false;
			// The if body must hold exactly one statement.
			if (ifStatement.NodeCount != 1)
				return false;

			#endregion

			#region If

			MethodCall methodCall = ifStatement.Nodes[0] as MethodCall;
			if (methodCall == null)
				return false;

			if (methodCall.Arguments.Count != 1)
				return false;

			// The argument must resolve to the loop variable itself, so list.Add(x) passes but
			// list.Add(x.Name) fails; this lets the select return the loop variable unchanged.
			if (methodCall.Arguments[0].GetDeclaration() == null || methodCall.Arguments[0].GetDeclaration().ToLanguageElement() != loopVariable)
				return false;

			MethodReferenceExpression methodReferenceExpression = methodCall.Qualifier as MethodReferenceExpression;
			if (methodReferenceExpression == null || methodReferenceExpression.Name != "Add")
				return false;

			ElementReferenceExpression sourceListReference = methodReferenceExpression.Qualifier as ElementReferenceExpression;
			if (sourceListReference == null)
				return false;

			// Replacing the list with the query result is only equivalent when the list started
			// empty and nothing else uses it.
			if (!IsEmptyListWithOneReference(sourceListReference))
				return false;
			#endregion

			return true;
		}

		/// <summary>
		/// Accepts a declaration like var list = new List&lt;int&gt;(); whose variable has exactly
		/// one reference found. It rejects any object initializer, such as new List&lt;int&gt; { 1
		/// }, or constructor arguments, such as new List&lt;int&gt;(10), and compares against the
		/// metadata name of the generic List type.
		/// </summary>
		private bool IsEmptyListWithOneReference(ElementReferenceExpression sourceListReference)
		{
			InitializedValue initializedValue = sourceListReference.GetDeclaration().ToLanguageElement() as InitializedValue;
			if (initializedValue == null)
				return false;

			if (initializedValue.FindAllReferences().Count != 1)
				return false;

			ObjectCreationExpression creationExpression = initializedValue.Expression as ObjectCreationExpression;
			if (creationExpression == null || creationExpression.ObjectInitializer != null)
				return false;
			if (creationExpression.ArgumentsCount > 0)
				return false;

			TypeReferenceExpression creationType = creationExpression.ObjectType;
			if (creationType == null)
				return false;
			return creationType.GetDeclaration().FullName == "System.Collections.Generic.List`1";
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Returns the collection's element type as a type reference, or null when the variable is
		/// not a foreach control variable, the collection type is unknown, or the type contains an
		/// anonymous type.
		/// </summary>
		private TypeReferenceExpression GetVariableTypeFromForEach(BaseVariable variable)
		{
			if (variable == null)
				return null;

			ForEach parentForEach = variable.Parent as ForEach;
			if (parentForEach == null)
				return null;

			Expression expression = parentForEach.Expression;
			IElement typeElement = CodeRush.Refactoring.GetExpressionType(expression);

			if (typeElement == null || CodeRush.Source.ContainsAnonymousType(typeElement))
			{
				return null;
			}

			ITypeElement typeDeclaration = (typeElement) as ITypeElement;
			if (typeDeclaration != null && typeDeclaration.Is("System.Collections.Generic.IEnumerable`1"))
			{
				// A type implementing IEnumerable<T> yields T; for example, List<string> gives
				// string.
				TypeReferenceExpression typeExpression = GetTypeFromGenericExpression(typeDeclaration);
				if (typeExpression != null)
				{
					// The created reference is attached under the loop so that it has a place in
					// the tree, with a file context for simplification.
					typeExpression.SetParent(parentForEach);

					// Make sure we end up with a Type reference like "bool?" instead of "System.Nullable<bool>".
					return SourceModelUtils.SimplifyTypeReference(variable.FileNode, typeExpression);
				}
			}

			TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression(typeElement);
			if (typeReference == null)
				return null;
			typeReference.SetParent(parentForEach);

			// For an array type such as int[], the element type int comes from the base type.
			if (typeReference.IsArrayType)
			{
				typeReference = typeReference.BaseType;
				return SourceModelUtils.SimplifyTypeReference(variable.FileNode, typeReference);
			}

			// If a string entry under this key exists for the generated type code, it is taken as
			// the element type name with its namespace stripped; otherwise the collection type
			// itself is returned, simplified.
			string expressionType = CodeRush.Strings.Get("EnumerableType", CodeRush.Language.GenerateExpressionCode(typeReference));
			if (!CodeRush.StrUtil.IsNullOrEmpty(expressionType))
				return new TypeReferenceExpression(CodeRush.Source.StripNamespace(expressionType));

			return SourceModelUtils.SimplifyTypeReference(variable.FileNode, typeReference);
		}

		private bool IsGenericEnumerableType(DevExpress.CodeRush.StructuralParser.ITypeElement type)
		{
			return ((type != null) && (type.FullName == "System.Collections.Generic.IEnumerable`1"));
		}

		/// <summary>
		/// Requires exactly one type parameter and returns its activated type, resolved and rebuilt
		/// as a reference; for IEnumerable&lt;int&gt; the result is int.
		/// </summary>
		private TypeReferenceExpression GetFirstTypeArgument(ITypeElement type)
		{
			DevExpress.CodeRush.StructuralParser.IGenericElement Element = type as DevExpress.CodeRush.StructuralParser.IGenericElement;
			if(Element == null)
				return null;
			DevExpress.CodeRush.StructuralParser.ITypeParameterCollection typeParameters = Element.TypeParameters;
			if ((typeParameters == null) || (typeParameters.Count != 1))
				return null;
			DevExpress.CodeRush.StructuralParser.ITypeParameter typeParameter = typeParameters[0];
			if (typeParameter == null)
				return null;
			ITypeReferenceExpression typeReference = typeParameter.ActivatedType;
			if (typeReference == null)
				return null;
			IElement typeElement = DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver.ResolveExpression(typeReference);
			if (typeElement == null)
				return null;
			return SourceModelUtils.CreateTypeReferenceExpression(typeElement);
		}

		/// <summary>
		/// Checks the type itself first, then searches all of its resolved base types and uses the
		/// first one that is IEnumerable`1. Returns null if none matches or the base types cannot
		/// be resolved.
		/// </summary>
		private TypeReferenceExpression GetTypeFromGenericExpression(ITypeElement typeElement)
		{
			if (typeElement == null)
				return null;

			if (IsGenericEnumerableType(typeElement))
				return GetFirstTypeArgument(typeElement);

			ITypeElement[] baseTypes = DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver.ResolveAllBaseTypes(typeElement);

			if (baseTypes == null || (baseTypes.Length == 0))
				return null;

			foreach (ITypeElement baseType in baseTypes)
			{
				if (IsGenericEnumerableType(baseType))
					return GetFirstTypeArgument(baseType);
			}
			return null;
		}
		#endregion
	}
}
