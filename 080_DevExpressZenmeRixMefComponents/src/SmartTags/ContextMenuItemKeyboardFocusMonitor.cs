/*
 * Passes keyboard focus changes among smart tag menu items to the context menu hint manager. Each
 * focused MenuItem is mapped to its action, and the hint manager is told to select or to clear.
 * The hint manager exists only between Start and Stop. Exceptions from the handlers are logged
 * instead of propagating into the input pipeline.
 */
using System;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.CodeRush.Diagnostics.Internal;
using System.Reflection;

namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	class ContextMenuItemKeyboardFocusMonitor : KeyboardFocusMonitor {
		private const string StrActionField = "_action";
		ContextMenuHintManager _HintManager;
		public static ZenmeRixSmartTagAction GetZenmeRixSmartTagAction(MenuItem menuItem) {
			return GetSmartTagAction(menuItem) as ZenmeRixSmartTagAction;
		}
		/// <summary>
		/// Reads the action directly from this component's own command type. For any other command
		/// object it reads a private instance field, named by StrActionField, through reflection,
		/// and returns null when that field is absent or holds another type.
		/// </summary>
		public static ISmartTagAction GetSmartTagAction(MenuItem menuItem) {
			if (menuItem == null)
				return null;
			ICommand command = menuItem.Command;
			if (command == null)
				return null;
			ZenmeRixSmartTagMenuCommand dcCommand = command as ZenmeRixSmartTagMenuCommand;
			if(dcCommand != null)
				return dcCommand.Action;
			FieldInfo fi = command.GetType().GetField(StrActionField, BindingFlags.Instance | BindingFlags.NonPublic);
			if (fi == null)
				return null;
			return fi.GetValue(command) as ISmartTagAction;
		}
		/// <summary>
		/// A focused MenuItem that has none of this component's actions clears the hint, so moving
		/// focus to other menu items removes it.
		/// </summary>
		protected override void OnGotKeyboardFocus(object obj) {
			try {
				MenuItem item = obj as MenuItem;
				if(item == null) {
					return;
				}
				ZenmeRixSmartTagAction action = GetZenmeRixSmartTagAction(item);
				if(action != null) {
					_HintManager.ItemFocused(item, action);
				}
				else {
					_HintManager.ClearMenuItem();
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		protected override void OnLostKeyboardFocus(object obj) {
			try {
				MenuItem item = obj as MenuItem;
				if(item == null) {
					return;
				}
				ZenmeRixSmartTagAction action = GetZenmeRixSmartTagAction(item);
				if(action != null) {
					action.LostFocus();
					_HintManager.ItemLostFocus(item);
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		public override void Start() {
			try {
				base.Start();
				// The hint manager is created on the first Start and again after each Stop,
				// because Stop discards it.
				if(_HintManager == null)
					_HintManager = new ContextMenuHintManager();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		public override void Stop() {
			try {
				if(_HintManager != null)
					_HintManager.ClearMenuItem();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
			finally { 
				// Done in finally so that the base class always unsubscribes, even when clearing
				// the hint throws.
				_HintManager = null;
				base.Stop();
			}
		}
	}
}
