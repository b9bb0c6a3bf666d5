using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's training window, opened from the start through its item of the product's Tool Windows menu.</summary>
	public partial class StartTests
	{
		[Fact]
		public void TrainingWindowItem_ShowsTheTrainingWindow()
		{
			string output = PickToolWindow("CodeRush");

			Assert.Contains("Shown tool window CodeRush.\nPicked DevExpress|Tool Windows|CodeRush.", output);
			Assert.Contains("Tool window CodeRush holds CR_TrainingWindow.TrainingWindow.", _Log);
		}
	}
}
