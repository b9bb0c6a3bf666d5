using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Gives the full language element for an element of either model: a lite element of a source
	/// file is found again in that file's parsed tree by its kind and name range; one read from a
	/// referenced assembly is converted.
	/// </summary>
	public static partial class LanguageElementRestorer
	{
		public static LanguageElement ConvertToLanguageElement(IElement element)
		{
			if (element == null)
				return null;
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement != null)
				return languageElement;
			if (element.InReferencedAssembly)
				return LanguageElementConverter.ConvertElement(element);
			return FindElement(GetParsedFile(element.FirstFile), element.FirstNameRange, element.ElementType);
		}
		/// <summary>The element in each file it is declared in (the parts of a partial type), in file order.</summary>
		public static LanguageElementCollection ConvertToLanguageElements(IElement element)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (element == null)
				return result;
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement != null || element.InReferencedAssembly)
			{
				AddIfFound(result, ConvertToLanguageElement(element));
				return result;
			}
			ITextRangeCollection nameRanges = element.NameRanges;
			int index = 0;
			foreach (object file in element.Files)
			{
				if (nameRanges != null && index < nameRanges.Count)
					AddIfFound(result, FindElement(GetParsedFile(file), nameRanges[index], element.ElementType));
				index++;
			}
			return result;
		}
		public static LanguageElementCollection ConvertToLanguageElements(IElementCollection elements)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements == null)
				return result;
			foreach (IElement element in (IEnumerable)elements)
				AddIfFound(result, ConvertToLanguageElement(element));
			return result;
		}
		/// <summary>The element of that kind whose name stands at <paramref name="nameRange"/>, searched depth first in <paramref name="scope"/> and its nodes.</summary>
		public static LanguageElement FindElement(LanguageElement scope, TextRange nameRange, LanguageElementType elementType)
		{
			if (scope == null)
				return null;
			// A lite expression or statement (a call statement has no name range) keeps its whole range as its name range.
			if (IsKind(scope, elementType) && ((TextRange)scope.NameRange == nameRange || (scope is Expression || scope is Statement) && (TextRange)scope.Range == nameRange))
				return scope;
			foreach (object node in scope.Nodes)
			{
				LanguageElement found = FindElement(node as LanguageElement, nameRange, elementType);
				if (found != null)
					return found;
			}
			foreach (object node in scope.DetailNodes)
			{
				LanguageElement found = FindElement(node as LanguageElement, nameRange, elementType);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The deepest element of <paramref name="scope"/> whose range holds <paramref name="range"/>;
		/// with <paramref name="exactRange"/>, only one whose range is <paramref name="range"/> itself.
		/// Null when none does.
		/// </summary>
		public static LanguageElement FindElement(LanguageElement scope, SourceRange range, bool exactRange)
		{
			if (scope == null || !scope.Range.Contains(range))
				return null;
			foreach (object node in scope.Nodes)
			{
				LanguageElement found = FindElement(node as LanguageElement, range, exactRange);
				if (found != null)
					return found;
			}
			if (exactRange && scope.Range != range)
				return null;
			return scope;
		}

		/// <summary>Whether the parsed element is of that kind; the symbols name a field, a parameter, a call statement, an initialized local or a qualified reference (c.count) by other kinds than the parsed tree does.</summary>
		static bool IsKind(LanguageElement element, LanguageElementType elementType)
		{
			if (element.ElementType == elementType)
				return true;
			if (elementType == LanguageElementType.ElementReferenceExpression)
				return element is ElementReferenceExpression;
			if (elementType == LanguageElementType.Field || elementType == LanguageElementType.InitializedField || elementType == LanguageElementType.ConstField)
				return element is IFieldElement;
			if (elementType == LanguageElementType.MethodCallStatement)
				return element is IMethodCallStatement;
			if (elementType == LanguageElementType.LiteralExpression)
				return element is PrimitiveExpression;
			if (elementType == LanguageElementType.InitializedVariableStatement)
				return element is InitializedVariable;
			return elementType == LanguageElementType.Parameter && element is IParameterElement;
		}

		static void AddIfFound(LanguageElementCollection result, LanguageElement element)
		{
			if (element != null && !result.Contains(element))
				result.Add(element);
		}
	}
}
