/*
 * Declares a factory contract that returns a task progress object for a given name.
 */
namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

    public interface ITaskProgressFactory {
        ITaskProgress GetTaskProgress(string name);
    }
}
