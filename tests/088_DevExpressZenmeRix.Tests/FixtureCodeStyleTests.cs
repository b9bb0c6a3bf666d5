using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Testing;
using Xunit;
using Assert = Xunit.Assert;

namespace DevExpressZenmeRix.Tests {
	[Collection("StandAlone")]
	public class FixtureCodeStyleTests {
		// The fixtures' options helper as a fixture derives it.
		class Helper : TestHelper {
		}

		const string IdentifiersPath = @"Editor\Code Style\Identifiers";

		static string FieldPrefix() {
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(IdentifiersPath)) {
				storage.LanguageID = "CSharp";
				return storage.ReadString("Record0", "STR_Prefix", "none");
			}
		}

		// A fixture sets the fixed code style for its language, and puts the user's back after the test.
		[Fact]
		public void CodeStyle_SetForTheTest_IsRestoredAfterIt() {
			CoreTests.Core.Start();
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(IdentifiersPath)) {
				storage.LanguageID = "CSharp";
				storage.WriteString("Record0", "STR_Prefix", "m_");
			}
			Helper helper = new Helper();

			helper.UpdateCodeStyle(DevExpress.ZenmeRix.Testing.Language.CSharp);
			Assert.Equal("_", FieldPrefix());

			helper.RestoreOptions();
			Assert.Equal("m_", FieldPrefix());
		}
	}
}
