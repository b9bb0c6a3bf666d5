/*
 * Passes the border and fill colors back unchanged; a subclass can override either method to
 * restyle a hint.
 */
using System.Drawing; 

namespace DevExpress.CodeRush.Core
{
    public class LidHint
    {
        public virtual Color GetBorderColor(Color borderColor)
        {
            return borderColor;
        }
        public virtual Color GetFillColor(Color fillColor)
        {
            return fillColor;
        }
    }
}
