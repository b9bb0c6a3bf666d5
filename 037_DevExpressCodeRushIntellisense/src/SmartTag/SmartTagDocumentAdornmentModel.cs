/*
 * Supplies the editor adornment that shows the smart-tag glyph for the active session.
 * CreateVisualElement builds a TagGlyph only while the session manager has a session that is
 * neither dismissed nor dismissing. With showTagGlyph false, the glyph is 1 pixel high, fully
 * transparent, and opens its popup as soon as it loads, so the menu appears without a visible tag.
 * CalculateHeight and CalculateWidth report the same sizes the glyph is given, and
 * RemovedFromHolder closes any open popup.
 */
using System.Collections.Generic;
using System.Windows;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Wpf;
using System.Windows.Media;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    class SmartTagDocumentAdornmentModel : IDocumentAdornmentModel, IAlignedWithLine, IAligned, IHaveHeight, IHaveWidth, IReserveSpace, IHolderAware {
        ISmartTagSessionManager smartTagSessionManager;
        bool showTagGlyph;
        TagGlyph tagGlyph;

        /// <summary>
        /// Adornment kinds listed as colliding with this one; LocationMove and Strategy below tell
        /// the host how such collisions are resolved.
        /// </summary>
        public IEnumerable<string> CollidingItems { get; } = new string[] { "ReserveSpaceAdornment", "EditorTextLine" };

        public SmartTagDocumentAdornmentModel(ISmartTagSessionManager smartTagSessionManager, bool showTagGlyph) {
            this.smartTagSessionManager = smartTagSessionManager;
            this.showTagGlyph = showTagGlyph;
        }
        public string Feature => "Smart Tag";
        public virtual DevExpress.CodeRush.Foundation.Adornments.TextLineGeometryKind Geometry => TextLineGeometryKind.ReplaceContent;
        public virtual System.Windows.VerticalAlignment VerticalAlignment => System.Windows.VerticalAlignment.Bottom;
        public virtual System.Windows.HorizontalAlignment HorizontalAlignment => System.Windows.HorizontalAlignment.Left;

        public FrameworkElement CreateVisualElement(ITextView view, TextViewAdornment viewAdornment) {
            if(smartTagSessionManager == null || smartTagSessionManager.ActiveSession == null || smartTagSessionManager.ActiveSession.IsDismissed || smartTagSessionManager.ActiveSession.Dismissing)
                return null;
            tagGlyph = new TagGlyph() {
                Height = 10, Width = 24,
                SmartTagSessionManager = smartTagSessionManager
            };
            if(!showTagGlyph) {
                tagGlyph.Height = 1;
                tagGlyph.Opacity = 0;
                tagGlyph.ShowPopupAfterLoad = true;
            }
            return tagGlyph;
        }

        public double CalculateWidth(ITextView wpfView) => 24;

        /// <summary>
        /// Must match the glyph heights set in CreateVisualElement: 1 for the hidden glyph and 10
        /// for the visible one, while the width is 24 in both cases.
        /// </summary>
        public double CalculateHeight(ITextView wpfView) {
            if(!showTagGlyph)
                return 1;
            return 10;
        }

        public void RemovedFromHolder() {
            if(tagGlyph != null)
                tagGlyph.HidePopup();
        }
        public void AddedToHolder() {
        }

        public Direction LocationMove => Direction.Up;

        public ResolveCollisionStrategy Strategy => ResolveCollisionStrategy.ConstantX;
    }
}
