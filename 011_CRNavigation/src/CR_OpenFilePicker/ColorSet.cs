/*
 * Supplies the colour palettes for a node list. ColorSetBase holds ten colours behind read-only
 * properties, and LightColorSet and DarkColorSet fill them in their constructors from a parent
 * background colour passed in. Both sets use that parent colour unchanged as the node background
 * and blend PowderBlue into it for the focused node fill and outline. Each set derives its focused
 * text colours from its own normal and read-only text colours by a brightness shift.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.UserControls;
using System.Drawing;

namespace CR_OpenFilePicker
{
	public class ColorSetBase : IColorSet
	{
		/// <summary>
		/// The fields are protected so that derived sets can fill them; the two shown sets assign
		/// each field once, in their constructors.
		/// </summary>
		protected Color _ReadOnlyTextColor;
		protected Color _BackgroundNodeColor;
		protected Color _BackgroundFocusedNodeColor;
		protected Color _BackgroundFocusedNodeOutlineColor;
		protected Color _NormalTextColor;
		protected Color _FilteredTextColor;
		protected Color _NoiseTextColor;
		protected Color _EmphasisParentGroupColor;
		protected Color _FocusedNormalTextColor;
		protected Color _FocusedReadOnlyTextColor;

		public Color ReadOnlyTextColor { get { return _ReadOnlyTextColor; } }
		public Color BackgroundNodeColor { get { return _BackgroundNodeColor; } }
		public Color BackgroundFocusedNodeColor { get { return _BackgroundFocusedNodeColor; } }
		public Color BackgroundFocusedNodeOutlineColor { get { return _BackgroundFocusedNodeOutlineColor; } }
		public Color NormalTextColor { get { return _NormalTextColor; } }
		public Color FocusedNormalTextColor { get { return _FocusedNormalTextColor; } }
		public Color FocusedReadOnlyTextColor { get { return _FocusedReadOnlyTextColor; } }
		public Color FilteredTextColor { get { return _FilteredTextColor; } }
		public Color NoiseTextColor { get { return _NoiseTextColor; } }
		public Color EmphasisParentGroupColor { get { return _EmphasisParentGroupColor; } }
	}

	public class LightColorSet : ColorSetBase
	{
		public LightColorSet(Color parentColor)
		{
			_ReadOnlyTextColor = CodeRush.Color.Blend(Color.Gray, Color.RoyalBlue);
			_BackgroundNodeColor = parentColor;
			_BackgroundFocusedNodeColor = CodeRush.Color.Blend(Color.PowderBlue, parentColor, 30);
			_BackgroundFocusedNodeOutlineColor = CodeRush.Color.Blend(Color.PowderBlue, parentColor, 70);
			_NormalTextColor = Color.MidnightBlue;
			_FilteredTextColor = Color.Red;
			_NoiseTextColor = Color.DarkGray;
			_EmphasisParentGroupColor = CodeRush.Color.Blend(Color.DimGray, Color.Black);
			// These two lines read fields assigned above, so they must stay after the read-only
			// and normal text assignments; the light set shifts brightness by -30.
			_FocusedReadOnlyTextColor = CodeRush.Color.AdjustBrightness(_ReadOnlyTextColor, -30);
			_FocusedNormalTextColor = CodeRush.Color.AdjustBrightness(_NormalTextColor, -30);
		}
	}
	public class DarkColorSet : ColorSetBase
	{
		public DarkColorSet(Color parentColor)
		{
			_ReadOnlyTextColor = CodeRush.Color.Blend(Color.Gainsboro, Color.RoyalBlue);
			_BackgroundNodeColor = parentColor;
			_BackgroundFocusedNodeColor = CodeRush.Color.Blend(Color.PowderBlue, parentColor, 30);
			_BackgroundFocusedNodeOutlineColor = CodeRush.Color.Blend(Color.PowderBlue, parentColor, 70);
			_NormalTextColor = Color.Gainsboro;
			_FilteredTextColor = Color.FromArgb(255, 102, 102);
			_NoiseTextColor = Color.DarkGray;
			_EmphasisParentGroupColor = CodeRush.Color.Blend(Color.LightGray, Color.Black);
			// This is the same derivation as in the light set, but with +30, the opposite sign,
			// applied to the lighter Gainsboro-based text colours.
			_FocusedReadOnlyTextColor = CodeRush.Color.AdjustBrightness(_ReadOnlyTextColor, 30);
			_FocusedNormalTextColor = CodeRush.Color.AdjustBrightness(_NormalTextColor, 30);
		}
	}
}
