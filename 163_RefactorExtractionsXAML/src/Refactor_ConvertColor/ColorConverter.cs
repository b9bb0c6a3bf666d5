/*
 * Converts colors between hex strings, RGB components, System.Drawing colors, named known colors
 * and CSS rgb() text. Hex input first goes through GetEntireHEXCode, which expands three-digit
 * shorthand, and then GetRGBFromHex, which splits the digits into an RGBValue. The other
 * conversions all start from that RGBValue or from raw components. Output hex is built one digit
 * at a time by GetHexChar.
 */
namespace Refactor_ConvertColor {
	using System;
	using System.Drawing;
	using System.Text;

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.StructuralParser;

	public class ColorConverter {
    /// <summary>
    /// Mutable holder for the three channel values parsed from a hex string; a default instance is
    /// 0,0,0.
    /// </summary>
    public struct RGBValue {
      private int iR;
      private int iG;
      private int iB;

      public int R {
        get { return iR; }
        set { iR = value; }
      }
      public int G {
        get { return iG; }
        set { iG = value; }
      }
      public int B {
        get { return iB; }
        set { iB = value; }
      }
    }

    public static System.Drawing.Color GetColorFromHex(string HEXCode) {
      ColorConverter.RGBValue rgb = GetRGBFromHex(HEXCode);
      return System.Drawing.Color.FromArgb(rgb.R, rgb.G, rgb.B);
    }

    public static System.Drawing.Color GetColorFromRGB(int R, int G, int B) {
      return System.Drawing.Color.FromArgb(R, G, B);
    }

    /// <summary>
    /// The input is expanded first, so "#F00" and "#FF0000" find the same name. An unusable input
    /// expands to empty and is searched as black.
    /// </summary>
    public static string GetKnownColorNameFromHEX(string HEXCode) {
			ColorConverter.RGBValue valueToFind = GetRGBFromHex(GetEntireHEXCode(HEXCode));
			
      Array arrayValues = Enum.GetValues(typeof(KnownColor));
      KnownColor[] knownColors = new KnownColor[arrayValues.Length];
      Array.Copy(arrayValues, knownColors, arrayValues.Length);

      for (int i = 0; i < knownColors.Length; ++i) {
        Color color = System.Drawing.Color.FromName(knownColors[i].ToString());
        // Alpha 255 excludes Transparent, and the system-color check excludes theme entries such
        // as WindowText. The first match in enum order wins, and string.Empty means no match.
        if (color.R == valueToFind.R && color.G == valueToFind.G && color.B == valueToFind.B && color.A == 255 && !color.IsSystemColor)
          return color.Name;
      }

      return string.Empty;
    }

    /// <summary>
    /// Same search as GetKnownColorNameFromHEX, using components that are given directly.
    /// </summary>
    public static string GetKnownColorNameFromRGB(int R, int G, int B) {
      Array arrayValues = Enum.GetValues(typeof(KnownColor));
      KnownColor[] knownColors = new KnownColor[arrayValues.Length];
      Array.Copy(arrayValues, knownColors, arrayValues.Length);

      for (int i = 0; i < knownColors.Length; ++i) {
        Color color = System.Drawing.Color.FromName(knownColors[i].ToString());
        if (color.R == R && color.G == G && color.B == B && color.A == 255 && !color.IsSystemColor)
          return color.Name;
      }

      return string.Empty;
    }

    public static string GetHexFromColor(Color color) {
      return GetHexFromRGB(color.R, color.G, color.B);
    }

    /// <summary>
    /// Each channel becomes two digits: for example, R=200 gives 200/16=12 ("C") and 200%16=8
    /// ("8"), so "C8". There is no leading "#".
    /// </summary>
    public static string GetHexFromRGB(int R, int G, int B) {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append(GetHexChar(System.Math.Floor(Convert.ToDouble(R / 16)))); // 16 ^ 1 = 16
      sb.Append(GetHexChar(R % 16));
      sb.Append(GetHexChar(System.Math.Floor(Convert.ToDouble(G / 16))));
      sb.Append(GetHexChar(G % 16));
      sb.Append(GetHexChar(System.Math.Floor(Convert.ToDouble(B / 16))));
      sb.Append(GetHexChar(B % 16));
      return sb.ToString();
    }

