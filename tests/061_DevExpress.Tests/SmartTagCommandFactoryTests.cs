using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Forms;
using DevExpress.CodeRush.Foundation.Clipboard;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.Win32;
using Microsoft.VisualStudio;
using Xunit;

namespace DevExpress.CodeRush.VSIntelliRush.Tests {
	public class SmartTagCommandFactoryTests {
		[Fact]
		public void SmartTagCommandFactoryTurnsKeysAndEditorCommandsIntoTheMenusCommands() {
			// By type: the factory is internal to the part.
			Type factoryType = System.Reflection.Assembly.Load("DevExpress.CodeRush.VSIntelliRush").GetType("DevExpress.CodeRush.VSIntelliRush.SmartTag.VSSmartTagCommandFactory");
			Type eventsType = typeof(IVSEvents).Assembly.GetType("DevExpress.CodeRush.VisualStudio.VSEvents");
			var catalog = new TypeCatalog(factoryType, eventsType, typeof(ClipboardService));
			using (var container = new CompositionContainer(catalog)) {
				var factory = container.GetExportedValue<ISmartTagCommandFactory>();
				var listener = (IOleCommandListener)factory;
				var events = container.GetExportedValue<IVSEvents>();
				((IStartable)factory).Start();
				object varIn = null, varOut = null;
				// No menu listens: nothing is taken.
				Assert.False(listener.IsKnownCmdGroup(VSConstants.VSStd2K));
				Assert.False(listener.Execute(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.DOWN, 0, ref varIn, ref varOut));

				var commands = new List<string>();
				var redirected = new List<int>();
				factory.ExecuteKeyboardCommand += (sender, e) => {
					commands.Add(e.Command + (e.TypedString == null ? "" : " " + e.TypedString));
					e.Handled = e.Command != KeyboardCommand.ExpandSmartTag;
				};
				factory.RedirectKeyPressedHandler += (sender, e) => redirected.Add(e.KeyCode);
				KeyPressedEventArgs Press(int key, Keys modifiers = Keys.None) {
					var ea = new KeyPressedEventArgs(key, 0, modifiers, false);
					events.RaiseKeyPressed(ea);
					return ea;
				}
				Assert.True(Press(40).AlreadyHandled());
				Assert.True(Press(34).AlreadyHandled());
				Assert.True(Press(13).AlreadyHandled());
				Assert.True(Press('V', Keys.Control).AlreadyHandled());
				// Escape stays the editor's; a key the menu doesn't take goes to the redirect handler.
				Assert.False(Press(27).AlreadyHandled());
				Assert.False(Press(39).AlreadyHandled());
				Assert.Equal(new[] { 39 }, redirected);

				Assert.True(listener.IsKnownCmdGroup(VSConstants.VSStd2K));
				varIn = (ushort)'x';
				Assert.True(listener.Execute(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.TYPECHAR, 0, ref varIn, ref varOut));
				Assert.True(listener.Execute(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.TAB, 0, ref varIn, ref varOut));
				Assert.True(listener.Execute(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.EOL, 0, ref varIn, ref varOut));
				Assert.False(listener.Execute(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.BACKSPACE, 0, ref varIn, ref varOut));
				// By value: the menu's names (Down, Commit, ...) are other names of the same commands.
				Assert.Equal(new[] { $"{KeyboardCommand.SelectNextSmartTagItem}", $"{KeyboardCommand.SelectNextPageSmartTagItem}", $"{KeyboardCommand.InsertSelection}", $"{KeyboardCommand.SmartTagPaste} ",
					$"{KeyboardCommand.ExpandSmartTag}", $"{KeyboardCommand.SmartTagType} x", $"{KeyboardCommand.InsertSelection}", $"{KeyboardCommand.ScrollToLast}" }, commands);
			}
		}
	}
}
