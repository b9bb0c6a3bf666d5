// Stand-in for the Windows Forms control suite that can't be had: the layout of a button editor's buttons.
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>Lays out a button editor's visible buttons: left ones from the left edge, right ones from the right.</summary>
	public class ButtonEditViewInfo {
		readonly ObjectPainter _ButtonPainter = new ObjectPainter();

		public ButtonEditViewInfo(RepositoryItem item) {
			Item = item;
			LeftButtons = new EditorButtonObjectCollection();
			RightButtons = new EditorButtonObjectCollection();
			RepositoryItemButtonEdit buttonEdit = item as RepositoryItemButtonEdit;
			if (buttonEdit != null)
				foreach (EditorButton button in buttonEdit.Buttons)
					if (button.Visible)
						(button.IsLeft ? LeftButtons : RightButtons).Add(new EditorButtonObjectInfoArgs(button, item.Appearance));
		}
		public RepositoryItem Item { get; private set; }
		public EditorButtonObjectCollection LeftButtons { get; private set; }
		public EditorButtonObjectCollection RightButtons { get; private set; }
		public virtual ObjectPainter GetButtonPainter(EditorButtonObjectInfoArgs info) {
			return _ButtonPainter;
		}
		/// <summary>Gives each button its bounds within the client bounds.</summary>
		public void CalcButtonsRects(Rectangle clientBounds) {
			CalcButtonsRectsArgs args = CreateCalcButtonsRectsArgs(clientBounds);
			args.ViewInfo = this;
			args.Calc();
		}
		protected virtual CalcButtonsRectsArgs CreateCalcButtonsRectsArgs(Rectangle clientBounds) {
			return new CalcButtonsRectsArgs(LeftButtons, RightButtons, clientBounds);
		}

		/// <summary>Places the buttons side by side, each as wide as it asks or as its text needs.</summary>
		public class CalcButtonsRectsArgs {
			readonly EditorButtonObjectCollection _Left, _Right;
			int _LeftEdge, _RightEdge;

			public CalcButtonsRectsArgs(EditorButtonObjectCollection left, EditorButtonObjectCollection right, Rectangle clientBounds) {
				_Left = left; _Right = right;
				ClientRect = clientBounds;
				_LeftEdge = clientBounds.Left;
				_RightEdge = clientBounds.Right;
			}
			public ButtonEditViewInfo ViewInfo { get; internal set; }
			public Rectangle ClientRect { get; private set; }
			public void Calc() {
				CalcButtonRectsCore(_Left);
				CalcButtonRectsCore(_Right);
			}
			protected virtual void CalcButtonRectsCore(EditorButtonObjectCollection collection) {
				if (collection == null)
					return;
				foreach (EditorButtonObjectInfoArgs info in collection) {
					int width = info.Button.Width > 0 ? info.Button.Width : ViewInfo.GetButtonPainter(info).CalcObjectMinBounds(info).Width;
					if (collection == _Left) {
						info.Bounds = new Rectangle(_LeftEdge, ClientRect.Top, width, ClientRect.Height);
						_LeftEdge += width;
					}
					else {
						_RightEdge -= width;
						info.Bounds = new Rectangle(_RightEdge, ClientRect.Top, width, ClientRect.Height);
					}
				}
			}
		}
	}

}
