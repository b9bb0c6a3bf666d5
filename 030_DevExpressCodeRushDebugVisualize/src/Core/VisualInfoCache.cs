/*
 * Holds one VisualInfoByFrameCache per debug scope and passes adornment calculation, invalidation
 * and removal requests on to the cache for the given scope. The four forwarding methods share one
 * pattern. A null scope returns null with no side effect, an unknown scope gets a new frame cache
 * built from the three stored services and added to the dictionary, and the call is then
 * delegated. Separately, one slot holds the visual info for a typed expression, and HasVisuals
 * scans the scopes by text document.
 */
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.DebugVisualizer.UI.Caches;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Foundation.LineTransformations;
using DevExpress.CodeRush.TextEditor;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	class VisualInfoCache
    {
        // Keeps all VisualInfoes and other caches. Each debug scope must have its own caches.
        // Basically, values are cached to speed up frame jumping. If user jumps to earlier frame
        // and that frame is in cache and valid, panel is updated instantly.
        readonly Dictionary<IDebugScope, VisualInfoByFrameCache> cache;

        // When expression is written, visual info for that expression is stored in this field. 
        // Expression is deleted when we jump to different frame. 
        ElementVisualInfo _ExpressionVisualizerVisual;

        /// <summary>
        /// These three services are passed unchanged to every VisualInfoByFrameCache this class
        /// creates.
        /// </summary>
        readonly IAdornmentServices adornmentsService;
        readonly ILineTransformationServices lineTransformationService;
        readonly ITextClassificationEngine textClassificationService;

        // Cache for scope
        internal VisualInfoCache(IAdornmentServices adornmentsService, ILineTransformationServices lineTransformationService, ITextClassificationEngine textClassificationService)
        {
            this.adornmentsService = adornmentsService;
            this.lineTransformationService = lineTransformationService;
            this.textClassificationService = textClassificationService;
            // The dictionary starts with no scopes, and an entry appears only when a forwarding
            // method first sees a scope.
            this.cache = new Dictionary<IDebugScope, VisualInfoByFrameCache>();
        }

		public bool HasVisuals(ITextDocument document)
		{
			// This is a linear scan over all scopes, since the dictionary is keyed by scope rather
			// than by document, and several scopes may share one document.
			foreach (KeyValuePair<IDebugScope, VisualInfoByFrameCache> visualsPair in cache)
			{
				if (visualsPair.Key.TextDocument == document)
				{
					// Returns true as soon as any matching scope has at least one visual info; a
					// document with no scopes, or only empty ones, yields false.
					if (visualsPair.Value.GetVisualInfos().Any())
						return true;
				}
			}
			return false;
		}

		public VisualInfoUpdate CalculateAdornmentsUpdate(IDebugScope scope, ITextView view, IGeneralOptions options, CurrentSpans spans, bool showHiddenValueAdornments, IEnumerable<ElementVisualInfo> newVisualInfos)
        {
            if (scope == null)
                return null;

            VisualInfoByFrameCache cacheByFrame;
            // Get-or-create: the first call for a scope builds its frame cache, and later calls
            // reuse it.
            if (!cache.TryGetValue(scope, out cacheByFrame))
            {
                cacheByFrame = new VisualInfoByFrameCache(adornmentsService, lineTransformationService, textClassificationService);
                cache.Add(scope, cacheByFrame);
            }
            return cacheByFrame.CalculateAdornmentsUpdate(view, options, spans, showHiddenValueAdornments, newVisualInfos);
        }

        public VisualInfoUpdate InvalidateLineTransformations(IDebugScope scope, ITextView view, IGeneralOptions options)
        {
            if (scope == null)
                return null;

            VisualInfoByFrameCache cacheByFrame;
            if (!cache.TryGetValue(scope, out cacheByFrame))
            {
                cacheByFrame = new VisualInfoByFrameCache(adornmentsService, lineTransformationService, textClassificationService);
                cache.Add(scope, cacheByFrame);
            }
            return cacheByFrame.InvalidateLineTransformations(view, options);
        }
        
        public VisualInfoUpdate InvalidateExistingAdornments(IDebugScope scope, ITextView view, IVisualInfoFactory visualInfoFactory, IOptionsProvider options, CurrentSpans spans, bool showHiddenValueAdornments)
        {
            if (scope == null)
                return null;

            VisualInfoByFrameCache cacheByFrame;
            if (!cache.TryGetValue(scope, out cacheByFrame))
            {
                cacheByFrame = new VisualInfoByFrameCache(adornmentsService, lineTransformationService, textClassificationService);
                cache.Add(scope, cacheByFrame);
            }
            return cacheByFrame.InvalidateExistingAdornments(view, visualInfoFactory, options, spans, showHiddenValueAdornments);
        }

        public VisualInfoUpdate CalculateAdornmentsRemoval(IDebugScope scope, IGeneralOptions options, bool leavingScope, LinePositionSpan exceptLineSpan)
        {
            if (scope == null)
                return null;

            VisualInfoByFrameCache cacheByFrame;
            if (!cache.TryGetValue(scope, out cacheByFrame))
            {
                // Even a removal request creates an empty frame cache for a scope not seen before,
                // so that scope stays in the dictionary afterwards.
                cacheByFrame = new VisualInfoByFrameCache(adornmentsService, lineTransformationService, textClassificationService);
                cache.Add(scope, cacheByFrame);
            }
            return cacheByFrame.CalculateAdornmentsRemoval(options, leavingScope, exceptLineSpan);
        }

        internal ElementVisualInfo GetExpressionVisualizerVisual()
        {
            return _ExpressionVisualizerVisual;
        }

        internal void AddExpressionVisualizerVisual(ElementVisualInfo elementVisualInfo)
        {
            // This is a single slot, so adding a new expression visual replaces the previous one
            // rather than keeping both.
            this._ExpressionVisualizerVisual = elementVisualInfo;
        }
        internal void RemoveExpressionVisualizerVisual()
        {
            // Only the expression slot is cleared; the per-scope caches are untouched.
            _ExpressionVisualizerVisual = null;
        }

        internal IEnumerable<KeyValuePair<IDebugScope, VisualInfoByFrameCache>> Cache
        {
            // Returns the live dictionary, not a copy, so a forwarding call that adds a scope
            // while a caller is enumerating it makes the enumeration throw.
            get { return this.cache; }
        }
    }
}
