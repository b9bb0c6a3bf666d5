/*
 * Declares one facade over Visual Studio's shell and editor. It covers generic and GUID-based
 * service queries, conversions between the several representations of an open document and its
 * views, and Microsoft.CodeAnalysis workspace and project lookups. It also covers solution and
 * file actions, plus a set of shell service interfaces exposed as read-only properties.
 * OpenFileViewType selects which view OpenFile opens.
 */
using System;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.Platform;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE80;
using System.Collections.Generic;
using EnvDTE;
using Microsoft.VisualStudio.Text;
using System.Windows;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.VisualStudio
{
    /// <summary>
    /// Passed to OpenFile to choose between a file's code view and its designer view.
    /// </summary>
    public enum OpenFileViewType
    {
        Code,
        Designer
    }

    public interface IVsServices
    {
        /// <summary>
        /// There are three query forms. The first queries by a service type and returns an
        /// interface type, the second queries by service GUID, and the third is a non-generic form
        /// that takes the interface as a Type and returns object, for callers without a
        /// compile-time type.
        /// </summary>
        TInterface Query<TService, TInterface>() where TService : class where TInterface : class;
        TInterface Query<TInterface>(Guid serviceId) where TInterface : class;
        object Query(Type TInterface, Guid serviceId);
        /// <summary>
        /// The component model gives access to editor services registered through MEF;
        /// GetComponentModelService asks it for one of them by type.
        /// </summary>
        IComponentModel GetComponentModel();
        TService GetComponentModelService<TService>() where TService : class;
        IVsEditorAdaptersFactoryService GetEditorAdaptersFactoryService();
        /// <summary>
        /// These lookups go from an editor ITextDocument to its Microsoft.CodeAnalysis Workspace,
        /// document, related documents or project, or to the matching EnvDTE.Document.
        /// </summary>
        Workspace GetWorkspace(ITextDocument textDocument);
        IEnumerable<Microsoft.CodeAnalysis.Document> GetRelatedDocuments(ITextDocument textDocument);
        Microsoft.CodeAnalysis.Document GetCodeAnalysisDocument(ITextDocument textDocument);
        EnvDTE.Document GetDteDocument(ITextDocument textDocument);
        Microsoft.CodeAnalysis.Project GetProjectForDocument(string filePath);
        Microsoft.CodeAnalysis.Project GetProjectForDocument(ITextDocument document);
        IVsWindowFrame GetActiveDocumentFrame();
        IVsWindowFrame GetActiveVsWindowFrame();
        IVsTextView GetActiveVsTextView();
        IWpfTextView GetActiveWpfTextView();
        /// <summary>
        /// Converts between the legacy IVsTextView adapter and the WPF editor view, one method for
        /// each direction.
        /// </summary>
        IWpfTextView GetWpfTextView(IVsTextView vsTextView);
        IVsTextView GetVsTextView(ITextView view);
        /// <summary>
        /// Six overloads reach an ITextDocument from a WPF view, a text buffer, an EnvDTE document,
        /// a legacy text view, a document data object or a running document table cookie.
        /// </summary>
        ITextDocument GetTextDocument(IWpfTextView wpfTextView);
        ITextDocument GetTextDocument(ITextBuffer textBuffer);
        ITextDocument GetTextDocument(EnvDTE.Document doc);
        ITextDocument GetTextDocument(IVsTextView vsTextView);
        ITextDocument GetTextDocumentFromData(object docData);
        ITextDocument GetTextDocumentFromCookie(uint docCookie);
        IVsTextBuffer GetTextBufferAdapter(ITextBuffer textBuffer);
        IWpfTextViewHost GetWpfTextViewHost(IWpfTextView wpfTextView);
        ITextDocument GetActiveTextDocument();
        IEditorOperations GetEditorOperations(IWpfTextView view);
        ITextBufferUndoManager GetTextBufferUndoManager(IWpfTextView view);
        System.IServiceProvider GetVisualStudioServiceProvider();
        /// <summary>
        /// Solution and file actions. OpenFile takes an OpenFileViewType, and
        /// SearchProjectsForRelativePath returns a bool with the resolved path in an out parameter.
        /// </summary>
        void OpenSolution(string solutionFilePath);
        void CancelBuildIfNeeded();
        void CloseActiveSolution();
        void CloseActiveSolution(bool save);
        bool OpenCodeFile(string filePath);
        bool SearchProjectsForRelativePath(string filePath, out string absolutePath);
        bool OpenFile(string filePath, OpenFileViewType viewType);
        /// <summary>
        /// Nullable like the result of WPF's Window.ShowDialog, so null is a possible outcome
        /// distinct from true or false.
        /// </summary>
        Nullable<bool> ShowModal(System.Windows.Window window);
        void ExecuteCommand(string commandName);
        Microsoft.VisualStudio.TextManager.Interop.IVsLanguageInfo QueryLanguageService(Guid languageServiceId);

        /// <summary>
        /// Shell services exposed as properties, from the DTE2 automation model to the running
        /// document table, solution, build manager, status bar and UI shell.
        /// </summary>
        DTE2 DTE { get; }
        string CurrentColorThemeName { get; }
        Guid CurrentColorThemeGuid { get; }
        IVsCmdNameMapping VsCmdNameMapping { get; }
        IVsFontAndColorCacheManager VsFontAndColorCacheManager { get; }
        IVsFontAndColorStorage VsFontAndColorStorage { get; }
        IVsHiddenTextManager VsHiddenTextManager { get; }
        IVsLinkedUndoTransactionManager VsLinkedUndoTransactionManager { get; }
        IVsQueryEditQuerySave2 VsQueryEditQuerySave { get; }
        IVsRunningDocumentTable VsRunningDocumentTable { get; }
        IVsSccManager2 VsSccManager { get; }
        IVsSccToolsOptions VsSccToolsOptions { get; }
        IVsDebugger VsShellDebugger { get; }
        IVsMonitorSelection VsShellMonitorSelection { get; }
        IVsShell VsShell { get; }
        IVsSolution2 VsSolution { get; }
        IVsSolutionBuildManager2 VsSolutionBuildManager { get; }
        IVsTextOut VsTextOut { get; }
        IVsTextManager VsTextManager { get; }
        IVsToolboxClipboardCycler VsToolboxClipboardCycler { get; }
        IVsTrackProjectDocuments2 VsTrackProjectDocuments { get; }
        IVsUIShell VsUIShell { get; }
        IVsUIShell2 VsUIShell2 { get; }
        EnvDTE.IVsProfferCommands VsProfferCommands { get; }
        IVsStatusbar VsStatusbar { get; }
        Microsoft.VisualStudio.Shell.Interop.ILocalRegistry3 LocalRegistry { get; }
        IVsUIHierarchyWindow VsUIHierarchyWindow { get; }

        VisualStudioVersions VSVersion { get; }
        EnvDTE.Window ActiveWindow { get; }
    }
}
