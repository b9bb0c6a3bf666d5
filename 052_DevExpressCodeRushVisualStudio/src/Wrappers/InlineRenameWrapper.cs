/*
 * Drives the editor's inline rename service through reflection to rename the text at a span and to
 * commit the active session. The service is imported as a plain object under its contract name.
 * All work is queued on the dispatcher, where exceptions are logged instead of propagating.
 * StartRenameSession queues two actions that share a captured flag: the first starts the session
 * and records whether ActiveSession became non-null, and the second types the new name only if it
 * did.
 */
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Wrappers;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualStudio.Wrappers {
    [Export(typeof(IInlineRenameWrapper))]
    class InlineRenameWrapper : IInlineRenameWrapper {
        [Import("Microsoft.CodeAnalysis.Editor.Implementation.InlineRename.InlineRenameService")]
        internal object InlineRenameService { get; set; }
        [Import]
        internal IDispatcherService DispatcherService { get; set; }
        [Import]
        internal IActiveContextServices ActiveContext { get; set; }
        /// <summary>
        /// Without a dispatcher, the action is dropped silently.
        /// </summary>
        void BeginInvoke(Action action) {
            if(DispatcherService == null)
                return;
            DispatcherService.BeginInvoke(() => { try { action(); } catch(Exception ex) { Log.SendException(ex); } });
        }
        public void StartRenameSession(Document document, TextSpan textSpan, string newName, CancellationToken cancellationToken) {
            bool sessionStarted = false;
            BeginInvoke(()=> {
                    if(cancellationToken.IsCancellationRequested)
                        return;
                    if (InlineRenameService == null)
                        return;
                    MethodInfo startInlineSessionMethod = InlineRenameService.GetType().GetMethod("StartInlineSession");
                    if (startInlineSessionMethod == null)
                        return;
                    startInlineSessionMethod.Invoke(InlineRenameService, new object[] { document, textSpan, cancellationToken });
                    PropertyInfo activeSessionProperty = InlineRenameService.GetType().GetProperty("ActiveSession", BindingFlags.NonPublic | BindingFlags.Instance);
                    sessionStarted = activeSessionProperty != null && activeSessionProperty.GetValue(InlineRenameService) != null;
                }
            );
            // This action reads the sessionStarted flag written by the first action, so it depends
            // on running after it. It edits the active text buffer rather than one looked up from
            // document.
            BeginInvoke(()=> {
                    if(cancellationToken.IsCancellationRequested)
                        return;
                    if(!sessionStarted)
                        return;
                    if(ActiveContext == null)
                        return;
                    ITextBuffer buffer = ActiveContext.GetActiveTextBuffer();
                    if(buffer == null)
                        return;
                    // Replaces the span's text with newName by deleting textSpan.Length characters
                    // from the span start and inserting at that point. For a span starting at 10
                    // with length 3 and newName "Total", characters 10 to 12 become "Total".
                    IEditPoint ep = buffer.CreateEditPoint(textSpan.Start, true);
                    if(ep == null)
                        return;
                    ep.DeleteRight(textSpan.Length);
                    ep.Insert(newName);                       
                }
            );
        }
        /// <summary>
        /// Reads the service's non-public ActiveSession and calls its Commit method with false; if
        /// the session, property or method is missing, nothing happens.
        /// </summary>
        public void CommitActiveSession(CancellationToken cancellationToken) {
            BeginInvoke(() => {
                    if(cancellationToken.IsCancellationRequested)
                        return;
                    if(InlineRenameService == null)
                        return;
                    PropertyInfo activeSessionProperty = InlineRenameService.GetType().GetProperty("ActiveSession", BindingFlags.NonPublic | BindingFlags.Instance);
                    if(activeSessionProperty == null)
                        return;
                    object activeSession = activeSessionProperty.GetValue(InlineRenameService);
                    if(activeSession == null)
                        return;
                    MethodInfo commitMethod = activeSession.GetType().GetMethod("Commit");
                    if(commitMethod == null)
                        return;
                    commitMethod.Invoke(activeSession, new object[] { false });
                }
            );
        }
    }
}
