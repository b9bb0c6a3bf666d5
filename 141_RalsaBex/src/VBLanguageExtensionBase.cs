using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;
using Microsoft.CodeAnalysis.VisualBasic;
using RalsaBex.VB10;
using RalsaBex.VB90;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace RalsaBex
{
	/// <summary>
	/// The Visual Basic language as the plug-in hands it to the core: keywords and numbers (read by
	/// Roslyn's Visual Basic scanner), the built-in types' names and conversions, tokens, collapsible
	/// ranges, where Inherits and Implements go in a type, and the project loader. Its releases give
	/// the parser, code generator and token table.
	/// </summary>
	public abstract class VBLanguageExtensionBase : LanguageParserBase
	{
		const string STR_VBProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		static readonly string[] _NumericTypes = {
			"System.SByte", "System.Byte", "System.Int16", "System.UInt16", "System.Int32", "System.UInt32",
			"System.Int64", "System.UInt64", "System.Decimal", "System.Single", "System.Double" };
		/// <summary>The primitive types of _NumericTypes, in the same order.</summary>
		static readonly PrimitiveType[] _NumericPrimitiveTypes = {
			PrimitiveType.SByte, PrimitiveType.Byte, PrimitiveType.Int16, PrimitiveType.UInt16, PrimitiveType.Int32, PrimitiveType.UInt32,
			PrimitiveType.Int64, PrimitiveType.UInt64, PrimitiveType.Decimal, PrimitiveType.Single, PrimitiveType.Double };
		/// <summary>The widening conversions of Visual Basic between the numeric types and from Char to String.</summary>
		static readonly Dictionary<string, string> _WideningConversions = new Dictionary<string, string> {
			{ "System.SByte", "System.Int16, System.Int32, System.Int64, System.Decimal, System.Single, System.Double" },
			{ "System.Byte", "System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Decimal, System.Single, System.Double" },
			{ "System.Int16", "System.Int32, System.Int64, System.Decimal, System.Single, System.Double" },
			{ "System.UInt16", "System.Int32, System.UInt32, System.Int64, System.UInt64, System.Decimal, System.Single, System.Double" },
			{ "System.Int32", "System.Int64, System.Decimal, System.Single, System.Double" },
			{ "System.UInt32", "System.Int64, System.UInt64, System.Decimal, System.Single, System.Double" },
			{ "System.Int64", "System.Decimal, System.Single, System.Double" },
			{ "System.UInt64", "System.Decimal, System.Single, System.Double" },
			{ "System.Decimal", "System.Single, System.Double" },
			{ "System.Single", "System.Double" },
			{ "System.Double", "" },
			{ "System.Char", "System.String" } };

		/// <summary>
		/// The language of the given release: Visual Basic 9 for Visual Studio 2008, Visual Basic 10
		/// (its parser reading the running release's level) from Visual Studio 2010 on.
		/// </summary>
		public static VBLanguageExtensionBase FromVisualStudioVersion(ParserVersion version)
		{
			if (version < ParserVersion.VisualStudio2010)
				return new VB90LanguageExtension(version);
			return new VB10LanguageExtension();
		}

		public override string MemberAccessOperator { get { return "."; } }
		public override TokenCollection GetTokenCollection(string text)
		{
			return VBTokensHelper.GetTokens(text);
		}
		/// <summary>Whether arrays are written with their initial values ({1, 2}) rather than only their size.</summary>
		public virtual bool NeedPopulateArrayWithInitialValues()
		{
			return false;
		}

		#region Keywords, numbers and type names
		/// <summary>A reserved keyword of the release, in any case.</summary>
		public override bool CheckKeyword(string keyword)
		{
			return Tokens.IsKeyword(keyword);
		}
		/// <summary>True when the whole text is one Visual Basic numeric literal (12, &amp;H1F, 1.5D, 10UL).</summary>
		public override bool CheckNumber(string number)
		{
			if (string.IsNullOrEmpty(number))
				return false;
			Microsoft.CodeAnalysis.SyntaxToken token = SyntaxFactory.ParseToken(number);
			SyntaxKind kind = token.Kind();
			bool isNumber = kind == SyntaxKind.IntegerLiteralToken || kind == SyntaxKind.FloatingLiteralToken || kind == SyntaxKind.DecimalLiteralToken;
			return isNumber && token.FullSpan.Length == number.Length && !token.ContainsDiagnostics;
		}
		/// <summary>A built-in type, by its keyword (Integer) or its full name (System.Int32).</summary>
		public override bool IsStandardType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return false;
			return GetFullTypeName(typeName) != typeName || GetSimpleTypeName(typeName) != typeName;
		}
		/// <summary>The full name of a built-in type's keyword (Integer: System.Int32); other names as given.</summary>
		public override string GetFullTypeName(string simpleName)
		{
			return VB90Tokens.Instance.GetFullTypeName(simpleName);
		}
		/// <summary>The keyword of a built-in type's full name (System.Int32: Integer); other names as given.</summary>
		public override string GetSimpleTypeName(string fullName)
		{
			return VB90Tokens.Instance.GetSimpleTypeName(fullName);
		}
		/// <summary>Each type (and its list, itself first, System.Object last) to the types it widens to.</summary>
		public Hashtable GetBuiltInTypeWideningConversionTable()
		{
			Hashtable result = new Hashtable();
			foreach (KeyValuePair<string, string> pair in _WideningConversions)
				result.Add(pair.Key, JoinTypes(pair.Key, pair.Value));
			return result;
		}
		/// <summary>
		/// Each numeric type (and its list, itself first) to the numeric types it converts to only by
		/// a narrowing conversion (CType, or implicitly with Option Strict Off).
		/// </summary>
		public Hashtable GetBuiltInTypeNarrowingConversionTable()
		{
			Hashtable result = new Hashtable();
			foreach (string type in _NumericTypes)
			{
				List<string> targets = new List<string> { type };
				List<string> widening = new List<string>(_WideningConversions[type].Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries));
				foreach (string target in _NumericTypes)
					if (target != type && !widening.Contains(target))
						targets.Add(target);
				result.Add(type, string.Join(", ", targets.ToArray()));
			}
			return result;
		}
		/// <summary>
		/// The type of a binary operation on values of the two types, as Visual Basic types it: the
		/// narrowest numeric type both widen to (Byte and SByte give Short, Long and ULong Decimal;
		/// Boolean counts as SByte), String when either is a String, Boolean for two Booleans, else
		/// Object.
		/// </summary>
		public PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second)
		{
			if (first == PrimitiveType.String || second == PrimitiveType.String)
				return PrimitiveType.String;
			if (first == PrimitiveType.Boolean && second == PrimitiveType.Boolean)
				return PrimitiveType.Boolean;
			string firstName = GetNumericTypeName(first);
			string secondName = GetNumericTypeName(second);
			if (firstName == null || secondName == null)
				return PrimitiveType.Object;
			for (int i = 0; i < _NumericTypes.Length; i++)
				if (WidensTo(firstName, _NumericTypes[i]) && WidensTo(secondName, _NumericTypes[i]))
					return _NumericPrimitiveTypes[i];
			return PrimitiveType.Object;
		}
		static string GetNumericTypeName(PrimitiveType type)
		{
			if (type == PrimitiveType.Boolean)
				type = PrimitiveType.SByte;
			int index = Array.IndexOf(_NumericPrimitiveTypes, type);
			return index >= 0 ? _NumericTypes[index] : null;
		}
		static bool WidensTo(string type, string target)
		{
			return type == target || Array.IndexOf(_WideningConversions[type].Split(new string[] { ", " }, StringSplitOptions.None), target) >= 0;
		}
		static string JoinTypes(string type, string targets)
		{
			return targets.Length == 0 ? type + ", System.Object" : type + ", " + targets + ", System.Object";
		}
		#endregion

		#region Expressions
		public override Expression GetNullReferenceExpression()
		{
			PrimitiveExpression result = new PrimitiveExpression("Nothing");
			result.PrimitiveType = PrimitiveType.Nothing;
			return result;
		}
		public override TypeReferenceExpression GetObjectTypeReferenceExpression()
		{
			return new TypeReferenceExpression("Object");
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
		/// What collapses: a block from its opening statement to its End statement (Class C ... End
		/// Class), a region or comment whole. Empty when the element doesn't collapse.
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
		/// <summary>
		/// The text that names the interface: for a member its Implements clause (" Implements
		/// I.M", then ", I.M"), for a type its Implements statement ("Implements I", then ", I").
		/// </summary>
		public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements)
		{
			if (element == null)
				return string.Empty;
			GenericModifier modifier = element.GenericModifier;
			string typeArguments = string.Empty;
			if (modifier != null && modifier.TypeParameters != null && modifier.TypeParameters.Count > 0)
			{
				string[] names = new string[modifier.TypeParameters.Count];
				for (int i = 0; i < names.Length; i++)
					names[i] = modifier.TypeParameters[i].Name;
				typeArguments = "(Of " + string.Join(", ", names) + ")";
			}
			string name = member == null ? element.Name + typeArguments : element.Name + typeArguments + "." + member.Name;
			if (!isFirstImplements)
				return ", " + name;
			return (member == null ? "Implements " : " Implements ") + name;
		}
		/// <summary>The Inherits statement that makes the ancestor the type's base, on a line of its own after the type's header.</summary>
		public override string GenerateInheritsCode(TypeDeclaration type, TypeDeclaration ancestor)
		{
			if (ancestor == null)
				return string.Empty;
			return Environment.NewLine + "Inherits " + ancestor.Name;
		}
		/// <summary>
		/// Where a base class goes in the type's declaration, and its text: an Inherits statement on
		/// the line after the type's name and type parameters (Inherits comes before Implements).
		/// </summary>
		public void GetTypeInheritanceArgs(TypeDeclaration type, string typeName, out SourcePoint start, out string code)
		{
			start = SourcePoint.Empty;
			code = string.Empty;
			if (type == null || string.IsNullOrEmpty(typeName))
				return;
			start = EndOfHeaderName(type);
			code = Environment.NewLine + "Inherits " + typeName;
		}
		/// <summary>
		/// Adds the interface to the type in its document: after the interfaces it lists already, else
		/// as an Implements statement after the header (and after its Inherits statement).
		/// </summary>
		public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface)
		{
			if (type == null || newInterface == null)
				return;
			// Each of the type's members that the interface declares implements it through its Implements clause, the
			// last member first, so the points of those above stay where they are.
			for (int i = type.NodeCount - 1; i >= 0; i--)
			{
				Member member = type.Nodes[i] as Member;
				if (member != null && !(member is BaseVariable) && FindInterfaceMember(newInterface, member) != null)
					InsertText(type, EndOfDeclaration(member), (member.ImplementsCount > 0 ? ", " : " Implements ") + newInterface.Name + "." + member.Name);
			}
			TypeReferenceExpressionCollection others = type.SecondaryAncestorTypes;
			if (others.Count > 0)
			{
				InsertText(type, others[others.Count - 1].Range.End, GenerateImplementsCode(newInterface, null, false));
				return;
			}
			SourcePoint point = type.PrimaryAncestorType != null ? type.PrimaryAncestorType.Range.End : EndOfHeaderName(type);
			InsertText(type, point, Environment.NewLine + GenerateImplementsCode(newInterface, null, true));
		}
		/// <summary>The interface's member of the member's kind, name and parameter count.</summary>
		static Member FindInterfaceMember(Interface newInterface, Member member)
		{
			foreach (object node in newInterface.Nodes)
			{
				Member candidate = node as Member;
				if (candidate != null && candidate.ElementType == member.ElementType && candidate.Name == member.Name
					&& (!(member is MemberWithParameters) || ((MemberWithParameters)candidate).ParameterCount == ((MemberWithParameters)member).ParameterCount))
					return candidate;
			}
			return null;
		}
		/// <summary>The end of the member's declaration line: after its implements list, its type, its parameters or its name.</summary>
		static SourcePoint EndOfDeclaration(Member member)
		{
			if (member.ImplementsCount > 0)
				return member.ImplementsExpressions[member.ImplementsCount - 1].Range.End;
			SourcePoint end = member.NameRange.End;
			MemberWithParameters withParameters = member as MemberWithParameters;
			if (withParameters != null && !withParameters.ParamCloseRange.IsEmpty)
				end = withParameters.ParamCloseRange.End;
			if (member.MemberTypeReference != null && !member.MemberTypeReference.Range.IsEmpty && member.MemberTypeReference.Range.End > end)
				end = member.MemberTypeReference.Range.End;
			return end;
		}
		/// <summary>Makes the ancestor the type's base class in its document.</summary>
		public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
		{
			if (type == null || ancestor == null)
				return;
			InsertText(type, EndOfHeaderName(type), GenerateInheritsCode(type, ancestor));
		}
		/// <summary>The end of the type's name, or of its type parameters when it has them (Class C(Of T)).</summary>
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
			document.SetText(new SourceRange(point, point), code);
			// A statement on a line of its own (Inherits, Implements) is indented as the editor lays out the type.
			TextDocument textDocument = document as TextDocument;
			if (textDocument != null && code.StartsWith(Environment.NewLine))
				textDocument.Format(new SourceRange(point.Line + 1, 1, point.Line + 1, code.Length));
		}
		#endregion

		#region Projects
		/// <summary>A Visual Basic project: of the Visual Basic project kind, or a .vbproj file.</summary>
		public override bool IsProjectSupported(EnvDTE.Project project)
		{
			if (project == null)
				return false;
			if (string.Equals(project.Kind, STR_VBProjectKind, StringComparison.OrdinalIgnoreCase))
				return true;
			string fileName = project.FullName;
			return !string.IsNullOrEmpty(fileName) && fileName.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase);
		}
		public override ProjectLoaderBase CreateProjectLoader()
		{
			return new VBProjectLoader();
		}
		#endregion

		#region Link clients
		/// <summary>Linked type names take identifier characters (letters, digits, '_'), as Visual Basic names do.</summary>
		public ITypeLinkClient GetTypeLinkClient()
		{
			return new DefaultTypeLinkClient();
		}
		/// <summary>Linked identifiers take identifier characters, as Visual Basic names do.</summary>
		public ILinkClient GetLinkClient()
		{
			return new DefaultLinkClient();
		}
		#endregion
	}
}
