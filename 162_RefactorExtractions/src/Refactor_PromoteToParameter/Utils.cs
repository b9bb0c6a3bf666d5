/*
 * Helpers for a CodeRush promote-to-parameter refactoring. GetActiveElement classifies the element
 * under focus as a primitive literal, a field reference, or a local variable, and reports that
 * kind through promoteType. The other public methods take that element and kind to derive the new
 * parameter's name and type, and the expression to pass at call sites, using GetDeclaration to
 * reach the underlying declaration. GetParamInsertionPoint and GetParamInsetionIndex place the new
 * parameter after the last required parameter, ahead of optional or params parameters. Whenever no
 * type can be determined, the result falls back to the object type, simplified for the active
 * file.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Extensions;

namespace Refactor_PromoteToParameter
{
	public class Utils
	{
		private const int INT_MaxNameLength = 40;

		public Utils() { }

		/// <summary>
		/// This is true only when the reference resolves to a variable declaration that is a field;
		/// a null element yields false through ?.
		/// </summary>
		private static bool IsValidFieldReference(ElementReferenceExpression element)
		{
			if (element?.GetDeclaration() is not IVariableDeclarationStatement variable)
				return false;
			return variable.IsField;
		}

		/// <summary>
		/// The result is the element itself, or its nearest parent statement or variable when that
		/// is a Variable.
		/// </summary>
		private static Variable GetActiveVariable(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is Variable variable)
				return variable;
			return element.GetParentStatementOrVariable() as Variable;
		}

		/// <summary>
		/// Infers a type for an implicitly typed variable. An object creation reuses a clone of its
		/// type; otherwise the expression's type name is used, built-in types get the language's
		/// simple name and other types lose their namespace.
		/// </summary>
		private static TypeReferenceExpression GetImplicitVariableType(ImplicitVariable variable)
		{
			if (variable == null)
				return ObjectType;

			Expression expression = variable.Expression;
			if (expression == null)
				return ObjectType;

			if (expression is ObjectCreationExpression objectCreation && objectCreation.ObjectType != null)
				return objectCreation.ObjectType.Clone() as TypeReferenceExpression;

			string typeName = CodeRush.Refactoring.GetExpressionTypeName(expression);
			if (CodeRush.Language.IsBuiltInType(typeName))
				return new TypeReferenceExpression(CodeRush.Language.GetSimpleName(typeName));
			else
				return new TypeReferenceExpression(CodeRush.Source.StripNamespace(typeName));
		}

		/// <summary>
		/// Locals and fields are formatted through the "PropertyNameFrom..." string templates,
		/// while literals are turned into an identifier.
		/// </summary>
		private static string GetActiveElementName(LanguageElement active, PromoteToParameterType promoteType)
		{
			string name = string.Empty;
			if (active == null)
				return name;

			name = active.Name;
			if (promoteType == PromoteToParameterType.LocalDeclaration)
				return CodeRush.Strings.Get("PropertyNameFromLocal", name);
			else if (promoteType == PromoteToParameterType.FieldReference)
				return CodeRush.Strings.Get("PropertyNameFromField", name);
			else if (promoteType == PromoteToParameterType.PrimitiveExpression)
			{
				name = string.Empty;
				string exprName = active.Name;
				// While name is still empty, each character is tested as a leading identifier
				// character, so rejected characters at the front are skipped; for example, if
				// digits cannot lead, "12ab" becomes "ab".
				for (int i = 0; i < exprName.Length; ++i)
				{
					char nameChar = exprName[i];
					if (name.Length == 0 ? CodeRush.Language.IsLeadingIdentifierChar(nameChar) : CodeRush.Language.IsTrailingIdentifierChar(nameChar))
						name += nameChar.ToString();
				}
				// Both an empty result and a result longer than 40 characters fall back to
				// "newParam".
				if (name.Length == 0 || name.Length > INT_MaxNameLength)
					name = "newParam";
			}

			return name;
		}

		public static LanguageElement GetActiveElementScope(LanguageElement active)
		{
			if (active == null)
				return null;
			return active.GetParentMethod();
		}

		public static string GetParamName(LanguageElement active, PromoteToParameterType promoteType)
		{
			if (active == null)
				return string.Empty;

			LanguageElement scope = Utils.GetActiveElementScope(active);
			// A local keeps its own name, with conflicts inside the method resolved; other kinds
			// get a formatted name made unique in the scope.
			if (promoteType == PromoteToParameterType.LocalDeclaration)
				return NameCollision.ResolveNameConflicts(scope, active.Name, active);

			string activeName = GetActiveElementName(active, promoteType);
			string fmtNewName = CodeRush.Strings.Get("FormatParamName", activeName);
			return NameCollision.GetUniqueNameInsideScope(scope, fmtNewName);
		}

		public static TypeReferenceExpression GetParamType(LanguageElement active, PromoteToParameterType promoteType)
		{
			if (active == null)
				return ObjectType;

			// Literals are typed by language: a char pointer for native C++, a managed String
			// pointer for managed C++, otherwise the simple name of the primitive's type.
			if (active is PrimitiveExpression)
			{
				if (CodeRush.Language.IsNativeCPlusPlus)
					return new TypeReferenceExpression(new TypeReferenceExpression("char"), TypeReferenceType.Pointer);
				else if (CodeRush.Language.IsCPlusPlus)
					return new TypeReferenceExpression(new TypeReferenceExpression("String"), TypeReferenceType.Pointer) { IsManaged = true };
				else
				{
					string primitiveTypeName = PrimitiveTypeUtils.GetFullTypeName(((PrimitiveExpression)active).PrimitiveType);
					return new TypeReferenceExpression(CodeRush.Language.GetSimpleTypeName(primitiveTypeName));
				}
			}

			LanguageElement declaration = GetDeclaration(active, promoteType);
			if (declaration is ImplicitVariable)
				return GetImplicitVariableType((ImplicitVariable)active);
			if (declaration is BaseVariable memberVariable)
			{
				TypeReferenceExpression memberType = memberVariable.MemberTypeReference;
				// ASPX tag types are resolved through the source tree and rebuilt; if they cannot
				// be resolved, memberType becomes null and the method falls back to object.
				if (memberVariable.IsAspxTag)
				{
					ITypeElement type = memberType?.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
					memberType = type != null ? SourceModelUtils.CreateTypeReferenceExpression(type, true) : null;
				}
				else
				{
					memberType = memberType.Clone() as TypeReferenceExpression;
				}

				if (memberType != null)
					return memberType;
			}
			return ObjectType;
		}

		public static ArgumentDirection GetParamDirection(LanguageElement active)
		{
			// Both direction helpers return In whatever element is passed.
			return ArgumentDirection.In;
		}

		public static ArgumentDirection GetParamDirectionForFieldReference(LanguageElement active)
		{
			return ArgumentDirection.In;
		}

		public static Expression GetActiveElementExpression(LanguageElement active, PromoteToParameterType promoteType)
		{
			if (active == null)
				return null;

			if (promoteType == PromoteToParameterType.FieldReference)
				return new ElementReferenceExpression(active.Name);

			if (promoteType == PromoteToParameterType.PrimitiveExpression)
				return active.Clone() as PrimitiveExpression;

			// A declared variable supplies a clone of its initializer or constant value; a plain
			// variable gets the default initializer for its type, and any other case gives null.
			LanguageElement declaration = GetDeclaration(active, promoteType);
			if (declaration is InitializedVariable)
				return (Expression)((InitializedVariable)declaration).Expression.Clone();
			else if (declaration is Const)
				return (Expression)((Const)declaration).Expression.Clone();
			else if (declaration is Variable)
				return DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(((Variable)active).MemberTypeReference);

			return null;
		}

		/// <summary>
		/// Example: for (int a, string b = "x"), the scan from the end marks b optional (Middle)
		/// and returns the end of a. For (int a, int b), it returns End after b. If every parameter
		/// is optional, it returns Start at the first parameter; with none, it returns Single at
		/// the end of ParamOpenRange.
		/// </summary>
		public static SourcePoint GetParamInsertionPoint(LanguageElement scope, out ParamLocation paramLocation)
		{
			paramLocation = ParamLocation.Single;

			if (scope == null)
				return SourcePoint.Empty;

			if (!(scope is Method))
				return SourcePoint.Empty;

			Method method = (Method)scope;
			if (method.ParameterCount == 0)
			{
				paramLocation = ParamLocation.Single;
				return method.ParamOpenRange.End;
			}

			LanguageElementCollection paramCollection = method.Parameters;
			for (int index = paramCollection.Count - 1; index >= 0; --index)
			{
				if (paramCollection[index] is Param param)
				{
					if (param.IsOptional || param.IsParamArray)
						paramLocation = ParamLocation.Middle;
					else
					{
						if (paramLocation != ParamLocation.Middle)
							paramLocation = ParamLocation.End;
						return param.Range.End;
					}
				}
			}

			paramLocation = ParamLocation.Start;
			return paramCollection[0].Range.Start;
		}

		/// <summary>
		/// This uses the same rule as an index: (int a, string b = "x") gives 1, and a list of only
		/// optional parameters gives 0.
		/// </summary>
		public static int GetParamInsetionIndex(Method method)
		{
			if (method == null || method.ParameterCount == 0)
				return 0;

			LanguageElementCollection paramCollection = method.Parameters;
			for (int index = paramCollection.Count - 1; index >= 0; --index)
			{
				if (paramCollection[index] is Param param)
				{
					if (!param.IsOptional && !param.IsParamArray)
						return index + 1;
				}
			}

			return 0;
		}

		/// <summary>
		/// The order matters: literals first, then references that resolve to fields, then a
		/// variable found at or above the element; anything else gives None and null.
		/// </summary>
		public static LanguageElement GetActiveElement(LanguageElement element, out PromoteToParameterType promoteType)
		{
			promoteType = PromoteToParameterType.None;
			if (element == null)
				return null;

			if (element is PrimitiveExpression primitive)
			{
				promoteType = PromoteToParameterType.PrimitiveExpression;
				return primitive;
			}

			if ((element is ElementReferenceExpression) && IsValidFieldReference(element as ElementReferenceExpression))
			{
				promoteType = PromoteToParameterType.FieldReference;
				return element as ElementReferenceExpression;
			}

			Variable variable = GetActiveVariable(element);
			if (variable != null)
			{
				promoteType = PromoteToParameterType.LocalDeclaration;
				return variable;
			}

			return null;
		}

		public static LanguageElement GetDeclaration(LanguageElement active, PromoteToParameterType promoteType)
		{
			if (active == null)
				return null;

			if (promoteType == PromoteToParameterType.LocalDeclaration)
				return active;

			// A literal has no declaration, so it falls through to null.
			if ((promoteType == PromoteToParameterType.FieldReference) && (active.GetDeclaration() is IElement element))
				return element.ToLanguageElement();

			return null;
		}

		/// <summary>
		/// A new reference is built on every read, simplified against the active source file.
		/// </summary>
		private static TypeReferenceExpression ObjectType
		{
			get
			{
				TypeReferenceExpression type = CodeRush.Language.GetObjectTypeReferenceExpression();
				return SourceModelUtils.SimplifyTypeReference(CodeRush.Source.ActiveSourceFile, type);
			}
		}
	}
}
