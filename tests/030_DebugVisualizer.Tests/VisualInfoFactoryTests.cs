using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace DebugVisualizer.Tests {
	/// <summary>The visual info factory over the values the IDE's debugger gives for an expression of the current statement.</summary>
	public class VisualInfoFactoryTests {
		static VisualInfoFactoryTests() {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DisplayTextTests).TypeHandle);
		}

		static DebuggerProperty Brush(string alpha) => new DebuggerProperty("brush", "System.Windows.Media.SolidColorBrush", "{#FF0A141E}",
			new DebuggerProperty("Color", "System.Windows.Media.Color", "{#FF0A141E}", new DebuggerProperty("A", "byte", alpha),
				new DebuggerProperty("R", "byte", "10"), new DebuggerProperty("G", "byte", "20"), new DebuggerProperty("B", "byte", "30")));

		static async Task<object> AdditionalData(DebuggerProperty value) {
			var expression = new ExpressionInfo(SyntaxFactory.ParseExpression(value.Name));
			await expression.EvaluateAsync(DisplayTextTests.StoppedFrame("Shop.Checkout.Total", value), null, null, EvaluationOptions.PopulateClrTypeName);
			return await new VisualInfoFactory().GetAdditionalData(expression.Evaluation);
		}

		[Fact]
		public async Task ABrushsValueIsPreviewedByItsColor_AChannelThatIsNoByteGivesNoPreview() {
			Assert.Equal(Color.FromArgb(255, 10, 20, 30), await AdditionalData(Brush("255")));
			Assert.Null(await AdditionalData(Brush("300")));
		}
	}
}
