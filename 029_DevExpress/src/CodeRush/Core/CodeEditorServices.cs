/*
 * Keeps editor-wide selection state: at most one active selector at a time and an optional text
 * selector helper. ActivateSelector and DeactivateSelector must be called in pairs with the same
 * selector. Readers of TextSelectorHelper should check HasTextSelectorHelper first, because the
 * getter throws when no helper is registered.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    public class CodeEditorServices : Service
    {
        public const string ExtensionName = "CodeEditorUtils";

        private SelectorBase _ActiveSelector;
        private ITextSelectorHelper _TextSelectorHelper;

        public CodeEditorServices()
            : base()
        {
            _ActiveSelector = null;
        }

        private void ValidateTextSelectorHelper()
        {
            if (!HasTextSelectorHelper)
                throw(new Exception("CodeEditorServices: TextSelectorHelper must be registered before calling."));
        }

        protected internal override string Name
        {
            get { return "CodeEditor"; }
        }

        /// <summary>
        /// Throws even when the same selector is activated twice, so each activation needs a
        /// matching DeactivateSelector before another selector can start.
        /// </summary>
        public void ActivateSelector(SelectorBase selector)
        {
            if (selector == null)
                throw (new ArgumentNullException("selector"));
            if (_ActiveSelector != null)
            {
                string message = string.Format("Can't activate two selectors at the same time.");
                throw new Exception(message);
            }
            _ActiveSelector = selector;
        }

        /// <summary>
        /// Succeeds only for the exact instance now active. Any other selector, or any call while
        /// none is active, throws with both selectors in the message.
        /// </summary>
        public void DeactivateSelector(SelectorBase selector)
        {
            if (_ActiveSelector != null && _ActiveSelector == selector)
            {
                _ActiveSelector = null;
                return;
            }

            string message = string.Format("Can't deactivate {0} selector while {1} is active.", selector, _ActiveSelector);
            throw new Exception(message);
        }

        /// <summary>
        /// Replaces any helper already registered, without notice.
        /// </summary>
        public void RegisterTextSelectorHelper(ITextSelectorHelper service)
        {
            if (service == null)
                throw (new ArgumentNullException("service"));
            _TextSelectorHelper = service;
        }

        public void UnRegisterTextSelectorHelper()
        {
            _TextSelectorHelper = null;
        }

        //
        // Properties.
        //
        public bool HasTextSelectorHelper { get { return _TextSelectorHelper != null; } }
        public SelectorBase ActiveSelector { get { return _ActiveSelector; } }
        /// <summary>
        /// A selector can be held here yet report itself inactive, so this is stricter than
        /// ActiveSelector != null.
        /// </summary>
        public bool SelectorIsActive { get { return ActiveSelector != null && ActiveSelector.IsActive; } }
        public ITextSelectorHelper TextSelectorHelper
        {
            get
            {
                ValidateTextSelectorHelper();
                return _TextSelectorHelper;
            }
        }
    }
}
