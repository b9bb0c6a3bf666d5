using System;
using System.Globalization;

namespace DevExpress.CodeRush.StructuralParser.Xml
{
	public partial class HtmlXmlCodeGen
	{
		partial class MarkupCodeGen
		{
			/// <summary>
			/// CSS, in a style sheet or a style attribute: a rule (selectors, then its properties one a
			/// line, ending with a line break), a property (name: values;) and the terms of a value.
			/// </summary>
			bool GenerateCssElement(BaseCssElement element)
			{
				if (element is CssStyleRule)
					GenerateCssStyleRule((CssStyleRule)element);
				else if (element is CssSelector)
					GenerateCssSelector((CssSelector)element);
				else if (element is CssPropertyDeclaration)
					GenerateCssPropertyDeclaration((CssPropertyDeclaration)element);
				else if (element is CssTerm)
					GenerateCssTerm((CssTerm)element);
				else
					return false;
				return true;
			}

			void GenerateCssStyleRule(CssStyleRule rule)
			{
				for (int i = 0; i < rule.Selectors.Count; i++)
				{
					if (i > 0)
						Code.Write(", ");
					CodeGen.GenerateElement(rule.Selectors[i]);
				}
				Code.Write(" {");
				Code.WriteLine();
				Code.IncreaseIndent();
				foreach (CssPropertyDeclaration property in rule.Properties)
				{
					CodeGen.GenerateElement(property);
					Code.WriteLine();
				}
				Code.DecreaseIndent();
				Code.Write("}");
				Code.WriteLine();
			}

			/// <summary>A simple selector with its prefix (.class, #id, :pseudo), then the selectors chained after it, space-separated.</summary>
			void GenerateCssSelector(CssSelector selector)
			{
				CssAttributeSelector attribute = selector as CssAttributeSelector;
				if (attribute != null)
					Code.Write("[" + attribute.Name + GetEqualityOperator(attribute.EqualityType) + (attribute.IsStringValue ? "\"" + attribute.Value + "\"" : attribute.Value) + "]");
				else if (selector is CssPseudoSelector)
				{
					CssPseudoFunctionSelector function = selector as CssPseudoFunctionSelector;
					Code.Write(":" + selector.Name + (function != null ? "(" + function.Param + ")" : string.Empty));
				}
				else
					Code.Write((selector.SelectorType == CssSelectorType.Class ? "." : selector.SelectorType == CssSelectorType.Hash ? "#" : string.Empty) + selector.Name);
				if (selector.ChildSelector == null)
					return;
				Code.Write(" ");
				CodeGen.GenerateElement(selector.ChildSelector);
			}

			static string GetEqualityOperator(AttributeSelectorEqualityType type)
			{
				switch (type)
				{
					case AttributeSelectorEqualityType.Equals: return "=";
					case AttributeSelectorEqualityType.Includes: return "~=";
					case AttributeSelectorEqualityType.DashMatch: return "|=";
					case AttributeSelectorEqualityType.PrefixMatch: return "^=";
					case AttributeSelectorEqualityType.SuffixMatch: return "$=";
					case AttributeSelectorEqualityType.SubstringMatch: return "*=";
					default: return string.Empty;
				}
			}

			void GenerateCssPropertyDeclaration(CssPropertyDeclaration property)
			{
				Code.Write(property.Name + (property.IsEqual ? "=" : ": "));
				GenerateCssTerms(property.Values);
				if (property.IsImportant)
					Code.Write(" !important");
				Code.Write(";");
			}

			/// <summary>Terms one after the other: a comma or slash delimiter where the term has one, else a space.</summary>
			void GenerateCssTerms(CssTermCollection terms)
			{
				for (int i = 0; i < terms.Count; i++)
				{
					if (i > 0)
						Code.Write(terms[i].Delimiter == ExpressionDelimiter.Comma ? ", " : terms[i].Delimiter == ExpressionDelimiter.Slash ? "/" : " ");
					CodeGen.GenerateElement(terms[i]);
				}
			}

			/// <summary>
			/// A term after its sign: a function with its parameters, a parenthesized term, and else
			/// its text (Name); a number, string or url() built without one is written from its value.
			/// </summary>
			void GenerateCssTerm(CssTerm term)
			{
				if (term.Sign != PrecedingSign.None)
					Code.Write(term.Sign == PrecedingSign.Minus ? "-" : "+");
				CssFunctionReference function = term as CssFunctionReference;
				CssExpression expression = term as CssExpression;
				if (function != null)
				{
					Code.Write(function.Name + "(");
					GenerateCssTerms(function.Parameters);
					Code.Write(")");
				}
				else if (expression != null)
				{
					Code.Write("(");
					CodeGen.GenerateElement(expression.PrimitiveValue);
					Code.Write(")");
				}
				else if (!string.IsNullOrEmpty(term.Name))
					Code.Write(term.Name);
				else if (term is CssNumberLiteral)
					Code.Write(Convert.ToString(((CssNumberLiteral)term).Value, CultureInfo.InvariantCulture) + GetUnitText(term as CssMeasuredNumber));
				else if (term is CssStringLiteral)
					Code.Write("\"" + ((CssStringLiteral)term).Value + "\"");
				else if (term is CssURIReference)
					Code.Write("url(" + ((CssURIReference)term).URI + ")");
			}

			static string GetUnitText(CssMeasuredNumber number)
			{
				if (number == null || number.Unit == CssMeasureUnit.None)
					return string.Empty;
				return number.Unit == CssMeasureUnit.Percents ? "%" : number.Unit.ToString();
			}
		}
	}
}
