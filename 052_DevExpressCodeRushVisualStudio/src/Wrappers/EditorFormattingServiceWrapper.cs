/*
 * Asks Roslyn's internal IEditorFormattingService for the text changes that typing a character at
 * a position would cause. The interface is looked up by name in the assembly that defines
 * IPeekableItemFactory. The service is then obtained from the document's project language services
 * through the generic GetService closed over that type. GetFormattingChangesAsync is located on
 * the service's concrete type by its exact four-parameter signature and invoked with the caller's
 * arguments.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Wrappers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Editor.Peek;
using Microsoft.CodeAnalysis.Host;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualStudio.Wrappers {
    [Export(typeof(IEditorFormattingServiceWrapper))]
    class EditorFormattingServiceWrapper : IEditorFormattingServiceWrapper {
        public Task<IList<TextChange>> GetFormattingChangesAsync(Document document, char typedChar, int position, CancellationToken cancellationToken) {
            // A missing assembly, type, service or method returns this already-completed task
            // whose list is null, so callers must handle a null list rather than an exception.
            Task<IList<TextChange>> result = Task.FromResult<IList<TextChange>>(null);
            Assembly asm = typeof(IPeekableItemFactory).Assembly;
            if(asm == null)
                return result;
            var serviceType = asm.GetType("Microsoft.CodeAnalysis.Editor.IEditorFormattingService");
            if(serviceType == null)
                return result;
            HostLanguageServices langServices = document.Project.LanguageServices;
            if(langServices == null)
                return result;
            MethodInfo getServiceMethod = langServices.GetType().GetMethod("GetService", BindingFlags.Public | BindingFlags.Instance);
            if(getServiceMethod == null)
                return result;
            var method = getServiceMethod.MakeGenericMethod(serviceType);
            if(method == null)
                return result;
            object service = method.Invoke(langServices, null);
            if(service == null)
                return result;
            MethodInfo getFormattingChangesAsyncMethod = service.GetType().GetMethod("GetFormattingChangesAsync", new[] {
                typeof(Document), typeof(char), typeof(int), typeof(CancellationToken)
            } );
            if(getFormattingChangesAsyncMethod == null)
                return result;
            return getFormattingChangesAsyncMethod.Invoke(service, new object[] { document, typedChar, position, cancellationToken }) as Task<IList<TextChange>>;
        }
    }
}
