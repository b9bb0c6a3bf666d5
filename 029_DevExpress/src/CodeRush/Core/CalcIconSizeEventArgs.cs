/*
 * Holds the hint row and drawing surface handed to an icon-size calculation, together with width,
 * height and a handled flag that handlers write back. Each property reads and writes its field
 * directly.
 */
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Event arguments for the SmartTags.CalcIconSize event.
	/// </summary>
	public class CalcIconSizeEventArgs
	{
		Graphics _Gr;
		bool _Handled;
		ShortcutsHintRow _Row;
		int _IconWidth;
		int _IconHeight;

		/// <summary>
		/// Width and height start at 0 and Handled at false, so they keep those values unless a
		/// handler sets them.
		/// </summary>
		public CalcIconSizeEventArgs(ShortcutsHintRow row, Graphics gr)
		{
			_Handled = false;
			_Row = row;
			_Gr = gr;
			_IconWidth = 0;
			_IconHeight = 0;
		}

		public Graphics gr
		{
			get
			{
				return _Gr;
			}
			set
			{
				_Gr = value;
			}
		}

		public bool Handled
		{
			get
			{
				return _Handled;
			}
			set
			{
				_Handled = value;
			}
		}

		public ShortcutsHintRow Row
		{
			get
			{
				return _Row;
			}
			set
			{
				_Row = value;
			}
		}

		public int IconWidth
		{
			get
			{
				return _IconWidth;
			}
			set
			{
				_IconWidth = value;
			}
		}

		public int IconHeight
		{
			get
			{
				return _IconHeight;
			}
			set
			{
				_IconHeight = value;
			}
		}
	}
}
