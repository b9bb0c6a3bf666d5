/*
 * Turns type names into CLR-style strings for the debugger, either from type text the debugger
 * evaluated or from a parsed type reference. The text path scans delimiter by delimiter, swaps
 * language keywords for full type names and recurses once per generic argument. Each recursive
 * call shares a ref flag with its caller that marks when the argument list closes. The parsed path
 * resolves declarations through the cache. Both paths use the nullable and array wrappers.
 */
using System;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
	static class TypeNameUtils
	{
		public static string TranslateToClrTypeName(string language, string evaluatedType)
		{
			if (String.IsNullOrEmpty(evaluatedType))
				return evaluatedType;

			int cursorIndex = 0;
			bool isParentGeneric = false;
			return TranslateToClrTypeName(language, evaluatedType, ref cursorIndex, ref isParentGeneric);
		}

		/// <summary>
		/// Returns null when the type is null or the cache finds no declaration for it, and
		/// nullable and array types recurse on their base type. For generics, the full name from
		/// its backtick on is replaced by the resolved arguments in square brackets: "N.Pair`2"
		/// with arguments resolving to "A" and "B" gives "N.Pair[A,B]". An argument that resolves
		/// to null leaves an empty slot between the commas.
		/// </summary>
		public static string GetClrName(ITypeReferenceExpression type, IDeclarationCache cache, string language)
		{
			if (type == null)
				return null;
			if (type.IsNullable)
			{
				string baseClrName = GetClrName(type.BaseType, cache, language);
				if (CodeRush.Language.IsBasicLanguage(language))
					return GetNullableClrTypeName(baseClrName, "(Of ", ")");
				if (CodeRush.Language.IsCSharpLanguage(language))
					return GetNullableClrTypeName(baseClrName, "<", ">");
				return GetNullableClrTypeName(baseClrName, "[", "]");
			}
			if (type.IsArrayType)
			{
				int rank = type.Rank;
				string arrayType = GetClrName(type.BaseType, cache, language);
				return GetArrayClrTypeName(arrayType, rank);
			}
			IElement reference = cache.FindDeclaration(type);
			if (reference == null)
				return null;
			string typeName = reference.FullName;
			ITypeReferenceExpression typeRef = type as ITypeReferenceExpression;
			if (typeRef == null)
				return typeName;
			int genericIndexOf = typeName.IndexOf("`");
			if (genericIndexOf == -1)
				return typeName;

			string typeTypes = "[";
			if (typeRef.TypeArguments != null && typeRef.TypeArguments.Count > 0)
			{
				for (int i = 0; i < typeRef.TypeArguments.Count; i++)
				{
					ITypeReferenceExpression subtype = typeRef.TypeArguments[i] as ITypeReferenceExpression;
					typeTypes += GetClrName(subtype, cache, language);
					if (i < typeRef.TypeArguments.Count - 1)
						typeTypes += ",";
				}
			}
			typeTypes += "]";
			return typeName.Substring(0, genericIndexOf) + typeTypes;
		}

		/// <summary>
		/// Picks the generic brackets by language: Basic uses "(Of " and ")", C# uses angle
		/// brackets, and any other language uses square brackets.
		/// </summary>
		public static string GetNullableClrTypeName(this string name, string language)
		{ 
			if (CodeRush.Language.IsBasicLanguage(language))
				return GetNullableClrTypeName(name, "(Of ", ")");
			if (CodeRush.Language.IsCSharpLanguage(language))
				return GetNullableClrTypeName(name, "<", ">");
			return GetNullableClrTypeName(name, "[", "]");
		}

		/// <summary>
		/// Braces enclosing the whole name stay outside the wrapper, so "{System.Int32}" with
		/// "&lt;" and "&gt;" becomes "{System.Nullable&lt;System.Int32&gt;}". Null or empty input
		/// is returned as is.
		/// </summary>
		public static string GetNullableClrTypeName(string name, string prefix, string suffix)
		{
			if (String.IsNullOrEmpty(name))
				return name;
			bool isClosed = name[0] == '{' && name[name.Length - 1] == '}';
			if (isClosed)
				name = name.Substring(1, name.Length - 2);
			name = "System.Nullable" + prefix + name + suffix;
			if (isClosed)
				name = "{" + name + "}";
			return name;
		}

		/// <summary>
		/// Puts rank minus one commas inside brackets and keeps enclosing braces outside: rank 1
		/// gives "T[]" and rank 2 gives "T[,]". A rank below 1 makes the string constructor throw.
		/// </summary>
		private static string GetArrayClrTypeName(string name, int rank)
		{
			if (String.IsNullOrEmpty(name))
				return name;
			bool isClosed = name[0] == '{' && name[name.Length - 1] == '}';
			if (isClosed)
				name = name.Substring(1, name.Length - 2);
			name += "[";
			name += new string(',', rank - 1);
			name += "]";
			if (isClosed)
				name = "{" + name + "}";
			return name;
		}

		/// <summary>
		/// Each pass copies the text up to the next delimiter, translating built-in keywords, then
		/// lets TranslateToClrDelimiter classify the delimiter. While the generic flag is set, each
		/// recursive call translates one argument and returns at a top-level comma or at the
		/// closing bracket, and the closing bracket clears the caller's flag through the ref. In
		/// C#, "Dictionary&lt;string,int&gt;" yields "Dictionary&lt;", then a call returning the
		/// string type name plus ",", then one returning the int type name plus "&gt;".
		/// </summary>
		private static string TranslateToClrTypeName(string language, string evaluatedType, ref int cursorIndex, ref bool isParentGeneric)
		{
			string clrType = String.Empty;
			bool isGeneric = false;
			bool isArray = false;
			while (cursorIndex < evaluatedType.Length)
			{
				int delimeterIndex = evaluatedType.IndexOfAny(new char[] { '`', ',', '[', ']', '<', '>', '(', ')', '{', '}', '?', '*' }, cursorIndex);
				int endTypeLength = 0;
				if (delimeterIndex == -1)
					delimeterIndex = evaluatedType.Length;
				else
					endTypeLength = CalculateEndTypeDelimiterLength(language, evaluatedType[delimeterIndex]);

				string endTypeDelimiter = String.Empty;
				if (delimeterIndex != cursorIndex)
				{
					string typeSegment = evaluatedType.Substring(cursorIndex, delimeterIndex - cursorIndex);
					if (CodeRush.Language.IsBuiltInType(typeSegment, language)) 
						typeSegment = CodeRush.Language.GetFullTypeName(typeSegment, language);
					clrType += typeSegment;
				}
				else
					endTypeLength = CalculateEndTypeDelimiterLength(language, evaluatedType[delimeterIndex]);
				cursorIndex = delimeterIndex + endTypeLength;
				if (endTypeLength > 0)
				{
					endTypeDelimiter = evaluatedType.Substring(delimeterIndex, endTypeLength);
					bool endsType = false;
					TranslateToClrDelimiter(language, ref endTypeDelimiter, ref clrType, ref isGeneric, ref isParentGeneric, ref isArray, ref endsType);
					if (!String.IsNullOrEmpty(endTypeDelimiter))
						clrType += endTypeDelimiter;
					while (isGeneric)
						clrType += TranslateToClrTypeName(language, evaluatedType, ref cursorIndex, ref isGeneric);
					if(endsType)
						return clrType;
				}
			}
			return clrType;
		}

		/// <summary>
		/// In Basic an opening parenthesis is consumed as the four characters of "(Of "; every
		/// other delimiter is one character.
		/// </summary>
		private static int CalculateEndTypeDelimiterLength(string language, char character)
		{
			return CodeRush.Language.IsBasicLanguage(language) && character == '(' ? "(Of ".Length : 1;
		}

		/// <summary>
		/// Brackets toggle the array flag so that commas in an array rank don't end the type, while
		/// a comma outside both generics and arrays ends the current argument. A closing generic
		/// bracket clears the local flag if this call opened the list; otherwise it ends this call
		/// and clears the parent's flag. A "?" wraps everything gathered so far in System.Nullable
		/// and is itself dropped.
		/// </summary>
		private static void TranslateToClrDelimiter(string language, ref string endTypeDelimiter, ref string clrType, 
			ref bool isGeneric, ref bool isParentGeneric, ref bool isArray, ref bool endsType)
		{
			if (endTypeDelimiter == "[")
			{
				isArray = true;
				return;
			}
			if (endTypeDelimiter == "]")
			{
				isArray = false;
				return;
			}
			if (endTypeDelimiter == "," && !isGeneric && !isArray)
				endsType = true;

			if (CodeRush.Language.IsBasicLanguage(language))
			{
				if (endTypeDelimiter == "(Of ")
				{
					isGeneric = true;
					return;
				}
				if (endTypeDelimiter == ")")
				{
					if (isGeneric)
					{
						isGeneric = false;
						return;
					}
					endsType = true;
					isParentGeneric = false;
					return;
				}
				if (endTypeDelimiter == "?")
				{
					endTypeDelimiter = String.Empty;
					clrType = GetNullableClrTypeName(clrType, "(Of ", ")");
					return;
				}
			}
			else if (CodeRush.Language.IsCSharpLanguage(language))
			{
				if (endTypeDelimiter == "<")
				{
					isGeneric = true;
					return;
				}
				if (endTypeDelimiter == ">")
				{
					if (isGeneric)
					{
						isGeneric = false;
						return;
					}
					endsType = true;
					isParentGeneric = false;
					return;
				}
				if (endTypeDelimiter == "?")
				{
					endTypeDelimiter = String.Empty;
					clrType = GetNullableClrTypeName(clrType, "<", ">");
				}
			}
		}
	}
}
