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
	private int _Limit;
	private int _Balance;
	private string _Owner = ""bank"";
	private string _Note = ""none"";
	public Account(int limit) { _Limit = limit; }
	public void Deposit(int amount) { _Balance += amount; }
	public void Annotate(Account other) { other._Note = ""seen""; }
	public int Limit { get { return _Limit + _Balance; } }
	public string Owner { get { return _Owner + _Note; } }
}";

		static IElement Field(ParsedProject parsed, string name) {
			return parsed.Type("Account").AllChildren.OfType<IFieldElement>().Single(f => f.Name == name);
		}

		[Fact]
		public void RefactoringsAreOfferedByHowTheFieldsAreWritten() {
			Core.Start();
			using (ParsedProject parsed = new ParsedProject(Code)) {
				// Declarations are resolved through the parser's resolver, which 133's plug-in registers.
				ParserServices.RegisterSourceTreeResolver(parsed.Resolver);
				// The designer's EndInit initializes the plug-in, which registers it as the core's content engine.
				ContentEnginePlugIn engine = new ContentEnginePlugIn();
				try {
					ContentServices content = CodeRush.Content;
					// Assigned by the constructor only: it can be read-only, not a constant (no literal).
					Assert.True(content.IsAvailable("Make Read-only", Field(parsed, "_Limit")));
					Assert.False(content.IsAvailable("Convert to Constant", Field(parsed, "_Limit")));
					// Changed by a method: neither.
					Assert.False(content.IsAvailable("Field can be read-only", Field(parsed, "_Balance")));
					// A literal never written: both.
					Assert.True(content.IsAvailable("Declaration can be a constant", Field(parsed, "_Owner")));
					Assert.True(content.IsAvailable("Make Read-only", Field(parsed, "_Owner")));
					// Written on another instance: neither.
					Assert.False(content.IsAvailable("Convert to Constant", Field(parsed, "_Note")));
					Assert.False(content.IsAvailable("Make Read-only", Field(parsed, "_Note")));
					Assert.False(content.IsAvailable("No Such Refactoring", Field(parsed, "_Owner")));
				}
				finally {
					engine.FinalizePlugIn();
					ParserServices.UnregisterSourceTreeResolver();
				}
			}
		}
	}
}
