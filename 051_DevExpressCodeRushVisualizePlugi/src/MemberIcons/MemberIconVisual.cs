/*
 * WPF control that draws a member icon and forwards clicks on it to the adornment model in its
 * DataContext.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	public class MemberIconVisual : Control, IMouseSensitive
	{
		public MemberIconVisual()
		{
			// Looks up the control's template by this type, so a style keyed to MemberIconVisual
			// applies.
			this.DefaultStyleKey = typeof(MemberIconVisual);
		}
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}
		internal void HandleMouseDown(MouseButtonEventArgs e) { this.OnMouseDown(e); }
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			try {
				var model = this.DataContext as IMemberIconDocumentAdornmentModel;
				if(model != null) {
					model.OnClick(this);
					// Marks the press as consumed, both on the event and through
					// MouseDownWasProcessed, but only when a model took the click.
					this.MouseDownWasProcessed = true;
					e.Handled = true;
				}
				base.OnMouseDown(e);
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		public bool MouseDownWasProcessed { get; set; }
	}
}
