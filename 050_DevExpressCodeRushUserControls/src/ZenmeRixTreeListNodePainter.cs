/*
 * Supplies the base painter's two images from image collections indexed by IconIndex and
 * AdditionalIconIndex. Both collections start as SharedImages.Images16x16 and can be replaced
 * through their properties. An index of -1, an out-of-range index or a missing collection yields
 * null, which the base class treats as no icon.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.UserControls
{
    public class ZenmeRixTreeListNodePainter : TreeListNodePainterBase
    {
        private ImageCollectionBase _Icons = SharedImages.Images16x16;
        private ImageCollectionBase _AdditionalIcons = SharedImages.Images16x16;

        public ImageCollectionBase Icons { get { return _Icons; } set { _Icons = value; } }
        public ImageCollectionBase AdditionalIcons { get { return _AdditionalIcons; } set { _AdditionalIcons = value; } }

        public ZenmeRixTreeListNodePainter() : base() { }
        public ZenmeRixTreeListNodePainter(string name) : base(name) { }
        public ZenmeRixTreeListNodePainter(UpperCaseLettersCache cache, string name) : base(cache, name) { }

        /// <summary>
        /// Returns null rather than throwing for a missing list or an index outside 0..Count-1.
        /// </summary>
        private Image GetImageByIndex(ImageCollectionBase list, int index)
        {
            if (list == null || list.Images == null)
                return null;
            if (index < 0 || index >= list.Images.Count)
                return null;
            return list.Images[index];
        }

        protected override Image GetImage()
        {
            return GetImageByIndex(_Icons, IconIndex);
        }

        protected override Image GetAdditionalImage()
        {
            return GetImageByIndex(_AdditionalIcons, AdditionalIconIndex);
        }

    }
}
