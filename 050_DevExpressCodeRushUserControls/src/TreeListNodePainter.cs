/*
 * Resolves a painter's main and additional images by looking up the inherited IconIndex and
 * AdditionalIconIndex in two separately assignable image lists, yielding null instead of throwing
 * when a list is unset or an index is out of range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
    public class TreeListNodePainter : TreeListNodePainterBase {
        /// <summary>
        /// Read with IconIndex, while _AdditionalIcons is read with AdditionalIconIndex; either
        /// list may stay null.
        /// </summary>
        private ImageList _Icons;
        private ImageList _AdditionalIcons;

        public TreeListNodePainter() {
        }

        public TreeListNodePainter(string name) : base(name) {
        }

        public TreeListNodePainter(UpperCaseLettersCache cache, string name) : base(cache, name) {
        }

        /// <summary>
        /// Negative and too-large indexes both give null, so with three images an index of 3 or -1
        /// returns null while 2 returns the last image.
        /// </summary>
        private Image GetImageByIndex(ImageList list, int index) {
            if (list == null || list.Images == null) {
                return null;
            }

            if (index < 0 || index >= list.Images.Count) {
                return null;
            }

            return list.Images[index];
        }

        protected override Image GetImage() {
            return GetImageByIndex(_Icons, IconIndex);
        }

        protected override Image GetAdditionalImage() {
            return GetImageByIndex(_AdditionalIcons, AdditionalIconIndex);
        }

        public ImageList Icons {
            get { return _Icons; }
            set { _Icons = value; }
        }

        public ImageList AdditionalIcons {
            get { return _AdditionalIcons; }
            set { _AdditionalIcons = value; }
        }
    }
}
