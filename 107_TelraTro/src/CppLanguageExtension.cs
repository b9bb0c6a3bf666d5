using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppParser;

namespace TelraTro
{
	/// <summary>
	/// The C++ language as the plug-in hands it to the core: its parser (ParserCpp), code
	/// generator (CppCodeGen), tokens (CppTokens over the C++ scanner), keywords and numbers, the
	/// C++ names of the .NET types, where a base class goes in a class's head, and the Visual C++
	/// project loader.
	/// </summary>
	public class CppLanguageExtension : LanguageParserBase
	{
		const string VisualCppProjectKind = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		static readonly CppTokens _Tokens = new CppTokens();

		/// <summary>The .NET types' C++ names in native code.</summary>
		protected static readonly Dictionary<string, string> _FullToPrimitiveTypesNative = new Dictionary<string, string> {
			{ "System.Void", "void" }, { "System.Boolean", "bool" }, { "System.Char", "wchar_t" }, { "System.SByte", "signed char" },
			{ "System.Byte", "unsigned char" }, { "System.Int16", "short" }, { "System.UInt16", "unsigned short" },
			{ "System.Int32", "int" }, { "System.UInt32", "unsigned int" }, { "System.Int64", "__int64" },
			{ "System.UInt64", "unsigned __int64" }, { "System.Single", "float" }, { "System.Double", "double" } };
		/// <summary>In managed code the reference types have their handles' names too.</summary>
		protected static readonly Dictionary<string, string> _FullToPrimitiveTypesManaged = new Dictionary<string, string>(_FullToPrimitiveTypesNative) {
			{ "System.String", "String^" }, { "System.Object", "Object^" } };
		/// <summary>The table in use (ChooseConversionTables picks it).</summary>
		protected Dictionary<string, string> _FullToPrimitiveTypes = _FullToPrimitiveTypesNative;

		/// <summary>Picks the type name table for the code being written: the native one here.</summary>
		protected virtual void ChooseConversionTables()
		{
			_FullToPrimitiveTypes = _FullToPrimitiveTypesNative;
		}

		protected override ParserBase CreateParser()
		{
			return new ParserCpp();
		}
		public override CodeGen GetCodeGenerator()
		{
			return new CppCodeGen();
		}
		public override ElementBuilder GetElementBuilder()
		{
			return new Cpp20ElementBuilder();
		}
		public override LanguageTokensBase Tokens { get { return _Tokens; } }
		/// <summary>The text's tokens and comments (the comments as tokens where they stand).</summary>
		public override TokenCollection GetTokenCollection(string text)
		{
			CommentCollection comments;
			TokenCollection result = _Tokens.GetTokenCollection(text, out comments) ?? new TokenCollection();
			AddComments(result, comments);
			return result;
		}
		public override bool CheckKeyword(string keyword)
		{
			return _Tokens.IsKeyword(keyword);
		}
		/// <summary>True when the whole text is one C++ number (12, 0x1F, 1.5f, 10ull).</summary>
		public override bool CheckNumber(string number)
		{
			TokenCollection tokens = _Tokens.GetTokenCollection(number, out _);
			return tokens != null && tokens.Count == 1 && _Tokens.IsNumber(tokens[0].Type) && tokens[0].Value == number;
		}
		public override bool IsStandardType(string typeName)
		{
			return _Tokens.IsStandardType(typeName) || _FullToPrimitiveTypesNative.ContainsKey(typeName ?? string.Empty);
		}
		/// <summary>The C++ name of a .NET type (System.Int32: int); other names as given.</summary>
		public override string GetSimpleTypeName(string fullName)
		{
			ChooseConversionTables();
			string result;
			return fullName != null && _FullToPrimitiveTypes.TryGetValue(fullName, out result) ? result : fullName;
		}
		/// <summary>The .NET name of a C++ type (int: System.Int32); other names as given.</summary>
		public override string GetFullTypeName(string simpleName)
		{
			ChooseConversionTables();
			foreach (KeyValuePair<string, string> pair in _FullToPrimitiveTypes)
				if (pair.Value == simpleName)
					return pair.Key;
			return simpleName;
		}
		public override string GetContinueStatement()
		{
			return "continue;";
		}
		public override string MemberAccessOperator { get { return "."; } }
		/// <summary>Native C++ has no null literal: null is 0.</summary>
		public override Expression GetNullReferenceExpression()
		{
			return GetZeroExpression();
		}
		protected Expression GetZeroExpression()
		{
			PrimitiveExpression zero = new PrimitiveExpression("0");
			zero.PrimitiveType = PrimitiveType.Int32;
			zero.PrimitiveValue = 0;
			return zero;
		}
		/// <summary>Any object, as native C++ points to it: void*.</summary>
		public override TypeReferenceExpression GetObjectTypeReferenceExpression()
		{
			return new TypeReferenceExpression(new TypeReferenceExpression("void"), TypeReferenceType.Pointer);
		}

		#region Ancestors
		/// <summary>The text that names the interface in a class's base list: " : public I" first, ", public I" after.</summary>
		public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements)
		{
			if (element == null)
				return string.Empty;
			return (isFirstImplements ? " : public " : ", public ") + element.Name;
		}
		/// <summary>The text that names the ancestor as a class's base: before the bases listed, or after the name.</summary>
		public override string GenerateInheritsCode(TypeDeclaration type, TypeDeclaration ancestor)
		{
			if (ancestor == null)
				return string.Empty;
			return FirstAncestor(type) != null ? "public " + ancestor.Name + ", " : " : public " + ancestor.Name;
		}
		public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface)
		{
			if (type == null || newInterface == null)
				return;
			TypeReferenceExpressionCollection others = type.SecondaryAncestorTypes;
			LanguageElement last = others.Count > 0 ? others[others.Count - 1] as LanguageElement : type.PrimaryAncestorType;
			InsertText(type, last != null ? last.Range.End : type.NameRange.End, GenerateImplementsCode(newInterface, null, last == null));
		}
		public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
		{
			if (type == null || ancestor == null)
				return;
			LanguageElement first = FirstAncestor(type);
			InsertText(type, first != null ? first.Range.Start : type.NameRange.End, GenerateInheritsCode(type, ancestor));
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
		static void InsertText(TypeDeclaration type, SourcePoint point, string code)
		{
			IDocument document = type.Document;
			if (document != null && !point.IsEmpty && !string.IsNullOrEmpty(code))
				document.SetText(new SourceRange(point, point), code);
		}
		#endregion

		/// <summary>A Visual C++ project: of its project kind, or a .vcproj or .vcxproj file.</summary>
		public override bool IsProjectSupported(EnvDTE.Project project)
		{
			if (project == null)
				return false;
			if (string.Equals(project.Kind, VisualCppProjectKind, StringComparison.OrdinalIgnoreCase))
				return true;
			string fileName = project.FullName ?? string.Empty;
			return fileName.EndsWith(".vcproj", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".vcxproj", StringComparison.OrdinalIgnoreCase);
		}
		public override ProjectLoaderBase CreateProjectLoader()
		{
			return new CppProjectLoader();
		}
	}
}
