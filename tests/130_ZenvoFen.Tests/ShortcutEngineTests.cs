using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using Xunit;
using ZenvoFen;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class ShortcutEngineTests {
		const int KeyK = 75, KeyC = 67, KeyF11 = 122, KeyF12 = 123;

		static void WriteBinding(DecoupledStorage storage, int index, string command, string parameters, int keyCode, bool ctrl, int key2Code, bool enabled) {
			string section = "Command" + index;
			storage.WriteString(section, "Command", command);
			storage.WriteString(section, "Parameters", parameters);
			storage.WriteInt32(section, "Key1.KeyCode", keyCode);
			storage.WriteBoolean(section, "Key1.Ctrl", ctrl);
			storage.WriteInt32(section, "Key2.KeyCode", key2Code);
			storage.WriteBoolean(section, "Key2.Ctrl", key2Code != 0);
			storage.WriteBoolean(section, "Enabled", enabled);
		}

		/// <summary>
		/// The top folder holds a chord (Ctrl+K, Ctrl+C); "Navigation" holds JumpTo(Next) on F12 and a
		/// disabled JumpTo; the disabled folder "Old" holds JumpTo on F11.
		/// </summary>
		static void WriteShortcuts() {
			using (DecoupledStorage storage = OptShortcuts.Storage) {
				storage.WriteInt32("Header", "Count", 1);
				WriteBinding(storage, 0, "CommentBlock", "", KeyK, true, KeyC, true);
				storage.WriteStrings("Folders", "Names", new[] { "Navigation", "Old" });
			}
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("IDE", "Shortcuts_Navigation")) {
				storage.WriteInt32("Header", "Count", 2);
				WriteBinding(storage, 0, "JumpTo", "Next", KeyF12, false, 0, true);
				WriteBinding(storage, 1, "JumpTo", "", KeyF12, true, 0, false);
			}
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("IDE", "Shortcuts_Old")) {
				storage.WriteBoolean("Header", "Enabled", false);
				storage.WriteInt32("Header", "Count", 1);
				WriteBinding(storage, 0, "JumpTo", "", KeyF11, false, 0, true);
			}
		}

		[Fact]
		public void KeyBindingsOfACommand_AreTheEnabledOnesInEnabledFolders() {
			Core.Start();
			WriteShortcuts();
			ShortcutEnginePlugIn plugIn = new ShortcutEnginePlugIn();
			try {
				List<ICommandKeyBinding> bindings = CodeRush.Key.GetByCommandName("JumpTo");
				Assert.Single(bindings);
				Assert.Equal(KeyF12, bindings[0].Key1.KeyCode);
				Assert.Equal("JumpTo(Next)", bindings[0].DisplayCommand);
				Assert.True(CodeRush.Key.HasEnabledShortcut("JumpTo", "Next", false));
				Assert.False(CodeRush.Key.HasEnabledShortcut("JumpTo", "Previous", false));
				Assert.Equal(new[] { "CommentBlock", "JumpTo", "JumpTo", "JumpTo" }, CodeRush.Key.GetAllBindings().Select(b => b.Command).ToArray());
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void FirstKeyOfAChord_FindsNoBindingButCanBeChord_AndBothKeysFindIt() {
			Core.Start();
			WriteShortcuts();
			CommandKeyFolder root = new CommandKeyFolder();
			root.Load(OptShortcuts.GetCategory(), OptShortcuts.GetPageName());
			CommandKeyBindingCollection bindings = root.ToPlainCollection();
			Shortcut ctrlK = new Shortcut { KeyCode = KeyK, Ctrl = true };
			Shortcut ctrlC = new Shortcut { KeyCode = KeyC, Ctrl = true };
			bool canBeChord;

			Assert.Null(bindings.Find(ctrlK, new Shortcut(), out canBeChord));
			Assert.True(canBeChord);
			Assert.Equal("CommentBlock", bindings.Find(ctrlK, ctrlC, out canBeChord).Command);
			Assert.Empty(bindings.FindGroup(new Shortcut { KeyCode = KeyF11 }, new Shortcut(), out canBeChord));
			Assert.False(canBeChord);
			Assert.Same(root.FindFolderByPath("Shortcuts\\Navigation"), bindings.Find(new Shortcut { KeyCode = KeyF12 }, new Shortcut(), out canBeChord).ParentFolder);
		}
	}
}
