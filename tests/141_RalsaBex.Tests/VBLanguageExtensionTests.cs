using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.CodeRush.StructuralParser.VB.Preprocessor;
using DevExpress.ZenmeRix.Parser;
using RalsaBex.VB10;
using RalsaBex.VB90;
using Xunit;
using Assert = Xunit.Assert;

namespace RalsaBex.Tests
{
	public class VBLanguageExtensionTests
	{
		[Fact]
		public void Release_GivesTheParserAndTheKeywords()
		{
			VBLanguageExtensionBase vs2008 = VBLanguageExtensionBase.FromVisualStudioVersion(ParserVersion.VisualStudio2008);
			VBLanguageExtensionBase vs2015 = VBLanguageExtensionBase.FromVisualStudioVersion(ParserVersion.Dev14);
			Assert.IsType<VB90LanguageExtension>(vs2008);
			Assert.IsType<VB10LanguageExtension>(vs2015);
			Assert.IsType<VB90Parser>(vs2008.Parser);
			Assert.IsType<VB10Parser>(vs2015.Parser);

			// Roslyn's scanner reads NameOf as a keyword; Visual Basic reserves it from release 14 on.
			Token nameOf = VBTokensHelper.GetTokens("NameOf")[0];
			Assert.Equal("Identifier", vs2008.GetTokenCategory(nameOf));
			Assert.Equal("Identifier", vs2015.GetTokenCategory(nameOf));
			Assert.Equal("Keyword", VBTokensHelper.GetTokenCategory(nameOf, ParserVersion.Dev14));
			Assert.False(vs2015.CheckKeyword("NameOf"));
			Assert.True(vs2015.CheckKeyword("AddressOf"));
			Assert.False(vs2015.CheckKeyword("From"));
		}

		[Fact]
		public void Numbers_AreWholeVisualBasicNumericLiterals()
		{
			VBLanguageExtensionBase language = VBLanguageExtensionBase.FromVisualStudioVersion(ParserVersion.Dev14);

			Assert.True(language.CheckNumber("&H1F"));
			Assert.True(language.CheckNumber("1.5D"));
			Assert.True(language.CheckNumber("10UL"));
			Assert.False(language.CheckNumber("12 + 1"));
			Assert.False(language.CheckNumber("#1/1/2000#"));
			Assert.False(language.CheckNumber("x1"));
		}

		[Fact]
		public void BinaryOperation_TakesTheNarrowestTypeBothWidenTo()
		{
			VBLanguageExtensionBase language = VBLanguageExtensionBase.FromVisualStudioVersion(ParserVersion.Dev14);

			Assert.Equal(PrimitiveType.Byte, language.GetBinaryOperatorType(PrimitiveType.Byte, PrimitiveType.Byte));
			Assert.Equal(PrimitiveType.UInt16, language.GetBinaryOperatorType(PrimitiveType.Byte, PrimitiveType.UInt16));
			Assert.Equal(PrimitiveType.Int64, language.GetBinaryOperatorType(PrimitiveType.Int32, PrimitiveType.UInt32));
			Assert.Equal(PrimitiveType.Decimal, language.GetBinaryOperatorType(PrimitiveType.Int64, PrimitiveType.UInt64));
			Assert.Equal(PrimitiveType.Single, language.GetBinaryOperatorType(PrimitiveType.Decimal, PrimitiveType.Single));
			Assert.Equal(PrimitiveType.Int32, language.GetBinaryOperatorType(PrimitiveType.Boolean, PrimitiveType.UInt16));
			Assert.Equal(PrimitiveType.String, language.GetBinaryOperatorType(PrimitiveType.Int32, PrimitiveType.String));
			Assert.Equal(PrimitiveType.Object, language.GetBinaryOperatorType(PrimitiveType.DateTime, PrimitiveType.Int32));
			Assert.Equal(PrimitiveType.Object, language.GetBinaryOperatorType(PrimitiveType.Char, PrimitiveType.Int32));
		}

