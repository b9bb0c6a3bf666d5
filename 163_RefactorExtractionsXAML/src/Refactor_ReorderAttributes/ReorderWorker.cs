/*
 * Lets the user move one attribute of an HtmlElement left or right, one position at a time, and
 * repeats the resulting order on matching sibling tags. The public constructor builds one
 * ReorderingAttributeInfo per attribute from a deep clone of the element's attributes and copies
 * the text of all attributes into a SmartTextBuffer. It then creates a worker, through the private
 * constructor, for each sibling with the same tag name and attribute names. Reorder asks an info
 * to act on one adjacent pair, ReorderSibling replays this worker's order on a sibling, and
 * SetReordering or ApplyReordering write the buffer text back over the current or original
 * attribute range.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ReorderAttributes
{
	public class ReorderWorker
	{
		private int _ActiveIndex;
		private int _AttributesCount;
		private HtmlElement _Element;
		private HtmlAttribute _StartAttribute;
		private SelectorPosition _ActivePosition;
		/// <summary>
		/// Deep clone taken at construction, so later changes to the element's live collection
		/// leave it as it was; ApplyReordering and sibling matching both read it.
		/// </summary>
		private HtmlAttributeCollection _StartAttributesCollection;
		private List<ReorderingAttributeInfo> _ReorderingAttributeInfos;
		private TextDocument _Document;
		/// <summary>
		/// Filled only by the public constructor through SearchSiblingTags; sibling workers keep
		/// theirs empty.
		/// </summary>
		private Dictionary<HtmlElement, ReorderWorker> _SiblingTags;
		private SmartTextBuffer _Buffer;
		private SourceRange _AttributesRange;
		private SourcePoint _Origin;

		/// <summary>
		/// Used directly for sibling workers, which skip the start attribute and the sibling
		/// search, so they never create workers of their own and their active index starts at 0.
		/// </summary>
		private ReorderWorker(TextDocument document, HtmlElement activeHtmlElement)
		{
			// The count must be set before GetAttributesRange runs, because that method reads it;
			// the element needs at least one attribute.
			this._AttributesCount = activeHtmlElement.Attributes.Count;
			this._AttributesRange = this.GetAttributesRange(activeHtmlElement.Attributes);
			this._Origin = this._AttributesRange.Start;
			this._Buffer = new SmartTextBuffer(document.GetText(this._AttributesRange));
			this._Document = document;
			this._Element = activeHtmlElement;
			this._StartAttributesCollection = (HtmlAttributeCollection)activeHtmlElement.Attributes.DeepClone();

			ProcessElement();
		}

		public ReorderWorker(TextDocument document, HtmlElement activeHtmlElement, HtmlAttribute startAttribute) : this(document, activeHtmlElement)
		{
			this._StartAttribute = startAttribute;
			this._ActiveIndex = this._Element.Attributes.IndexOf(_StartAttribute);

			SearchSiblingTags();
		}

		private SourceRange GetAttributesRange(HtmlAttributeCollection attributes)
		{
			// Runs from the first attribute's start to the last attribute's end, so the whitespace
			// between attributes is part of the range and of the buffer.
			return new SourceRange(attributes[0].Range.LogicalRange.Start, attributes[this._AttributesCount - 1].Range.LogicalRange.End);
		}
		private SourceRange SetReordering(SourceRange range)
		{
			return this._Document.SetText(range, this.Buffer.Text);
		}
		private bool IsValidSiblingElement(HtmlElement sibling)
		{
			if (this._Element == sibling || 
				sibling.Name != this._Element.Name ||
				sibling.Attributes.Count != this._Element.Attributes.Count)
			{
				return false;
			}

			bool res = true;

			// There is no early exit: any start attribute name missing from the sibling makes the
			// result false.
			foreach (HtmlAttribute attribute in this._StartAttributesCollection)
			{
				if (sibling.Attributes[attribute.Name] == null)
				{
					res = false;
				}
			}

			return res;
		}

		private int GetIndexOffset(MoveDirection direction)
		{
			return GetIndexOffset(direction, false);
		}
		/// <summary>
		/// With 3 infos, moving Previous from index 0 gives nextIndex -1, so the offset is 2 (wrap
		/// to the last) when looped and 0 otherwise; moving Next from index 2 gives -2 or 0.
		/// </summary>
		private int GetIndexOffset(MoveDirection direction, bool looped)
		{
			int offset = direction == MoveDirection.Previous ? -1 : +1;

			int nextIndex = this._ActiveIndex + offset;

			if (nextIndex < 0)
			{
				offset = looped ? _ReorderingAttributeInfos.Count-1 : 0;
			}

			if (nextIndex >= _ReorderingAttributeInfos.Count)
			{
				offset = looped ? -(_ReorderingAttributeInfos.Count - 1) : 0;
			}

			return offset;
		}
		private int GetIndexByName(string name)
		{
			foreach (ReorderingAttributeInfo info in ReorderingAttributeInfos)
			{
				if (info.AttributeName == name)
				{
					return info.Index;
				}
			}

			return -1;
		}
		private void SearchSiblingTags()
		{
			// The walk starts at FirstSibling, so it also meets this element, which
			// IsValidSiblingElement rejects.
			for (LanguageElement node = this._Element.FirstSibling; node != null; node = node.NextSibling)
			{
				HtmlElement sibling = node as HtmlElement;
				if (sibling != null && IsValidSiblingElement(sibling))
				{
					SiblingTags.Add(sibling, new ReorderWorker(this.Document, sibling));
				}
			}
		}
		private void ProcessElement()
		{
			for (int i = 0; i < this._StartAttributesCollection.Count; i++)
			{
				this.ReorderingAttributeInfos.Add(new ReorderingAttributeInfo(this, i, this._StartAttributesCollection[i]));
			}
		}

		public bool Reorder(MoveDirection direction)
		{
			int nextIndex = this._ActiveIndex + GetIndexOffset(direction);
			// A zero offset means the active attribute is already at an edge; the squared test
			// accepts only a move of exactly one position.
			if (this._ActiveIndex == nextIndex || Math.Pow(this._ActiveIndex - nextIndex, 2) != 1)
			{
				return false;
			}

			// The pair is always handled by the info at the larger index, whatever the direction:
			// index 2 to 1 and index 1 to 2 both call info 2.
			int inpIndex = Math.Max(this._ActiveIndex, nextIndex);
			ReorderingAttributeInfos[inpIndex].Reorder();
			this._ActiveIndex = nextIndex;
			return true;
		}
		public void Reorder()
		{
			this.Reorder(MoveDirection.Previous);
		}
		public void MoveActiveIndex(MoveDirection direction)
		{
			this._ActiveIndex += GetIndexOffset(direction, true);
		}
		public bool ReorderSibling(HtmlElement sibling)
		{
			ReorderWorker siblingWorker = SiblingTags[sibling];
			bool res = false;

			// Goes through this worker's attributes in their current order and finds each name's
			// index in the sibling worker; shift is how many single Previous moves bring it to
			// position i. An attribute found at 3 for i = 1 gives two calls, and a missing name
			// (-1) stops the loop with the sibling's active index left at -1.
			for (int i = 0; i < this.AttributesCount; i++)
			{
				string attributeName = ReorderingAttributeInfos[i].AttributeName;
				int attributeIndex = siblingWorker.GetIndexByName(attributeName);

				siblingWorker._ActiveIndex = attributeIndex;

				if (attributeIndex < 0)
				{
					break;
				}

				int shift = attributeIndex - i;
				if (shift != 0)
				{
					res = true;

					for (int j = 0; j < shift; j++)
					{
						siblingWorker.Reorder();
					}
				}
			}
			return res;
		}
		public void SetReordering()
		{
			// Keeps the range returned by the document, so the next call overwrites the text just
			// written.
			_AttributesRange = SetReordering(this._AttributesRange);
		}
		public void ApplyReordering()
		{
			// Writes over the range of the original attribute positions, taken from the cloned
			// collection.
			SetReordering(StartAttributesRange);
		}

		public SourceRange StartAttributesRange
		{
			get { return GetAttributesRange(_StartAttributesCollection); }
		}
		public int AttributesCount
		{
			get { return this._AttributesCount; }
		}
		public SourceRange AttributesRange
		{
			get { return this._AttributesRange; }
		}
		public SmartTextBuffer Buffer
		{
			get { return this._Buffer; }
		}
		public TextDocument Document
		{
			get { return this._Document; }
		}
		public SourcePoint Origin
		{
			get { return this._Origin; }
		}
		public List<ReorderingAttributeInfo> ReorderingAttributeInfos
		{
			get
			{
				if (this._ReorderingAttributeInfos == null)
				{
					this._ReorderingAttributeInfos = new List<ReorderingAttributeInfo>();
				}

				return this._ReorderingAttributeInfos;
			}
		}
		public Dictionary<HtmlElement, ReorderWorker> SiblingTags
		{
			get
			{
				if (this._SiblingTags == null)
				{
					this._SiblingTags = new Dictionary<HtmlElement, ReorderWorker>();
				}

				return this._SiblingTags;
			}
		}
		public int ActiveIndex
		{
			get { return this._ActiveIndex; }
		}
		public SelectorPosition ActivePosition
		{
			get
			{
				// With a single attribute, index 0 is both first and last, and Bottom wins because
				// it is checked last.
				this._ActivePosition = SelectorPosition.Middle;
				if (this._ActiveIndex == 0)
				{
					this._ActivePosition = SelectorPosition.Top;
				}
				if (this._ActiveIndex == this.ReorderingAttributeInfos.Count - 1)
				{
					this._ActivePosition = SelectorPosition.Bottom;
				}
				return this._ActivePosition;
			}
		}
		public ReorderingAttributeInfo ActiveAttribute
		{
			get { return ReorderingAttributeInfos[this.ActiveIndex]; }
		}
	}
}
