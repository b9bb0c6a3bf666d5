/*
 * Reports where Visual Studio's own smart-tag indicators sit on screen for one text view.
 * GetVSTickler checks the WPF adornment layers in order and returns the screen-space union of the
 * first few elements of the first layer that has any. The layers are "SmartTag", plus "HtmlChrome"
 * from VS2015 on. The timer override pushes an empty rect once before handing later ticks to the
 * base logic. Registration changes reset the cached rect when the first listener arrives or the
 * last one leaves.
 */
using System;
using System.Windows;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using Microsoft.VisualStudio.Text.Editor;
using DdpRect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using DdpPoint = DevExpress.ZenmeRix.Platform.Drawing.Point;
using MsRect = System.Windows.Rect;
using WpRect = System.Windows.Rect;

namespace DevExpress.ZenmeRix.MefComponents {

    public class WpfSmartTagMonitor : VSSmartTagMonitor {
        
        #region Protected Members

        /// <summary>
        /// True once a tick has already pushed the empty rect, so the next empty tick falls through
        /// to the base timer logic.
        /// </summary>
        bool _LastWasEmpty;
        /// <summary>
        /// Filled lazily by VSSmartTagLayers and kept for the object's lifetime.
        /// </summary>
        string[] _VSSmartTagLayers;
        DdpRect _LastReservedSpace = DdpRect.Empty;

        #endregion

        public WpfSmartTagMonitor(TextView view) : base(view) {
        }

        #region Properties

        IWpfTextView WpfTextView {
            get {
                return TextViewServices.GetTextView(View);
            }
        }

        string[] VSSmartTagLayers {
            get {
                // Rebuilt only while null or empty, so the version check runs once per monitor in
                // practice.
                if (_VSSmartTagLayers == null || _VSSmartTagLayers.Length == 0) {
                    if (DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2015))
                        _VSSmartTagLayers = new string[] { "SmartTag", "HtmlChrome" };
                    else
                        _VSSmartTagLayers = new string[] { "SmartTag" };
                }
                return _VSSmartTagLayers;
            }

        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// With no reserved space, the first tick ever, or the first after a reserved one, pushes
        /// an empty rect and returns. Only the tick after that reaches base.OnTimerTick.
        /// </summary>
        protected override void OnTimerTick() {
            if (!_LastReservedSpace.IsEmpty)
            {
                _LastWasEmpty = false;
                SetNewRect(_LastReservedSpace);
                return;
            }

            if (!_LastWasEmpty)
            {
                // force OnTick one more time so smart tag can disappear #S126828
                _LastWasEmpty = true;
                SetNewRect(_LastReservedSpace);
                return;
            }
            base.OnTimerTick();
        }

        /// <summary>
        /// Returns Empty when there is no WPF view, nobody is listening, or no layer has elements.
        /// An exception on one layer is logged and the next layer is still tried.
        /// </summary>
        protected override DdpRect GetVSTickler() {
            var adornmentView = WpfTextView;
            if (adornmentView == null || Listeners.Count == 0)
                return DdpRect.Empty;
            if (VSSmartTagLayers == null)
                return DdpRect.Empty;
            foreach (string layerName in VSSmartTagLayers) {
                try {
                    var tagLayer = adornmentView.GetAdornmentLayer(layerName);
                    if (tagLayer != null && tagLayer.Elements.Count > 0)
                        return GetVSTiclerBounds(tagLayer);
                }
                catch (Exception ex) {
                    Log.SendException(ex);
                }
            }
            return DdpRect.Empty;
        }

        /// <summary>
        /// Looks at no more than the first SearchWindow (4) elements, skipping null ones, elements
        /// without an adornment and elements with an empty render size.
        /// </summary>
        DdpRect GetVSTiclerBounds(Microsoft.VisualStudio.Text.Editor.IAdornmentLayer layer) {
            // Combine positions of up to X max tickler indicdators which could appear in one of two search locations.

            DdpRect ticlerBounds = DdpRect.Empty;
            if (layer == null)
                return ticlerBounds;

            const int SearchWindow = 4;
            for (int i = 0; i < layer.Elements.Count && i < SearchWindow; ++i) {
                var layerElement = layer.Elements[i];
                if (layerElement == null)
                    continue;
                var adornment = layerElement.Adornment;
                if (adornment == null)
                    continue;
                Size renderSize = adornment.RenderSize;
                if (renderSize.IsEmpty)
                    continue;
                DdpRect boundsRect;
                // Both corners are mapped to screen coordinates. For example, a start of (100,200)
                // and an end of (116,216) give a rect at 100,200 with width 16 and height 16.
                DdpPoint start = DdpPoint.ConvertFrom(adornment.PointToScreen(new Point(0d, 0d)));
                DdpPoint end = DdpPoint.ConvertFrom(adornment.PointToScreen(new Point(renderSize.Width, renderSize.Height)));
                boundsRect = new DdpRect(start.X, start.Y, end.X - start.X, end.Y - start.Y);
                // The first usable element seeds the result so that Combine is never applied to an
                // empty rect.
                if (ticlerBounds.IsEmpty)
                    ticlerBounds = boundsRect;
                else
                    ticlerBounds = ticlerBounds.Combine(boundsRect);
            }

            return ticlerBounds;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A count of exactly 1 means this is the first listener, so stale coordinates from an
        /// earlier session are dropped.
        /// </summary>
        public override void RegisterListener(IVSSmartTagListener listener) {
            base.RegisterListener(listener);
            if (Listeners.Count == 1)
                LastVSSmartTagRect = DdpRect.Empty; // Prevent reuse of old coordinates
        }

        public override void UnRegisterListener(IVSSmartTagListener listener) {
            base.UnRegisterListener(listener);
            if (Listeners.Count == 0)
                LastVSSmartTagRect = DdpRect.Empty; // Prevent reuse of old coordinates
        }

        /// <summary>
        /// A cached rect wins; without one, the adornment layers are scanned fresh on every call.
        /// </summary>
        public override DdpRect GetLastVSSmartTagPosition() {
            if (LastVSSmartTagRect.IsEmpty)
                return GetVSTickler();
            return LastVSSmartTagRect;
        }

        #endregion

    }

}
