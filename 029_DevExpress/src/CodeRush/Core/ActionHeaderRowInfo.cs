/*
 * Holds one header row as a left text, a right text and an optional left image, all fixed at
 * construction and exposed read-only. The richer constructors chain to the simpler ones, so the
 * texts are stored before the image is stored or converted.
 */
using System.Drawing;


namespace DevExpress.CodeRush.Core
{
    public class ActionHeaderRowInfo
    {
        private string _LeftSide;
        private string _RighSide;
        private Image _LeftImage;
	
	    public ActionHeaderRowInfo(string leftSideText, string rightSideText)
        {
            _LeftSide = leftSideText;
            _RighSide = rightSideText;
        }

        public ActionHeaderRowInfo(string leftSideText, Image leftImage, string rightSideText) : this(leftSideText, rightSideText)
        {
            _LeftImage = leftImage;
        }

        public ActionHeaderRowInfo(string leftSideText, Image leftImage, bool needTransparent, string rightSideText) : this(leftSideText, leftImage, rightSideText)
        {
            // Conversion runs only when an image was given. new Bitmap(LeftImage) draws a copy, so
            // the caller's image stays unchanged and the row keeps the transparent copy.
            if (needTransparent && HasLeftImage)
            {
                TransparentBitmap transparent = new TransparentBitmap(new Bitmap(LeftImage));
                transparent.Bitmap.MakeTransparent(transparent.TransparentColor);
                _LeftImage = transparent.Bitmap;
            }
        }
	    public string LeftSide
	    {
		    get {return _LeftSide;}
	    }
	    public string RighSide
	    {
		    get {return _RighSide;}
	    }
	    public Image LeftImage
	    {
		    get {return _LeftImage;}
	    }

        public bool HasLeftImage
        {
            get { return _LeftImage != null; }
        }
    }
}
