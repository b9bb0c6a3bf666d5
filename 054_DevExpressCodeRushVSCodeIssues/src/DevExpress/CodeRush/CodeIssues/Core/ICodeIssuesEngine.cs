using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.CodeIssues.Core {
	/// <summary>Finds the code issues of the active solution, project or document, and keeps those it found up to date.</summary>
	public interface ICodeIssuesEngine {
		void Start();
		void Stop();
		bool CanAnalyzeActiveSolution();
		bool CanAnalyzeActiveProject();
		bool CanAnalyzeActiveDocument();
		Solution GetActiveSolution();
		Project GetActiveProject();
		Document GetActiveDocument();
		/// <summary>Analyzes the documents; their issues replace those found before, in any document.</summary>
		Task<IReadOnlyList<CodeIssue>> AnalyzeAsync(IEnumerable<Document> documents);
		/// <summary>The issues of the last analysis, as kept up to date since.</summary>
		IReadOnlyList<CodeIssue> Issues { get; }
		event EventHandler IssuesChanged;
	}
}
