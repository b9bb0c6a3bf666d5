using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Foundation.Strings;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.SystemPlugins.UserInfo;
using DevExpress.CodeRush.SystemPlugins.UserInfo.Strings;
using Xunit;

namespace DevExpress.CodeRush.SystemPlugins.Tests {
	public class UserInfoStringTests : IDisposable {
		readonly string folder = Path.Combine(Path.GetTempPath(), "userinfo-" + Guid.NewGuid().ToString("N"));

		public void Dispose() {
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		// The template strings as the engine's composition joins them to the user-info service over the saved options.
		static string GetString(CompositionContainer container, string name, string parameters = "") {
			IStringProvider provider = container.GetExportedValues<IStringProvider>().Single(p => p.Name == name);
			ParameterCollection collection = provider.GetParameters();
			if (parameters.Length > 0)
				collection.AssignValues(parameters, null);
			return provider.GetString(null, collection);
		}

		[Fact]
		public void TemplateStringsReadTheUsersSavedEntries() {
			var storage = new OptionsStorageService(folder);
			UserInfoOptions options = storage.GetOptions<UserInfoOptions>(OptionFlags.Neutral);
			options.SetEntryValue("First Name", "John");
			options.SetEntryValue("Last Name", "Smith");
			options.SetEntryValue("Team", "Core");
			storage.SaveOptions(options, OptionFlags.Neutral);

			var container = new CompositionContainer(new TypeCatalog(typeof(UserInfoService), typeof(GetUserInitialsStringProvider),
				typeof(GetUserLastNameStringProvider), typeof(GetUserInfoStringProvider)));
			container.ComposeExportedValue<IOptionsStorageService>(new OptionsStorageService(folder));

			Assert.Equal("Smith", GetString(container, "GetUserLastName"));
			Assert.Equal("Core", GetString(container, "GetUserInfo", "Team"));
			Assert.Equal("", GetString(container, "GetUserInfo", "team"));
			// Initials of the first and middle names: none is saved for the middle name yet.
			Assert.Equal("J.", GetString(container, "GetUserInitials"));
			options = storage.GetOptions<UserInfoOptions>(OptionFlags.Neutral);
			options.SetEntryValue("Middle Name", "Paul");
			storage.SaveOptions(options, OptionFlags.Neutral);
			container = new CompositionContainer(new TypeCatalog(typeof(UserInfoService), typeof(GetUserInitialsStringProvider)));
			container.ComposeExportedValue<IOptionsStorageService>(new OptionsStorageService(folder));
			Assert.Equal("J.P.", GetString(container, "GetUserInitials"));
		}
	}
}
