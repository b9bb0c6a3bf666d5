using System;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// A bitmap with the colour that is drawn transparent, as menu buttons, tool windows and smart
  /// tags use it: a bitmap given without a colour takes the colour of its bottom-left pixel (the
  /// System.Drawing convention of Bitmap.MakeTransparent).
  /// </summary>
  public class TransparentBitmap {
    Bitmap _Bitmap;
    Color _TransparentColor;

    public TransparentBitmap(Bitmap bitmap)
      : this(bitmap, GetCornerColor(bitmap)) {
    }
    public TransparentBitmap(Bitmap bitmap, Color transparentColor) {
      _Bitmap = bitmap;
      _TransparentColor = transparentColor;
    }
    /// <summary>
    /// Only the transparent colour; the bitmap comes later.
    /// </summary>
    public TransparentBitmap(Color transparentColor)
      : this(null, transparentColor) {
    }

    static Color GetCornerColor(Bitmap bitmap) {
      if (bitmap == null || bitmap.Width == 0 || bitmap.Height == 0)
        return Color.Empty;
      return bitmap.GetPixel(0, bitmap.Height - 1);
    }

    public Bitmap Bitmap {
      get { return _Bitmap; }
      set { _Bitmap = value; }
    }
    public Color TransparentColor {
      get { return _TransparentColor; }
      set { _TransparentColor = value; }
    }
    /// <summary>
    /// The button-face mask: white where the bitmap shows its transparent colour, black elsewhere;
    /// null when there is no bitmap or no transparent colour.
    /// </summary>
    public Bitmap MaskBitmap {
      get {
        if (IsEmptyBitmap || _TransparentColor.IsEmpty)
          return null;
        int transparent = _TransparentColor.ToArgb();
        Bitmap mask = new Bitmap(_Bitmap.Width, _Bitmap.Height);
        for (int y = 0; y < _Bitmap.Height; y++)
          for (int x = 0; x < _Bitmap.Width; x++)
            mask.SetPixel(x, y, _Bitmap.GetPixel(x, y).ToArgb() == transparent ? Color.White : Color.Black);
        return mask;
      }
    }
    /// <summary>
    /// A copy of the bitmap with every pixel of oldColor painted newColor; the caller owns (and
    /// disposes) the copy. Null when there is no bitmap.
    /// </summary>
    public Bitmap ReplaceColor(Color oldColor, Color newColor) {
      if (IsEmptyBitmap)
        return null;
      Bitmap result = new Bitmap(_Bitmap);
      int old = oldColor.ToArgb();
      for (int y = 0; y < result.Height; y++)
        for (int x = 0; x < result.Width; x++)
          if (result.GetPixel(x, y).ToArgb() == old)
            result.SetPixel(x, y, newColor);
      return result;
    }
    /// <summary>
    /// Takes the transparent colour from the bitmap's bottom-left pixel, as a bitmap given
    /// without a colour does (for a bitmap set or changed after construction).
    /// </summary>
    public void CalcTransparentColor() {
      _TransparentColor = GetCornerColor(_Bitmap);
    }
    public bool IsEmptyBitmap {
      get { return _Bitmap == null || _Bitmap.Width == 0 || _Bitmap.Height == 0; }
    }
    /// <summary>
    /// True when some pixel differs from the top-left one: a bitmap of one colour shows nothing.
    /// </summary>
    public bool IsValidBitmap {
      get {
        if (IsEmptyBitmap)
          return false;
        Color first = _Bitmap.GetPixel(0, 0);
        for (int y = 0; y < _Bitmap.Height; y++)
          for (int x = 0; x < _Bitmap.Width; x++)
            if (_Bitmap.GetPixel(x, y) != first)
              return true;
        return false;
      }
    }
  }
}
