using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.IntelliRush.Core;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;

namespace IntelliRushCore.Tests {
	/// <summary>
	/// The call hint of a method: its signature regenerated and coloured token by token, its
	/// summary and its documented exceptions.
	/// </summary>
	public class CallHintTests : System.IDisposable {
		// The parser services the builder resolves types through, as outside the IDE.
		public CallHintTests() {
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
		}
		public void Dispose() {
			ParserServicesManager.Instance.UnRegister();
		}
		const string Code = @"namespace N {
  class Calc {
    /// <summary>Adds <paramref name=""b""/> to the total.</summary>
    /// <exception cref=""T:System.OverflowException"">When it overflows.</exception>
    /// <exception cref=""T:System.ArgumentException""/>
    public int Add(int a, string b) { return a; }
  }
}";
		static Method ParseAdd() {
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(Code);
			return new ElementEnumerable(file, LanguageElementType.Method, true).OfType<Method>().Single();
		}
		static string Text(IEnumerable<DisplayPart> parts) {
			return string.Concat(parts.Select(x => x.Text));
		}

		[Fact]
		public void CallHintShowsSignatureSummaryAndExceptions() {
			IEnumerable<DisplayPart> header, signature, description, exceptionsHeader;
			IEnumerable<IEnumerable<DisplayPart>> exceptions;
			new DisplayPartsBuilder("CSharp").BuildCallHintDescriptorParts(ParseAdd(), true, false,
				out header, out signature, out description, out exceptionsHeader, out exceptions);

			Assert.Equal("N.Calc", Text(header));
			Assert.Contains("int Add(int a, string b)", Text(signature));
			Assert.Contains(signature, x => x.Text == "int" && x.PartKind == PartKind.Keyword);
			Assert.Equal("Adds b to the total.", Text(description).Trim());
			Assert.Equal("Exceptions:", Text(exceptionsHeader));
			// Shorter texts first.
			Assert.Equal(new[] { "System.ArgumentException", "System.OverflowException: When it overflows." }, exceptions.Select(Text));
		}
	}
}
