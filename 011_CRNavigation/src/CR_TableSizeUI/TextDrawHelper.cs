/*
 * Measures the drawn size of a string in a given font using a Graphics created from a window
 * handle, returning an empty size when none is created.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CR_TableSizeUI {
   public class TextDrawHelper
   {
      
      public static System.Drawing.SizeF GetTextBox(string text, IntPtr handle, Font font)
      {
         using (Graphics g = Graphics.FromHwnd(handle))
         {
            if (g == null)
            {
               return SizeF.Empty;
            }
            return g.MeasureString(text, font);
         }
       }
        
   }
}