    /// <summary>
    /// Emits text such as rgb(255, 128, 0) in the requested language, for example from "#FF8000".
    /// </summary>
    public static string GetRGBFunctionFromHex(string hexValue, string languageID) {
      ColorConverter.RGBValue rgb = GetRGBFromHex(hexValue);

			AspElementBuilder builder = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.CSS) as AspElementBuilder;
			CssFunctionReference cssFunctionReference = builder.BuildCssFunctionReference("rgb", ExpressionDelimiter.None, PrecedingSign.None);

      CssNumberLiteral value1 = new CssNumberLiteral();
      CssNumberLiteral value2 = new CssNumberLiteral();
      CssNumberLiteral value3 = new CssNumberLiteral();

      value1.Value = rgb.R.ToString();
      value2.Value = rgb.G.ToString();
      value3.Value = rgb.B.ToString();
      // Only the second and third literals get a comma delimiter, so the commas fall between the
      // arguments and none comes before the first.
      value2.Delimiter = ExpressionDelimiter.Comma;
      value3.Delimiter = ExpressionDelimiter.Comma;

      cssFunctionReference.Parameters.Add(value1);
      cssFunctionReference.Parameters.Add(value2);
      cssFunctionReference.Parameters.Add(value3);

      string functionReference = CodeRush.Language.GenerateElement(cssFunctionReference, languageID);

      // GenerateElement can end its output with a line terminator, which is stripped so the text
      // can be inserted inline.
      return CodeRush.StrUtil.RemoveLastLineTerminator(functionReference);
    }

    public static RGBValue GetRGBFromHex(string Hexidecimal) {
      // After "#" is removed, only indices 0, 2 and 4 start a pair. For example, "#FF8000" gives
      // R=15*16+15=255, G=128 and B=0. An empty expansion skips the loop and returns 0,0,0.
      char[] theHEXChar = GetEntireHEXCode(Hexidecimal).Replace("#", "").ToCharArray();
      RGBValue retVal = new RGBValue();

      for (int i = 0; i < theHEXChar.Length; ++i) {
        switch (i) {
          case 0:
            retVal.R = (GetRGB(theHEXChar[i]) * 16) + (GetRGB(theHEXChar[i + 1]));
            break;
          case 2:
            retVal.G = (GetRGB(theHEXChar[i]) * 16) + (GetRGB(theHEXChar[i + 1]));
            break;
          case 4:
            retVal.B = (GetRGB(theHEXChar[i]) * 16) + (GetRGB(theHEXChar[i + 1]));
            break;
        }
      }

      return retVal;
    }

    private static int GetRGB(char HEXChar) {
      // Upper-casing lets lowercase digits such as 'a' map to 10. Any other non-hex character
      // makes int.Parse throw FormatException.
      char character = HEXChar.ToString().ToUpper().ToCharArray()[0];
      switch (character) {
        case 'A':
          return 10;
        case 'B':
          return 11;
        case 'C':
          return 12;
        case 'D':
          return 13;
        case 'E':
          return 14;
        case 'F':
          return 15;
        default:
          return int.Parse(character.ToString());
      }
    }

    private static string GetHexChar(double Dec) {
      switch ((int)Dec) {
        case 10:
          return "A";
        case 11:
          return "B";
        case 12:
          return "C";
        case 13:
          return "D";
        case 14:
          return "E";
        case 15:
          return "F";
        default:
          // Values 0 to 9 fall through to their own single-digit text.
          return Dec.ToString();
      }
    }

    public static string GetEntireHEXCode(string HEXCode) {
      string clearVal = HEXCode.Replace("#", "");
			char[] tempCharArray = clearVal.ToCharArray();
      // Six digits return the input unchanged, keeping or omitting "#" as given.
      if (tempCharArray.Length == 6)
        return HEXCode;

      // Shorthand doubles each digit and always adds "#", so "1a3" becomes "#11aa33". Any other
      // length returns string.Empty.
      if (tempCharArray.Length == 3) 
        return string.Format("#{0}{0}{1}{1}{2}{2}", clearVal[0], clearVal[1], clearVal[2]); 

      return string.Empty;
    }
  }
}
