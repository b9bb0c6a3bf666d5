/*
 * A base navigation helper holds a start element and a caret position. The first read of
 * NavigableElements calls the overridable GetNavigableElements once and caches its result.
 * AvailableJump runs the check hooks in a fixed order to decide whether a jump is offered. The
 * next and previous methods locate StartElement in the cached list with IndexOf and return its
 * neighbours. Labels join GetElementDescription with GetElementPlaceDescription for each target,
 * and subclasses change behaviour by overriding the hooks and flag properties.
 */
namespace CR_Navigation.NavExt {
	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;

	public class NavigationHelperBase {
		protected List<IElement> _NavigableElements;
		protected IElement _StartElement;
		protected List<string> _NavigableElementsDesctiptions;
		SourcePoint _Caret;

		public NavigationHelperBase(IElement start) {
			StartElement = start;
		}

		public IElement StartElement {
			get { return _StartElement; }
			set { _StartElement = value; }
		}
		/// <summary>
		/// The list is built only once, so assigning StartElement later does not rebuild it.
		/// </summary>
		public List<IElement> NavigableElements {
			get {
				if (_NavigableElements == null)
					_NavigableElements = GetNavigableElements();
				return _NavigableElements;
			}
		}
		/// <summary>
		/// When no list has been assigned, the descriptions are rebuilt on every read and are not
		/// stored. The setter pins a fixed list.
		/// </summary>
		public List<string> NavigableElementsDesctiption {
			get {
				if (_NavigableElementsDesctiptions == null)
					return GetNavigableElementsDescriptions();				
				return _NavigableElementsDesctiptions;
			}
			set { _NavigableElementsDesctiptions = value; }
		}

		protected virtual List<IElement> GetNavigableElements() {
			return DefaultNavigableElement;
		}
		protected virtual string GetElementDescription(IElement element) {
			return element.Name;
		}
		/// <summary>
		/// A JavaScript element gives " at [start] in file.js", or an empty string when its file or
		/// name range is missing. A referenced or rangeless element gives " in &lt;root
		/// namespace&gt;", and anything else gives " at &lt;line&gt;".
		/// </summary>
		protected virtual string GetElementPlaceDescription(IElement element) {
			if (element == null)
				return string.Empty;
				if (LiteModelUtils.InJavaScript(element)) {
					if (element.FirstFile == null || element.FirstNameRange.IsEmpty || string.IsNullOrEmpty(element.FirstFile.Name))
						return string.Empty;
					string fileName = System.IO.Path.GetFileName(element.FirstFile.Name);
					string startPoint = "[" + element.FirstNameRange.Start.ToString() + "]";
					return string.Format(" at {0} in {1}", startPoint, fileName);
				}
			if (element.InReferencedAssembly || element.Ranges.Count == 0)
				return " in " + element.RootNamespaceFullName;
			return " at " + element.Ranges[0].Start.Line;
		}
		protected List<string> GetNavigableElementsDescriptions() {
			List<string> desctiptions = new List<string>();
			foreach (IElement element in NavigableElements) {
				string eDescr = GetElementDescription(element);
				string ePlaceDescription = GetElementPlaceDescription(element);
				desctiptions.Add(eDescr + ePlaceDescription);
			}
			return desctiptions;
		}

		/// <summary>
		/// Yields every range and then every name range, skips null collections, and yields nothing
		/// when the argument is null.
		/// </summary>
		IEnumerable<SourceRange> GetAllRanges(IElement startElement) {
			if (startElement == null)
				yield break;
			if (StartElement.Ranges != null) {
				for (int i = 0; i < StartElement.Ranges.Count; i++) {
					yield return StartElement.Ranges[i];
				}
			}
			if (StartElement.NameRanges != null) {
				for (int i = 0; i < StartElement.NameRanges.Count; i++) {
					yield return StartElement.NameRanges[i];
				}
			}
		}

