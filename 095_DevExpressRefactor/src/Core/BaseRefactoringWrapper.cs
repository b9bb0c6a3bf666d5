/*
 * Adapts a BaseRefactoring to a CodeRush ContentProvider. The constructor configures the provider
 * and subscribes to its events; each handler then builds a RefactoringContext from the event
 * arguments, or passes them on, and hands the work to the refactoring. The assignStrings flag
 * decides where the display text comes from. When true, the provider's name and description are
 * copied once at construction; when false, hint and menu captions are filled in on each
 * availability check instead.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
    public class BaseRefactoringWrapper {
        private ContentProvider _Provider;
        private BaseRefactoring _Refactoring;
        private bool _AssignStrings;

        public BaseRefactoringWrapper(ContentProvider provider, BaseRefactoring refactoring) : this(provider, refactoring, false) { }

        public BaseRefactoringWrapper(ContentProvider provider, BaseRefactoring refactoring, bool assignStrings) {
            _Provider = provider;
            _Refactoring = refactoring;
            _AssignStrings = assignStrings;
            InitializeProvider(assignStrings);
        }

        private void InitializeProvider(bool assignStrings) {
            _Provider.ActionHintText = "";
            _Provider.AutoActivate = true;
            _Provider.AutoUndo = true;
            if (assignStrings)
                _Provider.ProviderName = _Refactoring.Name;
            // Without assignStrings the description is cleared and the provider name is left as it
            // was.
            _Provider.Description = assignStrings ? _Refactoring.Description : "";
            _Provider.Register = true;

            _Provider.CheckAvailability += new CheckAvailabilityEventHandler(CheckAvailability);
            _Provider.LanguageSupported += new LanguageSupportedEventHandler(LanguageSupported);
            _Provider.Apply += new ApplyRefactoringEventHandler(Apply);
            _Provider.PreparePreview += new PrepareRefactoringPreviewEventHandler(PreparePreview);
            _Provider.HidePreview += new HideRefactoringPreviewEventHandler(HidePreview);
        }

        private void LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = _Refactoring.LanguageSupported(ea.LanguageID);
        }

        private void CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            // Starts at Unavailable so that an early return, for a missing view, document or
            // active code element, reports the refactoring as not offered.
            ea.Availability = RefactoringAvailability.Unavailable;
            if (ea.TextView == null || ea.TextDocument == null || ea.CodeActive == null)
                return;

            RefactoringContext context = new RefactoringContext(ea);
            ea.Availability = _Refactoring.CheckAvailability(context);
            if (_AssignStrings)
                return;
            
            // Reached only when assignStrings was false. Each of these three states gets the
            // refactoring's description, caption and name, so the text is set on every check
            // rather than once.
            if (ea.Availability == RefactoringAvailability.Available || ea.Availability == RefactoringAvailability.SoftUnavailable || ea.Availability == RefactoringAvailability.HardUnavailable) {
                ea.HintText = _Refactoring.Description;
                ea.HintCaption = _Refactoring.Caption;
                ea.MenuCaption = _Refactoring.Name;
            }
        }

        private void Apply(object sender, ApplyRefactoringEventArgs ea) {
            RefactoringContext context = new RefactoringContext(ea);
            _Refactoring.Execute(context);
        }
        
        private void PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            bool doUndo;
            _Refactoring.DoPrepareForPreview(ea, out doUndo);
        }

        private void HidePreview(object sender, HideContentPreviewEventArgs ea) {
            _Refactoring.DoHidePreview(ea);
        }
    }
}
