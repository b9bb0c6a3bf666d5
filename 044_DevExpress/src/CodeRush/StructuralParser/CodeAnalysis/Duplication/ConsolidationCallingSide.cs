/*
 * Represents one call site that replaces a duplicated code block, and rewrites that call so it
 * matches a consolidated method. Consolidate aligns two call sites: it pads the shorter argument
 * list, carries variable declarations across, and copies ref/out directions. SimplifyQualifiers
 * and AddTypeArgumentsIfRequired build a qualified method reference with type arguments and store
 * it. The Reference getter swaps that qualifier into the call each time it is read.
 * AddShouldReturn adds an out flag, a header variable and a footer `if` that returns early from
 * the enclosing member.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
	public class ConsolidationCallingSide
	{
		/// <summary>
		/// Qualified reference stored by SetReferenceQualifier; while non-null, every read of
		/// Reference writes it into the call's method reference.
		/// </summary>
		private MethodReferenceExpression _FullQualifier;
		private ITypeElement _ParentType;
		private IMethodElement _ParentMethod;

		#region Fields
		/// <summary>
		/// Range in FileName that the call replaces; its start point locates the enclosing member
		/// used for unique names.
		/// </summary>
		public SourceRange ReplaceRange;
		public string FileName;
		/// <summary>
		/// Statements meant to precede the call, such as the shouldReturn variable declaration
		/// added by AddShouldReturn.
		/// </summary>
		public LanguageElementCollection HeaderElements = new LanguageElementCollection();
		/// <summary>
		/// Statements meant to follow the call, such as the `if (shouldReturn) return ...;` built
		/// by AddShouldReturn.
		/// </summary>
		public LanguageElementCollection FooterElements = new LanguageElementCollection();
		private LanguageElement _Reference;
		/// <summary>
		/// Passed to GetCallingSideFullQualifier so the declaration can decide how far the call
		/// must be qualified.
		/// </summary>
		public string SourceNamespaceName;
		#endregion

		#region Constructors
		public ConsolidationCallingSide(SourceRange replaceRange, string fileName, LanguageElement callingSide)
		{
			ReplaceRange = replaceRange;
			FileName = fileName;
			// Assigned through the property setter, so no qualifier replacement happens here;
			// LanguageId is taken from the supplied element.
			Reference = callingSide;
			LanguageId = ParserServices.LanguageService.GetLanguageID(callingSide);
		}
		#endregion

		#region Methods
		private void ReplaceArgumentDirection(Expression arg, ArgumentDirection direction)
		{
			// The wrapper takes the old argument's place in its parent, using the detail-node or
			// regular-node replacement to match where the argument is stored.
			LanguageElement parent = arg.Parent;
			if (arg.IsDetailNode)
				parent.ReplaceDetailNode(arg, new ArgumentDirectionExpression(direction, arg));
			else
				parent.ReplaceNode(arg, new ArgumentDirectionExpression(direction, arg));
		}

		// This method is not working with arguments reordering or removing
		private void AddMissingArgumentsAndOutParameterDeclarations(ExpressionCollection bigCollection, ExpressionCollection smallCollection,
			LanguageElement bigReference, LanguageElement smallReference, ConsolidationCallingSide callingSide)
		{
			// Here bigCollection is the longer argument list. Its extra trailing arguments are
			// cloned onto the call in smallReference. Any variables they name that are declared in
			// bigReference's element list are collected. Example: big is `int y; Foo(x, out y)`
			// and small is `Foo(x)`. The small call becomes `Foo(x, out y)`, and `int y` is placed
			// before it.
			if (bigCollection.Count == 0)
				return;

			MethodReferenceExpression reference = Helper.GetReferenceExpression(smallReference);
			if (reference == null)
				return;

			// Arguments are appended to the node that owns the method reference; if that node has
			// no argument list, only the declarations are gathered.
			IHasArguments hasArguments = reference.Parent as IHasArguments;

			LanguageElementCollection missingArguments = new LanguageElementCollection();
			if (smallCollection.Count == 0)
			{
				foreach (Expression arg in bigCollection)
				{
					LanguageElement matchingVariable = FindDeclarationByName(bigReference, Helper.GetArgumentName(arg));
					if (matchingVariable != null)
						missingArguments.Add(matchingVariable);

					if (hasArguments != null)
						hasArguments.AddArgument(arg.Clone() as Expression);
				}
			}
			else
			{
				// Only positions past the end of the shorter list are copied. Example: counts 1
				// and 3 copy indexes 1 and 2.
				for (int i = smallCollection.Count; i < bigCollection.Count; i++)
				{
					Expression arg = bigCollection[i];

					if (hasArguments != null)
						hasArguments.AddArgument(arg.Clone() as Expression);

					LanguageElement matchingVariable = FindDeclarationByName(bigReference, Helper.GetArgumentName(arg));
					if (matchingVariable != null)
						missingArguments.Add(matchingVariable);
				}
			}
			smallCollection = Helper.GetArguments(reference);

			// The collected declarations go in front of the call: inserted at index 0 of an
			// existing element list, or wrapped with the call in a new list. The result becomes
			// the calling side's Reference.
			if (smallReference != null &&
				missingArguments.Count > 0)
			{
				ElementList newCaller = smallReference as ElementList;
				if(newCaller != null)
					newCaller.InsertNodes(0, missingArguments);
				else
				{
					LanguageElementCollection nodesArg = new LanguageElementCollection();
					nodesArg.AddRange(missingArguments);
					nodesArg.Add(smallReference);
					newCaller = new ElementList(nodesArg, false);
				}
				callingSide.Reference = newCaller;
			}
		}

		private LanguageElement FindDeclarationByName(LanguageElement bigReference, string argumentName)
		{
			// Searches only the direct nodes of an element list; any other element, a null
			// reference, or an empty name yields null.
			if (bigReference == null || String.IsNullOrEmpty(argumentName))
				return null;
			if (!(bigReference is ElementList))
				return null;
			foreach (LanguageElement element in (bigReference as ElementList).Nodes)
			{
				// Matches the first variable declaration whose name equals the argument's name.
				if (element is BaseVariable && element.Name == argumentName)
					return element;
			}
			return null;
		}

		public ConsolidationCallingSide Consolidate(ConsolidationCallingSide callingSide)
		{
			// Reading Reference on either side applies a stored qualifier before the method
			// reference is extracted.
			MethodReferenceExpression reference = Helper.GetReferenceExpression(callingSide.Reference);
			if (reference == null)
				return callingSide;
			MethodReferenceExpression otherReference = Helper.GetReferenceExpression(Reference);
			if (otherReference == null)
				return callingSide;

			ExpressionCollection arguments = Helper.GetArguments(reference);
			if (arguments == null)
				return callingSide;
			ExpressionCollection otherArguments = Helper.GetArguments(otherReference);
			if (otherArguments == null)
				return callingSide;

			// Whichever side has more arguments acts as the source, and the other side is padded.
			// When the passed side is longer, this instance's Reference is the one rewritten.
			if (arguments.Count > otherArguments.Count)
				AddMissingArgumentsAndOutParameterDeclarations(arguments, otherArguments, callingSide.Reference, Reference, this);
			else if (arguments.Count < otherArguments.Count)
				AddMissingArgumentsAndOutParameterDeclarations(otherArguments, arguments, Reference, callingSide.Reference, callingSide);

			// Direction alignment runs only when the two lists end up the same length; otherwise
			// the passed side is returned unchanged from here.
			if (arguments.Count != otherArguments.Count)
				return callingSide;

			// At each position where exactly one side is ref/out, the plain argument on the other
			// side is wrapped with that direction. Positions where both sides carry a direction
			// are left as they are.
			for (int argumentIndex = 0; argumentIndex < arguments.Count; argumentIndex++)
			{
				ArgumentDirectionExpression directionExpression = arguments[argumentIndex] as ArgumentDirectionExpression;
				ArgumentDirectionExpression otherDirectionExpression = otherArguments[argumentIndex] as ArgumentDirectionExpression;
				if (directionExpression == null && otherDirectionExpression == null)
					continue;
				if (directionExpression == null || otherDirectionExpression == null)
				{
					if (directionExpression == null && otherDirectionExpression != null)
						ReplaceArgumentDirection(arguments[argumentIndex], otherDirectionExpression.Direction);
					else if (directionExpression != null && otherDirectionExpression == null)
						ReplaceArgumentDirection(otherArguments[argumentIndex], directionExpression.Direction);
				}
			}
			return callingSide;
		}

		private void ReplaceArguments(MethodReferenceExpression genericReference, ExpressionCollection genericArguments)
		{
			if (genericReference == null)
				return;
			IHasArguments arguments = genericReference.Parent as IHasArguments;
			if (arguments != null)
			{
				arguments.Arguments.Clear();
				foreach (Expression arg in genericArguments)
					arguments.AddArgument(arg);
			}
		}

		/// <summary>
		/// Appends to the call that owns the method reference in Reference; it silently does
		/// nothing when there is no reference or no argument list.
		/// </summary>
		public void AddArgument(Expression newArgument)
		{
			MethodReferenceExpression reference = Helper.GetReferenceExpression(Reference);
			if (reference == null)
				return;
			IHasArguments arguments = reference.Parent as IHasArguments;
			if (arguments != null)
				arguments.AddArgument(newArgument);
		}

		/// <summary>
		/// Targets are collected first and removed afterwards, so removing one argument does not
		/// shift the indexes of later ones. Example: indexes [0, 2] on (a, b, c) remove a and c,
		/// leaving b. Out-of-range indexes are skipped.
		/// </summary>
		internal void RemoveArguments(List<int> indexesToRemove)
		{
			MethodReferenceExpression reference = Helper.GetReferenceExpression(Reference);
			if (reference == null)
				return;
			IHasArguments arguments = reference.Parent as IHasArguments;
			if (arguments != null)
			{
				LanguageElementCollection argumentsToRemove = new LanguageElementCollection();
				for (int i = 0; i < indexesToRemove.Count; i++)
				{
					int indexToRemove = indexesToRemove[i];
					if (indexToRemove >= arguments.ArgumentsCount)
						continue;
					Expression argument = arguments.Arguments[indexToRemove];
					if (argument != null)
						argumentsToRemove.Add(argument);
				}

				for (int i = 0; i < argumentsToRemove.Count; i++)
				{
					Expression argument = argumentsToRemove[i] as Expression;
					arguments.Arguments.Remove(argument);
				}
			}
		}

		/// <summary>
		/// The shorter overloads chain down to the five-parameter form with defaults: no target
		/// file, SourcePoint.Empty, an empty root namespace, and false.
		/// </summary>
		public void SimplifyQualifiers(ConsolidationDeclaration declaration)
		{
			SimplifyQualifiers(null, SourcePoint.Empty, declaration);
		}

		public void SimplifyQualifiers(SourceFile targetFile, SourcePoint targetPoint, ConsolidationDeclaration declaration)
		{
			SimplifyQualifiers(targetFile, targetPoint, declaration, String.Empty);
		}

		public void SimplifyQualifiers(SourceFile targetFile, SourcePoint targetPoint, ConsolidationDeclaration declaration, string rootNamespaceName)
		{
			SimplifyQualifiers(targetFile, targetPoint, declaration, rootNamespaceName, false);
		}

		public void SimplifyQualifiers(SourceFile targetFile, SourcePoint targetPoint, ConsolidationDeclaration declaration, string rootNamespaceName, bool useExistingDeclaration)
		{
			// The method name is cleaned of text commands before the declaration builds the
			// qualified reference for this calling side.
			string methodName = Helper.CleanUpNameFromTextCommands(declaration.MethodName);
			MethodReferenceExpression fullQualifier = declaration.GetCallingSideFullQualifier(targetFile, targetPoint, SourceNamespaceName, methodName, rootNamespaceName, useExistingDeclaration, this);

			AddTypeArgumentsIfRequired(targetFile, targetPoint, fullQualifier);

			// Only stores the qualifier; it reaches the call the next time Reference is read.
			SetReferenceQualifier(fullQualifier);
		}

		private void AddTypeArgumentsIfRequired(SourceFile targetFile, SourcePoint targetPoint, MethodReferenceExpression methodFullQualifier)
		{
			if (methodFullQualifier == null)
				return;
			// Type arguments of the declaring type go on the qualifier part (the `Type<T>` in
			// `Type<T>.Method`). Existing ones are cleared first so repeated calls do not
			// duplicate them.
			TypeReferenceExpressionCollection typeDeclrationArguments = TypeDeclarationTypeArguments;
			if (typeDeclrationArguments != null && typeDeclrationArguments.Count > 0)
			{
				ReferenceExpressionBase fullQualifierReferenceBase = methodFullQualifier.Qualifier as ReferenceExpressionBase;
				if (fullQualifierReferenceBase != null)
				{
					fullQualifierReferenceBase.TypeArguments.Clear();
					foreach (TypeReferenceExpression typeArgument in TypeDeclarationTypeArguments)
					{
						// Each type argument is simplified relative to the target file and point
						// before it is attached.
						TypeReferenceExpression newTypeArgument = Helper.GetSimplifiedTypeReference(targetFile, targetPoint, typeArgument);
						fullQualifierReferenceBase.TypeArguments.Add(newTypeArgument);
					}
				}
			}
			// Method-level type arguments are placed on the method reference itself, replacing any
			// already present.
			TypeReferenceExpressionCollection methodDeclarationArguments = MethodDeclarationTypeArguments;
			if (methodDeclarationArguments != null && methodDeclarationArguments.Count > 0)
			{
				methodFullQualifier.TypeArguments.Clear();
				foreach (TypeReferenceExpression typeArgument in methodDeclarationArguments)
				{
					TypeReferenceExpression newTypeArgument = Helper.GetSimplifiedTypeReference(targetFile, targetPoint, typeArgument);
					methodFullQualifier.TypeArguments.Add(newTypeArgument);
				}
			}
		}

		public void SetReferenceQualifier(MethodReferenceExpression fullQualifier)
		{
			_FullQualifier = fullQualifier;
		}

		/// <summary>
		/// Public methods are always callable. Protected ones are callable when ParentType derives
		/// from or is the method's declaring type. Private ones are callable only from that same
		/// type. Every other visibility, and a method with no declaring type, returns false.
		/// </summary>
		public bool HasValidVisibilityToCall(Method declaration)
		{
			if (declaration == null)
				return false;
			MemberVisibility methodAccessibility = declaration.Visibility;
			if (methodAccessibility == MemberVisibility.Public)
				return true;
			TypeDeclaration callingSideType = declaration.GetParentTypeDeclaration() as TypeDeclaration;
			if (callingSideType == null)
				return false;
			if (ParentType.Is(callingSideType) && methodAccessibility == MemberVisibility.Protected)
				return true;
			if (ParentType == callingSideType && methodAccessibility == MemberVisibility.Private)
				return true;
			return false;
		}

		public ConsolidationCallingSide Clone()
		{
			// Reading Reference applies any stored qualifier before cloning. Only the range, the
			// file name and the cloned element carry over; headers, footers, parent info and type
			// arguments start fresh.
			LanguageElement newReference = Reference.Clone() as LanguageElement;
			return new ConsolidationCallingSide(ReplaceRange, FileName, newReference);
		}

		public LanguageElement Reference
		{
			get
			{
				// The getter mutates the tree: on every read with a stored qualifier, the method
				// reference inside _Reference is replaced by _FullQualifier.
				if (_Reference != null && _FullQualifier != null)
				{
					MethodReferenceExpression reference = Helper.GetReferenceExpression(_Reference);
					if (reference != null)
						LanguageElement.ReplaceChildElement(reference, _FullQualifier);
				}
				return _Reference;
			}
			set { _Reference = value; }
		}
		#endregion
		#region Consolidations

		#region ShouldReturn
		internal void AddShouldReturn(ConsolidationDeclaration declaration, Param shouldReturnParam)
		{
			if (declaration == null)
				return;
			if (shouldReturnParam == null)
				return;
			// The enclosing method or property at ReplaceRange is the scope for picking names that
			// do not clash, such as shouldReturn1 when shouldReturn is already taken.
			LanguageElement targetReferenceScopeElement = GetTargetReferenceScopeElement();
			string shouldReturnName = NameCollision.GetUniqueNameInsideScope(targetReferenceScopeElement, "shouldReturn");
			Variable shouldReturnVariable = new Variable(shouldReturnParam.MemberType, shouldReturnName);
			HeaderElements.Add(shouldReturnVariable);
			// The flag is passed as an out argument so the consolidated method can tell the caller
			// whether to return.
			ArgumentDirectionExpression shouldReturnArgument = new ArgumentDirectionExpression(ArgumentDirection.Out, new ElementReferenceExpression(shouldReturnName));
			AddArgument(shouldReturnArgument);

			Expression resultReference = null;
			Method declarationMethod = declaration.GetMethodDeclaration();
			MethodCallExpression methodCallExpression = GetMethodCallExpression();
			InitializedVariable returnVariable = null;
			// For a non-void method, the call's value must survive the early return, so a `result`
			// variable initialised with a clone of the call is built. For a void method, the
			// footer's Return has no expression.
			if (!Helper.IsVoidMethod(declarationMethod) && methodCallExpression != null)
			{
				TypeReferenceExpression typeReference = declarationMethod.MemberTypeReference.Clone() as TypeReferenceExpression;
				string returnName = NameCollision.GetUniqueNameInsideScope(targetReferenceScopeElement, "result");
				returnVariable = new InitializedVariable(returnName);
				returnVariable.MemberTypeReference = typeReference;
				returnVariable.Expression = methodCallExpression.Clone() as MethodCallExpression;

				resultReference = new ElementReferenceExpression(returnVariable.Name);
			}
			LanguageElementCollection nodes = new LanguageElementCollection();
			nodes.Add(new Return(resultReference));
			DevExpress.CodeRush.StructuralParser.If shouldReturnIf = new StructuralParser.If(new ElementReferenceExpression(shouldReturnName), nodes);
			FooterElements.Add(shouldReturnIf);
			// The original call is then replaced by the result variable declaration: in place
			// inside its parent element, or in Reference's node list. If the call's parent is
			// Reference itself, Reference becomes the declaration.
			if (methodCallExpression != null && returnVariable != null)
			{
				LanguageElement referenceParent = methodCallExpression.Parent;
				if (referenceParent.Parent != null)
				{
					// Return method call is embedded inside other element
					LanguageElement.ReplaceChildElement(methodCallExpression.Parent, returnVariable);
				}
				else
				{
					// Return method call is not embedded. Return statements can share parents.
					int indexOfReference = Reference.Nodes.IndexOf(referenceParent);
					if (indexOfReference >= 0)
					{
						// Nodes from the call's position to the end are removed before the
						// declaration is inserted at that position.
						Reference.RemoveNodesFromIndex(indexOfReference);
						Reference.InsertNode(indexOfReference, returnVariable);
					}
					else if (Reference == referenceParent)
						Reference = returnVariable;
				}
			}
		}

		private LanguageElement GetTargetReferenceScopeElement()
		{
			// Returns null if there is no active solution, the file is not found, or no node
			// exists at the range start.
			SolutionElement activeSolution = ParserServices.SourceModelService.ActiveSolution;
			if (activeSolution == null)
				return null;
			SourceFile sourceFile = activeSolution.FindSourceFile(FileName);
			if (sourceFile == null)
				return null;
			LanguageElement element = sourceFile.GetNodeAt(ReplaceRange.Start);
			if (element == null)
				return null;
			return element.GetParentMethodOrProperty();
		}

		private MethodCallExpression GetMethodCallExpression()
		{
			if (Reference == null)
				return null;
			if (Reference is MethodCallExpression)
				return Reference as MethodCallExpression;
			// Falls back to a recursive search for the first method call beneath Reference.
			MethodCallExpression expression = Reference.FindChildByElementType(LanguageElementType.MethodCallExpression, true) as MethodCallExpression;
			if (expression != null)
				return expression;
			return null;
		}
		#endregion
		#endregion

		#region Properties
		public ITypeElement ParentType
		{
			get { return _ParentType; }
			set { _ParentType = value; }
		}

		public IMethodElement ParentMethod
		{
			get { return _ParentMethod; }
			set { _ParentMethod = value; }
		}

		/// <summary>
		/// Holds whether the duplicated code was static.
		/// </summary>
		public bool IsStaticSource { get; set; }

		public string LanguageId { get; set; }

		public DuplicateCodeBlock DuplicateBlock { get; set; }

		private TypeReferenceExpressionCollection _TypeDeclarationTypeArguments;
		/// <summary>
		/// Created on first access, so callers never see null; AddTypeArgumentsIfRequired copies
		/// these onto the type qualifier.
		/// </summary>
		public TypeReferenceExpressionCollection TypeDeclarationTypeArguments
		{
			get
			{
				if (_TypeDeclarationTypeArguments == null)
					_TypeDeclarationTypeArguments = new TypeReferenceExpressionCollection();
				return _TypeDeclarationTypeArguments;
			}
		}

		private TypeReferenceExpressionCollection _MethodDeclarationTypeArguments;
		/// <summary>
		/// Created on first access; AddTypeArgumentsIfRequired copies these onto the method
		/// reference.
		/// </summary>
		public TypeReferenceExpressionCollection MethodDeclarationTypeArguments
		{
			get
			{
				if (_MethodDeclarationTypeArguments == null)
					_MethodDeclarationTypeArguments = new TypeReferenceExpressionCollection();
				return _MethodDeclarationTypeArguments;
			}
		}
		#endregion
	}
}
