/*
 * Hands out colors from a fixed list of ten in a repeating cycle. GetNextColor returns the color
 * at the current index and advances it, wrapping back to the first color after the last one.
 * ResetIndex restarts the cycle.
 */
using System.Collections.Generic;
using System.Drawing;

namespace CR_DuplicateCodeUI
{
	public class ContrastColors
	{
		public ContrastColors()
		{
			ResetIndex();
			InitColors();
		}

		void InitColors()
		{
			_Colors = new System.Collections.Generic.List<Color>();
			_Colors.Add(Color.FromArgb(111, 111, 246));
			_Colors.Add(Color.FromArgb(255, 128, 128));
			_Colors.Add(Color.FromArgb(132, 230, 132));
			_Colors.Add(Color.FromArgb(235, 170, 91));
			_Colors.Add(Color.DarkGray);
			_Colors.Add(Color.FromArgb(194, 109, 194));
			_Colors.Add(Color.FromArgb(164, 97, 50));
			_Colors.Add(Color.DeepPink);
			_Colors.Add(Color.FromArgb(63, 122, 255));
			_Colors.Add(Color.FromArgb(85, 208, 208));
		}

		public void ResetIndex()
		{
			 _Index = 0;
		}

		public Color GetNextColor()
		{
			// Falls back to black when the list is missing or empty.
			if(_Colors == null ||  _Colors.Count == 0)
				return Color.Black;

			int colorsCount = _Colors.Count;
			// After ten calls the index is 10, so the eleventh call resets it to 0 and returns the
			// first color again.
			if(_Index >= colorsCount)
				ResetIndex();
			return _Colors[_Index++];
		}

		private List<Color> _Colors;
		int _Index;
	}
}
