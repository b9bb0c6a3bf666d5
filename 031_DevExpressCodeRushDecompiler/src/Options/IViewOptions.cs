using System.Collections.Generic;
using DevExpress.CodeRush.Decompiler.ViewModel;

namespace DevExpress.CodeRush.Decompiler.Options {
    /// <summary>
    /// Declaration order gives ExceptionCallStack the value 0, so it is the default.
    /// </summary>
    public enum ErrorMessaging {
        ExceptionCallStack,
        NotSupported
    }
    public interface IViewOptions {
        ErrorMessaging ErrorMessaging { get; set; }
        bool ShowMembersWithBodyForType { get; set; }
        bool ShowCompilerGeneratedCode { get; set; }
        bool WrapToParent { get; set; }
        bool ShowDecompiledByCodeRush { get; set; }
        bool ShowAssemblyInfo { get; set; }
        bool ShowMemberFullName { get; set; }
        string LastViewedAssemblyFolder { get; set; }
        string LastViewedAssembly { get; set; }
        string LastViewedMetadata { get; set; }
        IEnumerable<string> LastLoaded { get; set; }
        /// <summary>
        /// Takes a page history item so the last-viewed properties can be updated from the current
        /// view.
        /// </summary>
        void UpdateLastViewedInfo(PageHistoryItem currentView);
    }
}
