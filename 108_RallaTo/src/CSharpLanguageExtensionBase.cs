using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Microsoft.CodeAnalysis.CSharp;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace RallaTo
{
	/// <summary>
	/// The C# language as the plug-in hands it to the core: its parser (Roslyn's C# parser behind
	/// CSharp30Parser), code generator, tokens, keywords and type names, for the C# release of the
	/// running Visual Studio version (the contextual keywords a release knows).
	/// </summary>
	public class CSharpLanguageExtensionBase : LanguageParserBase
	{
		const string STR_CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		static readonly string[] _NumericTypes = {
			"System.SByte", "System.Byte", "System.Int16", "System.UInt16", "System.Int32", "System.UInt32",
			"System.Int64", "System.UInt64", "System.Char", "System.Single", "System.Double", "System.Decimal" };
		/// <summary>The implicit numeric conversions of C#: each type and the types it widens to.</summary>
		static readonly Dictionary<string, string> _ImplicitConversions = new Dictionary<string, string> {
			{ "System.SByte", "System.Int16, System.Int32, System.Int64, System.Single, System.Double, System.Decimal" },
			{ "System.Byte", "System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Single, System.Double, System.Decimal" },
			{ "System.Int16", "System.Int32, System.Int64, System.Single, System.Double, System.Decimal" },
			{ "System.UInt16", "System.Int32, System.UInt32, System.Int64, System.UInt64, System.Single, System.Double, System.Decimal" },
			{ "System.Int32", "System.Int64, System.Single, System.Double, System.Decimal" },
			{ "System.UInt32", "System.Int64, System.UInt64, System.Single, System.Double, System.Decimal" },
			{ "System.Int64", "System.Single, System.Double, System.Decimal" },
			{ "System.UInt64", "System.Single, System.Double, System.Decimal" },
			{ "System.Char", "System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Single, System.Double, System.Decimal" },
			{ "System.Single", "System.Double" },
			{ "System.Double", "" },
			{ "System.Decimal", "" } };
		/// <summary>Contextual keywords newer than C# 3, with the first release that knows them.</summary>
		static readonly Dictionary<string, ParserVersion> _NewerKeywords = new Dictionary<string, ParserVersion> {
			{ "dynamic", ParserVersion.Dev10 }, { "async", ParserVersion.Dev11 }, { "await", ParserVersion.Dev11 },
			{ "nameof", ParserVersion.Dev14 }, { "when", ParserVersion.Dev14 },
			{ "notnull", ParserVersion.Dev16 }, { "unmanaged", ParserVersion.Dev16 },
			{ "record", ParserVersion.Dev17 }, { "init", ParserVersion.Dev17 }, { "with", ParserVersion.Dev17 },
			{ "and", ParserVersion.Dev17 }, { "or", ParserVersion.Dev17 }, { "not", ParserVersion.Dev17 },
			{ "nint", ParserVersion.Dev17 }, { "nuint", ParserVersion.Dev17 }, { "managed", ParserVersion.Dev17 },
			{ "required", ParserVersion.Dev17 }, { "scoped", ParserVersion.Dev17 }, { "file", ParserVersion.Dev17 } };

		readonly ParserVersion _Version;

		public CSharpLanguageExtensionBase(ParserVersion version)
		{
			_Version = version;
		}

		/// <summary>The C# language of the given Visual Studio release.</summary>
		public static CSharpLanguageExtensionBase FromVisualStudioVersion(VisualStudioVersion version)
		{
			return new CSharpLanguageExtensionBase(ParserServices.GetParserVersion((DevExpress.ZenmeRix.Common.VisualStudioVersion)version));
		}

		public ParserVersion Version { get { return _Version; } }

		protected override ParserBase CreateParser()
		{
			return new CSharp30Parser();
		}
		public override CodeGen GetCodeGenerator()
		{
			return new CSharpCodeGen();
		}
		public override LanguageTokensBase Tokens { get { return CSharpTokens.Instance; } }
		public override TokenCollection GetTokenCollection(string text)
		{
			return CSharpTokens.Instance.GetTokens(text);
		}
		public override string MemberAccessOperator { get { return "."; } }
		public override string GetContinueStatement()
		{
			return "continue;";
		}

		#region Keywords, numbers and type names
		/// <summary>A keyword of this release: reserved ones, and contextual ones (get, set, where ...) it knows.</summary>
		public override bool CheckKeyword(string keyword)
		{
			if (string.IsNullOrEmpty(keyword))
				return false;
			if (SyntaxFacts.GetKeywordKind(keyword) != SyntaxKind.None)
				return true;
			ParserVersion since;
			if (_NewerKeywords.TryGetValue(keyword, out since))
				return _Version >= since;
			return SyntaxFacts.GetContextualKeywordKind(keyword) != SyntaxKind.None;
		}
		/// <summary>True when the whole text is one C# numeric literal (12, 0x1F, 1.5e3f, 10UL).</summary>
		public override bool CheckNumber(string number)
		{
			if (string.IsNullOrEmpty(number))
				return false;
			Microsoft.CodeAnalysis.SyntaxToken token = SyntaxFactory.ParseToken(number);
			return token.Kind() == SyntaxKind.NumericLiteralToken && token.FullSpan.Length == number.Length && !token.ContainsDiagnostics;
		}
		/// <summary>A built-in type, by its keyword (int) or its full name (System.Int32).</summary>
		public override bool IsStandardType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return false;
			return CSharp20Tokens.Instance.GetFullTypeName(typeName) != typeName || CSharp20Tokens.Instance.GetSimpleTypeName(typeName) != typeName;
		}
		/// <summary>The full name of a built-in type's keyword (int: System.Int32); other names as given.</summary>
		public override string GetFullTypeName(string simpleName)
		{
			return CSharp20Tokens.Instance.GetFullTypeName(simpleName);
		}
		/// <summary>The keyword of a built-in type's full name (System.Int32: int); other names as given.</summary>
		public override string GetSimpleTypeName(string fullName)
		{
			return CSharp20Tokens.Instance.GetSimpleTypeName(fullName);
		}
		/// <summary>Each numeric type (and its list, itself first) to the types it converts to implicitly.</summary>
		public Hashtable GetBuiltInTypeWideningConversionTable()
		{
			Hashtable result = new Hashtable();
			foreach (KeyValuePair<string, string> pair in _ImplicitConversions)
				result.Add(pair.Key, pair.Value.Length == 0 ? pair.Key : pair.Key + ", " + pair.Value);
			return result;
		}
		/// <summary>Each numeric type (and its list, itself first) to the types it converts to only by a cast.</summary>
		public Hashtable GetBuiltInTypeNarrowingConversionTable()
		{
			Hashtable result = new Hashtable();
			foreach (string type in _NumericTypes)
			{
				List<string> targets = new List<string> { type };
				string widening = _ImplicitConversions[type];
				foreach (string target in _NumericTypes)
					if (target != type && widening.IndexOf(target + ",", StringComparison.Ordinal) < 0 && !widening.EndsWith(target, StringComparison.Ordinal))
						targets.Add(target);
				result.Add(type, string.Join(", ", targets.ToArray()));
			}
			return result;
		}
		#endregion

		#region Expressions
		public override Expression GetNullReferenceExpression()
		{
			PrimitiveExpression result = new PrimitiveExpression("null");
			result.PrimitiveType = PrimitiveType.Null;
			return result;
		}
		public override TypeReferenceExpression GetObjectTypeReferenceExpression()
		{
			return new TypeReferenceExpression("object");
		}
		#endregion

		#region Collapsing
		/// <summary>
		/// Types, namespaces and members with a body, regions and comments that span more than one
		/// line collapse.
		/// </summary>
		public bool IsLanguageElementCollapsible(LanguageElement element)
		{
			return !GetCollapsibleRangeFromLanguageElement(element).IsEmpty;
		}
		/// <summary>
		/// What collapses: a block from its opening to its closing brace, a region or comment whole.
		/// Empty when the element doesn't collapse.
		/// </summary>
		public SourceRange GetCollapsibleRangeFromLanguageElement(LanguageElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			SourceRange range = SourceRange.Empty;
			DelimiterCapableBlock block = element as DelimiterCapableBlock;
			if (block != null && (element is TypeDeclaration || element is Namespace || element is Member))
			{
				if (!block.BlockStart.IsEmpty && !block.BlockEnd.IsEmpty)
					range = new SourceRange(block.BlockStart.Start, block.BlockEnd.End);
			}
			else if (element is RegionDirective || element is Comment)
				range = element.Range;
			if (range.IsEmpty || range.Start.Line == range.End.Line)
				return SourceRange.Empty;
			return range;
		}
		#endregion

		#region Ancestors
		/// <summary>The text that names the interface in a type's base list: " : I" for the first, ", I" after others.</summary>
		public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements)
		{
			if (element == null)
				return string.Empty;
			return (isFirstImplements ? " : " : ", ") + element.Name + TypeArgumentsText(element);
		}
		/// <summary>A generic interface's type arguments as written after its name (&lt;P&gt;), empty for one that has none.</summary>
		static string TypeArgumentsText(Interface element)
		{
			GenericModifier modifier = element.GenericModifier;
			if (modifier == null || modifier.TypeParameters == null || modifier.TypeParameters.Count == 0)
				return string.Empty;
			string[] names = new string[modifier.TypeParameters.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = modifier.TypeParameters[i].Name;
			return "<" + string.Join(", ", names) + ">";
		}
		/// <summary>The text that names the ancestor as a type's base class.</summary>
		public override string GenerateInheritsCode(TypeDeclaration type, TypeDeclaration ancestor)
		{
			if (ancestor == null)
				return string.Empty;
			return HasAncestors(type) ? ancestor.Name + ", " : " : " + ancestor.Name;
		}
		/// <summary>
		/// Where a base class goes in the type's declaration, and its text: before the ancestors
		/// already listed ("Base, "), else after the name and type parameters (" : Base").
		/// </summary>
		public void GetTypeInheritanceArgs(TypeDeclaration type, string typeName, out SourcePoint start, out string code)
		{
			start = SourcePoint.Empty;
			code = string.Empty;
			if (type == null || string.IsNullOrEmpty(typeName))
				return;
			LanguageElement first = FirstAncestor(type);
			if (first != null)
			{
				start = first.Range.Start;
				code = typeName + ", ";
			}
			else
			{
				start = EndOfHeaderName(type);
				code = " : " + typeName;
			}
		}
		/// <summary>Adds the interface to the end of the type's base list in its document.</summary>
		public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface)
		{
			if (type == null || newInterface == null)
				return;
			LanguageElement last = LastAncestor(type);
			SourcePoint point = last != null ? last.Range.End : EndOfHeaderName(type);
			InsertText(type, point, GenerateImplementsCode(newInterface, null, last == null));
		}
		/// <summary>Makes the ancestor the type's base class in its document.</summary>
		public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
		{
			if (type == null || ancestor == null)
				return;
			SourcePoint point;
			string code;
			GetTypeInheritanceArgs(type, ancestor.Name, out point, out code);
			InsertText(type, point, code);
		}
		static bool HasAncestors(TypeDeclaration type)
		{
			return FirstAncestor(type) != null;
		}
		static LanguageElement FirstAncestor(TypeDeclaration type)
		{
			if (type == null)
				return null;
			if (type.PrimaryAncestorType != null)
				return type.PrimaryAncestorType;
			TypeReferenceExpressionCollection others = type.SecondaryAncestorTypes;
			return others.Count > 0 ? others[0] as LanguageElement : null;
		}
		static LanguageElement LastAncestor(TypeDeclaration type)
		{
			TypeReferenceExpressionCollection others = type.SecondaryAncestorTypes;
			if (others.Count > 0)
				return others[others.Count - 1] as LanguageElement;
			return type.PrimaryAncestorType;
		}
		/// <summary>The end of the type's name, or of its type parameters when it has them (class C&lt;T&gt;).</summary>
		static SourcePoint EndOfHeaderName(TypeDeclaration type)
		{
			if (type.GenericModifier != null && !type.GenericModifier.Range.IsEmpty)
				return type.GenericModifier.Range.End;
			return type.NameRange.End;
		}
		static void InsertText(TypeDeclaration type, SourcePoint point, string code)
		{
			IDocument document = type.Document;
			if (document == null || point.IsEmpty || string.IsNullOrEmpty(code))
				return;
			// The code may hold text commands (a new ancestor's name as a link), which an expansion writes out.
			TextDocument textDocument = document as TextDocument;
			if (textDocument != null)
				CodeRush.TextExpansions.Insert(textDocument, point, code);
			else
				document.SetText(new SourceRange(point, point), code);
		}
		#endregion

		#region Projects
		/// <summary>A C# project: of the C# project kind, or a .csproj file.</summary>
		public override bool IsProjectSupported(EnvDTE.Project project)
		{
			if (project == null)
				return false;
			if (string.Equals(project.Kind, STR_CSharpProjectKind, StringComparison.OrdinalIgnoreCase))
				return true;
			string fileName = project.FullName;
			return !string.IsNullOrEmpty(fileName) && fileName.EndsWith(".csproj", StringComparison.OrdinalIgnoreCase);
		}
		public override ProjectLoaderBase CreateProjectLoader()
		{
			return new CSharpProjectLoader();
		}
		#endregion

		#region Link clients
		/// <summary>Linked type names take identifier characters (letters, digits, '_'), as C# names do.</summary>
		public ITypeLinkClient GetTypeLinkClient()
		{
			return new DefaultTypeLinkClient();
		}
		/// <summary>Linked identifiers take identifier characters, as C# names do.</summary>
		public ILinkClient GetLinkClient()
		{
			return new DefaultLinkClient();
		}
		#endregion
	}
}