		[Fact]
		public void Ancestors_GoOnTheirOwnLinesAfterTheTypesHeader()
		{
			VBLanguageExtensionBase language = VBLanguageExtensionBase.FromVisualStudioVersion(ParserVersion.Dev14);
			SourceFile file = (SourceFile)language.Parser.ParseString("Class C(Of T)\nEnd Class\nClass D\n    Implements IA\nEnd Class\n");
			TypeDeclaration generic = (TypeDeclaration)file.Nodes[0];
			SourcePoint start;
			string code;

			language.GetTypeInheritanceArgs(generic, "Base", out start, out code);
			Assert.Equal(new SourcePoint(1, 14), start);
			Assert.Equal(System.Environment.NewLine + "Inherits Base", code);

			Interface ib = new Interface("IB");
			Assert.Equal("Implements IB", language.GenerateImplementsCode(ib, null, true));
			Assert.Equal(", IB", language.GenerateImplementsCode(ib, null, false));
			Method run = new Method("Run");
			Assert.Equal(" Implements IB.Run", language.GenerateImplementsCode(ib, run, true));
		}

		[Fact]
		public void CaretLocation_FollowsStringsCommentsAndDirectives()
		{
			Assert.Equal(CaretLocation.InStringQuotes, VBCaretLocationHelper.GetCaretLocation("Dim s = \"a \"\" b", ""));
			Assert.Equal(CaretLocation.Unknown, VBCaretLocationHelper.GetCaretLocation("Dim s = \"a\" & x", ""));
			Assert.Equal(CaretLocation.InSingleLineComment, VBCaretLocationHelper.GetCaretLocation("Dim s = \"it's\" ' note", ""));
			Assert.Equal(CaretLocation.InSingleLineComment, VBCaretLocationHelper.GetCaretLocation("x = 1 REM note", ""));
			Assert.Equal(CaretLocation.Unknown, VBCaretLocationHelper.GetCaretLocation("Dim remark = 1", ""));
			Assert.Equal(CaretLocation.InDocComment, VBCaretLocationHelper.GetCaretLocation("    ''' <summary>", ""));
			Assert.Equal(CaretLocation.InRegionDeclaration, VBCaretLocationHelper.GetCaretLocation("#Region \"Fields", ""));
			Assert.Equal(CaretLocation.InDirective, VBCaretLocationHelper.GetCaretLocation("#If DEBUG", ""));
		}

		[Fact]
		public void ProjectConstants_AreEvaluatedOverTheOnesBefore()
		{
			FloatNum version = new FloatNum();
			version.Item = 9.0m;
			Dictionary<string, object> defines = new Dictionary<string, object> {
				{ "DEBUG", Evaluator.GetNumberFromCondition(true) }, { "VBC_VER", version }, { "CONFIG", "Debug" } };

			Assert.Equal(true, VBPreprocessor.GetExpressionValue("VBC_VER >= 8.0 AndAlso CONFIG = \"Debug\"", defines));
			IntNum debug = Assert.IsType<IntNum>(VBPreprocessor.GetExpressionValue("debug", defines));
			Assert.Equal(-1, debug.Item);
			FloatNum half = Assert.IsType<FloatNum>(VBPreprocessor.GetExpressionValue("VBC_VER / 2", defines));
			Assert.Equal(4.5m, half.Item);
			Assert.IsType<Nothing>(VBPreprocessor.GetExpressionValue("Nothing", defines));
			Assert.Null(VBPreprocessor.GetExpressionValue("1 +", defines));
		}

		[Fact]
		public void ChangedConstants_CompareByValue()
		{
			TestProjectLoader loader = new TestProjectLoader();
			IntNum nine = new IntNum();
			nine.Item = 9;
			FloatNum nineAndAHalf = new FloatNum();
			nineAndAHalf.Item = 9.5m;
			FloatNum alsoNine = new FloatNum();
			alsoNine.Item = 9m;

			Assert.True(loader.AreEqual(nine, alsoNine));
			Assert.False(loader.AreEqual(nine, nineAndAHalf));
			Assert.True(loader.AreEqual(new Nothing(), new Nothing()));
			Assert.False(loader.AreEqual(nine, "9"));
			Assert.False(loader.AreEqual(null, null));
		}

		class TestProjectLoader : VBProjectLoader
		{
			public bool AreEqual(object previous, object current)
			{
				return IsEqualsValues(previous, current);
			}
		}
	}
}
