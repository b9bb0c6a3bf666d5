using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Services;

namespace DevExpress.CodeAnalysis.LinkedIdentifiers {
	/// <summary>
	/// The engine's linked identifiers: groups of ranges in a file, each group under its own name. The active link is the
	/// one of the active document that holds the caret of the active view. Registered with the ServiceLocator while the
	/// engine runs.
	/// </summary>
	[Export(typeof(ILinkedIdentifierServices))]
	[Export(typeof(IStartable))]
	public class LinkedIdentifierServices : ILinkedIdentifierServices, IStartable {
		sealed class LinkedIdentifier : ILinkedIdentifier {
			public string FilePath { get; set; }
			public int StartPosition { get; set; }
			public int Length { get; set; }
			public string PropagationGroup { get; set; }
			public bool IsNavField { get; set; }
		}

		readonly List<LinkedIdentifier> links = new List<LinkedIdentifier>();
		int groupCount;

		[Import(AllowDefault = true)]
		public IActiveContextServices ActiveContext { get; set; }

		public event EventHandler NavFieldsStopped;

		public IEnumerable<ILinkedIdentifier> GetLinksInFile(string filePath) {
			lock (links)
				return links.Where(l => SameFile(l.FilePath, filePath)).ToList();
		}
		static bool SameFile(string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		public string Link(string filePath, IEnumerable<KeyValuePair<int, int>> ranges, bool isNavField) {
			lock (links) {
				string group = "Link" + (++groupCount);
				foreach (KeyValuePair<int, int> range in ranges)
					links.Add(new LinkedIdentifier { FilePath = filePath, StartPosition = range.Key, Length = range.Value, PropagationGroup = group, IsNavField = isNavField });
				return group;
			}
		}

		public ILinkedIdentifier ActiveLink {
			get {
				var view = ActiveContext?.GetActiveTextView();
				string filePath = ActiveContext?.GetActiveTextDocument()?.FilePath;
				if (view == null || filePath == null)
					return null;
				int caret = view.Caret.CaretPosition;
				lock (links)
					return links.LastOrDefault(l => SameFile(l.FilePath, filePath) && l.StartPosition <= caret && caret <= l.StartPosition + l.Length);
			}
		}

		public void BreakGroup(ILinkedIdentifier link) {
			if (link != null)
				BreakGroup(link.PropagationGroup);
		}
		public void BreakGroup(string propagationGroup) {
			bool navFieldsStopped;
			lock (links) {
				bool hadNavFields = links.Any(l => l.IsNavField);
				links.RemoveAll(l => l.PropagationGroup == propagationGroup);
				navFieldsStopped = hadNavFields && !links.Any(l => l.IsNavField);
			}
			if (navFieldsStopped)
				NavFieldsStopped?.Invoke(this, EventArgs.Empty);
		}

		public int Order => 0;
		public void Start() {
			ServiceLocator.Register<ILinkedIdentifierServices>(this);
		}
		public void Stop() {
			if (ServiceLocator.LinkedIdentifierService == this)
				ServiceLocator.Register<ILinkedIdentifierServices>(null);
		}
	}
}
