/*
 * Resolves the font and colour setting for each syntax element a painter may draw: general code
 * tokens, XML doc, HTML, type names and CSS. Every property follows one order. When CodeRush is
 * initialised it asks TextClassification for a named category and falls back to the matching
 * VSSettings entry if that gives null. Before initialisation it returns the
 * DefaultSyntaxFontAndColorSetting entry. The alias makes CodeRush mean the Core class, and
 * nothing is cached, so each read repeats the lookup.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = global::DevExpress.CodeRush.Core.CodeRush;

	internal class SyntaxPainterFontAndColorProvider {
		/// <summary>
		/// Serves as the pattern for every property below: Initialized is tested on each read, so
		/// the same property gives the default before initialisation and the live setting after it.
		/// </summary>
		public static IFontAndColorSetting Keyword {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("keyword");
					// Whatever VSSettings returns on this path is passed to the caller as is, with
					// no second null check.
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.Keyword;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.Keyword;
			}
		}
		/// <summary>
		/// Looks up "identifier", which Test also lists twice, falling back to the Identifier
		/// entries.
		/// </summary>
		public static IFontAndColorSetting Identifier {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("identifier");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.Identifier;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.Identifier;
			}
		}
		/// <summary>
		/// The key asked for here is "text", while the Test list uses "plain text", a different
		/// string.
		/// </summary>
		public static IFontAndColorSetting PlainText {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("text");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.PlainText;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.PlainText;
			}
		}
		/// <summary>
		/// Keys are lower-case words, here "preprocessor keyword"; the fallbacks use the PascalCase
		/// member of the same name.
		/// </summary>
		public static IFontAndColorSetting PreprocessorKeyword {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("preprocessor keyword");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.PreprocessorKeyword;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.PreprocessorKeyword;
			}
		}
		/// <summary>
		/// Covers the general "operator" category; HTML operators have their own HTMLOperator
		/// property and key.
		/// </summary>
		public static IFontAndColorSetting Operator {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("operator");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.Operator;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.Operator;
			}
		}
		/// <summary>
		/// Because this property is named String, a bare String inside this class means the
		/// property rather than System.String, which is why the code uses the string keyword.
		/// </summary>
		public static IFontAndColorSetting String {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("string");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.String;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.String;
			}
		}
		/// <summary>
		/// Three outcomes are possible for "number": the classified setting, VSSettings.Number when
		/// that lookup gives null, or the default when CodeRush is not initialised.
		/// </summary>
		public static IFontAndColorSetting Number {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("number");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.Number;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.Number;
			}
		}
		/// <summary>
		/// For ordinary code comments under key "comment"; XML doc, HTML and CSS comments each have
		/// separate properties below.
		/// </summary>
		public static IFontAndColorSetting Comment {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("comment");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.Comment;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.Comment;
			}
		}
		/// <summary>
		/// Key "xml doc comment"; its companion XMLTag asks for "xml doc tag".
		/// </summary>
		public static IFontAndColorSetting XMLDocComment {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("xml doc comment");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.XMLDocComment;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.XMLDocComment;
			}
		}
		/// <summary>
		/// Here the key "xml doc tag" and the property name differ, but the fallbacks still use the
		/// XMLTag entries.
		/// </summary>
		public static IFontAndColorSetting XMLTag {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("xml doc tag");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.XMLTag;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.XMLTag;
			}
		}
		/// <summary>
		/// Starts the HTML group: every HTML property uses a key beginning with "html " and the
		/// HTML-prefixed fallback entries.
		/// </summary>
		public static IFontAndColorSetting HTMLElementName {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html element name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLElementName;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLElementName;
			}
		}
		/// <summary>
		/// Kept apart from HTMLElementName, so delimiters and element names can resolve to
		/// different settings.
		/// </summary>
		public static IFontAndColorSetting HTMLTagDelimiter {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html tag delimiter");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLTagDelimiter;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLTagDelimiter;
			}
		}
		/// <summary>
		/// Paired with HTMLAttributeValue; the two keys differ only in their last word, "name"
		/// versus "value".
		/// </summary>
		public static IFontAndColorSetting HTMLAttributeName {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html attribute name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLAttributeName;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLAttributeName;
			}
		}
		/// <summary>
		/// Distinct from HTMLString, which uses "html string", so attribute values and HTML strings
		/// resolve separately.
		/// </summary>
		public static IFontAndColorSetting HTMLAttributeValue {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html attribute value");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLAttributeValue;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLAttributeValue;
			}
		}
		/// <summary>
		/// Kept apart from the general String property, which asks for "string".
		/// </summary>
		public static IFontAndColorSetting HTMLString {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html string");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLString;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLString;
			}
		}
		/// <summary>
		/// HTML comments use "html comment", and a null result falls back to HTMLComment, not to
		/// the general Comment setting.
		/// </summary>
		public static IFontAndColorSetting HTMLComment {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html comment");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLComment;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLComment;
			}
		}
		/// <summary>
		/// The key keeps the hyphen in "server-side", matching the spelling in the Test list.
		/// </summary>
		public static IFontAndColorSetting HTMLServerSideScript {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html server-side script");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLServerSideScript;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLServerSideScript;
			}
		}
		/// <summary>
		/// Falls back to HTMLOperator rather than the general Operator entry when "html operator"
		/// gives null.
		/// </summary>
		public static IFontAndColorSetting HTMLOperator{
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html operator");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLOperator;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLOperator;
			}
		}
		/// <summary>
		/// Last of the HTML group, key "html entity".
		/// </summary>
		public static IFontAndColorSetting HTMLEntity {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("html entity");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.HTMLEntity;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.HTMLEntity;
			}
		}
		/// <summary>
		/// Starts the type-name group, whose keys name a kind of type; this one asks for "class
		/// name", so classes map to UserTypes.
		/// </summary>
		public static IFontAndColorSetting UserTypes {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("class name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.UserTypes;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.UserTypes;
			}
		}
		/// <summary>
		/// Delegates use "delegate name" and the UserTypesDelegates fallbacks, separate from
		/// classes.
		/// </summary>
		public static IFontAndColorSetting UserTypesDelegates {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("delegate name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.UserTypesDelegates;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.UserTypesDelegates;
			}
		}
		/// <summary>
		/// Interfaces resolve through "interface name", independent of the UserTypes class setting.
		/// </summary>
		public static IFontAndColorSetting UserTypesInterfaces {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("interface name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.UserTypesInterfaces;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.UserTypesInterfaces;
			}
		}
		/// <summary>
		/// Key "enum name" with the UserTypesEnums fallbacks.
		/// </summary>
		public static IFontAndColorSetting UserTypesEnums {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("enum name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.UserTypesEnums;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.UserTypesEnums;
			}
		}
		/// <summary>
		/// Value types are looked up as "struct name", so the property name and the key share no
		/// word.
		/// </summary>
		public static IFontAndColorSetting UserTypesValueTypes {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("struct name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.UserTypesValueTypes;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.UserTypesValueTypes;
			}
		}
		/// <summary>
		/// Starts the CSS group; every CSS key begins with "css " and falls back to the
		/// CSS-prefixed entries.
		/// </summary>
		public static IFontAndColorSetting CSSSelector {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("css selector");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.CSSSelector;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.CSSSelector;
			}
		}
		/// <summary>
		/// Paired with CSSPropertyValue, mirroring the HTML attribute name and value pair.
		/// </summary>
		public static IFontAndColorSetting CSSPropertyName {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("css property name");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.CSSPropertyName;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.CSSPropertyName;
			}
		}
		public static IFontAndColorSetting CSSPropertyValue {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("css property value");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.CSSPropertyValue;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.CSSPropertyValue;
			}
		}
		/// <summary>
		/// The key is "css string", shorter than the property name; the fallbacks use
		/// CSSStringValue.
		/// </summary>
		public static IFontAndColorSetting CSSStringValue {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("css string");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.CSSStringValue;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.CSSStringValue;
			}
		}
		/// <summary>
		/// CSS comments fall back to CSSComment, not to the general Comment setting.
		/// </summary>
		public static IFontAndColorSetting CSSComment {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("css comment");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.CSSComment;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.CSSComment;
			}
		}
		/// <summary>
		/// Last property; "css keyword" is kept apart from the general "keyword" category.
		/// </summary>
		public static IFontAndColorSetting CSSKeyword {
			get {
				if (CodeRush.Initialized) {
					IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties("css keyword");
					if (textSetting == null)
						textSetting = CodeRush.VSSettings.CSSKeyword;

					return textSetting;
				} else
					return DefaultSyntaxFontAndColorSetting.CSSKeyword;
			}
		}

		/// <summary>
		/// Calls GetTextProperties for each listed name and discards every result, without the
		/// Initialized check the properties make; "identifier" appears twice and so is looked up
		/// twice.
		/// </summary>
		static void Test() {
			string[] categoryNames  = new string[] { 
				"keyword", 
				"identifier", 
				"identifier", 
				"plain text", 
				"preprocessor keyword", 
				"operator", 
				"string", 
				"number", 
				"comment", 
				"xml doc comment", 
				"xml doc tag", 
				"html element name", 
				"html tag delimiter", 
				"html attribute name", 
				"html attribute value", 
				"html string", 
				"html comment", 
				"html server-side script", 
				"html operator", 
				"html entity",
				"class name",
				"delegate name",
				"interface name",
				"enum name",
				"struct name",

				"css selector",
				"css property name",
				"css property value",
				"css string",
				"css comment",
				"css keyword",
			};


			foreach (string categoryName in categoryNames) {
				IFontAndColorSetting textSetting = CodeRush.TextClassification.GetTextProperties(categoryName);
			}
		}

	}
}
