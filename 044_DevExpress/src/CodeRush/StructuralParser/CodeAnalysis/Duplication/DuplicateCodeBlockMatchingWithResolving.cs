/*
 * Decides whether two expressions in a pair of duplicate code blocks refer to declarations that
 * count as equivalent once resolved, and records each tolerated difference in the shared
 * _CodeDifferences object when one was supplied. CheckDeclarations tries a fixed chain of cases
 * and returns at the first one that applies. The cases are type parameters, fields of the block's
 * own type, types, matching declarations, scope-local declarations, dependency members, interface
 * members called on parameters, recursive calls, and type positions in object creations,
 * conditional casts and variable declarations. CheckPrimitiveExpressionMatch can accept differing
 * literals as a partial match. The private helpers compare type-parameter constraints and test
 * field ownership.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class DuplicateCodeBlockMatchingWithResolving : DuplicateCodeBlockMatching {

		/// <summary>
		/// All three arguments go straight to the base. codeDifferences may be null, because every
		/// recording step below checks it before use.
		/// </summary>
		public DuplicateCodeBlockMatchingWithResolving(CodeDifferences codeDifferences, DuplicateCodeBlock firstBlock, DuplicateCodeBlock secondBlock) : base(codeDifferences, firstBlock, secondBlock) {
		}

		/// <summary>
		/// Two null expressions match and a single null fails. Because of the case order, an
		/// earlier true return skips any recording done by later cases.
		/// </summary>
		protected override bool CheckDeclarations(IExpression firstExpr, IExpression secondExpr) {
			if (firstExpr == null && secondExpr == null)
				return true;
			if (firstExpr == null || secondExpr == null)
				return false;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement firstElement = firstExpr.GetDeclaration(false);
			IElement secondElement = secondExpr.GetDeclaration(false);
			IMemberElement firstMember = firstElement as IMemberElement;
			IMemberElement secondMember = secondElement as IMemberElement;
			// When neither declaration is a member, only a pair of type parameters is compared
			// further. Any other non-member pair, including two unresolved declarations, is
			// treated as matching.
			if (firstMember == null && secondMember == null) {
				ITypeParameter firstTypeParameter = firstElement as ITypeParameter;
				ITypeParameter secondTypeParameter = secondElement as ITypeParameter;
				if (firstTypeParameter != null && secondTypeParameter != null) {
					if (ConstraintsAreEqual(firstElement, secondElement, firstTypeParameter, secondTypeParameter)) {
						// Type parameters with equal constraints are recorded only when two
						// distinct blocks are compared, not when a block is compared with itself.
						if (_CodeDifferences != null && _FirstBlock != _SecondBlock) {
							_CodeDifferences.AddTypeParameter(_FirstBlock, firstExpr);
							_CodeDifferences.AddTypeParameter(_SecondBlock, secondExpr);
						}
					}
					else
						return false;
				}
				return true;
			}
			else if (firstMember == null || secondMember == null)
				return false;

			IFieldElement firstField = firstMember as IFieldElement;
			IFieldElement secondField = secondMember as IFieldElement;
			// The as casts above give null for non-fields, and IsCurrentTypeField rejects null. So
			// this branch needs two non-local fields owned by the types of their own blocks'
			// methods. The field references and the fields' type parameters are recorded, so
			// different fields can still match.
			if (IsCurrentTypeField(firstField, _FirstBlock) && IsCurrentTypeField(secondField, _SecondBlock)) {
				if (_CodeDifferences != null) {
					_CodeDifferences.AddFieldReference(_FirstBlock, firstExpr);
					_CodeDifferences.AddFieldReference(_SecondBlock, secondExpr);
					_CodeDifferences.AddTypeParametersFromMember(_FirstBlock, firstField);
					_CodeDifferences.AddTypeParametersFromMember(_SecondBlock, secondField);
				}
				return true;
			}
			ITypeElement firstType = firstMember as ITypeElement;
			ITypeElement secondType = secondMember as ITypeElement;
			// Two unequal types do not fail here. The else-if is skipped, and the pair falls
			// through to the scope and dependency checks below.
			if (firstType != null && secondType != null) {
				if (TypeComparer.TypesAreEqual(resolver, firstType, secondType))
					return true;
			}
			else if (LiteModelUtils.ExtensiveDeclarationsMatch(resolver, firstMember, secondMember)) {
				// Matching declarations always pass. Static dependencies of each block's own type
				// are recorded only for two distinct blocks.
				if (_FirstBlock != _SecondBlock && Helper.IsCurrentTypeStaticDependency(firstElement, _FirstBlock) && Helper.IsCurrentTypeStaticDependency(secondElement, _SecondBlock)) {
					if (_CodeDifferences != null) {
						_CodeDifferences.AddFieldReference(_FirstBlock, firstExpr);
						_CodeDifferences.AddFieldReference(_SecondBlock, secondExpr);
						_CodeDifferences.AddTypeParametersFromMember(_FirstBlock, firstElement);
						_CodeDifferences.AddTypeParametersFromMember(_SecondBlock, secondElement);
					}
				}
				return true;
			}
			if (IsDeclarationsInCurrentScope(firstMember, secondMember))
				return true;
			else if (_CodeDifferences != null && _CodeDifferences.IsDependencyMember(resolver, _FirstBlock, firstMember) && _CodeDifferences.IsDependencyMember(resolver, _SecondBlock, secondMember)) {
				if (!LiteModelUtils.NamesMatch(firstMember, secondMember, ParserServices.IsCaseSensitiveLanguage(firstExpr)))
					return false;
				IWithParameters firstWithParameters = firstMember as IWithParameters;
				IWithParameters secondWithParameters = secondMember as IWithParameters;
				if (firstWithParameters == null && secondWithParameters == null)
					return true;
				return SignatureHelper.SignaturesMatch(resolver, firstWithParameters, secondWithParameters);
			}
			else {
				// A member reached through a source expression passes when both sources resolve to
				// parameters and both members implement interface members. Otherwise control falls
				// through to the recursive-call check.
				IWithSource firstWithSource = firstExpr as IWithSource;
				IWithSource secondWithSource = secondExpr as IWithSource;
				if (firstWithSource != null && secondWithSource != null) {
					IExpression firstSource = firstWithSource.Source;
					IExpression secondSource = secondWithSource.Source;
					if (firstSource != null && secondSource != null) {
						IParameterElement firstParameter = firstSource.GetDeclaration(false) as IParameterElement;
						IParameterElement secondParameter = secondSource.GetDeclaration(false) as IParameterElement;
						if (firstParameter != null && secondParameter != null && (SourceModelUtils.IsInterfaceImplementedMember(firstMember) && SourceModelUtils.IsInterfaceImplementedMember(secondMember)))
							return true;
					}
				}
			}
			// Recursive calls are recognised only when both blocks span whole methods and each
			// member equals the method its own block came from.
			if (_FirstBlock.IsWholeMethodBlock && _SecondBlock.IsWholeMethodBlock && Helper.MembersAreEqual(firstMember, _FirstBlock.OriginalBlockMethod as IMemberElement) && Helper.MembersAreEqual(secondMember, _SecondBlock.OriginalBlockMethod as IMemberElement)) {
				if (_CodeDifferences != null) {
					_CodeDifferences.AddRecursiveCall(_FirstBlock, firstExpr);
					_CodeDifferences.AddRecursiveCall(_SecondBlock, secondExpr);
				}
				return true;
			}
			IObjectCreationExpression firstObjectCreation = firstExpr as IObjectCreationExpression;
			IObjectCreationExpression secondObjectCreation = secondExpr as IObjectCreationExpression;
			// Two parameterless creations such as new A() and new B() match by introducing one
			// type parameter that stands for A in the first block and B in the second.
			if ((firstObjectCreation != null && secondObjectCreation != null && firstObjectCreation.Arguments.Count == 0 && secondObjectCreation.Arguments.Count == 0)) {
				if (_CodeDifferences != null)
					_CodeDifferences.AddIntroducedTypeParameter(_FirstBlock, firstObjectCreation.ObjectType, _SecondBlock, secondObjectCreation.ObjectType);
				return true;
			}

			IObjectCreationExpression firstParentObjectCreation = firstExpr.Parent as IObjectCreationExpression;
			IObjectCreationExpression secondParentObjectCreation = secondExpr.Parent as IObjectCreationExpression;
			// The expression here is the created type of its parent creation, compared by
			// reference. The pair is turned into an introduced type parameter through Helper.
			if (firstParentObjectCreation != null && secondParentObjectCreation != null && firstParentObjectCreation.ObjectType == (firstExpr as IExpression) && secondParentObjectCreation.ObjectType == (secondExpr as IExpression)) {
				Helper.AddIntroducedTypeParameter(_CodeDifferences, _FirstBlock, _SecondBlock, firstExpr as TypeReferenceExpression, secondExpr as TypeReferenceExpression);
				return true;
			}

			IConditionalTypeCast firstParentConditionalTypeCast = firstExpr.Parent as IConditionalTypeCast;
			IConditionalTypeCast secondParentConditionalTypeCast = secondExpr.Parent as IConditionalTypeCast;
			// The same handling applies when each expression is the right-hand type of a
			// conditional type cast.
			if (firstParentConditionalTypeCast != null && secondParentConditionalTypeCast != null && firstParentConditionalTypeCast.RightSide == (firstExpr as IExpression) && secondParentConditionalTypeCast.RightSide == (secondExpr as IExpression)) {
				Helper.AddIntroducedTypeParameter(_CodeDifferences, _FirstBlock, _SecondBlock, firstExpr as TypeReferenceExpression, secondExpr as TypeReferenceExpression);
				return true;
			}

			IVariableDeclarationStatement firstParentVariableDeclaration = firstExpr.Parent as IVariableDeclarationStatement;
			IVariableDeclarationStatement secondParentVariableDeclaration = secondExpr.Parent as IVariableDeclarationStatement;
			// The same handling applies when each expression is the declared type of a variable
			// declaration.
			if (firstParentVariableDeclaration != null && secondParentVariableDeclaration != null && firstParentVariableDeclaration.Type == (firstExpr as IExpression) && secondParentVariableDeclaration.Type == (secondExpr as IExpression)) {
				Helper.AddIntroducedTypeParameter(_CodeDifferences, _FirstBlock, _SecondBlock, firstExpr as TypeReferenceExpression, secondExpr as TypeReferenceExpression);
				return true;
			}

			// No case accepted the pair.
			return false;
		}

		/// <summary>
		/// The same declaration on both sides matches at once. Otherwise constraints are compared
		/// pairwise by position, so identical constraints listed in different orders fail. Class,
		/// struct and new constraints need only the same kind, while named constraints must also
		/// name equal types. A first constraint of any other kind passes without checks.
		/// </summary>
		private static bool ConstraintsAreEqual(IElement firstDeclaration, IElement secondDeclaration, ITypeParameter firstTypeParameter, ITypeParameter secondTypeParameter) {
			if (firstDeclaration == secondDeclaration)
				return true;
			ITypeParameterConstraintCollection firstConstraints = firstTypeParameter.Constraints;
			ITypeParameterConstraintCollection secondConstraints = secondTypeParameter.Constraints;
			// Two missing collections are equal, and a single missing collection is not.
			if (firstConstraints == null && secondConstraints == null)
				return true;
			if (firstConstraints == null || secondConstraints == null)
				return false;
			if (firstConstraints.Count != secondConstraints.Count)
				return false;
			for (int i = 0; i < firstConstraints.Count; i++) {
				ITypeParameterConstraint firstConstraint = firstConstraints[i];
				ITypeParameterConstraint secondConstraint = secondConstraints[i];
				if (firstConstraint is IClassTypeParameterConstraint) {
					if (!(secondConstraint is IClassTypeParameterConstraint))
						return false;
				}
				else if (firstConstraint is IStructTypeParameterConstraint) {
					if (!(secondConstraint is IStructTypeParameterConstraint))
						return false;
				}
				else if (firstConstraint is INewTypeParameterConstraint) {
					if (!(secondConstraint is INewTypeParameterConstraint))
						return false;
				}
				else if (firstConstraint is INamedTypeParameterConstraint) {
					if (!(secondConstraint is INamedTypeParameterConstraint))
						return false;

					ITypeReferenceExpression firstTypeReference = (firstConstraint as INamedTypeParameterConstraint).TypeReference;
					ITypeReferenceExpression secondTypeReference = (secondConstraint as INamedTypeParameterConstraint).TypeReference;
					if (!TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, firstTypeReference, secondTypeReference))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Both expressions must be present.
		/// </summary>
		protected override bool CheckPrimitiveExpressionMatch(IPrimitiveExpression firstPrimitiveExpression, IPrimitiveExpression secondPrimitiveExpression, bool setMatchResult) {
			if (firstPrimitiveExpression == null || secondPrimitiveExpression == null)
				return false;

			// Object.Equals treats two null values as equal, while "a" against @"a" fails here
			// because the verbatim flags differ.
			if (Object.Equals(firstPrimitiveExpression.Value, secondPrimitiveExpression.Value) && firstPrimitiveExpression.IsVerbatimString == secondPrimitiveExpression.IsVerbatimString) {
				return true;
			}

			// Only when setMatchResult is set do differing literals still pass. In that case both
			// match results are set, and each literal is recorded as a difference expression for
			// its block. Otherwise the pair fails.
			if (setMatchResult) {
				SetMatchResult(MatchResult.PartialMatch);
				SetMatchResult(MatchResult.DifferentPrimitivesUsed);

				if (_CodeDifferences != null) {
					_CodeDifferences.AddDifferenceExpression(_FirstBlock, firstPrimitiveExpression);
					_CodeDifferences.AddDifferenceExpression(_SecondBlock, secondPrimitiveExpression);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only for a non-local field when blockType.Is holds for the field's parent
		/// type, where blockType is the parent type of the block's original method. Any missing
		/// piece along the way gives false.
		/// </summary>
		private bool IsCurrentTypeField(IFieldElement field, DuplicateCodeBlock block) {
			if (field == null || field.IsLocal || block == null)
				return false;
			ITypeElement type = field.ParentType;
			if (type == null)
				return false;
			IElement blockElement = block.OriginalBlockMethod;
			if (blockElement == null)
				return false;
			ITypeElement blockType = blockElement.ParentType;
			if (blockType == null)
				return false;
			return blockType.Is(type);
		}
	}
}
