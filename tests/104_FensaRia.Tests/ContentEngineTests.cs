using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using FensaRia;
using UnitTestPlugIns.Tests;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class ContentEngineTests {
		const string Code = @"
class Account {
	private int _Fee;
	private int _Rate;
	public int Rate() { return _Rate; }
	public void Charge(bool vip) {
		if (vip) _Fee = 1; else _Fee = 5;
		if (vip) _Fee = 1; else _Fee += 5;
		if (vip) _Fee = 1;
		if (vip) { _Fee = 1; _Fee = 2; } else _Fee = 5;
		if (vip) { _Fee = 1; // a comment beside the one statement
		} else _Fee = 5;
	}
}";

		// The core starts once; each parsed project then joins it.
		static ContentEngineTests() {
			Core.Start();
		}

		[Fact]
		public void TernaryIsOfferedForAnIfWhoseBranchesAssignAlike() {
			using (ParsedProject parsed = new ParsedProject(Code)) {
				IIfStatement[] ifs = parsed.File.GetElementEnumerator(new ElementTypeFilter(LanguageElementType.If)).Cast<IIfStatement>().ToArray();
				// The designer's EndInit initializes the plug-in, which registers it as the core's content engine.
				ContentEnginePlugIn engine = new ContentEnginePlugIn();
				try {
					ContentServices content = CodeRush.Content;
					Assert.True(content.IsAvailable("Compress to Ternary Expression", ifs[0]));
					Assert.True(content.IsAvailable("Ternary expression can be used", ifs[0]));
					// Another assignment operator in the else branch, no else, or two statements in a branch: not offered.
					Assert.False(content.IsAvailable("Compress to Ternary Expression", ifs[1]));
					Assert.False(content.IsAvailable("Compress to Ternary Expression", ifs[2]));
					Assert.False(content.IsAvailable("Compress to Ternary Expression", ifs[3]));
					Assert.True(content.IsAvailable("Compress to Ternary Expression", ifs[4]));
					Assert.False(content.IsAvailable("No Such Refactoring", ifs[0]));
				}
				finally {
					engine.FinalizePlugIn();
				}
			}
		}

		[Fact]
		public void MakeReadOnlyIsOfferedForAFieldThatNothingWrites() {
			using (ParsedProject parsed = new ParsedProject(Code)) {
				IFieldElement[] fields = parsed.File.GetElementEnumerator(new ElementTypeFilter(LanguageElementType.Variable)).Cast<IFieldElement>().ToArray();
				ContentEnginePlugIn engine = new ContentEnginePlugIn();
				// as 133's plug-in registers the core's resolver
				ParserServices.RegisterSourceTreeResolver(parsed.Resolver);
				try {
					// _Fee is written in Charge, found by the reference search of the project's file
					Assert.False(CodeRush.Content.IsAvailable("Make Read-only", fields[0]));
					Assert.True(CodeRush.Content.IsAvailable("Make Read-only", fields[1]));
				}
				finally {
					ParserServices.UnregisterSourceTreeResolver();
					engine.FinalizePlugIn();
				}
			}
		}
	}
}
