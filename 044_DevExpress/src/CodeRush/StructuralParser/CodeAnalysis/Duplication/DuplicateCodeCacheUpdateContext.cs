/*
 * Tracks one cache update pass over a solution's duplicate code cache. Start gets the settings
 * provider, begins a builder operation that yields the shared state, and subscribes to the cache's
 * item-updated event. UpdateCache then passes that state and a file to the solution cache. Stop
 * unsubscribes and ends the operation. Calls must come in the order Start, UpdateCache for each
 * file, then Stop, and Progress may be set at any time to receive per-file messages.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class DuplicateCodeCacheUpdateContext {

        #region Fields
        private SolutionDuplicateCodeCache _SolutionCache;
        private DuplicateCodeCacheDataBuilderState _State;
        private ITaskProgress _Progress;
        #endregion

        #region Constructor
        public DuplicateCodeCacheUpdateContext(SolutionDuplicateCodeCache solutionCache) {
            _SolutionCache = solutionCache;
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Reports each updated file to Progress; with no progress sink set, or an item or file
        /// name missing, the event is ignored.
        /// </summary>
        private void ehCacheItemUpdated(object sender, FileCacheUpdatedEventArgs e) {
            if (Progress != null && e.Item != null && e.Item.FileName != null)
                Progress.ShowMessage(string.Format("Updated duplicate code data cache for {0}", e.Item.FileName));
        }
        #endregion

        public void Start() {
            IDuplicateCodeSettingsProvider settingsProvider = DuplicateCodeEngine.GetSettingsProvider();
            
            _State = DuplicateCodeCacheDataBuilder.BeginCacheUpdateOperation(settingsProvider);

            if (_SolutionCache != null)
                _SolutionCache.CacheItemUpdated += ehCacheItemUpdated;
        }

        public void Stop() {
            if (_SolutionCache != null)
                _SolutionCache.CacheItemUpdated -= ehCacheItemUpdated;

            // Calling Stop twice, or without Start, only detaches the handler, because the state
            // is already null.
            if (_State == null)
                return;

            _State.EndCacheUpdateOperation();
            _State = null;
        }

        public void UpdateCache(SourceFile fileNode) {
            if (fileNode == null)
                return;

            // Files passed before Start or after Stop are ignored, since no builder state exists
            // then.
            if (_State == null)
                return;

            SolutionCache.UpdateCache(_State, fileNode);
        }

        #region Properties
        public SolutionDuplicateCodeCache SolutionCache {
            get { return _SolutionCache; }
        }

        public DuplicateCodeCacheDataBuilderState State {
            get { return _State; }
        }

        public ITaskProgress Progress {
            get { return _Progress; }
            set { _Progress = value; }
        }
        #endregion
    }
}
