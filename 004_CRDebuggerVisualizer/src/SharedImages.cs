/*
 * Maps IconImage values to platform images converted from the parser's shared 16x16 image list.
 * Initialize builds the map only once, Reload rebuilds it, and GetImage looks an image up by key.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Platform.Drawing;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;

namespace CR_DebuggerVisualizer
{
    public sealed class SharedImages
    {
		private static bool _Initialized = false;
		public static void Initialize()
		{
			if (_Initialized)
				return;
			Reload();
			_Initialized = true;
		}
		public static void Reload()
		{
			_Images = new Dictionary<IconImage, Image>();
			for (int i = 0; i < _Indexes.Length; i++)
				_Images.Add(((IconImage)i), Image.ConvertFrom(DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images[_Indexes[i]]));
		}
		/// <summary>
		/// Position i supplies the image for IconImage value i, so order matters.
		/// </summary>
		static int[] _Indexes = new int[4] { 334, 333, 27, 402 };

		static Dictionary<IconImage, Image> _Images;
		/// <summary>
		/// Returns null for unmapped values; _Images is null until Initialize or Reload runs.
		/// </summary>
		public static Image GetImage(IconImage type)
		{
			if (_Images.ContainsKey(type))
				return _Images[type];
			return null;
		}

    }
}
