/*
 * Keeps the test buttons of the code-view menu box in a fixed order: run at cursor at index 2,
 * debug at cursor at 3, repeat last at 4 and show coverage at 5. Each button is found by its
 * action's button text and is moved only when it sits at another index.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Utils;
using OutputWindowPane = EnvDTE.OutputWindowPane;
using Microsoft.VisualStudio;
using EnvDTE;

namespace CR_UnitTestRunner
{
	partial class UnitTestService : StandardPlugIn, IUnitTestServiceEngine, IUnitTestExecuteListener
	{
		/// <summary>
		/// Synchronizes the given buttons in CodeView box with the given order. 
		/// </summary>
		private void SortCodeViewButtons(DevExpress.CodeRush.Menus.IMenuContainer container)
		{
			if (container == null)
				return;

			MoveButtonIfNeeded(container, actRunTestsAtCursor, 2);
			MoveButtonIfNeeded(container, actDebugTestsAtCursor, 3);
			MoveButtonIfNeeded(container, actRepeatLastTests, 4);
			MoveButtonIfNeeded(container, actShowCoverageAtCursor, 5);
		}

		private void MoveButtonIfNeeded(DevExpress.CodeRush.Menus.IMenuContainer container, DevExpress.CodeRush.Core.Action action, int index)
		{
			if (container == null || action == null || index < 0)
				return;

			// The lookup is by caption, so a button whose action text differs or that is not in
			// this container is skipped silently.
			DevExpress.CodeRush.Menus.IMenuButton button = container.FindByCaption(action.ButtonText) as DevExpress.CodeRush.Menus.IMenuButton;
			if (button == null)
				return;

			// A button already in place is left alone, which avoids needless moves each time
			// positioning is requested.
			if (button.Index == index)
				return;

			button.MoveTo(index);
		}
	}
}
