using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>The C# keywords that stand for the built-in types (int for System.Int32).</summary>
	public class CSharp20Tokens
	{
		static readonly CSharp20Tokens _Instance = new CSharp20Tokens();
		static readonly Dictionary<string, string> _SimpleTypeNames = new Dictionary<string, string>
		{
			{ "System.Boolean", "bool" }, { "System.Char", "char" }, { "System.String", "string" }, { "System.SByte", "sbyte" },
			{ "System.Byte", "byte" }, { "System.Int16", "short" }, { "System.UInt16", "ushort" }, { "System.Int32", "int" },
			{ "System.UInt32", "uint" }, { "System.Int64", "long" }, { "System.UInt64", "ulong" }, { "System.Single", "float" },
			{ "System.Double", "double" }, { "System.Decimal", "decimal" }, { "System.Object", "object" }, { "System.Void", "void" }
		};

		public static CSharp20Tokens Instance { get { return _Instance; } }
		/// <summary>The keyword for a built-in type's full name; other names are returned as given.</summary>
		public string GetSimpleTypeName(string fullName)
		{
			string result;
			return fullName != null && _SimpleTypeNames.TryGetValue(fullName, out result) ? result : fullName;
		}
		/// <summary>The full name of a built-in type's keyword (System.Int32 for int); other names are returned as given.</summary>
		public string GetFullTypeName(string simpleName)
		{
			foreach (KeyValuePair<string, string> pair in _SimpleTypeNames)
				if (pair.Value == simpleName)
					return pair.Key;
			return simpleName;
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser.VB
{
	using Microsoft.CodeAnalysis.VisualBasic;

	/// <summary>
	/// The tokens of a Visual Basic release, as Roslyn's Visual Basic scanner reads them (a token's
	/// type is its SyntaxKind, a comment's CommentTrivia or DocumentationCommentTrivia, a directive's
	/// its directive kind): its reserved keywords, which are case-insensitive, and the keywords that
	/// stand for the built-in types (Integer for System.Int32).
	/// </summary>
	public abstract class VBTokensBase : LanguageTokensBase
	{
		static readonly Dictionary<string, string> _SimpleTypeNames = new Dictionary<string, string>
		{
			{ "System.Boolean", "Boolean" }, { "System.Char", "Char" }, { "System.String", "String" }, { "System.SByte", "SByte" },
			{ "System.Byte", "Byte" }, { "System.Int16", "Short" }, { "System.UInt16", "UShort" }, { "System.Int32", "Integer" },
			{ "System.UInt32", "UInteger" }, { "System.Int64", "Long" }, { "System.UInt64", "ULong" }, { "System.Single", "Single" },
			{ "System.Double", "Double" }, { "System.Decimal", "Decimal" }, { "System.DateTime", "Date" }, { "System.Object", "Object" }
		};
		/// <summary>Reserved keywords newer than Visual Basic 9, with the first release that reserves them.</summary>
		static readonly Dictionary<SyntaxKind, ParserVersion> _NewerKeywords = new Dictionary<SyntaxKind, ParserVersion>
		{
			{ SyntaxKind.NameOfKeyword, ParserVersion.Dev14 }
		};

		readonly ParserVersion _Version;

		protected VBTokensBase(ParserVersion version)
		{
			_Version = version;
		}

		/// <summary>The release whose keywords these are.</summary>
		public ParserVersion Version { get { return _Version; } }

		/// <summary>The keyword for a built-in type's full name; other names are returned as given.</summary>
		public string GetSimpleTypeName(string fullName)
		{
			string result;
			return fullName != null && _SimpleTypeNames.TryGetValue(fullName, out result) ? result : fullName;
		}
		/// <summary>The full name of a built-in type's keyword, in any case (integer: System.Int32); other names as given.</summary>
		public string GetFullTypeName(string simpleName)
		{
			foreach (KeyValuePair<string, string> pair in _SimpleTypeNames)
				if (string.Equals(pair.Value, simpleName, System.StringComparison.OrdinalIgnoreCase))
					return pair.Key;
			return simpleName;
		}

		/// <summary>A reserved keyword of this release, in any case (Class, class, NameOf from VB 14).</summary>
		public override bool IsKeyword(string text)
		{
			return IsKeyword(text, _Version);
		}
		/// <summary>A reserved keyword of the given release, in any case.</summary>
		public static bool IsKeyword(string text, ParserVersion version)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			SyntaxKind kind = SyntaxFacts.GetKeywordKind(text);
			if (kind == SyntaxKind.None || !SyntaxFacts.IsReservedKeyword(kind))
				return false;
			ParserVersion since;
			return !_NewerKeywords.TryGetValue(kind, out since) || version >= since;
		}
		/// <summary>A name Visual Basic reads as an identifier: no reserved keyword unless escaped in brackets ([Class]).</summary>
		public override bool IsIdentifier(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			if (text.Length > 2 && text[0] == '[' && text[text.Length - 1] == ']')
				return SyntaxFacts.IsValidIdentifier(text.Substring(1, text.Length - 2));
			return SyntaxFacts.IsValidIdentifier(text) && !IsKeyword(text);
		}
		public override bool IsDirective(int tokenType)
		{
			return SyntaxFacts.IsPreprocessorDirective((SyntaxKind)tokenType);
		}
		/// <summary>Punctuation that operates on values: not the brackets, separators or the dot.</summary>
		public override bool IsOperator(int tokenType)
		{
			SyntaxKind kind = (SyntaxKind)tokenType;
			if (!SyntaxFacts.IsPunctuation(kind))
				return false;
			switch (kind)
			{
				case SyntaxKind.OpenParenToken:
				case SyntaxKind.CloseParenToken:
				case SyntaxKind.OpenBraceToken:
				case SyntaxKind.CloseBraceToken:
				case SyntaxKind.CommaToken:
				case SyntaxKind.DotToken:
				case SyntaxKind.ColonToken:
				case SyntaxKind.HashToken:
					return false;
			}
			return true;
		}
		public override bool IsStringLiteral(int tokenType)
		{
			SyntaxKind kind = (SyntaxKind)tokenType;
			return kind == SyntaxKind.StringLiteralToken || kind == SyntaxKind.CharacterLiteralToken || kind == SyntaxKind.InterpolatedStringTextToken;
		}
		public override bool IsNumber(int tokenType)
		{
			SyntaxKind kind = (SyntaxKind)tokenType;
			return kind == SyntaxKind.IntegerLiteralToken || kind == SyntaxKind.FloatingLiteralToken || kind == SyntaxKind.DecimalLiteralToken;
		}
		public override bool IsComment(int tokenType)
		{
			return tokenType == (int)SyntaxKind.CommentTrivia;
		}
		public override bool IsXmlDocComment(int tokenType)
		{
			return tokenType == (int)SyntaxKind.DocumentationCommentTrivia;
		}
	}

	/// <summary>The tokens of Visual Basic 9 (Visual Studio 2008).</summary>
	public class VB90Tokens : VBTokensBase
	{
		static readonly VB90Tokens _Instance = new VB90Tokens();
		public static VB90Tokens Instance { get { return _Instance; } }

		protected VB90Tokens(ParserVersion version)
			: base(version)
		{
		}
		VB90Tokens()
			: base(ParserVersion.VisualStudio2008)
		{
		}
	}

	/// <summary>The tokens of Visual Basic 10 (Visual Studio 2010).</summary>
	public class VB10Tokens : VB90Tokens
	{
		static readonly VB10Tokens _Instance = new VB10Tokens();
		public static new VB10Tokens Instance { get { return _Instance; } }

		VB10Tokens()
			: base(ParserVersion.VisualStudio2010)
		{
		}
	}
}
