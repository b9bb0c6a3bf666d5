/*
 * A service facade that forwards linked-identifier operations to two static engines, one for
 * single documents and one spanning several documents. The engines are installed through internal
 * static setters, each of which holds only one non-null value at a time. The Engine and
 * MultiDocumentEngine getters ask the loader to demand the matching service when no engine is set,
 * log a failure, and return whatever is set afterwards. Most forwarding members test the backing
 * field first and return an empty array, null, false or nothing when no engine exists, so they
 * never trigger a demand load. GetStorage, ActiveStorage and ActiveLink go through the getter
 * instead and so can demand-load.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common; 

namespace DevExpress.CodeRush.Core
{
    public sealed class LinkedIdentifierServices : Service, ILinkedIdentifierEngine, IMultiDocumentLinkedIdentifierEngine
    {
        /// <summary>
        /// Static, so every instance of the service forwards to the same engines.
        /// </summary>
        private static ILinkedIdentifierEngine _Engine;

        private static IMultiDocumentLinkedIdentifierEngine _MultiDocumentEngine;

        /// <summary>
        /// Per-instance storage behind both the old and new spellings of the propagation property.
        /// </summary>
        private ILinkedIdentifierPropogation _LinkedIdentifierPropagation;
      
        /// <summary>
        /// A demand attempt happens on each read while the field is null; the result is a flags
        /// value, so failure is tested by masking rather than equality.
        /// </summary>
        internal static ILinkedIdentifierEngine Engine
        {
            get
            {
                if (_Engine == null)
                {
                    DemandResult result = CodeRush.LoaderEngine.DemandService("LinkedIdentifiers");
                    if ((result & DemandResult.DemandFailed) == DemandResult.DemandFailed)
                        DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Attempt to demand LinkedIdentifierServices has failed.");
                }
                // May still be null if the demand did not install an engine.
                return _Engine;
            }
            set
            {
                // Replacing an engine with another non-null engine throws; assigning null first
                // clears it so a new engine can be installed.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("LinkedIdentifierServices.Engine is already set.");
                _Engine = value;
            }
        }

        internal static IMultiDocumentLinkedIdentifierEngine MultiDocumentEngine
        {
            get
            {
                if (_MultiDocumentEngine == null)
                {
                    // Demands the multi-document service by its own name, separate from
                    // "LinkedIdentifiers".
                    DemandResult result = CodeRush.LoaderEngine.DemandService("MultiDocumentLinkedIdentifiers");
                    if ((result & DemandResult.DemandFailed) == DemandResult.DemandFailed)
                        DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Attempt to demand LinkedIdentifierServices has failed.");
                }
                return _MultiDocumentEngine;
            }
            set
            {
                if (_MultiDocumentEngine != null && value != null)
                    throw new InvalidOperationException("LinkedIdentifierServices.MultiDocumentEngine is already set.");
                _MultiDocumentEngine = value;
            }

        }

        internal LinkedIdentifierServices() { }
        
        /// <summary>
        /// Matches the name Engine demands, "LinkedIdentifiers".
        /// </summary>
        protected internal override string Name
        {
            get { return "LinkedIdentifiers"; }
        }



        #region ILinkedIdentifierEngine

        public ILinkedIdentifier[] Find(TextDocument textDoc, SourceRange range, LinkedIdentifierFindOptions options)
        {
            // Tests the field, not the property, so a missing engine yields a new empty array
            // instead of a demand load.
            if(_Engine == null)
                return new ILinkedIdentifier[0];
            return Engine.Find(textDoc, range, options);
        }

        public ILinkedIdentifier[] Find(TextDocument textDoc, SourceRange range)
        {
            if (_Engine == null)
                return new ILinkedIdentifier[0];
            return Engine.Find(textDoc, range);
        }

        /// <summary>
        /// Both spellings share one field; this older one stores and returns the value as is.
        /// </summary>
        [Obsolete("Use LinkedIdentifierPropagation")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ILinkedIdentifierPropogation LinkedIdentifierPropogation
        {
            get { return _LinkedIdentifierPropagation; }
            set { _LinkedIdentifierPropagation = value; }

        }
        public ILinkedIdentifierPropagation LinkedIdentifierPropagation
        {
            // The `as` cast returns null when the stored object implements only the older
            // interface.
            get { return LinkedIdentifierPropogation as ILinkedIdentifierPropagation; }
            // Stores through the older property, so either spelling sees the same value.
            set { LinkedIdentifierPropogation = value; }

        }



        #endregion //ILinkedIdentifierEngine

        #region IMultiDocumentLinkedIdentifierEngine

        public ILinkedIdentifierInfo[] FindLinkRanges(string filePath, SourceRange range)
        {
            if(_MultiDocumentEngine == null)
                return new ILinkedIdentifierInfo[0];
            return _MultiDocumentEngine.FindLinkRanges(filePath, range);
        }

        /// <summary>
        /// The explicit interface member routes to NewMultiDocumentContainer, which returns null
        /// with no multi-document engine.
        /// </summary>
        IMultiDocumentLinkedIdentifierContainter IMultiDocumentLinkedIdentifierEngine.NewContainer()
        {
            return NewMultiDocumentContainer();
        }
        public IMultiDocumentLinkedIdentifierContainter NewMultiDocumentContainer()
        {
            if(_MultiDocumentEngine == null)
                return null;
            return MultiDocumentEngine.NewContainer();
        }

        public IMultiLidContainerGroup OpenMultiLidContainerGroup()
        {
            if(_MultiDocumentEngine == null)
                return null;
            return MultiDocumentEngine.OpenMultiLidContainerGroup();
        }

        public void CloseMultiLidContainerGroup()
        {
            if(_MultiDocumentEngine == null)
                return;
            MultiDocumentEngine.CloseMultiLidContainerGroup();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddMultiLink(ITextBuffer buffer, SourceRange range, string text)
        {
            if(_MultiDocumentEngine == null)
                return;
            MultiDocumentEngine.AddMultiLink(buffer, range, text);
        }

        /// <summary>
        /// This overload and the next go to the multi-document engine by file path; the
        /// TextDocument overload below goes to the single-document engine.
        /// </summary>
        public void BreakAllLinksInRange(string filePath, SourceRange range)
        {
            if (_MultiDocumentEngine == null)
                return;
            _MultiDocumentEngine.BreakAllLinksInRange(filePath, range);
        }

        public void BreakAllLinksInRange(string filePath, SourceRange range, LinkedIdentifierFindOptions options)
        {
            if (_MultiDocumentEngine == null)
                return;
            _MultiDocumentEngine.BreakAllLinksInRange(filePath, range, options);
        }

        #endregion //IMultiDocumentLinkedIdentifierEngine

        #region Hidden Properties + Methods
        
        /// <summary>
        /// No field check here: the getter may demand-load the service before this call is
        /// forwarded.
        /// </summary>
        public ILinkedIdentifierStorage GetStorage(TextDocument textDoc)
        {
            return Engine.GetStorage(textDoc);
        }

        public void Invalidate(TextDocument textDoc)
        {
            if(_Engine == null)
                return;
            Engine.Invalidate(textDoc);
        }

        /// <summary>
        /// Forwarded as is; this class keeps no lock count of its own.
        /// </summary>
        public void LockDelete()
        {
            if(_Engine == null)
                return;
            Engine.LockDelete();
        }

        public void UnlockDelete()
        {
            if(_Engine == null)
                return;
            Engine.UnlockDelete();
        }

        public void BreakAllLinksInRange(TextDocument document, SourceRange range)
        {
            if(_Engine == null)
                return;
            Engine.BreakAllLinksInRange(document, range);
        }

        public void BreakAllLinks()
        {
            if(_Engine == null)
                return;
            Engine.BreakAllLinks();
        }

        public void ConsolidateLinks(TextDocument document, params SourceRange[] ranges)
        {
            if(_Engine == null)
                return;
            Engine.ConsolidateLinks(document, ranges);
        }

        /// <summary>
        /// False when no engine is installed; the field check keeps this read from triggering a
        /// demand load.
        /// </summary>
        public bool Active
        {
            get
            {
                if (_Engine == null)
                    return false;
                return Engine != null ? Engine.Active : false;
            }
        }

        /// <summary>
        /// Like GetStorage, reads through the demand-loading getter.
        /// </summary>
        public ILinkedIdentifierStorage ActiveStorage
        {
            get
            {
                return Engine.ActiveStorage;
            }
        }

        public ILinkedIdentifierInfo ActiveLink
        {
            get
            {
                return Engine.ActiveLink;
            }
        }

        /// <summary>
        /// Start and end of a rollback are forwarded separately, with no pairing enforced here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginLidChangeRollback()
        {
            if (_Engine == null)
                return;
            _Engine.BeginLidChangeRollback();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndLidChangeRollback()
        {
            if (_Engine == null)
                return;
            _Engine.EndLidChangeRollback();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool RollingBackLidChanges
        {
            get
            {
                if (_Engine == null)
                    return false;
                return _Engine.RollingBackLidChanges;
            }
        }

        /// <summary>
        /// Reports false when no engine exists, the same value as an engine refusing to begin.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool BeginChanges()
        {
            if (_Engine == null)
                return false;
            return _Engine.BeginChanges();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EndChanges()
        {
            if (_Engine == null)
                return false;
            return _Engine.EndChanges();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Changing
        {
            get
            {
                if (_Engine == null)
                    return false;
                return _Engine.Changing;
            }
        }

        public bool DeleteLocked
        {
            get
            {
                if (_Engine == null)
                    return false;
                return _Engine.DeleteLocked;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetOriginalText(string text)
        {
            if (_Engine == null)
                return;
            _Engine.SetOriginalText(text);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CancelSelectionRestoring()
        {
            if (_Engine == null)
                return;
            _Engine.CancelSelectionRestoring();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IntellisenseWasPropogated
        {
            get
            {
                if (_Engine == null)
                    return false;
                return _Engine.IntellisenseWasPropogated;
            }
            // Without an engine the assignment is silently dropped, and the getter keeps returning
            // false.
            set
            {
                if (_Engine == null)
                    return;
                _Engine.IntellisenseWasPropogated = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateShortcutHints(bool useDelay)
        {
            if (_Engine == null)
                return;
            _Engine.UpdateShortcutHints(useDelay);
        }

        #endregion //Hidden Properties + Methods
    }
}
