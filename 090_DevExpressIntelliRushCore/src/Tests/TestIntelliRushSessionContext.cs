/*
 * Wraps a real IntelliRushSessionContext built from a given completion session and forwards most
 * members to it, so tests get its services and settings. Editor and IsNativeIntellisense are kept
 * on the wrapper instead. Editor starts as a TestEditorService whose text tests set by hand, and
 * VisualElement is always null.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.IntelliRush.Core.Tests {
    class TestIntelliRushSessionContext : IIntelliRushSessionContext {
        /// <summary>
        /// The inner context is created in the constructor and never replaced; every forwarded
        /// getter and setter reads or writes this instance.
        /// </summary>
        IntelliRushSessionContext _IntelliRushSessionContext;
        #region "Reroute" properties and methods 
        public bool IsInsideEditor { get { return _IntelliRushSessionContext.IsInsideEditor; } }
        public string Language {
            get { return _IntelliRushSessionContext.Language; }
        }
        public FilterService Filter { get { return _IntelliRushSessionContext.Filter; } }
        public IntellisenseService Intellisense { get { return _IntelliRushSessionContext.Intellisense; } }
        public IEngineService Engine { get { return _IntelliRushSessionContext.Engine; } }
        public IExpansionService Expansion { get { return _IntelliRushSessionContext.Expansion; } }
        /// <summary>
        /// Editor is not forwarded, and its setter lets a test swap in another editor service.
        /// </summary>
        public EditorService Editor { get; set; }
        public bool IsNativeIntellisense { get; set; }
        public bool InsertCharacter {
            get { return _IntelliRushSessionContext.InsertCharacter; }
            set { _IntelliRushSessionContext.InsertCharacter = value; }
        }
        public bool InsertArgumentList {
            get { return _IntelliRushSessionContext.InsertArgumentList; }
            set { _IntelliRushSessionContext.InsertArgumentList = value; }
        }
        public int TapDelay {
            get { return _IntelliRushSessionContext.TapDelay; }
            set { _IntelliRushSessionContext.TapDelay = value; }
        }
        public bool HighlightText {
            get { return _IntelliRushSessionContext.HighlightText; }
            set { _IntelliRushSessionContext.HighlightText = value; }
        }
        public bool HandleHomeEnd {
            get { return _IntelliRushSessionContext.HandleHomeEnd; }
            set { _IntelliRushSessionContext.HandleHomeEnd = value; }
        }
        #endregion
        public System.Windows.Media.Visual VisualElement {
            get {
                return null;
            }
        }

        public TestIntelliRushSessionContext(ICompletionSession session) {
            _IntelliRushSessionContext = new IntelliRushSessionContext(session);
            // The inner context is created first. The editor then receives this wrapper rather
            // than the inner context, so it reaches the forwarded services and the test's own
            // Editor through it.
            Editor = new TestEditorService(this);
        }
    }
}
