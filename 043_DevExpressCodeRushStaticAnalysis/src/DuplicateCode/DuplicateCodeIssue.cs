/*
 * Models a warning for one occurrence of duplicated code, keeping its duplicate item and analysis
 * level while the base class stores the cluster as Data. GetCluster reads the cluster back, and
 * GetRelatedLocations uses it to list the cluster's locations after the base ones. Reporting is
 * allowed but does nothing.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode{
	[Serializable]
	public class DuplicateCodeIssue : CodeIssue{
		private DuplicateCodeItem _DuplicateCodeItem;
		private DuplicateCodeAnalysisBlockLevel _AnalysisLevel;
		public DuplicateCodeIssue(CodeIssueProvider provider, SourceRange range, DuplicateCodeItem item, DuplicateCodeCluster cluster, DuplicateCodeAnalysisBlockLevel level)
			: base(provider, range, CodeIssueType.Warning, "Duplicate code", cluster)
		{
			_DuplicateCodeItem = item;
			_AnalysisLevel = level;
		}

		/// <summary>
		/// Yields one location per duplicate in the cluster, including this issue's own item; the
		/// project name stays empty when the file has no project.
		/// </summary>
		private IEnumerable<CodeIssueRelatedLocation> GetRelatedLocations(DuplicateCodeCluster cluster){
			if (cluster == null) yield break;

			foreach (DuplicateCodeItem duplicateCodeItem in cluster.Duplicates) {
				SourceFile file = duplicateCodeItem.FirstNode.FirstFile as SourceFile;
				string projectName = string.Empty;
				IProjectElement project = file.Project;
				if (project != null) {
					projectName = project.FullName;
				}
				CodeIssueRelatedLocation newlocation = new CodeIssueRelatedLocation(projectName, file.Name, duplicateCodeItem.Range);
				// Tagging each location with its item lets a consumer of the location get back to
				// the duplicate it points at.
				newlocation.Tag = duplicateCodeItem;
				yield return newlocation;
			}
		}

		protected DuplicateCodeAnalysisBlockLevel AnalysisLevel{
			get { return _AnalysisLevel; }
		}

		public override IEnumerable<CodeIssueRelatedLocation> GetRelatedLocations() {
			// Base locations come first, then the cluster's duplicates in cluster order.
			foreach (CodeIssueRelatedLocation location in base.GetRelatedLocations()) {
				yield return location;
			}
			DuplicateCodeCluster cluster = GetCluster();
			foreach (CodeIssueRelatedLocation location in GetRelatedLocations(cluster)) {
				yield return location;
			}
		}

		public override void ReportIssue() {
		}

		public DuplicateCodeCluster GetCluster() {
			// Null when Data is not a cluster, in which case the private GetRelatedLocations
			// yields nothing.
			return Data as DuplicateCodeCluster;
		}

		public DuplicateCodeItem DuplicateCodeItem{
			get {
				return _DuplicateCodeItem;
			}
		}

		public override bool CanReportIssue{
			get{
				return true;
			}
		}
	}
}
