/*
 * A menu button that does nothing, built on DefaultMenuControl. The face methods and every setter
 * ignore their input. The getters return fixed defaults: null bitmaps, zero FaceID, empty shortcut
 * text, Unknown enum values and false flags. DefaultMenuPopup.Add creates it for
 * ControlType.Button, so calls made through IMenuButton succeed without effect.
 */
using DevExpress.CodeRush.Platform;
using System.Drawing;
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuButton : DefaultMenuControl, IMenuButton
    {
        #region IMenuButton Members
        public void CopyFace()
        {
        }

        public void PasteFace()
        {
        }

        public void ResetFace()
        {
        }

        public void SetFace(Bitmap bmp)
        {
        }

        public void SetFace(Bitmap bmp, Bitmap mask)
        {
        }

        public bool BuiltInFace
        {
            get { return false; }
        }

        /// <summary>
        /// Handlers are neither stored nor raised, so subscribing and unsubscribing are harmless
        /// and Click never fires.
        /// </summary>
        public event MenuButtonClickEventHandler Click
        {
            add { return; }
            remove { return; }
        }

        /// <summary>
        /// Face reads back as null even right after a set, because the setter stores nothing;
        /// FaceID, Mask and the other settable members behave the same way.
        /// </summary>
        public Bitmap Face
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public int FaceID
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public ButtonHyperlinkType HyperlinkType
        {
            get
            {
                return ButtonHyperlinkType.Unknown;
            }
            set
            {
            }
        }

        public Bitmap Mask
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public string ShortcutText
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public ButtonState State
        {
            get
            {
                return ButtonState.Unknown;
            }
            set
            {
            }
        }

        public ButtonStyle Style
        {
            get
            {
                return ButtonStyle.Unknown;
            }
            set
            {
            }
        }

        public bool IsDown
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        #endregion
    }
}
