/*
 * Tracks, for each duplicate code block, what differs between near-duplicate blocks, then folds
 * those differences into one consolidated method declaration and into each block's calling side.
 * Analysis code fills the per-block dictionaries through the Add methods: difference expressions,
 * field and type-parameter references, dependency members, recursive calls and groups of types
 * that will become new type parameters. The Consolidate methods read that state later. They
 * rewrite _Result.Declaration by promoting expressions to parameters, adding type parameters and
 * renaming recursive calls, and they append matching arguments to each block's
 * ConsolidationCallingSide. Expression collections of different blocks are kept index-aligned, so
 * slot i in every block is the counterpart of the same expression, and most consolidation steps
 * depend on that alignment.
 */
using System;
using System.Collections.Generic;


namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication { 
	public class CodeDifferences {
		/// <summary>
		/// Members each block depends on, deduplicated on insert; ConsolidateExpressions removes
		/// entries whose references are about to be promoted to parameters.
		/// </summary>
		private Dictionary<DuplicateCodeBlock, IElementCollection> _Dependencies;
		private Dictionary<DuplicateCodeBlock, ExpressionCollection> _FieldReferences;
		private Dictionary<DuplicateCodeBlock, ExpressionCollection> _TypeParameterReferences;
		/// <summary>
		/// Per-block difference expressions, index-aligned across blocks: slot i of every
		/// collection is the same tree position, and a slot holds null where a block has no
		/// counterpart.
		/// </summary>
		private Dictionary<DuplicateCodeBlock, ExpressionCollection> _DifferenceExpressions;
		/// <summary>
		/// Clones of recursive calls taken from each block's original method; promotion appends new
		/// arguments to these clones, and ConsolidateRecursiveCalls then writes them into the
		/// declaration.
		/// </summary>
		private Dictionary<DuplicateCodeBlock, LanguageElementCollection> _RecursiveCalls;
		/// <summary>
		/// Groups of per-block type expressions that ConsolidateNewTypeParameters turns into method
		/// type parameters named T1, T2 and so on.
		/// </summary>
		private List<IntroducedTypeParameter> _IntroducedTypeParameters;

		private ConsolidationResult _Result;
		private ConsolidationOptions _Options;
		/// <summary>
		/// Block whose normalized method sets the order of promoted slots and whose expressions are
		/// promoted into the declaration.
		/// </summary>
		private DuplicateCodeBlock _SelectedBlock;
		/// <summary>
		/// Counts parameters actually added by promotion; slots folded into an earlier identical
		/// parameter are not counted.
		/// </summary>
		private int _NumberOfIntroducedParameters = 0;

		/// <summary>
		/// DeclarationBlock starts as the selected block and can be reassigned through its setter
		/// to take declaration-side expressions from another block.
		/// </summary>
		public CodeDifferences(ConsolidationResult result, DuplicateCodeBlock selectedBlock, ConsolidationOptions options) {
			_Result = result;
			_Options = options;
			_SelectedBlock = selectedBlock;
			DeclarationBlock = _SelectedBlock;
		}

		/// <summary>
		/// Returns the node of the second tree that sits at the same position as expression in the
		/// first tree, searching child pairs in order and returning the first hit. A level whose
		/// two collections differ in count yields null for that subtree only, so the caller's loop
		/// still tries later siblings. Example: if expression is the second child of the first
		/// top-level node, the result is the second child of the second tree's first top-level
		/// node.
		/// </summary>
		public static Expression GetEqualExpression(Expression expression, IElementCollection fistChildren, IElementCollection secondChildren) {
			if (expression == null || fistChildren == null || secondChildren == null)
				return null;

			if (fistChildren.Count != secondChildren.Count)
				return null;

			for (int i = 0; i < fistChildren.Count; i++) {
				Expression result = GetEqualExpression(expression, fistChildren[i], secondChildren[i]);

				if (result != null)
					return result;
			}

			return null;
		}

		/// <summary>
		/// Matches by object reference, not by structure. When the node is found, its counterpart
		/// is returned only if it is an Expression; otherwise null comes back and the caller's loop
		/// moves on to later siblings.
		/// </summary>
		public static Expression GetEqualExpression(Expression expr, IElement firstElement, IElement secondElement) {
			if (expr == null || firstElement == null || secondElement == null)
				return null;

			if (expr == firstElement)
				return secondElement as Expression;

			return GetEqualExpression(expr, firstElement.Children, secondElement.Children);
		}

		/// <summary>
		/// Builds the argument one block passes for a promoted expression: the block's own original
		/// element, or a lambda around it when the expression reads input values.
		/// </summary>
		private Expression GetCallingSideExpression(DuplicateCodeBlock block, Expression expression, IElementCollection inputParameters) {
			if (block == null || expression == null) return null;

			// The normalized expression is mapped back to the block's original code, so the
			// argument keeps the block's own names.
			LanguageElement originalElement = block.GetOriginalElement(expression) as LanguageElement;
			if (originalElement == null) return null;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElementCollection expressionInputParameters = Helper.GetExpressionInputParameters(expression, resolver, block.NormalizedBlockMethod);
			
			// Returns null when this block's expression needs different inputs than the
			// declaration-side expression, because one parameter cannot serve both.
			if (!DuplicateCodeBlockMatching.CheckInputParametersMatch(inputParameters, expressionInputParameters)) return null;

			// With no inputs the argument is a plain copy of the original expression, wrapped in a
			// ref direction when Helper.NeedUseRefDirection requires it.
			if (expressionInputParameters.Count == 0) {
				Expression callingSideExpression = originalElement.Clone() as Expression;
				if (Helper.NeedUseRefDirection(expression)) {
					callingSideExpression = new ArgumentDirectionExpression(ArgumentDirection.Ref, callingSideExpression);
				}
				return callingSideExpression;
			}

			// With inputs the argument becomes an implicitly typed lambda with one parameter per
			// input, in the same order, each named by the block's original variable name. For
			// inputs a and b the result is (a, b) => original expression.
			LambdaFunctionExpression lambda = new LambdaFunctionExpression();
			for (int i = 0; i < expressionInputParameters.Count; i++) {
				IElement inputParameterElement = expressionInputParameters[i];
				if (inputParameterElement == null) return null;

				string originalVariableName = block.GetOriginalVariableName(inputParameterElement.Name);
				LambdaImplicitlyTypedParam parameter = new LambdaImplicitlyTypedParam(originalVariableName);

				lambda.AddParameter(parameter);
			}

			lambda.AddNode(originalElement);
			return lambda;
		}

		/// <summary>
		/// Relies on blocksList and expressionsList sharing indexes; returns null when the block is
		/// absent or the expression list is shorter.
		/// </summary>
		private ExpressionCollection GetDeclarationExpressions(DuplicateCodeBlock declarationBlock, List<DuplicateCodeBlock> blocksList, List<ExpressionCollection> expressionsList) {
			if (declarationBlock == null || blocksList == null || expressionsList == null) return null;

			int index = blocksList.IndexOf(declarationBlock);
			if (index < 0 || index >= expressionsList.Count) return null;

			return expressionsList[index];
		}

		/// <summary>
		/// Turns each difference slot of the selected block into a declaration parameter and
		/// returns, per slot, the input parameters its argument will need. A null entry means the
		/// slot reused an earlier parameter and must get no argument. A null return means promotion
		/// failed, and the declaration may already have been changed by earlier slots.
		/// </summary>
		private List<IElementCollection> PromoteDifferenceToParameter(List<DuplicateCodeBlock> blocksList, List<ExpressionCollection> listExpressions, DuplicateCodeBlock block, ConsolidationDeclaration declaration, 
			ExpressionCollection differentExpressions) {

			List<IElementCollection> result = new List<IElementCollection>();
			if (block == null || declaration == null || differentExpressions == null) return result;

			// Declaration-side expressions come from DeclarationBlock; when it has no collection
			// in the list, the selected block's own expressions are used instead.
			ExpressionCollection declarationExpressions = GetDeclarationExpressions(DeclarationBlock, blocksList, listExpressions);
			if (declarationExpressions == null)
				declarationExpressions = differentExpressions;

			ExpressionCollection promotedExpressions = new ExpressionCollection();
			Dictionary<Expression, Expression> parameterPlaceholders = new Dictionary<Expression, Expression>();

			for (int i = 0; i < differentExpressions.Count; i++) {
				Expression diffExpr = differentExpressions[i];
				if (diffExpr == null)
					return null;

				// Reads the same slot index from declarationExpressions, so both collections must
				// be aligned and at least as long as differentExpressions.
				Expression declExpr = declarationExpressions[i];
				if (declExpr == null)
					return null;

				IElementCollection inputParameters = Helper.GetExpressionInputParameters(diffExpr, ParserServices.SourceTreeResolver, block.NormalizedBlockMethod);
				if (inputParameters == null) return null;

				// Identical expressions are promoted once. If a structurally identical expression
				// already has a parameter and both slots are identical in every block, the
				// declaration's copy is replaced by that parameter's placeholder. For example, two
				// occurrences of count + 1 in each block share one parameter.
				Expression identicalExpression = GetIdenticalExpression(promotedExpressions, diffExpr);
				if (identicalExpression != null && parameterPlaceholders.ContainsKey(identicalExpression) && ExpressionsAreIdenticalInAllBlocks(listExpressions, i, differentExpressions.IndexOf(identicalExpression))) {
					LanguageElement originalElement = DuplicateCodeBlock.GetOriginalElement(declaration.GetMethodDeclaration(), declExpr) as LanguageElement;
					Expression placeholder = parameterPlaceholders[identicalExpression];
					if (placeholder != null)
						declaration.ReplaceElement(originalElement, placeholder.Clone() as LanguageElement);
					// Null keeps result aligned with the slots and tells ConsolidateExpressions to
					// add no argument for this slot.
					result.Add(null);
					continue;
				}

				// The parameter type starts as the resolved type of the selected block's
				// expression and changes only when the blocks disagree.
				IElement declarationIndexedExpressionType = ParserServices.SourceTreeResolver.ResolveExpression(diffExpr);
				if (!ExpressionTypesAreEqualInAllBlocks(listExpressions, i)) {
					// When the types differ but every block uses the expression the same way, the
					// parameter takes the usage type from Helper.GetReferenceUsageType.
					if (ExpressionUsageTypesAreEqualInAllBlocks(listExpressions, i)) {
						declarationIndexedExpressionType = Helper.GetReferenceUsageType(diffExpr, declarationIndexedExpressionType);
					}
					else {
						// Otherwise the types are diffed part by part, and each differing part is
						// replaced by an introduced type parameter. List<int> in one block and
						// List<string> in another give List<X>, where X is the Name of the
						// introduced parameter matched to the int/string column.
						List<TypeReferenceExpression> expressionsTypes = GetExpressionTypes(listExpressions, i);
						List<List<TypeReferenceExpression>> differences = FindDifferencesInExpressionTypes(expressionsTypes);
						if (differences == null) { return null; }

						List<IntroducedTypeParameter> introducedTypeParameters = new List<IntroducedTypeParameter>();
						foreach (List<TypeReferenceExpression> difference in differences) {
							IntroducedTypeParameter introducedTypeParameter = GetIntroducedTypeParameter(blocksList, difference);
							if (introducedTypeParameter == null) return null;
							introducedTypeParameters.Add(introducedTypeParameter);
						}

						TypeReferenceExpression declarationIndexedExpressionTypeRef = expressionsTypes[0];
						for (int index = 0; index < differences.Count; index++) {
							TypeReferenceExpression expressionType = differences[index][0];
							TypeReferenceExpression replaceExpressionTypeRef = new TypeReferenceExpression(introducedTypeParameters[index].Name);
							// When the whole type is the difference, as with int versus string,
							// the type reference itself is swapped instead of a nested part.
							if (declarationIndexedExpressionTypeRef == expressionType) {
								declarationIndexedExpressionTypeRef = replaceExpressionTypeRef;
							}
							else {
								declarationIndexedExpressionTypeRef.ReplaceDetailNode(expressionType, replaceExpressionTypeRef);
							}
						}
						declarationIndexedExpressionType = declarationIndexedExpressionTypeRef;
					}
				}

				bool hasDuplicateMemberGroupConversion = _Options.MemberReferencesConsolidation == MemberReferencesConsolidation.WrapReferencesIntoLambdas;

				Expression promoted = declaration.PromoteExpressionToParameter(this, declExpr, declarationIndexedExpressionType, block, inputParameters, hasDuplicateMemberGroupConversion);
				if (promoted == null) { return null; }

				_NumberOfIntroducedParameters++;
				string newParameterName = promoted.Name;

				// Every recorded recursive call of the block gains an argument naming the new
				// parameter, so those calls keep matching the consolidated method's growing
				// parameter list.
				LanguageElementCollection recursiveCalls;
				if (RecursiveCalls.TryGetValue(block, out recursiveCalls)) {
					foreach (LanguageElement call in recursiveCalls) {
						IHasArguments hasArguments = call as IHasArguments;
						if (hasArguments != null)
							hasArguments.AddArgument(new ElementReferenceExpression(newParameterName));
					}
				}

				// promotedExpressions and parameterPlaceholders record only newly created
				// parameters, which is what the identical-expression check above looks up.
				result.Add(inputParameters);
				promotedExpressions.Add(diffExpr);
				parameterPlaceholders.Add(diffExpr, promoted);
			}

			return result;
		}

		/// <summary>
		/// Builds one column per differing type part: column j lists, for each input type k, the
		/// part that differs from the first type. For List&lt;int&gt;, List&lt;string&gt;,
		/// List&lt;bool&gt;, if Helper.FindDifferencesInTypes reports the type arguments, the first
		/// comparison seeds [[int, int, int]] and the two comparisons set slots 1 and 2, giving
		/// [[int, string, bool]]. Returns null on empty input or when a comparison reports unequal
		/// numbers of left and right parts.
		/// </summary>
		private List<List<TypeReferenceExpression>> FindDifferencesInExpressionTypes(List<TypeReferenceExpression> expressionsTypes) {

			if (expressionsTypes == null || expressionsTypes.Count == 0) { return null; }

			List<List<TypeReferenceExpression>> results = new List<List<TypeReferenceExpression>>();
			TypeReferenceExpression declarationIndexedExpressionTypeRef = expressionsTypes[0];
			for (int i = 1; i < expressionsTypes.Count; i++) {
				List<TypeReferenceExpression> leftDifference = new List<TypeReferenceExpression>();
				List<TypeReferenceExpression> rightDifference = new List<TypeReferenceExpression>();
				Helper.FindDifferencesInTypes(declarationIndexedExpressionTypeRef, expressionsTypes[i], leftDifference, rightDifference);
				if (leftDifference.Count != rightDifference.Count) { return null; }
				// Columns are created by the first comparison that reports differences and are
				// pre-filled with the first type's part, so types that match the first type keep
				// that value.
				if (results.Count == 0) {
					for (int j = 0; j < leftDifference.Count; j++) {
						List<TypeReferenceExpression> differences = new List<TypeReferenceExpression>(new TypeReferenceExpression[expressionsTypes.Count]);
						for (int k = 0; k < expressionsTypes.Count; k++)
							differences[k] = leftDifference[j];
						results.Add(differences);
					}
				}
				for (int j = 0; j < rightDifference.Count; j++) {
					results[j][i] = rightDifference[j];
				}

				// A type with no reported differences gets the first type's part in the first
				// column.
				if (rightDifference.Count == 0 && results.Count > 0) {
					results[0][i] = results[0][0];
				}
			}
			return results;
		}

		/// <summary>
		/// Resolves slot i of every block to a type reference parented to its expression.
		/// Unresolvable slots are skipped, so the result can have fewer entries than there are
		/// blocks.
		/// </summary>
		private List<TypeReferenceExpression> GetExpressionTypes(List<ExpressionCollection> listExpressions, int i) {

			List<TypeReferenceExpression> result = new List<TypeReferenceExpression>();
			foreach (ExpressionCollection expressions in listExpressions) {
				Expression expression = expressions[i];
				IElement expressionType = ParserServices.SourceTreeResolver.ResolveExpression(expression);
				if (expressionType == null) { continue; }
				TypeReferenceExpression actualTypeRef = SourceModelUtils.CreateTypeReferenceExpression(expressionType);
				actualTypeRef.SetParent(expression);
				result.Add(actualTypeRef);
			}
			return result;
		}
		
		/// <summary>
		/// Returns the first existing introduced type parameter whose CanAddExpression accepts,
		/// block by block, the type part at the same index. Null means none fits, which makes
		/// promotion fail. blocksList and listExpressions must be index-aligned.
		/// </summary>
		private IntroducedTypeParameter GetIntroducedTypeParameter(List<DuplicateCodeBlock> blocksList, List<TypeReferenceExpression> listExpressions) {

			foreach (IntroducedTypeParameter introducedTypeParameter in IntroducedTypeParameters) {
				bool isSuitable = true;
				for (int i = 0; i < blocksList.Count; i++) {
					DuplicateCodeBlock block = blocksList[i];
					TypeReferenceExpression expression = listExpressions[i];
					if (!introducedTypeParameter.CanAddExpression(block, expression)) {
						isSuitable = false;
						break;
					}
				}
				if (isSuitable)
					return introducedTypeParameter;
			}
			return null;
		}

		/// <summary>
		/// Compares what each occurrence is used as, through Helper.GetExpressionUsageType, instead
		/// of its resolved type.
		/// </summary>
		private bool ExpressionUsageTypesAreEqualInAllBlocks(List<ExpressionCollection> list, int expressionIndex) 
		{
			return ExpressionTypesAreEqualInAllBlocks(list, expressionIndex, expression => Helper.GetExpressionUsageType(expression));
		}

		private bool ExpressionTypesAreEqualInAllBlocks(List<ExpressionCollection> list, int expressionIndex)
		{
			return ExpressionTypesAreEqualInAllBlocks(list, expressionIndex, expression => ParserServices.SourceTreeResolver.ResolveExpression(expression));
		}			

		/// <summary>
		/// True when slot expressionIndex resolves in every collection to a type that TypeComparer
		/// finds equal to the first one, and all collections have the same count. Any null
		/// collection, short collection, count mismatch or unresolved type gives false; an empty
		/// list gives true.
		/// </summary>
		private bool ExpressionTypesAreEqualInAllBlocks(List<ExpressionCollection> list, int expressionIndex, Func<IExpression, IElement> expressionTypeResolver) 
		{
			if (list == null || expressionIndex < 0) return false;

			int expressionsCount = -1;
			IElement expectedExpressionType = null;
			foreach (ExpressionCollection expressions in list) {
				if (expressions == null || expressionIndex >= expressions.Count) return false;

				if (expressionsCount == -1) {
					expressionsCount = expressions.Count;
				}
				else if (expressionsCount != expressions.Count) {
					return false;
				}
				
				Expression expression = expressions[expressionIndex];
				IElement expressionType = expressionTypeResolver(expression);
				if (expressionType == null) return false;

				if (expectedExpressionType == null) {
					expectedExpressionType = expressionType;
				}
				else if (!TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, expressionType, expectedExpressionType)) {
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Structural search: returns the first non-null entry that IsIdenticalTo the expression,
		/// which need not be the same object.
		/// </summary>
		private Expression GetIdenticalExpression(ExpressionCollection collection, Expression expression) {
			if (collection == null || expression == null) return null;

			foreach (Expression expr in collection) {
				if (expr == null) continue;
				if (expr.IsIdenticalTo(expression)) return expr;
			}			

			return null;
		}

		/// <summary>
		/// True only when the two slots hold identical expressions in every block. An empty list
		/// counts as true, while a short collection or a null first expression gives false.
		/// </summary>
		private bool ExpressionsAreIdenticalInAllBlocks(List<ExpressionCollection> list, int firstIndex, int secondIndex)
		{
			if (list == null || firstIndex < 0 || secondIndex < 0) return false;

			foreach (ExpressionCollection expressions in list) {
				if (expressions == null || firstIndex >= expressions.Count || secondIndex >= expressions.Count) return false;

				Expression firstExpression = expressions[firstIndex];
				if (firstExpression == null || !firstExpression.IsIdenticalTo(expressions[secondIndex])) return false;
			}

			return true;
		}

		/// <summary>
		/// Drops those of a block's dependency members that a promoted expression names and
		/// resolves to, as judged by Helper.MembersAreEqual. Dependencies that are not members are
		/// kept. The backward walk lets a removal happen without shifting entries still to be
		/// visited.
		/// </summary>
		private void RemoveDependencyIfMovedToParameter(DuplicateCodeBlock duplicateBlock, ExpressionCollection expressions) {
			if (duplicateBlock == null || expressions == null) return;

			IElementCollection dependencies;
			if (!Dependencies.TryGetValue(duplicateBlock, out dependencies)) return;

			for (int d = dependencies.Count - 1; d >= 0; d--) {
				IElement dependency = dependencies[d];
				foreach (Expression c in expressions) {
					if (dependency.Name == c.Name) {
						IMemberElement tempMemberElement = dependency as IMemberElement;
						if (tempMemberElement != null) {
							IMemberElement tempMember = c.GetDeclaration(false) as IMemberElement;
							if (tempMember != null && Helper.MembersAreEqual(tempMemberElement, tempMember)) {
								dependencies.Remove(dependency);
								// The break leaves the inner loop right after the removal.
								break;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Depth-first, pre-order search of parentElement: returns 1 when first is reached before
		/// second, -1 when second comes first, and 0 when neither is inside. An ancestor counts as
		/// earlier than its descendants, and comparing an expression with itself gives 1.
		/// </summary>
		private int CompareExpressionPositions(IElement parentElement, Expression first, Expression second) {
			if (parentElement == null) return 0;
			if (parentElement == first) return 1;
			if (parentElement == second) return -1;

			foreach (IElement child in parentElement.Children) {
				int result = CompareExpressionPositions(child, first, second);
				if (result != 0) return result;
			}

			return 0;
		}

		/// <summary>
		/// Swaps slots i and j in every collection, so the alignment of slots across blocks
		/// survives sorting.
		/// </summary>
		private void ReplaceExpressions(List<ExpressionCollection> list, int i, int j) {
			foreach (ExpressionCollection e in list) {
				Expression tempExpression = e[i];
				e[i] = e[j];
				e[j] = tempExpression;
			}
		}

		/// <summary>
		/// Quicksort of slot order by where the expressions sit in blockMethod, earliest first. The
		/// comparison gives -1 exactly when its second argument comes first, so i advances past
		/// entries before the pivot and j retreats past entries after it. Every swap is applied to
		/// all collections in list; expressions is reordered along with them when it is one of
		/// those collections. The pivot is held by reference, so the swaps do not change it.
		/// </summary>
		private void SortListByExpressionPosition(List<ExpressionCollection> list, ExpressionCollection expressions, IElement blockMethod, int low, int high) {
			int i = low;
			int j = high;
			Expression pivotExpression = expressions[low + (high - low)/2];

			do {
				while (i < high && CompareExpressionPositions(blockMethod, pivotExpression, expressions[i]) < 0) i++;
				while (j > low && CompareExpressionPositions(blockMethod, expressions[j], pivotExpression) < 0) j--;
				if (i <= j) {
					if (i < j) {
						ReplaceExpressions(list, i , j);
					}
					i++;
					j--;
				}
			} while (i <= j);
			if (low < j) 
				SortListByExpressionPosition(list, expressions, blockMethod, low, j);
			if (i < high) 
				SortListByExpressionPosition(list, expressions, blockMethod, i, high);
		}

		/// <summary>
		/// Fewer than two slots need no ordering.
		/// </summary>
		private void SortListByExpressionPosition(List<ExpressionCollection> list, ExpressionCollection expressions, IElement selectedBlock) {
			if (expressions.Count < 2)
				return;
			
			SortListByExpressionPosition(list, expressions, selectedBlock, 0, expressions.Count-1);
		}

		/// <summary>
		/// Shared promotion pipeline: remove dependencies that become parameters, sort slots into
		/// the selected block's source order, promote the selected block's slots, then give each
		/// block's calling side one argument per new parameter in slot order. Returns false when
		/// promotion fails, collections differ in length or an argument cannot be built; the
		/// declaration may already have been changed by then.
		/// </summary>
		private bool ConsolidateExpressions(List<DuplicateCodeBlock> blocksList, List<ExpressionCollection> expressionsList, ExpressionCollection selectedBlockExpressions) {
			if (selectedBlockExpressions == null) return false;

			// Do not check the state itself (whether it contains expressions or not)
			// Fields and TypeParameters are consolidated separately

			for (int i = 0; i < blocksList.Count; i++) {
				DuplicateCodeBlock duplicateBlock = blocksList[i];
				ExpressionCollection expressions = expressionsList[i];
				RemoveDependencyIfMovedToParameter(duplicateBlock, expressions);
			}

			// Sorting before promotion makes parameters, and therefore arguments, follow the order
			// in which the expressions appear in the selected block.
			SortListByExpressionPosition(expressionsList, selectedBlockExpressions, _SelectedBlock.NormalizedBlockMethod);
			List<IElementCollection> result = PromoteDifferenceToParameter(blocksList, expressionsList, _SelectedBlock, _Result.Declaration, selectedBlockExpressions);

			if (result == null) return false;
			
			// Every block must have as many slots as the first, because result is indexed by slot
			// for all of them.
			int expressionsCount = expressionsList[0].Count;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			for (int i = 0; i < expressionsList.Count; i++) {
				ExpressionCollection expressions = expressionsList[i];
				if (expressions == null || expressions.Count != expressionsCount) return false;

				DuplicateCodeBlock duplicateBlock = blocksList[i];
				List<IMemberElement> addedExpressions = new List<IMemberElement>();

				for (int j = 0; j < expressions.Count; j++) {
					IMemberElement memberDeclaration = resolver.GetDeclaration(expressions[j]) as IMemberElement;

					// A top-level member that is a field, or a static dependency of the current
					// type, gets only one argument per block, at its first slot, however many
					// slots refer to it.
					bool isDependencyStaticMember = memberDeclaration != null && memberDeclaration.ParentMember == null && 
						(memberDeclaration is IFieldElement || Helper.IsCurrentTypeStaticDependency(memberDeclaration, duplicateBlock));

					if (isDependencyStaticMember) {
						if (addedExpressions.Contains(memberDeclaration))
							continue;
						else
							addedExpressions.Add(memberDeclaration);
					}

					// A null entry marks a slot folded into an earlier parameter, so it gets no
					// argument.
					IElementCollection inputParameters = result[j];
					if (inputParameters == null) continue;

					Expression expression = GetCallingSideExpression(duplicateBlock, expressions[j], inputParameters);
					if (expression == null) return false;

					ConsolidationCallingSide callingSide = _Result.GetCallingSideForBlock(duplicateBlock);
					if (callingSide != null) callingSide.AddArgument(expression);
				}
			}

			return true;
		}
		
		/// <summary>
		/// Checks only the block's own collection.
		/// </summary>
		internal bool ContainsExpression(DuplicateCodeBlock block, IExpression expression) {
			ExpressionCollection collection;
			if (DifferenceExpressions.TryGetValue(block, out collection))
				if (collection.Contains(expression))
					return true;
			return false;
		}
		
		/// <summary>
		/// Seeds a new block's collection from the first block in DifferenceExpressions, because
		/// the loop returns after one key. Each expression is mapped by tree position; an unmatched
		/// position still adds a null slot, so later slots keep their positions.
		/// </summary>
		private void AddExistingExpressions(DuplicateCodeBlock block, ExpressionCollection list) {
			foreach (DuplicateCodeBlock key in DifferenceExpressions.Keys) {
				ExpressionCollection expressions = DifferenceExpressions[key];
				foreach (Expression expression in expressions) {
					Expression expr = GetEqualExpression(expression, key.NormalizedBlockMethod.CodeChildren, block.NormalizedBlockMethod.CodeChildren);
					if (expr == null || !list.Contains(expr))
						list.Add(expr);
				}
				return;
			}
		}
		
		/// <summary>
		/// Records a difference in one block and its positional counterpart in every known block,
		/// so all collections grow together. With blocks A and B known, adding x for A appends x to
		/// A and appends to B the node at x's position, or null if B has none. The loop also visits
		/// block itself, where the counterpart is expression and is already present.
		/// </summary>
		public void AddDifferenceExpression(DuplicateCodeBlock block, IExpression expression) {
			ExpressionCollection list;
			if (DifferenceExpressions.ContainsKey(block))
				list = DifferenceExpressions[block];
			else {
				list = new ExpressionCollection();
				AddExistingExpressions(block, list);
				DifferenceExpressions.Add(block, list);
			}
			
			if (!list.Contains(expression)) {
				list.Add(expression);
				// Add for other blocks also
				foreach (DuplicateCodeBlock blockKey in DifferenceExpressions.Keys) {
					ExpressionCollection expressionCollection = DifferenceExpressions[blockKey];
					Expression expr = GetEqualExpression(expression as Expression, block.NormalizedBlockMethod.CodeChildren, blockKey.NormalizedBlockMethod.CodeChildren);
					if (expr == null || !expressionCollection.Contains(expr)) {
						expressionCollection.Add(expr);
					}
				}
			}
		}

		public void AddFieldReference(DuplicateCodeBlock duplicateBlock, IExpression fieldReference) {
			AddExpressionToCollection(duplicateBlock, FieldReferences, fieldReference);
		}

		/// <summary>
		/// Creates the block's collection on first use and ignores a dependency already recorded.
		/// </summary>
		public void AddDependency(DuplicateCodeBlock duplicateBlock, IElement dependency) {
			IElementCollection collection;
			if (Dependencies.ContainsKey(duplicateBlock))
				collection = Dependencies[duplicateBlock];
			else {
				collection = new IElementCollection();
				Dependencies.Add(duplicateBlock, collection);
			}
			if (!collection.Contains(dependency))
				collection.Add(dependency);
		}

		/// <summary>
		/// Stores a clone of the matching element from the block's original method. A method
		/// reference is first replaced by its parent so that the whole call is stored. An element
		/// with no original counterpart is not recorded.
		/// </summary>
		public void AddRecursiveCall(DuplicateCodeBlock duplicateBlock, IElement element) {
			LanguageElementCollection list;
			if (RecursiveCalls.ContainsKey(duplicateBlock))
				list = RecursiveCalls[duplicateBlock];
			else {
				list = new LanguageElementCollection();
				RecursiveCalls.Add(duplicateBlock, list);
			}
			if (!list.Contains(element)) {
				LanguageElement langElement = element as LanguageElement;
				if(element is MethodReferenceExpression)
					langElement = element.Parent as LanguageElement;
				LanguageElement originalElement = DuplicateCodeBlock.GetOriginalElement(duplicateBlock.OriginalBlockMethod, langElement) as  LanguageElement;
				if (originalElement != null)
					list.Add(originalElement.Clone());
			}
		}
		
		internal void AddTypeParameter(DuplicateCodeBlock duplicateBlock, IExpression typeParameterReference) {
			AddExpressionToCollection(duplicateBlock, TypeParameterReferences, typeParameterReference);
		}

		/// <summary>
		/// Adds the expression unless it, or an expression containing it, is already recorded for
		/// the block; an outer expression added later does not remove inner ones. Null is ignored.
		/// </summary>
		private void AddExpressionToCollection(DuplicateCodeBlock duplicateBlock, Dictionary<DuplicateCodeBlock, ExpressionCollection> collection, IExpression expression) {
			if (expression == null) return;

			ExpressionCollection expressions;
			if (collection.ContainsKey(duplicateBlock))
				expressions = collection[duplicateBlock];
			else {
				expressions = new ExpressionCollection();
				collection.Add(duplicateBlock, expressions);
			}
			if (!IsCollectionContainsOrContainsParent(expressions, expression))
				expressions.Add(expression);
		}

		private bool IsCollectionContainsOrContainsParent(ExpressionCollection collection, IExpression expression) {
			if (collection == null || expression == null) return false;

			for (int i = 0; i < collection.Count; i++) {
				Expression tempExpression = collection[i];
				if (tempExpression == expression || expression.IsParentedBy(tempExpression)) {
					return true;				
				}
			}

			return false;
		}

		/// <summary>
		/// Adds the pair to the first introduced type parameter that accepts both under its
		/// per-block types; otherwise starts a new group. Each pair lands in exactly one group.
		/// </summary>
		internal void AddIntroducedTypeParameter(DuplicateCodeBlock firstBlock, IExpression firstExpression, DuplicateCodeBlock secondBlock, IExpression secondExpression) {
			foreach (IntroducedTypeParameter introducedTypeParameter in IntroducedTypeParameters) {
				if (introducedTypeParameter.CanAddExpression(firstBlock, firstExpression) && introducedTypeParameter.CanAddExpression(secondBlock, secondExpression)) {
					introducedTypeParameter.AddExpression(firstBlock, firstExpression);
					introducedTypeParameter.AddExpression(secondBlock, secondExpression);
					return;
				}
			}

			IntroducedTypeParameter newIntroducedTypeParameter = new IntroducedTypeParameter();
			newIntroducedTypeParameter.AddExpression(firstBlock, firstExpression);
			newIntroducedTypeParameter.AddExpression(secondBlock, secondExpression);
			IntroducedTypeParameters.Add(newIntroducedTypeParameter);
		}

		/// <summary>
		/// Collects type-parameter references from the member's type and, for members with
		/// parameters, from each parameter type.
		/// </summary>
		internal void AddTypeParametersFromMember(DuplicateCodeBlock duplicateBlock, IElement member) {
			IHasType hasType = member as IHasType;
			if (hasType != null)
				AddTypeParametersFromTypeReference(duplicateBlock, hasType.Type);

			IWithParameters methodWithParameters = member as IWithParameters;
			if (methodWithParameters != null) {
				foreach (IParameterElement parameter in methodWithParameters.Parameters)
					AddTypeParametersFromTypeReference(duplicateBlock, parameter.Type);
			}
		}

		/// <summary>
		/// Recurses into nested type references, so Dictionary&lt;TKey, List&lt;TValue&gt;&gt;
		/// yields TKey and TValue. Children that are not type references arrive as null and end the
		/// recursion.
		/// </summary>
		private void AddTypeParametersFromTypeReference(DuplicateCodeBlock duplicateBlock, ITypeReferenceExpression typeReference) {
			if (typeReference == null)
				return;

			if (IsTypeParameterReference(typeReference)) {
				Expression element = typeReference.ToLanguageElement() as Expression;
				AddTypeParameter(duplicateBlock, element);
			}

			foreach (IElement child in typeReference.Children)
				AddTypeParametersFromTypeReference(duplicateBlock, child as ITypeReferenceExpression);
		}

		/// <summary>
		/// A resolved type counts either as an ITypeParameter or as an ITypeElement flagged
		/// IsTypeParameter.
		/// </summary>
		private bool IsTypeParameterReference(ITypeReferenceExpression typeReference) {
			IElement type = ParserServices.SourceTreeResolver.ResolveExpression(typeReference);

			if (type is ITypeParameter) {
				return true;
			}

			ITypeElement typeElement = type as ITypeElement;
			if (typeElement != null && typeElement.IsTypeParameter) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns an empty collection instead of null when the block has no field references.
		/// </summary>
		private ExpressionCollection GetFieldReferences(DuplicateCodeBlock block)
		{
			ExpressionCollection fieldReferences;
			if (FieldReferences.TryGetValue(block, out fieldReferences)) {
				return fieldReferences;
			}

			return new ExpressionCollection();
		}

		/// <summary>
		/// Chooses which field references become parameters depending on where the consolidated
		/// method is placed, then runs them through ConsolidateExpressions. Once something has been
		/// consolidated the ref flag is true and later calls return at once; the flag stays false
		/// when nothing was collected.
		/// </summary>
		public void ConsolidateFieldReferences(ConsolidationPosition pos, ref bool fieldParametersWereConsolidated) {
			if (fieldParametersWereConsolidated) return;

			List<DuplicateCodeBlock> blocksList = new List<DuplicateCodeBlock>(FieldReferences.Keys);
			if (blocksList == null) return;

			List<ExpressionCollection> expressionsList = new List<ExpressionCollection>();
			ExpressionCollection selectedBlockExpressions = new ExpressionCollection();

			// In a helper class or an existing class, every field reference of every block is
			// moved to a parameter.
			if (pos.DeclarationPos == ConsolidatedDeclarationPosition.NewHelperClass || 
				pos.DeclarationPos == ConsolidatedDeclarationPosition.ExistingClass) 
			{
				foreach (DuplicateCodeBlock block in blocksList) {
					ExpressionCollection expressions = GetFieldReferences(block);
					if (expressions != null)
						expressionsList.Add(expressions);

					if (block == _SelectedBlock)
						selectedBlockExpressions = expressions;
				}
			}
			else if (pos.DeclarationPos == ConsolidatedDeclarationPosition.BaseClass || pos.DeclarationPos == ConsolidatedDeclarationPosition.NewAncestorClass) {
				foreach (DuplicateCodeBlock block in blocksList) {
					ExpressionCollection expressions = new ExpressionCollection();
					// The block's own type is OriginalParent when that is a type, and otherwise
					// the type enclosing it.
					ITypeElement parent = block.OriginalParent is ITypeElement ? ((ITypeElement)block.OriginalParent) : block.OriginalParent.ParentType;

					ExpressionCollection fieldReferences = GetFieldReferences(block);
					if (fieldReferences != null)
						foreach (IExpression expr in fieldReferences)
							if (expr != null) {
								IMemberElement member = expr.GetDeclaration(false) as IMemberElement;
								if (member != null && member.ParentType.FullName == parent.FullName)
									expressions.Add(expr);						
								}

					expressionsList.Add(expressions);

					if (block == _SelectedBlock)
						selectedBlockExpressions = expressions;
				}
			}
			else if (pos.DeclarationPos == ConsolidatedDeclarationPosition.OutsideClass) {
				// Selected block always contains same number of expressions (moves to parameters) so
				// it is used to check all of the others 
				ExpressionCollection selBlockFieldReferences;
				// Without field references in the selected block, nothing is collected for this
				// position.
				if (!FieldReferences.TryGetValue(_SelectedBlock, out selBlockFieldReferences)) return;

				foreach (DuplicateCodeBlock block in blocksList) {
					ExpressionCollection fieldReferences = GetFieldReferences(block);
					if (fieldReferences == null) continue;

					// When a block's count differs from the selected block's, a slot-by-slot
					// comparison is impossible, so the block's whole list is taken.
					if (fieldReferences.Count != selBlockFieldReferences.Count) {
						expressionsList.Add(fieldReferences);
						if (block == _SelectedBlock)
							selectedBlockExpressions = fieldReferences;
					}
					else {
						for (int i = 0; i < fieldReferences.Count; i++) {
							IExpression expression = fieldReferences[i];
							if (expression == null) continue;

							IExpression selBlockExpression = selBlockFieldReferences[i];
							// Slots that resolve to the same declaration as the selected block's
							// slot are shared code and stay as they are; only differing slots are
							// moved.
							if (expression.GetDeclaration(false) == selBlockExpression.GetDeclaration(false)) continue;

							// A differing slot is mapped by tree position into every block. The
							// match is appended to that block's collection at its index in
							// blocksList, and also to selectedBlockExpressions for the selected
							// block, so the new slot exists in every block.
							for (int index = 0; index < blocksList.Count; index++) {
								DuplicateCodeBlock edb = blocksList[index];

								Expression eqExpr = GetEqualExpression(expression as Expression, block.NormalizedBlockMethod.CodeChildren, edb.NormalizedBlockMethod.CodeChildren);
								if (edb == _SelectedBlock) {
									selectedBlockExpressions.Add(eqExpr);
								}
								if (expressionsList.Count <= index)
									expressionsList.Add(new ExpressionCollection());
								expressionsList[index].Add(eqExpr);
							}
						}
					}
				}
			}

			// Consolidation runs only when at least one collection was built, and the flag is set
			// before it runs.
			if (expressionsList.Count > 0) {
				fieldParametersWereConsolidated = true;
				ConsolidateExpressions(blocksList, expressionsList, selectedBlockExpressions);
			}
		}

		/// <summary>
		/// For each distinct type parameter the selected block refers to, adds a cloned declaration
		/// to either the consolidated method or its type, plus matching type arguments on every
		/// calling side. The target depends on whether the original is declared on a method or a
		/// type, on the placement position and on the MoveIntroducedTypeParametersInto option. The
		/// flag is set at the end, so the work runs once.
		/// </summary>
		public void ConsolidateTypeParameterReferences(ConsolidationPosition pos, ref bool typeParametersWereConsolidated) {
			if (typeParametersWereConsolidated) return;

			List<DuplicateCodeBlock> blocksList = new List<DuplicateCodeBlock>(TypeParameterReferences.Keys);
			if (blocksList == null)
				return;

			// Have to create declaration TypeParameter as copy
			TypeParameterCollection distinctTypeParameterDeclarations = new TypeParameterCollection();

			ExpressionCollection typeParameterExpressions;
			IElementCollection currentTypeDependencyMembers;
			Dependencies.TryGetValue(_SelectedBlock, out currentTypeDependencyMembers);

			if (TypeParameterReferences.TryGetValue(_SelectedBlock, out typeParameterExpressions)) {
				// i is the index of the first reference to each distinct declaration. It is also
				// used to read the matching reference of every other block, so the per-block
				// collections must be aligned.
				for (int i = 0; i < typeParameterExpressions.Count; i++) {
				
					Expression typeParameterReference = typeParameterExpressions[i];
					TypeParameter typeParameterDeclaration = typeParameterReference.GetDeclaration() as TypeParameter;

					if (typeParameterDeclaration != null && !distinctTypeParameterDeclarations.Contains(typeParameterDeclaration)) {
						distinctTypeParameterDeclarations.Add(typeParameterDeclaration);
						TypeParameter typeParameterDeclarationClone = typeParameterDeclaration.Clone() as TypeParameter;

						bool declarationShouldBeMovedIntoTypeDeclaration = _Options.MoveIntroducedTypeParametersInto == MoveIntroducedTypeParametersInto.TypeDeclaration;
						ConsolidatedDeclarationPosition currPos = pos.DeclarationPos;
						// Declared on a method: the parameter goes to the new helper class's type
						// declaration only when the option asks for it, and to the method
						// otherwise. Declared on a type: nothing is added when the method moves
						// outside any class.
						if (typeParameterDeclaration.GetParentMethod() != null) {
							
							if (declarationShouldBeMovedIntoTypeDeclaration && currPos == ConsolidatedDeclarationPosition.NewHelperClass) {
								AddTypeParameterToTypeDeclaration(i, typeParameterDeclarationClone);
							} else {
								AddTypeParameterToMethodDeclaration(i, typeParameterDeclarationClone);
							}

						} else if (currPos != ConsolidatedDeclarationPosition.OutsideClass) {

							// When moving into the base class, if the derived type passes this
							// type parameter to its base as a type argument, the base's own
							// parameter at that position is used. For class D<T> : B<T> with B
							// declared as B<U>, references to T in the declaration become U. If B
							// also calls it T, the parameter is skipped entirely.
							if (currPos == ConsolidatedDeclarationPosition.BaseClass) {
								
								int index = -1;
								TypeDeclaration typeDeclaration = typeParameterDeclaration.GetParentTypeDeclaration() as TypeDeclaration;
								if (typeDeclaration != null) {
									TypeReferenceExpression ancestorTypeReference = typeDeclaration.PrimaryAncestorType;
									if (ancestorTypeReference != null) {
										for (int j = 0; j < ancestorTypeReference.TypeArguments.Count; j++) {
											TypeReferenceExpression typeArg = ancestorTypeReference.TypeArguments[j];
											if (typeArg.Name == typeParameterDeclaration.Name) {
												index = j;
												break;
											}
										}
									}
									if (index >= 0) {
										ITypeParameter ancestorTypeParameter = GetAncestorTypeParameter(ancestorTypeReference, index);
										if (ancestorTypeParameter != null) {
											if (ancestorTypeParameter.Name == typeParameterDeclaration.Name) // they are same
												continue;

											LanguageElement originalElement = _SelectedBlock.GetOriginalElement(typeParameterReference) as LanguageElement;
											if (originalElement != null) {
												TypeReferenceExpression replacement = new TypeReferenceExpression(ancestorTypeParameter.Name);
												_Result.Declaration.ReplaceElement(originalElement, replacement);
											}
										}
									}
								}
							}

							bool isDependencyTypeParameter = false;
							// In a new ancestor class, a type parameter used by dependency members
							// outside the selected block's method must go on the type declaration.
							if (currPos == ConsolidatedDeclarationPosition.NewAncestorClass && IsDependencyTypeParameter(currentTypeDependencyMembers, typeParameterReference)) {
								isDependencyTypeParameter = true;
							}

							// Otherwise the option decides, except that existing classes and base
							// classes always get a method type parameter.
							if ((declarationShouldBeMovedIntoTypeDeclaration && currPos != ConsolidatedDeclarationPosition.ExistingClass && currPos != ConsolidatedDeclarationPosition.BaseClass) || isDependencyTypeParameter) {
								AddTypeParameterToTypeDeclaration(i, typeParameterDeclarationClone);
							} else {
								AddTypeParameterToMethodDeclaration(i, typeParameterDeclarationClone);
							}
						}
					}
				}
			}
			typeParametersWereConsolidated = true;
		}

		/// <summary>
		/// False when there are no dependencies or the reference lies inside the selected block's
		/// original method; true when it lies inside one of the dependency members.
		/// </summary>
		private bool IsDependencyTypeParameter(IElementCollection dependencyMembers, Expression typeParamReference) {
			if (dependencyMembers == null || dependencyMembers.Count == 0) return false;

			bool expressionIsInSelectedBlockOriginalSignature = typeParamReference.IsParentedBy(_SelectedBlock.OriginalBlockMethod.ToLanguageElement());
			if (expressionIsInSelectedBlockOriginalSignature) return false;

			foreach (IElement member in dependencyMembers) {
				if (typeParamReference.IsParentedBy(member.ToLanguageElement())) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Resolves the ancestor type and returns its declared type parameter at the given
		/// position, or null when the type does not resolve or has fewer parameters.
		/// </summary>
		private ITypeParameter GetAncestorTypeParameter(TypeReferenceExpression ancestorTypeReference, int typeParameterIndexInAncestor) {
			if (ancestorTypeReference == null) return null;
			if (typeParameterIndexInAncestor < 0) return null;

			ITypeElement ancestorTypeElement = ParserServices.SourceTreeResolver.ResolveExpression(ancestorTypeReference) as ITypeElement;
			if (ancestorTypeElement == null) return null;

			ITypeParameterCollection collection = ancestorTypeElement.TypeParameters;
			if (collection != null && collection.Count > typeParameterIndexInAncestor)
				return collection[typeParameterIndexInAncestor];
				
			return null;
		}

		/// <summary>
		/// Each block's calling side gets a type argument named after that block's own reference at
		/// the same index, so the order of the arguments tracks the order in which parameters are
		/// added to the declaration.
		/// </summary>
		private void AddTypeParameterToMethodDeclaration(int typeParameterReferenceIndex, TypeParameter typeParameterDeclarationClone) {
			foreach (DuplicateCodeBlock block in TypeParameterReferences.Keys) {
				ExpressionCollection blockTypeParameterReferences = TypeParameterReferences[block];
				Expression typeParameterReference = blockTypeParameterReferences[typeParameterReferenceIndex];
				ConsolidationCallingSide callingSide = _Result.GetCallingSideForBlock(block);
				callingSide.MethodDeclarationTypeArguments.Add(new TypeReferenceExpression(typeParameterReference.Name));
			}
			_Result.Declaration.MethodDeclarationTypeParameters.Add(typeParameterDeclarationClone);
		}

		/// <summary>
		/// Works like AddTypeParameterToMethodDeclaration, but targets the type declaration's
		/// parameters and the calling sides' type-level arguments.
		/// </summary>
		private void AddTypeParameterToTypeDeclaration(int typeParameterReferenceIndex, TypeParameter typeParameterDeclarationClone) {
			foreach (DuplicateCodeBlock block in TypeParameterReferences.Keys) {
				ExpressionCollection blockTypeParameterReferences = TypeParameterReferences[block];
				Expression typeParameterReference = blockTypeParameterReferences[typeParameterReferenceIndex];
				ConsolidationCallingSide callingSide = _Result.GetCallingSideForBlock(block);
				callingSide.TypeDeclarationTypeArguments.Add(new TypeReferenceExpression(typeParameterReference.Name));
			}
			_Result.Declaration.TypeDeclarationTypeParameters.Add(typeParameterDeclarationClone);
		}

		/// <summary>
		/// Lists block collections in blocksList order, including only blocks that have one, and
		/// returns the selected block's collection separately. That out value is null when the
		/// selected block is listed without a collection.
		/// </summary>
		private List<ExpressionCollection> GetExpressionsList(List<DuplicateCodeBlock> blocksList, out ExpressionCollection selectedBlockExpressions) {
			selectedBlockExpressions = new ExpressionCollection();
			List<ExpressionCollection> list = new List<ExpressionCollection>();
			foreach (DuplicateCodeBlock duplicateBlock in blocksList) {
				ExpressionCollection expressions;
				if (DifferenceExpressions.TryGetValue(duplicateBlock, out expressions))
					list.Add(expressions);
				if (duplicateBlock == _SelectedBlock)
					selectedBlockExpressions = expressions;
			}
			return list;
		}

		private bool HasItems(System.Collections.ICollection valueCollection) {
			return valueCollection != null && valueCollection.Count > 0;
		}

		/// <summary>
		/// Writes the selected block's stored recursive-call clones into the declaration, renamed
		/// to the consolidated method. PromoteDifferenceToParameter appends new arguments to these
		/// same clones, so running difference consolidation first makes the rewritten calls carry
		/// those arguments. Returns true when there is nothing to do, and false at the first call
		/// with no counterpart in the declaration; replacements made before it stay in place.
		/// </summary>
		public bool ConsolidateRecursiveCalls() {
			LanguageElementCollection list;
			if (!RecursiveCalls.TryGetValue(_SelectedBlock, out list))
				return true;
			if (list.Count == 0)
				return true;
			
			ConsolidationDeclaration declaration = _Result.Declaration;
			Method methodDeclaration = declaration.GetMethodDeclaration();
			string methodName = Helper.CleanUpNameFromTextCommands(declaration.MethodName);

			foreach (LanguageElement call in list) {
				LanguageElement originalElement = DuplicateCodeBlock.GetOriginalElement(methodDeclaration, call) as LanguageElement;
				if (originalElement == null) {
					return false;
				}
				
				// Renaming goes through the call's Source element when it has one, and through the
				// call itself otherwise.
				IWithSource langElementWithSource = call as IWithSource;
				IElementModifier modifier;
				if (langElementWithSource != null && langElementWithSource.Source != null) {
					modifier = langElementWithSource.Source as IElementModifier;
				}
				else {
					modifier = call;
				}
				modifier.SetName(methodName);
				declaration.ReplaceElement(originalElement, call);
			}
			return true;
		}

		/// <summary>
		/// Promotes all recorded difference expressions; returns true when there are none.
		/// </summary>
		public bool ConsolidateDifferenceExpressions() {
			List<DuplicateCodeBlock> blocksList = new List<DuplicateCodeBlock>(DifferenceExpressions.Keys);

			ExpressionCollection selectedBlockExpressions;
			List<ExpressionCollection> expressionsList = GetExpressionsList(blocksList, out selectedBlockExpressions);
			if (expressionsList.Count == 0)
				return true;

			return ConsolidateExpressions(blocksList, expressionsList, selectedBlockExpressions);
		}
		
		/// <summary>
		/// Matches with LiteModelUtils.ExtensiveDeclarationsMatch against the block's member
		/// dependencies only; entries that are not members are ignored.
		/// </summary>
		public bool IsDependencyMember(ISourceTreeResolver resolver, DuplicateCodeBlock block, IMemberElement declaration) {
			IElementCollection referencedMembers;
			bool result = false;
			if (Dependencies.TryGetValue(block, out referencedMembers)) {
				foreach (IElement enclosedMember in referencedMembers) {
					IMemberElement memberDeclaration = enclosedMember as IMemberElement;
					if (memberDeclaration != null && LiteModelUtils.ExtensiveDeclarationsMatch(resolver, declaration, memberDeclaration)) {
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the stored collection object when the block has one, so changes made through it
		/// affect this instance; otherwise returns a new empty collection.
		/// </summary>
		public IElementCollection GetDependencies(DuplicateCodeBlock block) {

			IElementCollection result = new IElementCollection();
			if (block == null) return result;

			if (!Dependencies.TryGetValue(block, out result))
				result = new IElementCollection();
			return result;
		}

		/// <summary>
		/// True when any difference expression is a method call inside a lambda whose qualifier
		/// chain reaches a variable declared as a parameter of that lambda. In x =&gt;
		/// x.Items.Count(), the chain Items, then x, ends at the lambda parameter x.
		/// </summary>
		public bool IsUnavailableConsolidationDelegateDeclarations()
		{
			foreach (KeyValuePair<DuplicateCodeBlock, ExpressionCollection> blockExpressions in DifferenceExpressions) {
				foreach (Expression expression in blockExpressions.Value) {
					MethodCallExpression methodCall = expression as MethodCallExpression;
					if (methodCall != null) {
						LambdaExpression lambda = methodCall.GetParent(LanguageElementType.LambdaExpression) as LambdaExpression;
						if (lambda != null) { // method call is within lambda
							// find import parameter
							IHasQualifier qualifier = methodCall.Qualifier as IHasQualifier;
							while (qualifier != null) {
								Expression expr = qualifier as Expression;
								if (expr != null) {
									BaseVariable variable = expr.GetDeclaration() as BaseVariable;
									if (variable != null && lambda.Parameters.Contains(variable)) {
										return true;
									}
								}
								qualifier = qualifier.Qualifier as IHasQualifier;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Names the introduced type parameters T1, T2 and so on in list order, and stops at the
		/// first one that fails to introduce.
		/// </summary>
		internal bool ConsolidateNewTypeParameters(List<DuplicateCodeBlock> blocksList) {
			int number = 0;
			string typeParameterName = "T";
			foreach (IntroducedTypeParameter typeParameter in IntroducedTypeParameters) {
				string name = GetTypeParameterName(typeParameterName, ++number);
				if (!typeParameter.Introduce(blocksList, _Result, _SelectedBlock, name))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Appends the index to the base name. If the selected block already refers to a type
		/// parameter with that name, it retries with the clashing name as the new base, so with T1
		/// taken the next candidate is T12, not T2.
		/// </summary>
		private string GetTypeParameterName(string typeParameterName, int typeParameterNameIndex) {
			string result = typeParameterName + typeParameterNameIndex;

			ExpressionCollection expressions;
			if (TypeParameterReferences.TryGetValue(_SelectedBlock, out expressions)) {
				foreach (Expression expression in expressions) {
					string name = expression.Name;
					if (name == result) {
						return GetTypeParameterName(name, ++typeParameterNameIndex);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// This and the following dictionaries and lists are created on first access, so these
		/// properties never return null.
		/// </summary>
		private Dictionary<DuplicateCodeBlock, ExpressionCollection> FieldReferences {
			get {
				if (_FieldReferences == null)
					_FieldReferences = new Dictionary<DuplicateCodeBlock, ExpressionCollection>();
				return _FieldReferences;
			}
		}

		internal Dictionary<DuplicateCodeBlock, IElementCollection> Dependencies {
			get {
				if (_Dependencies == null)
					_Dependencies = new Dictionary<DuplicateCodeBlock, IElementCollection>();
				return _Dependencies;
			}
		}

		private Dictionary<DuplicateCodeBlock, ExpressionCollection> TypeParameterReferences {
			get {
				if (_TypeParameterReferences == null)
					_TypeParameterReferences = new Dictionary<DuplicateCodeBlock, ExpressionCollection>();
				return _TypeParameterReferences;
			}
		}

		private Dictionary<DuplicateCodeBlock, ExpressionCollection> DifferenceExpressions {
			get {
				if (_DifferenceExpressions == null)
					_DifferenceExpressions = new Dictionary<DuplicateCodeBlock, ExpressionCollection>();
				return _DifferenceExpressions;
			}
		}

		private Dictionary<DuplicateCodeBlock, LanguageElementCollection> RecursiveCalls {
			get {
				if (_RecursiveCalls == null)
					_RecursiveCalls = new Dictionary<DuplicateCodeBlock, LanguageElementCollection>();
				return _RecursiveCalls;
			}
		}

		internal List<IntroducedTypeParameter> IntroducedTypeParameters {
			get {
				if (_IntroducedTypeParameters == null)
					_IntroducedTypeParameters = new List<IntroducedTypeParameter>();
				return _IntroducedTypeParameters;
			}
		}
		
		/// <summary>
		/// Each is true when at least one block has an entry; a block whose collection is empty
		/// still counts.
		/// </summary>
		public bool HasDependencies { get { return HasItems(Dependencies.Values); } }
		public bool HasExpressions { get { return HasItems(DifferenceExpressions.Values); } }
		public bool HasFieldReferences { get { return HasItems(FieldReferences.Values); } }
		public bool HasRecursiveCalls { get { return HasItems(RecursiveCalls.Values); } }
		/// <summary>
		/// Same acceptance test as AddIntroducedTypeParameter, without adding anything.
		/// </summary>
		internal bool HasIntroducedTypeParameter(DuplicateCodeBlock firstBlock, IExpression firstExpr, DuplicateCodeBlock secondBlock, IExpression secondExpr) {
			
			foreach (IntroducedTypeParameter introducedTypeParameter in IntroducedTypeParameters) {
				if (introducedTypeParameter.CanAddExpression(firstBlock, firstExpr) && introducedTypeParameter.CanAddExpression(secondBlock, secondExpr))
					return true;
			}
			return false;
		}

		public int NumberOfIntroducedParameters { get { return _NumberOfIntroducedParameters; } }

		public int NumberOfIntroducedTypeParameters { get { return IntroducedTypeParameters.Count; } }

		/// <summary>
		/// The block whose difference expressions locate the elements to replace in the declaration
		/// during promotion; the constructor sets it to the selected block.
		/// </summary>
		public DuplicateCodeBlock DeclarationBlock { get; set; }

		#region Nested type: IntroducedTypeParameter

		/// <summary>
		/// Groups, per block, the expressions whose types differ between blocks and that will share
		/// one new method type parameter. _Types holds the type of the first expression added for
		/// each block, and _PrimaryAncestor and _Ancestors collect the class and interface
		/// constraints that the uses of the values demand.
		/// </summary>
		internal class IntroducedTypeParameter {
			private ITypeElement _PrimaryAncestor;
			private string _Name;
			private Dictionary<DuplicateCodeBlock, ExpressionCollection> _Expressions = new Dictionary<DuplicateCodeBlock, ExpressionCollection>();
			private Dictionary<DuplicateCodeBlock, IElement> _Types = new Dictionary<DuplicateCodeBlock, IElement>();
			private List<ITypeElement> _Ancestors = new List<ITypeElement>();

			internal IntroducedTypeParameter() { }

			/// <summary>
			/// Turns the group into a type parameter named typeParameterName. It checks each
			/// block's uses, collects constraints, adds a type argument to each calling side,
			/// replaces the selected block's type expressions in the declaration and adds the
			/// parameter to the method. Returns false when the blocks have different or zero
			/// counts, or when a use cannot be expressed through the parameter; changes already
			/// made to result remain.
			/// </summary>
			internal bool Introduce(List<DuplicateCodeBlock> blocksList, ConsolidationResult result, DuplicateCodeBlock selectedBlock, string typeParameterName) {
				_Name = typeParameterName;
				bool addNewConstraint = false;
				bool addClassConstraint = false;

				int numberOfExpressions = -1;

				// Blocks in blocksList with no recorded expressions are filled from the selected
				// block first, so they also get a calling-side type argument.
				FillMatchedBlocksWithMissingTypeParameters(blocksList, selectedBlock);

				foreach (DuplicateCodeBlock block in _Expressions.Keys) {

					ExpressionCollection expressionCollection = _Expressions[block];
					if (numberOfExpressions == -1) {
						numberOfExpressions = expressionCollection.Count;
					}
					if (numberOfExpressions != expressionCollection.Count || expressionCollection.Count == 0)
						return false;

					IElement expressionType = _Types[block];

					foreach (Expression expression in expressionCollection) {

						// Finds the declaring parameter or, failing that, the variable or
						// statement whose type this expression may be.
						BaseVariable parameter = expression.GetParent(LanguageElementType.Param) as Param;
						if (parameter == null)
							parameter = expression.GetParentStatementOrVariable() as BaseVariable;

						// A nested part of a parameter or variable type is left as it is. The
						// exact type reference is accepted only if every use of the variable fits
						// the new parameter.
						if (parameter != null && (expression == parameter.MemberTypeReference || expression.IsParentedBy(parameter.MemberTypeReference))) {
							if (expression != parameter.MemberTypeReference || ConsolidateParameterReferences(block.NormalizedBlockMethod, parameter, expressionType, ref addClassConstraint))
								continue;
							return false;
						}

						// Creating an instance needs a parameterless constructor. Constructor
						// arguments make the group fail; otherwise a new() constraint is added and
						// the created type's usage type becomes the primary ancestor.
						IObjectCreationExpression objectCreation = expression.Parent as IObjectCreationExpression;
						if (objectCreation != null) {
							if (objectCreation.Arguments != null && objectCreation.Arguments.Count != 0) 
								return false;
							addNewConstraint = true;
							IElement objectType = ParserServices.SourceTreeResolver.ResolveExpression(objectCreation.ObjectType);
							IElement usageType = Helper.GetReferenceUsageType(objectCreation, objectType);
							if (usageType != null) {
								_PrimaryAncestor = usageType as ITypeElement;
							}
						}

						// Runs for every expression. Return statements are rewritten only when one
						// of the group's expressions is a method return type.
						if (!ConsolidateReturnType(result, typeParameterName, block, expressionCollection))
							return false;
					}

					// The calling side passes the block's first expression as the type argument,
					// for example int for one block and string for another.
					ConsolidationCallingSide callingSide = result.GetCallingSideForBlock(block);
					if (callingSide != null)
						callingSide.MethodDeclarationTypeArguments.Add(expressionCollection[0]);
				}

				// Only the selected block's expressions are rewritten in the declaration, each
				// replaced by a reference to the new parameter's name.
				ExpressionCollection selectedBlockExpressions = _Expressions[selectedBlock];
				foreach (Expression expression in selectedBlockExpressions) {
					LanguageElement originalElement = DuplicateCodeBlock.GetOriginalElement(selectedBlock.Context, result.Declaration.GetMethodDeclaration(), expression) as LanguageElement;
					if (originalElement != null) {
						TypeReferenceExpression replacement = new TypeReferenceExpression(typeParameterName);
						result.Declaration.ReplaceElement(originalElement, replacement);
					}
				}

				TypeParameter typeParameter = CreateTypeParameter(typeParameterName, selectedBlock, addNewConstraint, addClassConstraint);
				result.Declaration.MethodDeclarationTypeParameters.Add(typeParameter);
				return true;
			}

			private void FillMatchedBlocksWithMissingTypeParameters(List<DuplicateCodeBlock> blocksList, DuplicateCodeBlock selectedBlock) {
				if (blocksList == null || selectedBlock == null) return;
				// Nothing to fill when there are no blocks or no recorded expressions, or when the
				// counts already match.
				if (blocksList.Count == 0) return;
				if (_Expressions.Count == 0) return;
				if (blocksList.Count == _Expressions.Count) return; // all blocks contain expressions

				foreach (DuplicateCodeBlock block in blocksList) {
					ExpressionCollection expressions;
					if (!_Expressions.TryGetValue(block, out expressions)) {
						ExpressionCollection selectedBlockExpressions;
						if (!_Expressions.TryGetValue(selectedBlock, out selectedBlockExpressions)) {
							continue;
						}

						// Block could have unmatched parameter, which is not moved into method declaration
						// so it does not have corresponding expressions - this situation requires 
						// creating additional expression collections which are equal to selected block's list

						ExpressionCollection expressionsCollection = new ExpressionCollection();
						foreach (Expression blockExpression in selectedBlockExpressions) {
							// Counterparts are found by tree position; unmatched ones add a single
							// null.
							Expression expression = CodeDifferences.GetEqualExpression(blockExpression, selectedBlock.NormalizedBlockMethod.CodeChildren, block.NormalizedBlockMethod.CodeChildren);
							if (!expressionsCollection.Contains(expression))
								expressionsCollection.Add(expression);
						}

						_Expressions.Add(block, expressionsCollection);

						// A filled-in block borrows the selected block's type, which later checks
						// compare against.
						IElement tempType;
						if(!_Types.TryGetValue(block, out tempType)) {
							if (_Types.TryGetValue(selectedBlock, out tempType)) {
								_Types.Add(block, tempType);
							}
						}
					}
				}
			}

			/// <summary>
			/// Constraints are added in the order C# requires: class first, then a base class
			/// unless it is System.Object, then interfaces, and new() last.
			/// </summary>
			private TypeParameter CreateTypeParameter(string typeParameterName, DuplicateCodeBlock selectedBlock, bool addNewConstraint, bool addClassConstraint) {
				TypeParameter result = new TypeParameter(typeParameterName);
				TypeParameterConstraintCollection constraints = new TypeParameterConstraintCollection();
				
				if (addClassConstraint)
					constraints.Add(new ClassTypeParameterConstraint(string.Empty, SourceRange.Empty));

				// The selected block's file and start point are used to shorten constraint type
				// names to how they would be written there.
				SourceFile fileNode = selectedBlock.OriginalParent.FirstFile as SourceFile;
				SourcePoint sourcePoint = selectedBlock.OriginalRange.Start;

				if (_PrimaryAncestor != null && _PrimaryAncestor.FullName != "System.Object") {
					NamedTypeParameterConstraint typeParameterConstraint = CreateTypeParameterConstraint(fileNode, sourcePoint, _PrimaryAncestor);
					constraints.Add(typeParameterConstraint);
				}

				foreach (ITypeElement ancestor in _Ancestors) {
					NamedTypeParameterConstraint typeParameterConstraint = CreateTypeParameterConstraint(fileNode, sourcePoint, ancestor);
					constraints.Add(typeParameterConstraint);
				}
				if (addNewConstraint)
					constraints.Add(new NewTypeParameterConstraint(string.Empty, SourceRange.Empty));

				result.Constraints = constraints;
				return result;
			}

			private NamedTypeParameterConstraint CreateTypeParameterConstraint(SourceFile fileNode, SourcePoint sourcePoint, ITypeElement typeElement) {
				TypeReferenceExpression expression = SourceModelUtils.CreateTypeReferenceExpression(typeElement);
				TypeReferenceExpression simplifiedType = Helper.GetSimplifiedTypeReference(fileNode, sourcePoint, expression);
				
				return new NamedTypeParameterConstraint(simplifiedType);
			}

			/// <summary>
			/// Checks every reference to a variable whose type becomes the new parameter. A
			/// reference is fine when its usage type equals the group's type or can be recorded as
			/// an ancestor. A cast is fine when the variable's type Is the cast target and that
			/// target can be recorded. An == or != comparison with anything but a null literal adds
			/// a class constraint. A variable with no references passes.
			/// </summary>
			private bool ConsolidateParameterReferences(IElement scope, BaseVariable parameter, IElement type, ref bool addClassConstraint) {
				IElement variableType = Helper.ResolveVariableType(parameter);

				IElementCollection references = Helper.GetVariableReferences(parameter);
				if (references == null || references.Count == 0)
					return true;
				
				foreach (IElement reference in references) {
					IElement usageType = Helper.GetReferenceUsageType(reference, variableType);
					if (usageType == null) {
						ITypeCastExpression cast = reference.Parent as ITypeCastExpression;
						if (cast != null && cast.Target == reference) {
							ITypeElement cast_type = ParserServices.SourceTreeResolver.ResolveExpression(cast.TypeReference) as ITypeElement;
							if (cast_type == null) return false;
							ITypeElement parameter_type = variableType as ITypeElement;
							if (parameter_type == null) return false;
							if (parameter_type.Is(cast_type) && AddAncestor(cast_type))
								continue;
							else
								return false;
						}
						else {
							IRelationalOperationExpression rel = reference.Parent as IRelationalOperationExpression;
							if(rel != null && (rel.RelationalOperator == RelationalOperator.Equals || rel.RelationalOperator == RelationalOperator.NotEquals)) {
								IPrimitiveExpression const_reference = (rel.LeftSide == reference ? rel.RightSide : rel.LeftSide) as IPrimitiveExpression;
								// C# lets an unconstrained type parameter be compared with null,
								// but comparing it with another value through == or != needs the
								// class constraint.
								if(const_reference == null || const_reference.PrimitiveType != PrimitiveType.Null)
									addClassConstraint = true;
							}
						}
					}
					else if (!TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, usageType, type) && !AddAncestor(usageType as ITypeElement))
						return false;
				}
				return true;
			}

			/// <summary>
			/// Records a type that every block's type must satisfy; null fails. An interface must
			/// pass Helper.Is for all block types and is added once. For a class, the first one
			/// becomes the primary ancestor after the same check. A later class that passes
			/// Helper.Is against the current primary replaces it if all block types pass against
			/// it, and fails otherwise. Any other class is accepted only if the current primary
			/// passes Helper.Is against it.
			/// </summary>
			private bool AddAncestor(ITypeElement type) {
				if (type == null)
					return false;
					
				if (type is IInterfaceElement) {
					if (_Ancestors.Contains(type))
						return true;
					foreach (DuplicateCodeBlock block in _Types.Keys) {
						if (!(Helper.Is(_Types[block], type)))
							return false;
					}
					
					_Ancestors.Add(type);
					return true;
				}
				else {
					// Make sure selected class is ancestor to others
					if (_PrimaryAncestor == null) {
						foreach (DuplicateCodeBlock block in _Types.Keys) {
							if (!(Helper.Is(_Types[block], type)))
								return false;
						}

						_PrimaryAncestor = type;
						return true;
					}
					else {
						if (Helper.Is(type, _PrimaryAncestor)) {
							foreach (DuplicateCodeBlock block in _Types.Keys) {
								if (!(Helper.Is(_Types[block], type)))
									return false;
							}
							_PrimaryAncestor = type;
							return true;
						}
						return Helper.Is(_PrimaryAncestor, type);
					}
				}
			}

			/// <summary>
			/// When the group includes a method return type, each return in the block's original
			/// method is checked. A literal must equal its primitive type's default and becomes
			/// default(T) in the declaration, so return 0 is rewritten while return 5 fails. A
			/// returned variable with a declared type gets that type replaced by T. Other return
			/// expressions are left unchanged.
			/// </summary>
			private bool ConsolidateReturnType(ConsolidationResult result, string typeParameterName, DuplicateCodeBlock block, ExpressionCollection expressionCollection) {
				Expression returnTypeExpression = GetReturnType(expressionCollection);
				if (returnTypeExpression == null) return true;

				LanguageElement scope = block.OriginalBlockMethod.ToLanguageElement();
				ElementEnumerable enumerable = new ElementEnumerable(scope, LanguageElementType.Return, true);
				foreach (LanguageElement element in enumerable) {
					Return returnElement = element as Return;
					if (returnElement == null || returnElement.Expression == null) continue;

					PrimitiveExpression primitiveValue = returnElement.Expression as PrimitiveExpression;
					if (primitiveValue != null) {
						if (!object.Equals(PrimitiveTypeUtils.GetDefaultValue(primitiveValue.PrimitiveType), primitiveValue.PrimitiveValue)) {
							return false;
						}

						LanguageElement originalElement = DuplicateCodeBlock.GetOriginalElement(result.Declaration.GetMethodDeclaration(), primitiveValue) as LanguageElement;
						if (originalElement != null) {
							DefaultValueExpression replacement = new DefaultValueExpression(new TypeReferenceExpression(typeParameterName));
							result.Declaration.ReplaceElement(originalElement, replacement);
						}
					}
					else {
						ElementReferenceExpression reference = returnElement.Expression as ElementReferenceExpression;
						if (reference != null) {
							BaseVariable parameter = returnElement.Expression.GetDeclaration() as BaseVariable;
							if (parameter != null && parameter.MemberTypeReference != null) {
								BaseVariable originalElement = DuplicateCodeBlock.GetOriginalElement(block.Context, result.Declaration.GetMethodDeclaration(), parameter) as BaseVariable;
								if (originalElement != null) {
									result.Declaration.ReplaceElement(originalElement.MemberTypeReference, new TypeReferenceExpression(typeParameterName));
								}
							}
						}
					}
				}
				return true;
			}

			/// <summary>
			/// Finds the first expression that is not inside a parameter and is the return type of
			/// its enclosing method.
			/// </summary>
			private Expression GetReturnType(ExpressionCollection expressionCollection) {
				foreach (Expression tempExpression in expressionCollection) {
					if (tempExpression.GetParent(LanguageElementType.Param) == null) {
						Method parentMethod = tempExpression.GetParentMethod();
						if (parentMethod != null && parentMethod.MemberTypeReference == tempExpression)
							return tempExpression;
					}
				}
				return null;
			}

			private IElement ResolveExpression(IExpression expression) {
				return ParserServices.SourceTreeResolver.ResolveExpression(expression);
			}

			/// <summary>
			/// Accepts an expression that resolves to a type equal to the one already recorded for
			/// the block, or any resolvable expression for a block not seen yet.
			/// </summary>
			internal bool CanAddExpression(DuplicateCodeBlock block, IExpression expression) {
				IElement expressionType = ResolveExpression(expression);
				if (expressionType == null) return false;
				
				IElement type;
				if (_Types.TryGetValue(block, out type)) {
					return TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, type, expressionType);
				}

				return true;
			}

			/// <summary>
			/// The first expression added for a block fixes that block's type, later ones do not
			/// change it, and duplicates are ignored.
			/// </summary>
			internal void AddExpression(DuplicateCodeBlock block, IExpression expression) {
				ExpressionCollection expressions;
				if (!_Expressions.TryGetValue(block, out expressions)) {
					expressions = new ExpressionCollection();
					_Expressions.Add(block, expressions);
				}
				if (!expressions.Contains(expression))
					expressions.Add(expression);

				IElement type;
				if (!_Types.TryGetValue(block, out type)) {
					type = ResolveExpression(expression);
					_Types.Add(block, type);
				}
			}

			internal string Name { get { return _Name; } }
			internal ITypeElement PrimaryAncestor { get { return _PrimaryAncestor; } }
		}
		#endregion
	}
}
