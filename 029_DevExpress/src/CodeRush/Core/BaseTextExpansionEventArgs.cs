/*
 * Gives text-expansion event handlers access to a TextExpansionHelper. Every position,
 * insertion-point, document and view member forwards straight to the helper held in one field. An
 * instance can be built empty, filled later through SetValues, and emptied again by ClearValues.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	public abstract class BaseTextExpansionEventArgs : EventArgs {
		/// <summary>
		/// Null after the parameterless constructor or ClearValues. Every forwarding member
		/// dereferences it, so SetValues must run before any of them is used.
		/// </summary>
		TextExpansionHelper _Helper;
		public BaseTextExpansionEventArgs(TextExpansionHelper helper) {
			SetValues(helper);
		}
		public BaseTextExpansionEventArgs() {
			ClearValues();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void ClearValues() {
			_Helper = null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetValues(TextExpansionHelper helper) {
			_Helper = helper;
		}
		public EditPoint GetPosition(string name) {
			return _Helper.GetPosition(name);
		}
		public void RemovePosition(string name) {
			_Helper.RemovePosition(name);
		}
		public void StorePosition(string name) {
			_Helper.StorePosition(name);
		}
		public void StorePosition(string name, bool anchorable) {
			_Helper.StorePosition(name, anchorable);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use InsertionPoint")]
		public EditPoint Caret {
			get { return InsertionPoint; }
		}
		public EditPoint InsertionPoint {
			get { return _Helper.InsertionPoint; }
		}
		public TextDocument TextDocument {
			get { return _Helper.TextDocument; }
		}
		public TextView TextView {
			get { return _Helper.TextView; }
		}
	}
}