		public virtual bool CanGoToNext { get { return true; } }
		/// <summary>
		/// Each read returns a new empty list, so a caller that adds to it affects no other caller.
		/// </summary>
		public List<IElement> DefaultNavigableElement { get { return new List<IElement>(); } }
		public bool IsValid { get { return StartElement != null; } }
		public virtual bool ShowObjectBrowser {
			get {
				return false;
			}
		}
		public virtual bool SearchForObjectBeforeShowingInBrowser {
			get {
				return false;
			}
		}
		public virtual bool DropsMarker {
			get {
				return true;
			}
		}
		public virtual bool SelectNavTarget { get { return false; } }
		public virtual bool NavigateToEnd { get { return false; } }
		public virtual string Name { get { return "Navigate"; } }
		public virtual string ExecCommand { get { return string.Empty; } }
		public SourcePoint Caret {
			get { return _Caret; }
			set { _Caret = value; }
		}
		protected virtual bool CheckCaretPosition() {
			int line = Caret.Line;
			foreach (SourceRange range in GetAllRanges(StartElement)) {
				SourcePoint start = range.Start;
				int startLine = start.Line;
				if (line == startLine)
					return true;
			}
			return false;
		}
		protected virtual bool CheckStartElementValidation() {
			return true;
		}
		protected virtual bool CheckFirstNavigableElement() {
			return NavigableElements.Count > 0;
		}
		protected virtual bool CheckAdditionalCondition() {
			return true;
		}
		protected virtual bool CheckInsideNavCondition() {
			return true;
		}
		/// <summary>
		/// The null check comes first so that every hook may use StartElement. The default
		/// CheckFirstNavigableElement builds the cached list.
		/// </summary>
		public bool AvailableJump() {
			if (StartElement == null)
				return false;
			if (!CheckCaretPosition())
				return false;
			if (!CheckStartElementValidation())
				return false;
			if (!CheckFirstNavigableElement())
				return false;
			if (!CheckAdditionalCondition())
				return false;
			return true;
		}
		public bool AvailableJumpNext() {
			if (!CheckInsideNavCondition())
				return false;
			// IndexOf returns -1 when StartElement is not in the list, which makes the jump
			// unavailable.
			int currentIndex = NavigableElements.IndexOf(StartElement);
			return AvailableJumpNext(currentIndex);
		}
		/// <summary>
		/// Jumping to the first or last target needs at least two targets.
		/// </summary>
		protected virtual bool AvailableJumpBounds() {
			if (NavigableElements.Count <= 1)
				return false;
			return true;
		}
		public virtual bool AvailableJumpFirst() {
			return AvailableJumpBounds();
		}
		public virtual bool AvailableJumpLast() {
			return AvailableJumpBounds();
		}
		/// <summary>
		/// With 3 elements, index 1 has a next element because 2 is less than 3, but index 2 does
		/// not.
		/// </summary>
		protected virtual bool AvailableJumpNext(int start) {
			if (start == -1)
				return false;
			return start + 1 < NavigableElements.Count;
		}
		public bool AvailableJumpPrev() {
			if (!CheckInsideNavCondition())
				return false;
			int currentIndex = NavigableElements.IndexOf(StartElement);
			return AvailableJumpPrev(currentIndex);
		}
		protected virtual bool AvailableJumpPrev(int start) {
			if (start == -1)
				return false;
			return start > 0;
		}
		public IElement GetNext() {
			return GetNext(StartElement);
		}
		protected IElement GetNext(IElement start) {
			int currentIndex = NavigableElements.IndexOf(start);
			return GetNext(currentIndex);
		}
		protected IElement GetNext(int start) {
			if (!AvailableJumpNext(start))
				return null;
			return NavigableElements[start + 1];
		}
		protected IElement GetPrev(int start) {
			if (!AvailableJumpPrev(start))
				return null;
			return NavigableElements[start - 1];
		}
		public IElement GetPrev() {
			return GetPrev(StartElement);
		}
		public IElement GetPrev(IElement start) {
			int currentIndex = NavigableElements.IndexOf(start);
			return GetPrev(currentIndex);
		}
		/// <summary>
		/// Returns null when the list is empty, and GetLast behaves the same way.
		/// </summary>
		public virtual IElement GetFirst() {
			if (NavigableElements.Count > 0)
				return NavigableElements[0];
			return null;
		}
		public virtual IElement GetLast() {
			if (NavigableElements.Count > 0)
				return NavigableElements[NavigableElements.Count - 1];
			return null;
		}
	}
}
