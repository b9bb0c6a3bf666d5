/*
 * Passes the code issue worker's events on to an ITaskProgress. When a solution-wide analysis
 * starts, it starts the progress with the number of files, and it does nothing for a null or empty
 * file set. Each canceled file check, and each progress update, advances the progress, and updates
 * also show the path of the file being checked. A null progress object turns every handler into a
 * no-op after any base call.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    public class StandAloneCodeIssueWorker : CodeIssueWorkerBase {
        CodeRush.StructuralParser.CodeAnalysis.ITaskProgress _Progress;
        public StandAloneCodeIssueWorker(CodeIssueWorkerCallback callback, CodeIssueWorkerEnvironment environment, CodeRush.StructuralParser.CodeAnalysis.ITaskProgress progress)
            : base(callback, environment) {
            _Progress = progress;
        }
        protected override void OnSolutionWideAnalysisStarted(IEnumerable<SourceFile> files){
            if(files == null)
                return;
            // The sequence is copied into a list so that it is enumerated only once here, to get
            // the count.
            List<SourceFile> fileList = new List<SourceFile>(files);
            if(fileList.Count == 0)
                return;
            if(_Progress != null)
                _Progress.Start(fileList.Count);
        }
        protected override void OnFileCheckCanceled(SourceFile fileNode){
            base.OnFileCheckCanceled(fileNode);
            if(_Progress == null)
                return;
            _Progress.UpdateProgress();
        }
        protected override void OnProgressUpdated(UpdateProgressInfo info) {
            if(_Progress == null)
                return;
            _Progress.ProgressMessage("Processing solution items:");
            _Progress.ShowMessage("Checking file:");
            _Progress.ShowMessage(info.File);
            _Progress.UpdateProgress();
        }
    }
}
