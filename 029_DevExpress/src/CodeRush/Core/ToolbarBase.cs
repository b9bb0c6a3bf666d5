/*
 * Manages an IDE toolbar whose buttons run CodeRush actions. The constructor finds the MenuBar
 * named by the subclass's Name and subscribes to IDE events. When ZenmeRixLoaded fires, the
 * actions whose ToolbarItem points at this bar are collected, ordered and turned into buttons, and
 * the _Actions caption map is filled. Clicks, enabling and face updates all find their action
 * through that map by the button caption. WindowActivated enables or disables buttons depending on
 * whether a text document has focus, and ZenmeRixUnloading saves VS2010 visibility and strips the
 * bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using EnvDTE;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Menus;

using DXVS = DevExpress.CodeRush.VSCore;
using CoreLog = DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Subclasses supply only the bar Name and optionally ResetToolbarIfNeeded; all button mapping
	/// and event handling lives here.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ToolbarBase
	{
		public const string STR_EnableCodeRushText = "Enable CodeRush for Active Solution";
		public const string STR_DisableCodeRushText = "Disable CodeRush for Active Solution";

		/// <summary>
		/// Read from the base constructor, so an override must not depend on state set in the
		/// subclass constructor.
		/// </summary>
		protected abstract string Name { get; }

		const string STR_VS2010ToolBars = @"\VS2010ToolBars";
		const string STR_RegistryRoot = @"Software\Developer Express\CodeRush for VS";

		/// <summary>
		/// Stays null when the bar lookup fails; every public and event path checks it before
		/// touching the bar.
		/// </summary>
		MenuBar _Bar = null;
		/// <summary>
		/// Keyed by button caption, so a button is linked to its action only while its caption
		/// matches the ToolbarItem caption (or its Enable/Disable twin).
		/// </summary>
		Dictionary<string, Action> _Actions = new Dictionary<string, Action>();
		Guid _CmdGuid = new Guid("5DD0BB59-7076-4C59-88D3-DE36931F63F0");
		
		public ToolbarBase()
		{
			// Subscribed before the bar lookup, so activation events can arrive even when _Bar is
			// null; the handlers rely on the null guards in EnableButtons and DisableButtons.
			EventNexus.WindowActivated += new WindowActivatedHandler(EventNexus_WindowActivated);

			try
			{
				// Lookup failures are swallowed here and reported through the null check below.
				_Bar = CodeRush.Menus.GetMenuBar(Name);
			}
			catch
			{
			}

			if (_Bar == null)
			{
				CoreLog.SendErrorWithStackTrace("Couldn't found the toolbar for " + GetType().FullName);
			}
			else
			{
				// Only VS2010 restores visibility from the registry, matching the write done on
				// ZenmeRixUnloading.
				if (CodeRush.VSSettings.VersionIs(VisualStudioVersion.VS2010) && Bar.Enabled)
					Bar.Visible = ReadToolBarVisibilityFromRegistry(Name);

				// Virtual call from the base constructor; the override runs before any subclass
				// constructor body.
				ResetToolbarIfNeeded();
			}

			// Buttons are filled in on ZenmeRixLoaded rather than here, since actions are not yet
			// enumerable while the toolbar is constructed.
			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
			EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(EventNexus_ZenmeRixUnloading);
		}

		/// <summary>
		/// Runs once per load, because the ZenmeRixLoaded handler unsubscribes itself before
		/// calling it.
		/// </summary>
		private List<ToolbarAction> GetToolbarActions()
		{
			List<ToolbarAction> Result = new List<ToolbarAction>();
			List<ToolbarAction> AfterActions = new List<ToolbarAction>();

			foreach (Action Action in CodeRush.Actions)
			{
				if (Action == null)
					continue;

				ToolbarAction Item = Action.ToolbarItem;

				if (Item == null || !Item.PlaceIntoToolbar || Item.ToolbarName != Name)
					continue;

				// Items with a negative Index have no fixed slot and go after the sorted ones; for
				// example Index values 2, -1, 0 end up as 0, 2, then -1.
				if(Item.Index < 0)
				{
					AfterActions.Add(Item);
				}
				else
				{
					Result.Add(Item);	
				}

				// Dictionary.Add throws on a duplicate key, so captions must be unique among
				// actions placed on the same toolbar.
				_Actions.Add(Item.Caption, Action);
			}

			Result.Sort(new ToolbarActionComparer());

			if (AfterActions != null && AfterActions.Count > 0)
			{
				// Starts a separator group so the unindexed items sit visually apart from the
				// ordered ones.
				AfterActions[0].BeginGroup = true;
				Result.AddRange(AfterActions);
			}

			return Result;
		}

		/// <summary>
		/// Does nothing unless a text document is active, so it is safe to call on every window
		/// activation.
		/// </summary>
		protected void EnableButtons()
		{
			if (Bar == null || !IsTextDocumentActive)
				return;

			foreach (IMenuControl Button in Bar)
			{
				Action Action = GetAction(Button);

				// Covers buttons that were disabled but whose action targets all windows and is
				// enabled on both the action and its toolbar item; the Enable/Disable CodeRush
				// button additionally requires an open solution.
				if (Action != null && Action.ToolbarItem.Target == ToolbalTarget.All && Action.Enabled && !Button.Enabled && Action.ToolbarItem.Enabled)
				{
					if (IsDisableCodeRushControl(Button.Caption))
					{
						Button.Enabled = SolutionIsActive;
					}
					else
					{
						Button.Enabled = true;
					}
				}
				else if (Button as IMenuComboBox == null)
				{
					// Other non-combo buttons are enabled unless their toolbar item explicitly
					// says disabled; combo boxes are never changed here.
					if (Action == null || Action.ToolbarItem == null || Action.ToolbarItem.Enabled)
						Button.Enabled = true;
				}
			}
		}

		/// <summary>
		/// The mirror of EnableButtons: it acts only when no text document is focused.
		/// </summary>
		protected void DisableButtons()
		{
			if (IsTextDocumentActive || Bar == null)
				return;

			foreach (IMenuControl Button in Bar)
			{
				Action Action = GetAction(Button);
				// Buttons with no mapped action or not targeting all windows are disabled, as is
				// the Enable/Disable CodeRush button when no solution is open.
				if (Action == null || Action.ToolbarItem.Target != ToolbalTarget.All ||
					(IsDisableCodeRushControl(Button.Caption) && !SolutionIsActive) )
				{
					// Combo boxes keep their state and are never disabled here.
					if (Button as IMenuComboBox == null)
						Button.Enabled = false;
				}
			}
		}

        internal static bool IsTextDocument(Window window)
		{
			// Designer surfaces report an object whose text ends in Design.DesignerHost and are
			// treated as non-text even though they have a Document.
			if (window == null || window.Object == null || window.Object.ToString().EndsWith("Design.DesignerHost") || window.Document == null)
				return false;

			return true;
		}

		protected MenuBar Bar { get { return _Bar; } }
		
		/// <summary>
		/// Any failure reading the active window is logged and treated as no window, which yields
		/// false.
		/// </summary>
		protected bool IsTextDocumentActive 
        { 
            get 
            {
                Window Window = null;
	            try
	            {
		            Window = CodeRush.ApplicationObject.ActiveWindow;
	            }
	            catch (Exception ex)
	            {
		            Window = null;
		            CoreLog.SendException(ex);
	            }
	            return ToolbarBase.IsTextDocument(Window);
            } 
        }

        /// <summary>
        /// A solution counts as active only when it has a non-empty FullName, so an unsaved or
        /// empty solution yields false; exceptions also yield false.
        /// </summary>
        protected bool SolutionIsActive
        {
            get
            {
                try
                {
                    if (CodeRush.Solution == null)
                        return false;

                    EnvDTE.Solution solution = CodeRush.Solution.Active;
                    if (solution == null)
                        return false;

                    return !String.IsNullOrEmpty(solution.FullName);
                }
                catch (Exception ex)
                {
                    CoreLog.SendException(ex);
                    return false;
                }
            }
        }

		/// <summary>
		/// Hook that runs in the constructor after the bar is found and, for VS2010, its visibility
		/// is restored.
		/// </summary>
		protected virtual void ResetToolbarIfNeeded()
		{ 
		}

		/// <summary>
		/// For VSCT-defined commands the IDE already owns caption, state and click routing, so only
		/// the face may be set here.
		/// </summary>
		void AddButton(ToolbarAction toolbarItem)
		{
			if (Bar == null || toolbarItem == null)
				return;

			IMenuButton Button = FindOrCreateButton(toolbarItem);
			if (Button == null)
				return;
			toolbarItem.SetButton(Button);

			bool IsVSCommand = CodeRush.Command.IsVsctDefinedCodeRushCommand(toolbarItem.CommandId);

			// Custom bitmaps are applied to VSCT commands only before VS2012; otherwise the button
			// draws automatically.
			if (toolbarItem.TransparentBitmap != null && (!IsVSCommand || CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2012)))
			{
                if (Button.Style != ButtonStyle.Automatic)
                    Button.Style = ButtonStyle.Icon;

				Button.SetFace(toolbarItem.TransparentBitmap.Bitmap, toolbarItem.TransparentBitmap.MaskBitmap);
				toolbarItem.Image = Button.Face;
			}
			else
			{
				Button.Style = ButtonStyle.Automatic;
			}

			if (!IsVSCommand)
			{
				Button.IsDown = toolbarItem.ButtonIsPressed;
				Button.Caption = toolbarItem.Caption;
				Button.Visible = true;
				Button.Enabled = toolbarItem.Enabled;
				Button.SortedIndex = toolbarItem.Index;
				Button.BeginGroup = toolbarItem.BeginGroup;
				// Adds a click handler each time it runs for this button; Button_Click resolves
				// the action by caption.
				Button.Click += new MenuButtonClickEventHandler(Button_Click);
			}
		}

		/// <summary>
		/// Rebinds an item to its existing button without creating one or changing its appearance.
		/// </summary>
		internal void ResetButton(ToolbarAction toolbarItem)
		{
			IMenuButton Button = FindButton(toolbarItem);
			if (Button != null)
				toolbarItem.SetButton(Button);
		}

		/// <summary>
		/// Creates a button only for commands not defined in VSCT; for VSCT commands the result is
		/// whatever FindButton returned, possibly null, in which case AddButton gives up.
		/// </summary>
		IMenuButton FindOrCreateButton(ToolbarAction toolbarItem)
		{
			if (toolbarItem == null)
				return null;

			IMenuButton Button = FindButton(toolbarItem);

			if (!CodeRush.Command.IsVsctDefinedCodeRushCommand(toolbarItem.CommandId))
			{
				if (Button == null)
				{
					CoreLog.SendMsg("Button for command {0} not found", toolbarItem.CommandId);
					string CommandName = CodeRush.Command.GetCommandName(toolbarItem.CommandId);
					CoreLog.SendMsg("Command {0} mapped to {1}", toolbarItem.CommandId, CommandName ?? "");
					// Passing Index keeps the new control at the item's intended position.
					Button = CreateMenuButton(CommandName, Bar, toolbarItem.Index);
					if (Button != null)
						CoreLog.SendMsg("Created button for command {1} ({0})", toolbarItem.CommandId, CommandName ?? "");
				}
				else
				{
					CoreLog.SendMsg("Command {0} mapped to existing button", toolbarItem.CommandId);
				}
			}

			return Button;
		}

		IMenuButton FindButton(ToolbarAction toolbarItem)
		{
			if (toolbarItem == null)
				return null;

			// Only buttons bound to ZenmeRix command group commands are matched; other controls on
			// the bar are never returned.
			return Bar.FindByCommandId(CommandServices.ZenmeRixCommandGroup, toolbarItem.CommandId) as IMenuButton;
		}

		/// <summary>
		/// Prefers a control bound to the named IDE command; when the name is empty or creation
		/// fails it falls back to a plain button on Bar, ignoring container and position.
		/// </summary>
		IMenuButton CreateMenuButton(string commandName, IMenuContainer container, int position)
		{
			if (container == null)
				return null;

			if (!String.IsNullOrEmpty(commandName))
			{
				IMenuControl Result = DXVS.Manager.Menus.CreateControlForCommand(commandName, container, position);
				if (Result != null)
					return Result as IMenuButton;
			}

			return Bar.AddButton();
		}

		/// <summary>
		/// Reapplies each mapped action's bitmap to its button; buttons without a mapped action or
		/// a bitmap keep their face.
		/// </summary>
		public void UpdateButtonsFace()
		{
			if (_Bar == null)
				return;

			foreach (IMenuControl button in Bar)
			{
				DevExpress.CodeRush.Core.Action Action = GetAction(button);
				if (Action != null && Action.ToolbarItem != null)
				{
					IMenuButton menuButton = button as IMenuButton;
					if (menuButton != null && Action.ToolbarItem.TransparentBitmap != null)
						menuButton.SetFace(Action.ToolbarItem.TransparentBitmap.Bitmap, Action.ToolbarItem.TransparentBitmap.MaskBitmap);
				}
			}
		}

		/// <summary>
		/// When the caption has no entry, the opposite Enable/Disable caption is tried, so the
		/// toggle button still finds its action after its caption flips, for example from Disable
		/// to Enable.
		/// </summary>
		DevExpress.CodeRush.Core.Action GetAction(IMenuControl button)
		{
			string Key = button.Caption;

			if (!_Actions.ContainsKey(Key))
			{
				if (Key == STR_DisableCodeRushText)
					Key = STR_EnableCodeRushText;
				else if (Key == STR_EnableCodeRushText)
					Key = STR_DisableCodeRushText;

				if (!_Actions.ContainsKey(Key))
					return null;
			}

			return _Actions[Key];
		}

		bool IsDisableCodeRushControl(string caption)
		{
			if (String.IsNullOrEmpty(caption))
				return false;

			return (caption == STR_DisableCodeRushText || caption == STR_EnableCodeRushText);
		}

		/// <summary>
		/// Removes from the end toward the start so RemoveAt never shifts an index not yet visited.
		/// </summary>
		void ClearBar()
		{
			if (Bar == null)
				return;

			// The bar named CodeRush Debug is never cleared.
			if (Name == "CodeRush Debug")
				return;

			for (int i = Bar.Count - 1; i >= 0; i--)
			{
				if (Bar[i] as IMenuComboBox == null)
				{
					EnvDTE.Command Command = Bar[i].Command;
					// Keeps combo boxes and VSCT-defined CodeRush commands, which the IDE owns;
					// every other control is removed.
					if (Command == null || !CodeRush.Command.IsVsctDefinedCodeRushCommand(new Guid(Command.Guid), (uint)Command.ID))
					{
						try
						{
							Bar.RemoveAt(i);
						}
						catch (Exception ex)
						{
							CoreLog.SendException(String.Format("Cannot delete {0} button", Bar[i]), ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Disables every control except the Enable/Disable CodeRush button, so the user can turn
		/// CodeRush back on.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DisableCodeRush()
		{
			if (Bar == null)
				return;

			foreach (IMenuControl Button in Bar)
			{
				if (!IsDisableCodeRushControl(Button.Caption))
					Button.Enabled = false;
			}
		}

		/// <summary>
		/// Re-enables every button whose item allows it, then lets DisableButtons switch off again
		/// the ones that must stay off while no text document is active.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EnableCodeRush()
		{
			if (Bar == null)
				return;

			foreach (IMenuControl Button in Bar)
			{
				Action Action = GetAction(Button);
				if (Action == null || Action.ToolbarItem == null || Action.ToolbarItem.Enabled)
					Button.Enabled = true;
			}

			DisableButtons();
		}

		/// <summary>
		/// Only the window that gained focus matters; lostFocusWindow is ignored.
		/// </summary>
		void EventNexus_WindowActivated(Window gotFocusWindow, Window lostFocusWindow)
		{
			if (!ToolbarBase.IsTextDocument(gotFocusWindow))
			{
				DisableButtons();
				return;
			}

			EnableButtons();
		}

		void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			// Unsubscribing first makes the fill run once even if the event fires again.
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);

			if (Bar == null)
				return;

			CoreLog.SendMsg("Start of initialize {0} toolbar. {1} controls ready to map.", Name, Bar.Count);

			//Fill toolbar buttons
			List<ToolbarAction> ToolbarItems = GetToolbarActions();
			if( ToolbarItems != null && ToolbarItems.Count > 0 )
			{
				foreach (ToolbarAction ToolbarItem in ToolbarItems)
				{
					AddButton(ToolbarItem);
				}
			}

			CoreLog.SendMsg("End of initialize {0} toolbar.", Name);

			DisableButtons();
			// Enabled is set after mapping; the VS2010 visibility save on unloading checks this
			// flag.
			Bar.Enabled = true;
		}

		void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
			if (Bar == null)
				return;

			// The visibility is saved only on VS2010 and only when the bar is enabled.
			if (CodeRush.VSSettings.VersionIs(VisualStudioVersion.VS2010) && Bar.Enabled)
				WriteToolBarVisibilityToRegistry(Name, Bar.Visible);

			ClearBar();
		}

		/// <summary>
		/// The action is resolved by the clicked button's caption through GetAction.
		/// </summary>
		void Button_Click(object sender, MenuButtonClickEventArgs e)
		{
			if (e.Button == null)
				return;

			Action Action = GetAction(e.Button);
			if (Action == null)
				return;

			Action.DoExecute();
		}

		/// <summary>
		/// Stores 1 for visible and 0 for hidden under the toolbar name, creating the subkey if
		/// needed; errors are logged only.
		/// </summary>
		void WriteToolBarVisibilityToRegistry(string toolBarName, bool isVisible)
		{
			try
			{
				if (String.IsNullOrEmpty(toolBarName))
					return;

				int iValue = isVisible ? 1 : 0;

				using (RegistryKey Key = Registry.CurrentUser.CreateSubKey(STR_RegistryRoot + STR_VS2010ToolBars))
					Key.SetValue(toolBarName, iValue);
			}
			catch (Exception ex)
			{
				CoreLog.SendException(ex);
			}
		}

		/// <summary>
		/// Returns true when the value is 1 or when no Int32 value is stored, false for any other
		/// integer, and false after any exception.
		/// </summary>
		bool ReadToolBarVisibilityFromRegistry(string toolBarName)
		{
			try
			{
				if (String.IsNullOrEmpty(toolBarName))
					return false;

				// Default when the value is missing or not an Int32.
				bool isVisible = true;

				object value;
				using (RegistryKey Key = Registry.CurrentUser.OpenSubKey(STR_RegistryRoot + STR_VS2010ToolBars))
					value = Key.GetValue(toolBarName);
				if (value != null && value.GetType() == typeof(Int32))
				{
					if ((int)value == 1)
						isVisible = true;
					else
						isVisible = false;
				}

				return isVisible;
			}
			catch (Exception ex)
			{
				CoreLog.SendException(ex);
				return false;
			}
		}
	}

	/// <summary>
	/// Reset exists because more than one combo box on this bar is treated as a damaged layout.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class VisualizeBar : ToolbarBase
	{
		protected override void ResetToolbarIfNeeded()
		{
			int lookupsCounter = 0;

			foreach (IMenuControl button in Bar)
			{
				if (button is IMenuComboBox)
					lookupsCounter++;
			}

			// For example two combo boxes give lookupsCounter 2, so the bar is reset; one or none
			// leaves it untouched.
			if (lookupsCounter > 1)
			{
				Bar.Reset();

				// The reset may lose custom bitmaps, so each remaining button's face is set again
				// from its own Face.
				foreach (IMenuControl button in Bar)
				{
					IMenuButton menuButton = button as IMenuButton;
					if (menuButton != null && menuButton.Face != null)
						menuButton.SetFace(menuButton.Face);
				}
			}
		}

		protected override string Name
		{
			get { return "ZenmeRix Visualize"; }
		}
	}
}
