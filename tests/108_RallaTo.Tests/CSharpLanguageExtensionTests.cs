using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RallaTo;
using Xunit;
using Assert = Xunit.Assert;

namespace RallaTo.Tests
{
	public class CSharpLanguageExtensionTests
	{
		[Fact]
		public void Keywords_AreThoseOfTheRunningRelease()
		{
			CSharpLanguageExtensionBase vs2010 = CSharpLanguageExtensionBase.FromVisualStudioVersion(VisualStudioVersion.VS2010);
			CSharpLanguageExtensionBase vs2012 = CSharpLanguageExtensionBase.FromVisualStudioVersion(VisualStudioVersion.VS2012);

			Assert.True(vs2010.CheckKeyword("class"));
			Assert.True(vs2010.CheckKeyword("get"));
			Assert.True(vs2010.CheckKeyword("dynamic"));
			Assert.False(vs2010.CheckKeyword("await"));
			Assert.True(vs2012.CheckKeyword("await"));
			Assert.False(vs2012.CheckKeyword("Await"));
		}

		[Fact]
		public void Numbers_AreWholeCSharpNumericLiterals()
		{
			CSharpLanguageExtensionBase language = CSharpLanguageExtensionBase.FromVisualStudioVersion(VisualStudioVersion.VS2015);

			Assert.True(language.CheckNumber("0x1F"));
			Assert.True(language.CheckNumber("1.5e3f"));
			Assert.True(language.CheckNumber("10UL"));
			Assert.False(language.CheckNumber("12 + 1"));
			Assert.False(language.CheckNumber("x1"));
		}

		[Fact]
		public void BaseClass_GoesBeforeTheListedAncestors_ElseAfterTheNameAndTypeParameters()
		{
			CSharpLanguageExtensionBase language = CSharpLanguageExtensionBase.FromVisualStudioVersion(VisualStudioVersion.VS2015);
			SourceFile file = (SourceFile)language.Parser.ParseString("class C : IFoo { }\nclass D<T> { }");
			TypeDeclaration withInterface = (TypeDeclaration)file.Nodes[0];
			TypeDeclaration generic = (TypeDeclaration)file.Nodes[1];
			SourcePoint start;
			string code;

			language.GetTypeInheritanceArgs(withInterface, "Base", out start, out code);
			Assert.Equal(new SourcePoint(1, 11), start);
			Assert.Equal("Base, ", code);

			language.GetTypeInheritanceArgs(generic, "Base", out start, out code);
			Assert.Equal(new SourcePoint(2, 11), start);
			Assert.Equal(" : Base", code);
		}
	}
}
