/*
 * Recognises one comparison that tests a string reference against null or empty, or a string's
 * Length against 0 or 1, and records the result in read-only properties. Each constructor first
 * resets every field through SetUpFields and then parses its operation. For a relational
 * operation, the code picks which side is the reference and checks its resolved type through
 * IsValidReferenceType, which also sets the reference name. SetCheckType then classifies the other
 * side, and SetInversionField derives the inversion from the operator. For an is/is-not check,
 * only a string reference against a null literal counts. IsValid becomes true only after a check
 * type is found and the operator fits it.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_Strings {
	public class NullOrEmptyCheck {
		/// <summary>
		/// Full type names are compared with a resolved element's FullName; Length is the only
		/// property accepted when the reference resolves to Int32.
		/// </summary>
		const string STR_SystemString = "System.String";
		const string STR_SystemInt32 = "System.Int32";
		const string STR_Length = "Length";

		#region Private Fields
		/// <summary>
		/// Generated source text of the string reference, or of the qualifier when the reference is
		/// s.Length; it stays empty until IsValidReferenceType accepts a type.
		/// </summary>
		private string _ReferenceName;
		private NullOrEmptyCheckType _CheckType;
		private RelationalOperator _Operator;
		private SourceRange _Range;
		/// <summary>
		/// Range of the LogicalOperation that directly contains the check; it stays
		/// SourceRange.Empty when the parent is anything else.
		/// </summary>
		private SourceRange _ParentLogicalOperationRange;
		/// <summary>
		/// Arguments of the indexer on the reference side, as in SaveLog[0]; null when no indexer
		/// was seen.
		/// </summary>
		private ExpressionCollection _IndexerArguments;
		private bool _IsValid;
		private bool _IsUsed;
		/// <summary>
		/// True when the comparison tests the opposite of "is null or empty", for example s != null
		/// or s.Length &gt; 0.
		/// </summary>
		private bool _IsInvertion;
		private bool _IsIndexer;
		#endregion

		/// <summary>
		/// Restores the defaults before parsing, so a failed parse leaves the check type Unknown
		/// and IsValid false. _Operator is not reset here and keeps whatever value it already
		/// holds.
		/// </summary>
		private void SetUpFields(){
			_ParentLogicalOperationRange = SourceRange.Empty;
			_CheckType = NullOrEmptyCheckType.Unknown;
			_ReferenceName = string.Empty;
			_IndexerArguments = null;
			_IsInvertion = false;
			_IsIndexer = false;
			_IsValid = false;
			_IsUsed = false;
			_Range = SourceRange.Empty;
		}

		#region Constructor
		public NullOrEmptyCheck(RelationalOperation operation) {
			SetUpFields();
			AddFromRelationalOperation(operation);
		}

		public NullOrEmptyCheck(TypeCheck operation) {
			SetUpFields();
			AddFromTypeCheckOperation(operation);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Classifies the side opposite the reference. For a string reference, a null or int
		/// literal gives StringReferenceNull, and an empty string literal or string.Empty gives
		/// StringReferenceEmpty. For an int reference, only the literal names 0 and 1 are
		/// recognised. Any other expression leaves the check type Unknown.
		/// </summary>
		private void SetCheckType(Expression expression, bool isString) {
			if (expression == null)
				return;

			if (expression is PrimitiveExpression) {
				PrimitiveExpression literal = (PrimitiveExpression)expression;

				//the reference is a string and the opposite is null
				if ((literal.PrimitiveType == PrimitiveType.Null || literal.PrimitiveType == PrimitiveType.Int) && isString) {
					_CheckType = NullOrEmptyCheckType.StringReferenceNull;
					return;
				}
				//the reference is a string and the opposite is an empty string
				if (literal.PrimitiveType == PrimitiveType.String && literal.Name == "\"\"" && isString) {
					_CheckType = NullOrEmptyCheckType.StringReferenceEmpty;
					return;
				}
				//the reference is an int and the opposite is 0
				if (literal.PrimitiveType == PrimitiveType.Int && !isString) {
					switch (expression.Name) {
						case "0":
							_CheckType = NullOrEmptyCheckType.IntReferenceAndZero;
							return;
						case "1":
							_CheckType = NullOrEmptyCheckType.IntReferenceAndOne;
							return;
					}
				}
			} else if (expression is QualifiedElementReference || expression is CppQualifiedElementReference) {
				//The case is string.Empty
				if (expression.Name == "Empty" && expression.NodeCount == 1) {
					// The single child node is the qualifier. Lowercasing lets "String" match, and
					// "[string]" is the bracketed spelling.
					string qualifier = ((LanguageElement)expression.Nodes[0]).Name.ToLower();
					if (qualifier == "string" || qualifier == "[string]") {
						_CheckType = NullOrEmptyCheckType.StringReferenceEmpty;
					}
				}
				
			}
		}

		///<summary>SetInversionField sets the inversion field. If returns false, the assignment is wrong.</summary>
		private bool SetInversionField(RelationalOperation operation, RelationalOperator relationalOperator) {
			// Returns false when the operator does not fit the check type, and the caller then
			// stops with IsValid still false. An Unknown check type falls through and returns
			// true, but the caller has already returned in that case.
			switch (_CheckType) {
				//In case we compare a string with space or null
				case NullOrEmptyCheckType.StringReferenceNull:
				case NullOrEmptyCheckType.StringReferenceEmpty:
					switch (relationalOperator) {
						//mys == null
						case RelationalOperator.Equality:
							_IsInvertion = false;
							break;
						//mys != null
						case RelationalOperator.Inequality:
							_IsInvertion = true;
							break;
						default:
							return false;
					}
					break;
				case NullOrEmptyCheckType.IntReferenceAndZero:
					#region Case int
					switch (relationalOperator) {
						case RelationalOperator.Equality:
							_IsInvertion = false;
							break;
						case RelationalOperator.Inequality:
							_IsInvertion = true;
							break;
						// "> 0" reads as the inverse of "== 0", and "<= 0" as the same test as "==
						// 0", so these two mirror the equality pair.
						case RelationalOperator.GreaterThan:
							_IsInvertion = true;
							break;
						case RelationalOperator.LessThanOrEqual:
							_IsInvertion = false;
							break;
						default:
							return false;
					}
					#endregion
					break;
				// Only s.Length >= 1 is accepted here. It means "not empty", so it counts as
				// inverted.
				case NullOrEmptyCheckType.IntReferenceAndOne:
					switch (relationalOperator) {
						case RelationalOperator.GreaterThanOrEqual:
							_IsInvertion = true;
							break;
						default:
							return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Resolves the reference. A resolved type reference passes only if it is a pointer, or an
		/// array when checkArray is set, and its element type is then resolved in its place. A
		/// String sets the reference name and isString. An Int32 passes only as x.Length where x
		/// resolves to a non-array String; the name then becomes x's text and isString stays false.
		/// Example: s.Length == 0 gives ReferenceName "s", isString false, and SetCheckType then
		/// expects the literal 0 or 1.
		/// </summary>
		private bool IsValidReferenceType(Expression reference, bool checkArray, out bool isString) {
			isString = false;
			if (reference == null)
				return false;

			SourceTreeResolver sourceResolver = new SourceTreeResolver(new SourceTreeResolverOptions());

			//Resolve reference
			IElement refResolve = reference.Resolve(sourceResolver);
			if (refResolve==null)
				return false;

			ITypeReferenceExpression resolver = (IElement)refResolve as ITypeReferenceExpression;
			if (resolver != null) {
				// Non-pointer types are rejected unless arrays are allowed and this is an array.
				// This is how the qualifier of an indexer like SaveLog[0] reaches its element
				// type.
				if (!resolver.IsPointerType) {
					if (!checkArray || !resolver.IsArrayType)
						return false;
				}

				resolver = resolver.GetElementType();
				if (resolver==null)
					return false;
				
				refResolve = sourceResolver.ResolveType(resolver) as ITypeElement;
				if (refResolve == null)
					return false;
			}

			if (refResolve.FullName != STR_SystemString) {
				if (refResolve.FullName != STR_SystemInt32)
					return false;

				//Specific case where the Length property is used and
				//both the property has to be from a String type.
				//This is specifically for C++
				if (reference is QualifiedElementReference) {
					QualifiedElementReference methodResolve = (QualifiedElementReference)reference;

					//String Length property
					if (methodResolve.Name != STR_Length || methodResolve.Qualifier == null)
						return false;

					ElementReferenceExpression qualifier = methodResolve.Qualifier as ElementReferenceExpression;

					if (qualifier == null)
						return false;

					//resolve the qualifier
					IElement qualifierResolve =  qualifier.Resolve(sourceResolver);
					if (qualifierResolve == null)
						return false;

					// A qualifier that resolves to a type reference must not be an array. Its
					// element type is what must be System.String.
					if (qualifierResolve is ITypeReferenceExpression) {
						ITypeReferenceExpression typeReference = (ITypeReferenceExpression)qualifierResolve;
						if (typeReference.IsArrayType)
							return false;

						ITypeReferenceExpression elementType = typeReference.GetElementType();

						qualifierResolve = sourceResolver.ResolveType(elementType) as ITypeElement;
						if (qualifierResolve == null)
							return false;
					}

					//must be typeReference and be a String type
					if (qualifierResolve.FullName != STR_SystemString)
						return false;

					_ReferenceName = CodeRush.Language.GenerateExpressionCode(qualifier);

				} else {
					return false;
				}

				
			} else {
				_ReferenceName = CodeRush.Language.GenerateExpressionCode(reference);
				isString = true;
			}

			return true;
		}

		private void CheckReferenceType(Expression reference, Expression expression) {
			CheckReferenceType(reference, expression, false);
		}

		/// <summary>
		/// Returns silently when either side is null or the reference type is rejected. The check
		/// type then stays Unknown and the caller abandons the check.
		/// </summary>
		private void CheckReferenceType(Expression reference, Expression expression, bool checkArrayType) {
			if (reference == null || expression == null)
				return;

			bool isString;
			if (!IsValidReferenceType(reference, checkArrayType, out isString))
				return;
			
			SetCheckType(expression, isString);
		}

		/// <summary>
		/// Only the first matching branch runs, in this order: element reference, method call,
		/// indexer, left side before right. In a == b with both sides references, only a is tried
		/// as the reference. Example: null == s takes the right-side branch with s as the reference
		/// and null as the value, which gives StringReferenceNull and, with Equality, no inversion.
		/// </summary>
		private void AddFromRelationalOperation(RelationalOperation operation) {
			Expression leftSide = operation.LeftSide;
			Expression rightSide = operation.RightSide;

			if (leftSide == null || rightSide == null)
				return;

			//==case
			#region x.text == null
			if (leftSide is ElementReferenceExpression) {
				CheckReferenceType((ElementReferenceExpression)leftSide, rightSide);
			
			//case null == x.text -> x.text == null
			} else if (rightSide is ElementReferenceExpression) {
				CheckReferenceType((ElementReferenceExpression)rightSide, leftSide);
			} 
			#endregion

			#region Method call
			else if (leftSide is MethodCallExpression) {
				CheckReferenceType(leftSide, rightSide);

			} else if (rightSide is MethodCallExpression) {
				CheckReferenceType(rightSide, leftSide);
			}
			#endregion

			#region SaveLog[0] == null
			else if (leftSide is IndexerExpression) {
				// The indexer flags are set before the type check, so they can be true even when
				// the check ends up invalid.
				_IsIndexer = true;
				_IndexerArguments = ((IndexerExpression)leftSide).Arguments;
				// The qualifier is cast with as, so a non-reference qualifier becomes null and the
				// check stops. Passing true lets an array of strings qualify through its element
				// type.
				CheckReferenceType(((IndexerExpression)leftSide).Qualifier as ElementReferenceExpression, rightSide, true);

			} else if (rightSide is IndexerExpression) {
				_IsIndexer = true;
				_IndexerArguments = ((IndexerExpression)rightSide).Arguments;
				CheckReferenceType(((IndexerExpression)rightSide).Qualifier as ElementReferenceExpression, leftSide, true);
			}
			#endregion

			if (_CheckType == NullOrEmptyCheckType.Unknown)
				return;

			RelationalOperator relationalOperator = operation.RelationalOperator;
			if (!SetInversionField(operation, relationalOperator))
				return;

			// The operator and range are stored only after the operator has been accepted for the
			// check type.
			_Operator = operation.RelationalOperator;
			_Range = operation.Range;
			_IsValid =  true;

			//What if the relational operation does not have a logical parent??
			if (operation.Parent is LogicalOperation){
				_ParentLogicalOperationRange = operation.Parent.Range;
			}
		}

		/// <summary>
		/// Accepts only a reference on the left and a null literal on the right, and the reference
		/// must resolve to a string. Is maps to Equality without inversion and IsNot to Inequality
		/// with inversion. Any other TypeCheck leaves the check type Unknown.
		/// </summary>
		private void AddFromTypeCheckOperation(TypeCheck operation) {
			Expression leftSide = operation.LeftSide;
			Expression rightSide = operation.RightSide;

			if (leftSide == null || rightSide == null)
				return;

			//x is null 
			if (!(leftSide is ElementReferenceExpression))
				return;

			if (!(rightSide is PrimitiveExpression))
				return;

			//type check must be null
			if (((PrimitiveExpression)rightSide).PrimitiveType != PrimitiveType.Null)
				return;

			bool isString;
			if (!IsValidReferenceType((ElementReferenceExpression)leftSide, false, out isString) || !isString)
				return;

			if (operation is Is) {
				_CheckType = NullOrEmptyCheckType.StringReferenceNull;
				_Operator = RelationalOperator.Equality;
				_IsInvertion = false;

			} else if (operation is IsNot) {
				_CheckType = NullOrEmptyCheckType.StringReferenceNull;
				_Operator = RelationalOperator.Inequality;
				_IsInvertion = true;
			}

			//if is not set, we have an error
			if (_CheckType == NullOrEmptyCheckType.Unknown)
				return;
			
			_Range = operation.Range;
			_IsValid = true;

			//What if the relational operation does not have a logical parent??
			if (operation.Parent is LogicalOperation) {
				_ParentLogicalOperationRange = operation.Parent.Range;
			}
		}
		#endregion

		#region Properties
		public string ReferenceName {
			get { return _ReferenceName; }
		}

		public RelationalOperator Operator {
			get { return _Operator; }
		}

		public NullOrEmptyCheckType CheckType {
			get { return _CheckType; }
		}

		public SourceRange Range {
			get { return _Range; }
		}

		public SourceRange ParentLogicalOperationRange {
			get { return _ParentLogicalOperationRange; }
		}

		public bool IsValid {
			get { return _IsValid; }
		}


		/// <summary>
		/// The only property that code outside this class can change; assigning the current value
		/// changes nothing.
		/// </summary>
		public bool IsUsed {
			get { return _IsUsed; }
			set {
				if (_IsUsed == value)
					return;

				_IsUsed = value;
			}
		}

		public bool IsIndexer {
			get { return _IsIndexer; }
		}

		public bool IsInvertion {
			get { return _IsInvertion; }
		}

		public ExpressionCollection IndexerArguments {
			get { return _IndexerArguments; }
		}
		#endregion

	}
}
