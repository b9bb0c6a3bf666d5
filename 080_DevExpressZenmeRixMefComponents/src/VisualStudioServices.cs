/*
 * Static properties, settable only from within this assembly, hold editor services that helpers
 * such as TextViewServices read. Each property is null until it is assigned. GetTextViewHost finds
 * a view's WPF host by asking the view's adapter, through its IVsUserData store, for the object
 * filed under the IWpfTextViewHost guid.
 */
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.MefComponents {
    public class VisualStudioServices {
        public static IVsEditorAdaptersFactoryService VsEditorAdaptersFactoryService { get; internal set; }
        public static ITextDocumentFactoryService VsTextDocumentFactoryService { get; internal set; }
        public static ISmartTagBroker SmartTagBroker { get; internal set; }
        public static IIntellisenseSessionStackMapService IntellisenseService { get; internal set; }
        public static IOutliningManagerService OutliningManagerService { get; internal set; }
        public static IEditorFormatMapService EditorFormatMapService { get; internal set; }
        public static IEditorOperationsFactoryService EditorOperationsFactoryService { get; internal set; }
        public static ICompletionBroker CompletionBroker { get; internal set; }
        public static IWpfTextViewHost GetTextViewHost(ITextView textView) {
            if (VsEditorAdaptersFactoryService == null)
                return null;
            // Null is returned when the factory is unset or the adapter does not implement
            // IVsUserData.
            IVsUserData userData = VsEditorAdaptersFactoryService.GetViewAdapter(textView) as IVsUserData;
            if (userData == null)
                return null;
            object d;
            // The guid is copied into a local because GetData takes it by ref, and a static
            // readonly field cannot be passed by ref here.
            System.Guid guidIWpfTextViewHost = DefGuidList.guidIWpfTextViewHost;
            // The result code of GetData is not checked, and its output is cast directly to the
            // host type.
            userData.GetData(ref guidIWpfTextViewHost, out d);
            return (IWpfTextViewHost)d;
        }
    }
}
