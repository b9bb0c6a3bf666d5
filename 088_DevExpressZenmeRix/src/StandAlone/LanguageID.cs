/*
 * Declares contracts for standalone use: loading a solution element from a path, reporting
 * progress messages with a cancel flag, and finding an EnvDTE project by name. It also declares an
 * enum of language identifiers.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.StandAlone {
    public interface ISolutionLoader {
        SolutionElement LoadFrom(string path);
    }
    public interface IProgressCallback {
        void Message(string format, params string[] args);
        void Message(string message);
        void Start(int count);
        void UpdateProgress();
        bool Canceled { get; }
        void ProgressMessage(string p);
    }
    public interface IGetEnvDTEProject {
        EnvDTE.Project GetProjectByName(string name);
    }
    public enum LanguageID {
        None,
        CSharp,
        Basic,
        Basic_90,
        Cpp,
        CppMe,
        Html,
        JavaScript,
        FSharp,
        FSharpLight,
        Xaml,
        Xml
    }
}
