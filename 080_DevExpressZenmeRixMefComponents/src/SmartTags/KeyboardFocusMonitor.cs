/*
 * Watches every input event posted through the WPF InputManager and turns keyboard focus routed
 * events into paired got/lost notifications for subclasses. It remembers the single element
 * currently treated as focused. Repeated focus events for that source are therefore ignored, and a
 * lost-focus notification fires only for that element. Start and Stop toggle the subscription and
 * return early when already in the requested state.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.Language.Intellisense;


namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	class KeyboardFocusMonitor {
		object _ActiveItem;
		bool _IsActive;
		/// <summary>
		/// Both handlers see every staged item, and each filters by routed event, so at most one of
		/// them acts on a given item.
		/// </summary>
		void ehPostNotifyInput(object sender, NotifyInputEventArgs e) {
			if(!_IsActive)
				return;
			StagingAreaInputItem item = e.StagingItem;
			HandleGotKeyboardFocus(item);
			HandleLostKeyboardFocus(item);
		}
		void HandleGotKeyboardFocus(StagingAreaInputItem item) {
			if(item.Input == null || item.Input.RoutedEvent != Keyboard.GotKeyboardFocusEvent) {
				return;
			}
			object itemSource = item.Input.Source;
			if(itemSource == null ||
				_ActiveItem == itemSource) {
				return;
			}
			_ActiveItem = itemSource;
			OnGotKeyboardFocus(_ActiveItem);
		}
		void HandleLostKeyboardFocus(StagingAreaInputItem item) {
			if(item.Input == null || item.Input.RoutedEvent != Keyboard.LostKeyboardFocusEvent) {
				return;
			}
			object itemSource = item.Input.Source;
			if(itemSource == null ||
				_ActiveItem != itemSource) {
				return;
			}
			// The tracked item is cleared before the hook is called, so a focus event raised from
			// inside the hook starts from no active item.
			object oldActiveItem = _ActiveItem;
			_ActiveItem = null;
			OnLostKeyboardFocus(oldActiveItem);
		}
		protected virtual void OnGotKeyboardFocus(object obj) {
		}
		protected virtual void OnLostKeyboardFocus(object obj) {
			}
		public virtual void Start() {
			if(_IsActive)
				return;
			_IsActive = true;
			_ActiveItem = null;
			InputManager.Current.PostNotifyInput += ehPostNotifyInput;
		}
		public virtual void Stop() {
			if(!_IsActive)
				return;
			_IsActive = false;
			_ActiveItem = null;
			InputManager.Current.PostNotifyInput -= ehPostNotifyInput;
		}
	}
}
