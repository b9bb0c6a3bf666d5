using System;
using System.IO;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio.Actions;
using DevExpress.CodeRush.VisualStudio.Services.Options;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class StopBuildOnErrorTests : IDisposable {
		readonly string folder = Path.Combine(Path.GetTempPath(), "build-options-" + Guid.NewGuid().ToString("N"));

		public void Dispose() {
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		static ActionQueryStatusFlags QueryStatus(ToggleStopBuildOnErrorAction action) {
			var info = new ActionQueryStatusInfo();
			action.DoQueryStatus(info);
			return info.Flags;
		}

		[Fact]
		public void TheActionTogglesTheSavedOptionAndShowsItChecked() {
			var action = new ToggleStopBuildOnErrorAction { OptionsService = new OptionsStorageService(folder) };
			Assert.Equal(ActionQueryStatusFlags.Enabled | ActionQueryStatusFlags.Visible, QueryStatus(action));

			var info = new ActionExecuteInfo();
			action.DoExecute(info);
			Assert.True(info.Handled);

			// The next session reads the option back, with the options kept in fields at their defaults.
			BuildEngineOptions saved = new OptionsStorageService(folder).GetOptions<BuildEngineOptions>("Neutral");
			Assert.True(saved.Enabled);
			Assert.True(saved.HighlightOutput);
			Assert.True((QueryStatus(action) & ActionQueryStatusFlags.Checked) != 0);

			action.DoExecute(new ActionExecuteInfo());
			Assert.False(new OptionsStorageService(folder).GetOptions<BuildEngineOptions>("Neutral").Enabled);
			Assert.Equal(ActionQueryStatusFlags.Enabled | ActionQueryStatusFlags.Visible, QueryStatus(action));
		}
	}
}
