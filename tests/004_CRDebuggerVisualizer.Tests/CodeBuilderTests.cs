using DebugVisualizer.Tests;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using CR_DebuggerVisualizer.VSDebuggerEngines;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_DebuggerVisualizer.Tests {
	public partial class ValueDisplayTests {
		[Fact]
		public void AGeneratedTestKeepsATimeSpanWithMillisecondsButNoDays() {
			Open();
			// a TimeSpan of 1 h 2 min 3 s 4 ms, as the debugger shows it with its parts
			var span = DebugProperty.CreateFrom(new DebuggerProperty("span", "System.TimeSpan", "{01:02:03.0040000}",
				new DebuggerProperty("Days", "int", "0"), new DebuggerProperty("Hours", "int", "1"), new DebuggerProperty("Minutes", "int", "2"),
				new DebuggerProperty("Seconds", "int", "3"), new DebuggerProperty("Milliseconds", "int", "4")), new CSharpDebugger(), false).EvaluationResult;
			span.CalculateClrTypeName("CSharp");

			Expression value = new CodeBuilder(CodeBuilderOptions.HumanReadable).GenerateValueExpression(span, null, CodeRush.Language.GetLanguageExtension("CSharp"));

			// TimeSpan has no (hours, minutes, seconds, milliseconds) constructor: the day comes first
			Assert.EndsWith("TimeSpan(0, 1, 2, 3, 4)", CodeRush.Language.GenerateExpressionCode(value, "CSharp"));
		}
	}
}
