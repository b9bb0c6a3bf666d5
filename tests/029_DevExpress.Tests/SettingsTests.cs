using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Settings;
using SettingsTree = DevExpress.CodeRush.Core.Settings.Settings;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class SettingsTests {
		const string CodeDifferencePage = @"Editor\Painting\Code Difference";

		[Fact]
		public void StorageWritesSettingsAndReadsThemBack() {
			Core.Start();
			Color back = Color.FromArgb(255, 10, 20, 30);
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Round Trip")) {
				storage.WriteColor("Appearance", "Back", back);
				storage.WriteInt32("Appearance", "Opacity", 42);
				storage.WriteBoolean("Behavior", "Enabled", false);
				storage.WriteStrings("Behavior", "Words", new[] { "one", "two words" }, true);
			}
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Round Trip")) {
				Assert.Equal(back.ToArgb(), storage.ReadColor("Appearance", "Back", Color.Empty).ToArgb());
				Assert.Equal(42, storage.ReadInt32("Appearance", "Opacity", 0));
				Assert.False(storage.ReadBoolean("Behavior", "Enabled", true));
				Assert.Equal(new[] { "one", "two words" }, storage.ReadStrings("Behavior", "Words", true));
				// A key never written reads as the default handed in.
				Assert.Equal(7, storage.ReadInt32("Appearance", "Missing", 7));
				Assert.Equal(Color.Red, storage.ReadColor("Appearance", "MissingColor", Color.Red));
			}
		}

		[Fact]
		public void EachLanguageKeepsItsOwnValues() {
			Core.Start();
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Languages")) {
				storage.WriteInt32("Format", "Indent", 4);
				storage.LanguageID = "Basic";
				storage.WriteInt32("Format", "Indent", 2);
			}
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Languages")) {
				Assert.Equal(4, storage.ReadInt32("Format", "Indent", 0));
				storage.LanguageID = "Basic";
				Assert.Equal(2, storage.ReadInt32("Format", "Indent", 0));
				storage.LanguageID = "CSharp";
				Assert.Equal(8, storage.ReadInt32("Format", "Indent", 8));
			}
		}

		[Fact]
		public void ALanguageWrittenUnderItsIdIsFoundAndRemovedByIt() {
			Core.Start();
			SettingsTree settings = new SettingsTree();
			settings.Write("Tests", "Page", "C/C++", "Format", "Indent", "2");
			settings.Write("Tests", "Page", "CSharp", "Format", "Indent", "4");

			Assert.True(settings.HasLanguage("C/C++"));
			Assert.True(settings.RemoveLanguage("Tests", "Page", "C/C++"));
			Assert.False(settings.HasLanguage("Tests", "Page", "C/C++"));
		}

		[Fact]
		public void SubfoldersAreListedAndDeletedByTheirOwnNames() {
			Core.Start();
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Folders")) {
				storage.FolderName = "A";
				storage.FolderName = "AB";
				storage.FolderName = "A_B_C";
				storage.FolderName = string.Empty;
				// A folder two levels down shows as the child between, under its full name.
				System.Collections.Hashtable children = storage.GetSubFolders("A");
				Assert.Equal(1, children.Count);
				Assert.True(children.ContainsKey("A_B"));
				// Deleting "A" takes its subfolders but not "AB", which only starts with the same letter.
				storage.DeleteFolder("A");
				Assert.True(storage.GetRootFolders().ContainsKey("AB"));
				Assert.False(storage.GetRootFolders().ContainsKey("A"));
			}
		}

		[Fact]
		public void PageWithoutCategoryListsErasesAndReadsBackWhatItHolds() {
			Core.Start();
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			document.LoadXml("<Recent><Item Name=\"A\" /></Recent>");
			using (DecoupledStorage storage = new DecoupledStorage("Root Page")) {
				storage.WriteInt32("First", "One", 1);
				storage.WriteInt32("Second", "Two", 2);
				storage.WriteXmlNode("Recent", document.DocumentElement);
			}
			using (DecoupledStorage storage = new DecoupledStorage("Root Page")) {
				Assert.Equal(new[] { "One" }, storage.GetKeys("First"));
				Assert.Equal("Item", storage.ReadXmlNode("Recent").FirstChild.Name);
				storage.EraseSection("First");
				Assert.Equal(5, storage.ReadInt32("First", "One", 5));
				Assert.Equal(2, storage.ReadInt32("Second", "Two", 0));
			}
		}

		[Fact]
		public void ColorSettingsKeepOpacitiesAndTakeStoredColorsAsDefaults() {
			Core.Start();
			TextViewLineMarkerAppearance appearance = new TextViewLineMarkerAppearance();
			appearance.Load();
			Assert.Equal(200, appearance.AddMarkerOpacity);
			appearance.AddMarkerOpacity = 55;
			appearance.CommitChanges();

			TextViewLineMarkerAppearance reloaded = new TextViewLineMarkerAppearance();
			reloaded.Load();
			Assert.Equal(55, reloaded.AddMarkerOpacity);

			Color stored = Color.FromArgb(255, 1, 2, 3);
			using (DecoupledStorage storage = new DecoupledStorage(CodeDifferencePage))
				storage.WriteColor("Appearance", "AddMarkerColor", stored);
			CollectDefaultColorSettingsEventArgs byDefault = new CollectDefaultColorSettingsEventArgs(reloaded, ColorSchemeNames.Default);
			reloaded.CollectDefaultSettings(byDefault);
			Color color;
			Assert.True(byDefault.TryGetDefaultColor("AddMarkerColor", out color));
			Assert.Equal(stored.ToArgb(), color.ToArgb());
			// Only the default scheme takes its defaults from the stored settings.
			CollectDefaultColorSettingsEventArgs byDark = new CollectDefaultColorSettingsEventArgs(reloaded, ColorSchemeNames.Dark);
			reloaded.CollectDefaultSettings(byDark);
			Assert.False(byDark.TryGetDefaultColor("AddMarkerColor", out color));
		}

		[Fact]
		public void StoredSchemeDefaultGivesColorOrIdeBinding() {
			Core.Start();
			ColorSettingWithXmlDefaults own = new ColorSettingWithXmlDefaults("Own colour", "Own", Color.White, "Plain Text", true);
			ColorSettingWithXmlDefaults bound = new ColorSettingWithXmlDefaults("Bound colour", "Bound", Color.White, "Plain Text", true);
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Scheme Defaults")) {
				storage.WriteBoolean("DefaultColorsDark", "Own UseVsColor", false);
				storage.WriteColor("DefaultColorsDark", "Own", Color.FromArgb(255, 40, 40, 40));
			}
			CollectDefaultColorSettingsEventArgs ea = new CollectDefaultColorSettingsEventArgs(null, ColorSchemeNames.Dark);
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Scheme Defaults")) {
				own.CollectDefaults(storage, ea);
				bound.CollectDefaults(storage, ea);
			}
			Color color;
			Assert.True(ea.TryGetDefaultColor("Own", out color));
			Assert.Equal(40, color.R);
			string group, setting;
			Assert.True(ea.TryGetDefaultBinding("Bound", out group, out setting));
			Assert.Equal("Text Editor", group);
			Assert.Equal("Plain Text", setting);
		}

		[Fact]
		public void OldIniSettingsConvertToXmlSettings() {
			string old = Path.Combine(Core.SettingsHome, "old"), converted = Path.Combine(Core.SettingsHome, "converted");
			IniFile ini = new IniFile(Path.Combine(old, "Editor", "Colors.ini"));
			ini.SetValue("Appearance", "Back", "Navy");
			ini.SetValue("Appearance", "Width", "3");
			Exception error;
			ini.WriteTo(ini.FileName, out error);
			Assert.Null(error);

			string settingsPath = SettingsManager.SettingsPath;
			try {
				SettingsManager.ConvertOldSettings(old, converted, false);
			}
			finally {
				SettingsManager.SettingsPath = settingsPath;
			}
			SettingsTree settings = SettingsManager.LoadFromFile("Editor", "Colors", Path.Combine(converted, "Editor", "Colors.xml"));
			Assert.Equal("Navy", settings.Read("Editor", "Colors", "", "Appearance", "Back", null));
			Assert.Equal(3, settings.Read<int>("Editor", "Colors", "", "Appearance", "Width", 0));
		}

		[Fact]
		public void ProviderDisabledInOneListIsNotEnabled() {
			Core.Start();
			ProvidersListOptions.SetRefactoringsList(new List<ProvidersListItem> { new ProvidersListItem("Probe Refactoring", "Probe Refactoring", false) });
			try {
				Assert.False(ProvidersListOptions.IsRefactoringEnabled("Probe Refactoring"));
				Assert.False(ProvidersListOptions.IsEnabled("Probe Refactoring"));
				Assert.True(ProvidersListOptions.IsEnabled("Other Provider"));
			}
			finally {
				ProvidersListOptions.SetRefactoringsList(null);
			}
		}

		[Fact]
		public void IniFileReadsSectionsWithoutCaseAndRejectsBrokenLines() {
			string path = Path.Combine(Core.SettingsHome, "rules.ini");
			Directory.CreateDirectory(Core.SettingsHome);
			File.WriteAllLines(path, new[] { "; comment", "[Main]", "Name = Value=with equals", "" });
			IniFile ini = new IniFile(path);
			Assert.Equal("Value=with equals", ini.GetValue("main", "NAME").Trim());
			Assert.Null(ini.GetValue("Main", "Other"));
			Assert.Throws<ArgumentException>(() => ini.SetValue("Main", "Two", "a\nb"));

			File.WriteAllLines(path, new[] { "Key=before any section" });
			Assert.Throws<FormatException>(() => new IniFile(path));
		}

		[Fact]
		public void DamagedBinarySettingsAreReadFromTheirXmlCopy() {
			Core.Start();
			string path = Path.Combine(Core.SettingsHome, "Saved", "Words.bin");
			CodeRush.Serialization.SmartSave(new System.Collections.ArrayList { "one", "two" }, path);
			File.WriteAllText(path, "damaged");
			System.Collections.ArrayList loaded = CodeRush.Serialization.SmartLoad(path) as System.Collections.ArrayList;
			Assert.NotNull(loaded);
			Assert.Equal(new object[] { "one", "two" }, loaded.ToArray());
		}
	}
}
