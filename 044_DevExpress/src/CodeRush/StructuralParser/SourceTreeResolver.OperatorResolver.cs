/*
 * Resolves the result type of an overloaded unary or binary operator expression. The public entry
 * points map the expression's operator to an OperatorType, wrap the operand types and expressions
 * in arrays, and pass them to ResolveOperator. ResolveOperator collects candidate operator members
 * from each operand type, and falls back to that type's implicit types when the type itself yields
 * none. It then removes duplicates and returns the resolved type of the first candidate. Member
 * lookup and filtering against the arguments are delegated to the SourceTreeResolver given to the
 * constructor.
 */
using System;
using System.Collections;
namespace DevExpress.CodeRush.StructuralParser {
	internal class OperatorResolver {
		SourceTreeResolver _Resolver;
		public OperatorResolver(SourceTreeResolver resolver) {
			if(resolver == null)
				throw new ArgumentNullException("resolver");
			_Resolver = resolver;
		}
		/// <summary>
		/// Adds only operators not seen before. checkedOperators is shared across all operand
		/// types, so an operator found through both the left and the right type is added once.
		/// </summary>
		void AddOperators(IElementCollection result, IElementCollection operators, Hashtable checkedOperators) {
			if(result == null || operators == null)
				return;
			foreach(IElement element in operators) {
				if(checkedOperators.ContainsKey(element))
					continue;
				result.Add(element);
				checkedOperators.Add(element, element);
			}
		}
		/// <summary>
		/// Returns null when there are no types, otherwise a possibly empty collection. Candidates
		/// are gathered in operand order, so those from the left type come before those from the
		/// right.
		/// </summary>
		IElementCollection GetOperators(IElement start, IElement[] types, OperatorType op, IExpressionCollection arguments) {
			if(types == null || types.Length == 0)
				return null;
			IElementCollection resultSet = new IElementCollection();
			Hashtable checkedOperators = new Hashtable();
			foreach(IElement type in types) {
				IElementCollection operateos = GetOperators(start, type, op, arguments);
				if(operateos != null)
					AddOperators(resultSet, operateos, checkedOperators);
			}
			return resultSet;
		}
		/// <summary>
		/// Operators declared on the type itself take precedence; implicit types are searched only
		/// when the type yields no operator.
		/// </summary>
		IElementCollection GetOperators(IElement start, IElement type, OperatorType op, IExpressionCollection arguments) {
			if(type == null || arguments == null)
				return null;
			IElementCollection result = GetOperatorsFromType(start, type, op, arguments);
			if(result != null && result.Count > 0)
				return result;
			return GetOperatorsFromImplicitTypes(start, type, op, arguments);
		}
		/// <summary>
		/// Stops at the first implicit type that yields any operator, so later implicit types are
		/// not searched.
		/// </summary>
		IElementCollection GetOperatorsFromImplicitTypes(IElement start, IElement type, OperatorType op, IExpressionCollection arguments) {
			if(type == null || arguments == null)
				return null;
			IElementCollection implicitTypes = LiteModelUtils.GetImplicitTypes(_Resolver, type);
			if(implicitTypes == null || implicitTypes.Count == 0)
				return null;
			foreach(IElement impt in implicitTypes) {
				IElementCollection members = GetOperatorsFromType(start, impt, op, arguments);
				if(members != null && members.Count != 0)
					return members;
			}
			return null;
		}
		IElementCollection GetOperatorsFromType(IElement start, IElement type, OperatorType op, IExpressionCollection arguments) {
			if(type == null || arguments == null)
				return null;
			// The operator name is looked up from both the operator and the number of argument
			// expressions, not from the operator alone.
			string operatorName = ParserServices.GetOverloadableOperatorName(start, op, arguments.Count);
			ITypeElement parentType = type as ITypeElement;
			if(parentType == null)
				return null;
			IMemberElementCollection foundMembers = parentType.FindMembers(_Resolver, operatorName);
			if(foundMembers == null)
				return null;
			// Only class operators are kept. _Resolver.FilterMembers then narrows them against the
			// argument expressions.
			IElementCollection operators = ElementCollector.Filter(foundMembers, new PredicateElementFilter(delegate(IElement element) {
				if(element == null)
					return false;
				IMethodElement method = element as IMethodElement;
				return method.IsClassOperator;
			}));
			return _Resolver.FilterMembers(start, operators, arguments);
		}
		IElement ResolveOperator(IElement start, IElement type, OperatorType op, IExpression arg) {
			return ResolveOperator(start, new IElement[] { type }, op, new IExpression[] { arg });
		}
		IElement ResolveOperator(IElement start, IElement leftType, IElement rightType, OperatorType op, IExpression left, IExpression right) {
			return ResolveOperator(start, new IElement[] { leftType, rightType }, op, new IExpression[] { left, right });
		}
		void AddArguments(LiteExpressionCollection arguments, IExpression[] args) {
			if(arguments == null || args == null)
				return;
			foreach(IExpression expr in args) {
				if(expr != null)
					arguments.Add(expr);
			}
		}
		/// <summary>
		/// Null args give an empty argument list, and null entries are dropped. The argument count
		/// used for the name lookup can therefore be lower than types.Length.
		/// </summary>
		IElement ResolveOperator(IElement start, IElement[] types, OperatorType op, IExpression[] args) {
			if(types == null)
				return null;
			LiteExpressionCollection arguments = new LiteExpressionCollection();
			if(args != null)
				AddArguments(arguments, args);
			IElementCollection operators = GetOperators(start, types, op, arguments);
			if(operators == null || operators.Count == 0)
				return null;
			// When several operators survive, the first one decides the result, and it comes from
			// the first operand type that yielded any. Its resolved element type is the type of
			// the whole expression.
			IElement oper = operators[0];
			IElement operType = _Resolver.ResolveElementType(oper);
			return operType;
		}
		public IElement ResolveUnaryOperator(IUnaryOperatorExpression unary, IElement type) {
			if(unary == null)
				return null;
			// Operators with no overloadable form map to None and resolve to null without any
			// member search.
			OperatorType op = UnaryOperatorExpression.GetOverloadableOperatorType(unary.UnaryOperator);
			if(op == OperatorType.None)
				return null;
			return ResolveOperator(unary, type, op, unary.Expression);
		}
		public IElement ResolveBinaryOperator(IBinaryOperatorExpression binary, IElement leftType, IElement rightType) {
			if(binary == null)
				return null;
			OperatorType op = BinaryOperatorExpression.GetOverloadableOperatorType(binary.BinaryOperator);
			if(op == OperatorType.None)
				return null;
			return ResolveOperator(binary, leftType, rightType, op, binary.LeftSide, binary.RightSide);
		}
	}
}
