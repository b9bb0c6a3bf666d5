using System;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Marks the lines of one change in a text view while it is active: the lines an added or
	/// modified block now takes get a tinted band, and a deleted block a bar where it was. It is
	/// drawn by its owner from the view's paint event, in the colors and opacities of
	/// TextViewLineMarkerAppearance.
	/// </summary>
	public partial class TextViewLineMarker
	{
		const int INT_DeletedBarHeight = 2;

		readonly TextView _View;
		readonly int _MarkerLine;
		readonly CodeChangeKind _ChangeKind;
		readonly string _Code;
		bool _KeepSpacesForNextLine = true;
		bool _IsActive;

		public TextViewLineMarker(TextView view, SourcePoint point, CodeChangeKind changeKind, string code)
			: this(view, point.Line, changeKind, code)
		{
		}
		public TextViewLineMarker(TextView view, int line, CodeChangeKind changeKind, string code)
		{
			_View = view;
			_MarkerLine = line;
			_ChangeKind = changeKind;
			_Code = code ?? string.Empty;
		}

		/// <summary>
		/// The lines the changed code takes now: a deleted block takes none, but its marker line
		/// counts as its place.
		/// </summary>
		int LineCount
		{
			get
			{
				if (_ChangeKind == CodeChangeKind.Delete)
					return 1;
				string code = _Code.TrimEnd('\r', '\n');
				return code.Split('\n').Length;
			}
		}

		public bool Contains(SourcePoint point)
		{
			if (point.IsEmpty)
				return false;
			return point.Line >= _MarkerLine && point.Line < _MarkerLine + LineCount;
		}

		public void Activate()
		{
			if (_IsActive)
				return;
			_IsActive = true;
			if (_View != null)
				_View.Invalidate();
		}

		public void Deactivate()
		{
			if (!_IsActive)
				return;
			_IsActive = false;
			if (_View != null)
				_View.Invalidate();
		}

		Color GetColor()
		{
			TextViewLineMarkerAppearance appearance = TextViewLineMarkerAppearance.Instance;
			switch (_ChangeKind)
			{
				case CodeChangeKind.Add:
					return Color.FromArgb(appearance.AddMarkerOpacity, appearance.AddMarkerColor);
				case CodeChangeKind.Delete:
					return Color.FromArgb(appearance.DeleteMarkerOpacity, appearance.DeleteMarkerColor);
				case CodeChangeKind.Modify:
					return Color.FromArgb(appearance.ModifyMarkerOpacity, appearance.ModifyMarkerColor);
			}
			return Color.FromArgb(appearance.DefaultMarkerOpacity, appearance.DefaultMarkerColor);
		}

		/// <summary>
		/// Draws the marker in a paint pass of its own view. A deleted block's bar lies on the top
		/// edge of the marker line; one that keeps no space for the next line lies on the bottom
		/// edge of the line above, so two deletions at one line sit together.
		/// </summary>
		public void Draw(EditorPaintEventArgs ea)
		{
			if (!_IsActive || ea == null || ea.TextView != _View || ea.Graphics == null)
				return;
			Point start = ea.GetPoint(_MarkerLine, 1);
			int lineHeight = ea.LineHeight;
			int width = Math.Max(0, _View.Width - start.X);
			if (_ChangeKind == CodeChangeKind.Delete)
			{
				int y = _KeepSpacesForNextLine ? start.Y : start.Y - INT_DeletedBarHeight;
				using (Brush brush = new SolidBrush(GetColor()))
					ea.Graphics.FillRectangle(brush, start.X, y, width, INT_DeletedBarHeight);
				return;
			}
			using (Brush brush = new SolidBrush(GetColor()))
				ea.Graphics.FillRectangle(brush, start.X, start.Y, width, lineHeight * LineCount);
		}

		public int MarkerLine
		{
			get { return _MarkerLine; }
		}
		public bool KeepSpacesForNextLine
		{
			get { return _KeepSpacesForNextLine; }
			set { _KeepSpacesForNextLine = value; }
		}
	}
}
