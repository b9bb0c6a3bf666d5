/*
 * Forwards every solution, project and file-list call to each registered ISolutionProcessor in
 * registration order, so several processors act as one. Register does not check for duplicates, so
 * a processor registered twice runs twice on every call.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	public class CompositeSolutionProcessor : ISolutionProcessor {
		private List<ISolutionProcessor> _Processors;

		public CompositeSolutionProcessor() {
			this._Processors = new List<ISolutionProcessor>();
		}

		public void Register(ISolutionProcessor processor) {
			this._Processors.Add(processor);
		}

		public void ProcessSolution(SolutionElement solution) {
			foreach (ISolutionProcessor processor in this._Processors)
				processor.ProcessSolution(solution);
		}

		public void ProcessProject(ProjectElement project) {
			foreach (ISolutionProcessor processor in this._Processors)
				processor.ProcessProject(project);
		}

		public void ProcessFiles(NodeList files) {
			foreach (ISolutionProcessor processor in this._Processors)
				processor.ProcessFiles(files);
		}
	}
}
