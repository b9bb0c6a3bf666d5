using Xunit;
using Assert = Xunit.Assert;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>The debugger's evaluation messages, as the visualizer tells them apart.</summary>
	public class EvaluationMessageTests {
		[Fact]
		public void AVisualBasicErrorOtherThanTheSideEffectsMessageIsNoSideEffect() {
			Assert.False(VisualStudioMessagesHelper.IsVBSideEffectMessage("Index is out of range.", true, true));
		}
	}
}
