using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
	/// <summary>
	/// Types as the declarators build them: the type the declaration specifiers name, wrapped in
	/// the pointer, reference and array levels its declarator adds.
	/// </summary>
	public abstract partial class CppParserBase
	{
		/// <summary>
		/// The declared type: the specifiers' type made const or volatile as written, then each
		/// declarator level from the outermost ("(*p)[5]": the array, then the pointer), each
		/// level its pointers and references first and its arrays after ("*a[3]": three pointers).
		/// </summary>
		protected TypeReferenceExpression GetFullType(CppDeclarator declarator, TypeReferenceExpression type)
		{
			if (type == null || declarator == null)
				return type;
			CppDeclaratorType baseCv = declarator.ForwardBaseType != CppDeclaratorType.None ? declarator.ForwardBaseType : declarator.BackwardBaseType;
			ApplyConstVolatile(type, baseCv);
			for (int i = declarator.NestedList.Count - 1; i >= 0; i--)
				type = GetTypeFromPtrOperator(type, declarator.NestedList[i] as ArrayList);
			return type;
		}
		static void ApplyConstVolatile(TypeReferenceExpression type, CppDeclaratorType qualifier)
		{
			if (qualifier == CppDeclaratorType.Const || qualifier == CppDeclaratorType.ConstVolatile)
				type.IsConst = true;
			if (qualifier == CppDeclaratorType.Volatile || qualifier == CppDeclaratorType.ConstVolatile)
				type.IsVolatile = true;
		}
		/// <summary>One declarator level applied to the type: its pointers and references, then its arrays.</summary>
		protected TypeReferenceExpression GetTypeFromPtrOperator(TypeReferenceExpression type, ArrayList postfixes)
		{
			if (type == null || postfixes == null)
				return type;
			foreach (PostfixDeclarator postfix in postfixes)
				if (postfix.TypeValue != TypeReferenceType.Array)
					type = ApplyPostfix(type, postfix);
			foreach (PostfixDeclarator postfix in postfixes)
				if (postfix.TypeValue == TypeReferenceType.Array)
					type = ApplyPostfix(type, postfix);
			return type;
		}
		TypeReferenceExpression ApplyPostfix(TypeReferenceExpression type, PostfixDeclarator postfix)
		{
			if (postfix.TypeValue == TypeReferenceType.Unknown)
			{
				// Qualifiers alone ("* const"): they make the level before them const or volatile.
				ApplyConstVolatile(type, postfix.MemberType);
				type.SetRange(GetRange(type, postfix.RangeValue));
				return type;
			}
			TypeReferenceExpression result;
			if (postfix.TypeValue == TypeReferenceType.Array)
			{
				result = new TypeReferenceExpression(type, TypeReferenceType.Array, postfix.IsNullArray ? null : postfix.ArrayCollection);
				result.Rank = postfix.ArrayRank;
			}
			else
				result = new TypeReferenceExpression(type, postfix.TypeValue);
			result.IsManaged = postfix.IsManaged;
			result.IsConst = postfix.IsConst;
			result.IsVolatile = postfix.IsVolatile;
			result.GCType = postfix.GCType;
			if (postfix.BasedTarget != null)
				result.BasedPointer = postfix.BasedTarget;
			result.SetRange(GetRange(type, postfix.RangeValue));
			return result;
		}
		/// <summary>An array level ([5], [], or a managed array's rank [,]).</summary>
		protected PostfixDeclarator CreatePostfixDeclarator(GCReferenceType gcType, int rank, Token leftBracket, Expression bound, bool unbounded)
		{
			PostfixDeclarator result = new PostfixDeclarator();
			result.TypeValue = TypeReferenceType.Array;
			result.GCType = gcType;
			result.ArrayRank = rank;
			result.IsNullArray = unbounded;
			if (bound != null)
				result.ArrayCollection.Add(bound);
			result.RangeValue = GetRange(leftBracket, tToken);
			return result;
		}
		/// <summary>The pointer marks of a function pointer's declarator ((*f)(int): the '*').</summary>
		protected ArrayList GetFunctionPointerModifiers(ArrayList nestedList)
		{
			ArrayList result = new ArrayList();
			if (nestedList == null)
				return result;
			foreach (object level in nestedList)
			{
				ArrayList postfixes = level as ArrayList;
				if (postfixes != null)
					result.AddRange(postfixes);
			}
			return result;
		}
		protected void SetConstVolatile(PostfixDeclarator declarator, ConstVolatileQualifier qualifier)
		{
			if (declarator == null || qualifier == null)
				return;
			declarator.IsConst = qualifier.IsConst;
			declarator.IsVolatile = qualifier.IsVolatile;
		}
		/// <summary>A function pointer type declared const or volatile after its parameters.</summary>
		protected void SetConstVolatileQualifier(FunctionPointerTypeReference type, ConstVolatileQualifier qualifier)
		{
			if (type == null || qualifier == null)
				return;
			type.IsConst = qualifier.IsConst;
			type.IsVolatile = qualifier.IsVolatile;
		}
		protected CppDeclaratorType SetDeclarator(ConstVolatileQualifier qualifier)
		{
			if (qualifier == null)
				return CppDeclaratorType.None;
			if (qualifier.IsConst && qualifier.IsVolatile)
				return CppDeclaratorType.ConstVolatile;
			if (qualifier.IsConst)
				return CppDeclaratorType.Const;
			if (qualifier.IsVolatile)
				return CppDeclaratorType.Volatile;
			return CppDeclaratorType.None;
		}
		/// <summary>A pointer to a function returning the type and taking the parameters.</summary>
		protected TypeReferenceExpression ConvertToFunctionPointer(TypeReferenceExpression returnType, LanguageElementCollection parameters)
		{
			FunctionPointerTypeReference result = new FunctionPointerTypeReference();
			result.ReturnType = returnType;
			if (returnType != null)
				result.Name = returnType.Name;
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
					result.AddParameter(parameter);
			result.SetRange(GetRange(returnType, tToken));
			return result;
		}
		/// <summary>The function pointer a declarator declares (int (*f)(int)), with its pointer marks.</summary>
		protected TypeReferenceExpression ConvertToFunctionPointer(CppDeclarator declarator, TypeReferenceExpression type)
		{
			if (type is FunctionPointerTypeReference)
				return type;
			TypeReferenceExpression result = ConvertToFunctionPointer(type, declarator.ParameterCollection);
			if (declarator.FunctionPointerModifiers != null)
				foreach (PostfixDeclarator postfix in declarator.FunctionPointerModifiers)
					if (postfix.IsManaged)
						result.IsManaged = true;
			return result;
		}
		/// <summary>A type reached through a qualifier (A::B) or the global scope (::B).</summary>
		protected TypeReferenceExpression GetTypeReference(Token globalScope, Expression qualifier, Expression name)
		{
			TypeReferenceExpression type = name as TypeReferenceExpression;
			if (name != null && type == null)
			{
				type = new TypeReferenceExpression(name.Name, name.Range);
				CopyTypeArguments(name as ReferenceExpressionBase, type);
			}
			if (type == null)
				return null;
			if (qualifier != null)
			{
				TypeReferenceExpression qualified = new QualifiedNestedTypeReference(qualifier, type.Name, type.Range);
				CopyTypeArguments(type, qualified);
				qualified.IsManaged = type.IsManaged;
				qualified.GCType = type.GCType;
				type = qualified;
			}
			type.NameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
			type.SetRange(GetRange(globalScope != null ? (object)globalScope : qualifier, name));
			return type;
		}
		/// <summary>A name reached through a qualifier (A::b) or the global scope (::b).</summary>
		protected Expression GetElementReference(Token globalScope, Expression qualifier, Expression name)
		{
			if (name == null)
				return qualifier;
			Expression result = name;
			if (qualifier != null)
			{
				ReferenceExpressionBase reference = name as ReferenceExpressionBase;
				SourceRange nameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
				CppQualifiedElementReference qualified = new CppQualifiedElementReference(qualifier, name.Name, nameRange);
				qualified.NameRange = nameRange;
				if (reference != null)
				{
					CopyTypeArguments(reference, qualified);
					qualified.NameQualifier = reference.NameQualifier;
				}
				result = qualified;
			}
			result.SetRange(GetRange(globalScope != null ? (object)globalScope : qualifier, name));
			return result;
		}
		protected void SetTypeArguments(ReferenceExpressionBase reference, ArrayList arguments)
		{
			if (reference == null || arguments == null)
				return;
			foreach (Expression argument in arguments)
				reference.AddTypeArgument(AsTypeArgument(argument));
		}
		/// <summary>A template argument as a type: a value argument (5, N + 1) is kept as it was written.</summary>
		static TypeReferenceExpression AsTypeArgument(Expression argument)
		{
			TypeReferenceExpression type = argument as TypeReferenceExpression;
			if (type != null || argument == null)
				return type;
			type = new TypeReferenceExpression(argument.Name ?? argument.ToString(), argument.Range);
			type.AddDetailNode(argument);
			return type;
		}
		protected void CopyTypeArguments(ReferenceExpressionBase source, ReferenceExpressionBase target)
		{
			if (source == null || target == null || source == target)
				return;
			foreach (TypeReferenceExpression argument in source.TypeArguments)
				target.AddTypeArgument((TypeReferenceExpression)argument.Clone());
		}
		/// <summary>The "template" keyword before a dependent name (T::template f): the name keeps it in its range.</summary>
		protected Expression SetTemplateExpressionSource(TemplateExpression template, Expression source)
		{
			if (template == null || source == null)
				return source;
			template.Source = source;
			source.SetRange(GetRange(template, source));
			return source;
		}
		/// <summary>What a member reference through '.' or '-&gt;' keeps of the member's name: its template arguments.</summary>
		protected Expression GetUnderlyingExpression(Expression source, ReferenceExpressionBase member)
		{
			if (member == null || member.TypeArguments.Count == 0)
				return null;
			return member;
		}
	}
}
