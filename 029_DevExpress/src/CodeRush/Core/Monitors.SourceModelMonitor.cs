/*
 * Raises a language-element-activated event whenever the element at the caret changes. Caret and
 * parse handlers are subscribed only after ZenmeRix loads. Both handlers go through
 * CheckActiveElement, which compares the current element with the last one reported. Closing that
 * element's document forgets it.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    internal sealed class SourceModelMonitor : Monitor
    {
        /// <summary>
        /// The element last reported as activated. It is sent as the previous element in the next
        /// activation event.
        /// </summary>
        private LanguageElement _Element = null;

        #region InitializeMonitor - internal override
        protected internal override void InitializeMonitor(InitializeCause cause)
        {
            _Element = null;

            // Caret and parse handlers are attached only once ZenmeRix has loaded; FinalizeMonitor
            // detaches them.
            EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
            EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentClosing);

            DevExpress.CodeRush.Diagnostics.Events.Log.SendMsg("Source model monitor initialized.");
        }
        #endregion

        #region FinalizeMonitor - internal override
        protected internal override void FinalizeMonitor(FinalizeCause cause)
        {
            // Removing a handler that was never added is a no-op, so this is harmless if ZenmeRix
            // never loaded.
            EventNexus.CaretMoved -= new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.AfterParse -= new AfterParseEventHandler(ehAfterParse);
            EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentClosing);

            _Element = null;

            DevExpress.CodeRush.Diagnostics.Events.Log.SendMsg("Source model monitor finalized.");
        }
        #endregion

        #region Name - internal override
        protected internal override string Name
        {
            get { return "SourceModelMonitor"; }
        }
        #endregion

        #region Control management
        #region ehZenmeRixLoaded - routine
        private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            // The handler unsubscribes itself, so the caret and parse handlers are attached only
            // once.
            EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);

            EventNexus.CaretMoved += new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.AfterParse += new AfterParseEventHandler(ehAfterParse);
        }
        #endregion
        #endregion

        #region ehAfterParse - routine
        private void ehAfterParse(AfterParseEventArgs ea)
        {
            // The after-parse path reads the active element without requesting another parse.
            CheckActiveElement(false);
        }
        #endregion
        #region ehCaretMoved - routine
        private void ehCaretMoved(CaretMovedEventArgs ea)
        {
            CheckActiveElement(true);
        }
        #endregion
        #region ehDocumentClosing - routine
        private void ehDocumentClosing(DocumentEventArgs ea)
        {
            // Dropping the reference means the next activation carries a null previous element
            // instead of a node from the closed document.
            if (_Element != null && ea.Document == _Element.Document)
                _Element = null;
        }
        #endregion

        #region CheckActiveElement - routine
        private void CheckActiveElement(bool canParse)
        {
            if (CodeRush.IDE.ShuttingDown)
                return;

            LanguageElement languageElement = null;

            if (canParse)
                languageElement = CodeRush.Source.Active;
            else
                languageElement = CodeRush.Source.ActiveWithoutParse;

            // No event is raised when there is no element or when the caret stays inside the same
            // element.
            if (languageElement == null || languageElement == _Element)
                return;

            Document document = CodeRush.Documents.Active;
            if (document == null)
                return;

            // The event is raised before _Element is updated, so it carries the old element as the
            // previous one. If no document is active, _Element is left unchanged and the same
            // element is retried on the next call.
            EventNexus.OnLanguageElementActivated(new LanguageElementActivatedEventArgs(document, languageElement, _Element));
            _Element = languageElement;
        }
        #endregion
    }
}
