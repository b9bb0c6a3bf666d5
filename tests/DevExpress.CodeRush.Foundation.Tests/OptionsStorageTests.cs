using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Platform.Options;
using Xunit;

namespace DevExpress.CodeRush.Foundation.Tests {
	public enum Placement {
		Above,
		Below
	}

	[OptionsContainer("Editor", "Storage Test", ContainerType.Page)]
	public class StorageTestOptions : OptionsContainer {
		[Option, OptionDefaultValue(true)]
		public bool Enabled {
			get { return GetProperty(() => Enabled); }
			set { SetProperty(() => Enabled, value); }
		}
		[Option, OptionDefaultValue(3000, "Neutral"), OptionDefaultValue(500, "CSharp")]
		public int Delay { get; set; }
		[Option, OptionDefaultValue(Placement.Below)]
		public Placement Placement { get; set; }
		[Option, OptionDefaultValue(typeof(List<string>))]
		public List<string> DisabledLanguages { get; set; }
		[Option]
		public string Title { get; set; } = "untitled";
	}

	public class OptionsStorageTests : IDisposable {
		readonly string folder = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid().ToString("N"));

		public void Dispose() {
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		[Fact]
		public void OptionsReadBackAsWrittenAndDefaultsApplyWhenUnset() {
			var storage = new OptionsStorageService(Path.Combine(folder, "user"));
			StorageTestOptions options = storage.GetOptions<StorageTestOptions>();
			Assert.True(options.Enabled);
			Assert.Equal(3000, options.Delay);
			Assert.Equal(Placement.Below, options.Placement);
			Assert.Empty(options.DisabledLanguages);
			Assert.Equal("untitled", options.Title);
			Assert.Equal(500, storage.GetOptions<StorageTestOptions>("CSharp").Delay);

			var changed = new List<OptionsChangedEventArgs>();
			storage.OptionsChanged += (s, e) => changed.Add(e);
			options.Enabled = false;
			options.Placement = Placement.Above;
			options.DisabledLanguages.Add("Basic");
			options.Title = null;
			storage.SaveOptions(options, CRCOptionLanguages.Neutral);
			Assert.False(Assert.Single(changed).Get<StorageTestOptions>().Enabled);

			// Another storage over the same user folder (the next session) reads what was written.
			StorageTestOptions read = new OptionsStorageService(Path.Combine(folder, "user")).GetOptions<StorageTestOptions>();
			Assert.False(read.Enabled);
			Assert.Equal(3000, read.Delay);
			Assert.Equal(Placement.Above, read.Placement);
			Assert.Equal(new[] { "Basic" }, read.DisabledLanguages);
			Assert.Null(read.Title);
			// Another language keeps its own values.
			Assert.True(storage.GetOptions<StorageTestOptions>("CSharp").Enabled);
		}

		[Fact]
		public void ASolutionKeepsItsOwnOptionsOverTheUsers() {
			var storage = new OptionsStorageService(Path.Combine(folder, "user"));
			StorageTestOptions user = storage.GetOptions<StorageTestOptions>();
			user.Delay = 100;
			storage.SaveOptions(user);

			string solution = Path.Combine(folder, "First", "First.sln");
			storage.LoadSolution(solution);
			StorageTestOptions inSolution = storage.GetOptions<StorageTestOptions>();
			Assert.Equal(100, inSolution.Delay);
			inSolution.Delay = 7;
			storage.SaveOptions(inSolution);
			Assert.Equal(7, storage.GetOptions<StorageTestOptions>().Delay);
			storage.CloseSolution();
			Assert.Equal(100, storage.GetOptions<StorageTestOptions>().Delay);

			var changed = new List<OptionsChangedEventArgs>();
			storage.OptionsChanged += (s, e) => changed.Add(e);
			storage.LoadSolution(solution);
			Assert.Equal(7, storage.GetOptions<StorageTestOptions>().Delay);
			Assert.Equal(7, Assert.Single(changed).Get<StorageTestOptions>().Delay);
			storage.LoadSolution(Path.Combine(folder, "Second", "Second.sln"));
			Assert.Equal(100, storage.GetOptions<StorageTestOptions>().Delay);
		}
	}
}
