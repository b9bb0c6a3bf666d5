using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	/// <summary>
	/// Registers C++ (C/C++: .cpp .c .cc .cxx .h .hpp .hxx .inl) with the core: the component
	/// answers the core's questions for the language through one CppCLILanguageExtension (the
	/// parser, code generator and element builder, tokens, keywords and numbers, type names, the
	/// null expression, the caret's place, and the Visual C++ project loader).
	/// </summary>
	public class CppLanguagePlugIn : StandardPlugIn
	{
		LanguageExtension leCpp;
		IContainer components;
		CppLanguageExtension _LanguageExtension;

		public CppLanguagePlugIn()
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			this.components = new Container();
			this.leCpp = new LanguageExtension(this.components);
			((ISupportInitialize)(this.leCpp)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.leCpp.BaseInstanceKeyword = "__super";
			this.leCpp.ClassInstanceKeyword = "this";
			this.leCpp.DeclaresTypeBeforeName = true;
			this.leCpp.ExtensionName = "C++ Language Extension";
			this.leCpp.IsCaseSensitive = true;
			this.leCpp.LanguageID = "C/C++";
			this.leCpp.MemberAccessOperator = ".";
			this.leCpp.PointerAccessOperator = "->";
			this.leCpp.TypeAccessOperator = "::";
			this.leCpp.RegionKeywords.Start = "#pragma region";
			this.leCpp.RegionKeywords.End = "#pragma endregion";
			this.leCpp.Register = true;
			this.leCpp.SingleLineCommentBegin = "//";
			this.leCpp.StatementTerminator = ";";
			this.leCpp.SupportedFileExtensions = ".cpp;.c;.cc;.cxx;.h;.hh;.hpp;.hxx;.inl";
			this.leCpp.SupportsCLRSettings = true;
			this.leCpp.SupportsConstantDeclarations = true;
			this.leCpp.SupportsMacroses = true;
			this.leCpp.SupportsMultiLineComments = true;
			this.leCpp.SupportsPrototypesAndImplementations = true;
			this.leCpp.SupportsRootMembers = true;
			this.leCpp.SupportsTypes = true;
			this.leCpp.XMLDocCommentBegin = "///";
			this.leCpp.GetParser += new GetParserEventHandler(this.leCpp_GetParser);
			this.leCpp.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leCpp_GetCodeGenerator);
			this.leCpp.GetElementBuilder += new GetElementBuilderEventHandler(this.leCpp_GetElementBuilder);
			this.leCpp.GetTokens += new GetTokensEventHandler(this.leCpp_GetTokens);
			this.leCpp.GetTokenCategory += new GetTokenCategoryEventHandler(this.leCpp_GetTokenCategory);
			this.leCpp.CheckKeyword += new CheckKeywordEventHandler(this.leCpp_CheckKeyword);
			this.leCpp.CheckNumber += new CheckNumberEventHandler(this.leCpp_CheckNumber);
			this.leCpp.CheckBuiltInType += new CheckBuiltInTypeEventHandler(this.leCpp_CheckBuiltInType);
			this.leCpp.GetSimpleTypeName += new GetSimpleTypeNameEventHandler(this.leCpp_GetSimpleTypeName);
			this.leCpp.GetFullTypeName += new GetFullTypeNameEventHandler(this.leCpp_GetFullTypeName);
			this.leCpp.GetContinueStatement += new GetContinueStatementEventHandler(this.leCpp_GetContinueStatement);
			this.leCpp.GetMacroExpansion += new GetMacroExpansionEventHandler(this.leCpp_GetMacroExpansion);
			this.leCpp.GetNullReferenceExpression += new GetNullReferenceExpressionEventHandler(this.leCpp_GetNullReferenceExpression);
			this.leCpp.GetCaretLocation += new GetCaretLocationEventHandler(this.leCpp_GetCaretLocation);
			this.leCpp.CheckProject += new CheckProjectEventHandler(this.leCpp_CheckProject);
			this.leCpp.GetProjectLoader += new GetProjectLoaderEventHandler(this.leCpp_GetProjectLoader);
			this.leCpp.GetCodeBlockStart += new GetCodeBlockStartEventHandler(this.leCpp_GetCodeBlockStart);
			this.leCpp.ImplementInterface += new ImplementInterfaceEventHandler(this.leCpp_ImplementInterface);
			((ISupportInitialize)(this.leCpp)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}

		/// <summary>Made on first use, so that every handler asks the same one.</summary>
		public CppLanguageExtension LanguageExtension
		{
			get
			{
				if (_LanguageExtension == null)
					_LanguageExtension = new CppCLILanguageExtension();
				return _LanguageExtension;
			}
		}

		void leCpp_GetParser(ref ParserBase parser)
		{
			parser = LanguageExtension.Parser;
		}
		void leCpp_GetCodeGenerator(ref CodeGen generator)
		{
			generator = LanguageExtension.GetCodeGenerator();
		}
		void leCpp_GetElementBuilder(ref ElementBuilder builder)
		{
			builder = LanguageExtension.GetElementBuilder();
		}
		TokenCollection leCpp_GetTokens(string text)
		{
			return LanguageExtension.GetTokenCollection(text);
		}
		string leCpp_GetTokenCategory(Token token)
		{
			return LanguageExtension.GetTokenCategory(token);
		}
		void leCpp_CheckKeyword(string keyword, ref bool result)
		{
			result = LanguageExtension.CheckKeyword(keyword);
		}
		void leCpp_CheckNumber(string number, ref bool result)
		{
			result = LanguageExtension.CheckNumber(number);
		}
		void leCpp_CheckBuiltInType(string typeName, ref bool result)
		{
			result = LanguageExtension.IsStandardType(typeName);
		}
		void leCpp_GetSimpleTypeName(string fullTypeName, ref string simpleTypeName)
		{
			simpleTypeName = LanguageExtension.GetSimpleTypeName(fullTypeName);
		}
		void leCpp_GetFullTypeName(string simpleTypeName, ref string fullTypeName)
		{
			fullTypeName = LanguageExtension.GetFullTypeName(simpleTypeName);
		}
		string leCpp_GetContinueStatement()
		{
			return LanguageExtension.GetContinueStatement();
		}
		/// <summary>The text a macro's use (its name, with its arguments) expands to where it stands in the file; null outside a C++ project.</summary>
		string leCpp_GetMacroExpansion(SourceFile file, TextDocument document, SourceRange range)
		{
			return MacroExpander.GetMacroText(new SourceStringReader(document.Text), range.Start, document.GetText(range), file, file.FilePath);
		}
		void leCpp_GetNullReferenceExpression(ref Expression expression)
		{
			expression = LanguageExtension.GetNullReferenceExpression();
		}
		CaretLocation leCpp_GetCaretLocation(string leftText, string rightText, LanguageElement activeElement)
		{
			return CaretLocationHelper.GetCaretLocation(leftText, rightText);
		}
		void leCpp_CheckProject(EnvDTE.Project project, ref bool isSupported)
		{
			isSupported = LanguageExtension.IsProjectSupported(project);
		}
		void leCpp_GetProjectLoader(ref ProjectLoaderBase loader)
		{
			loader = LanguageExtension.CreateProjectLoader();
		}
		void leCpp_ImplementInterface(TypeDeclaration type, Interface newInterface)
		{
			LanguageExtension.ImplementInterfaceForType(type, newInterface);
		}
		/// <summary>Where code put at a block's start goes: the line after its opening brace, or just after a brace with the block's end on its line; the element's start for one with no braces.</summary>
		void leCpp_GetCodeBlockStart(LanguageElement element, ref SourcePoint start)
		{
			start = element == null ? SourcePoint.Empty : element.Range.Start;
			DelimiterCapableBlock block = element as DelimiterCapableBlock;
			if (block == null)
				return;
			int line = block.BlockStart.Start.Line;
			start = line == block.BlockEnd.Start.Line ? new SourcePoint(line, block.BlockStart.Start.Offset + 1) : new SourcePoint(line + 1, 1);
		}
	}
}
