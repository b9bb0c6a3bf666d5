/*
 * Holds the ClosedFileLid objects in a CollectionBase list and builds them from storage, range,
 * link type, propagation, group and affix through chained Add overloads. The query methods filter
 * links by propagation group, and optionally by enabled state, to produce FileChange lists for
 * propagating new text, range collections or ILinkedIdentifierInfo arrays. Removing a link or
 * clearing the collection disposes the links, and a link's Dispose also unregisters it from its
 * storage.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;

namespace ElmeLix
{
    internal class ClosedFileLidCollection : CollectionBase
    {
				public int Add(ClosedFileLid link)
				{
						// A null link is not stored; -1 signals that nothing was added.
						if (link == null)
								return -1;

						return List.Add(link);
				}

				public int Add(MultiDocumentLidFile storage, SourceRange range, LinkType type, Propagation propagation)
				{
						// This is a plain link: not a nav field, no group, no affix.
						return Add(storage, range, type, propagation, false, null);
				}

				public int Add(MultiDocumentLidFile storage, SourceRange range, LinkType type, Propagation propagation, String propagationGroup, LinkedIdentifierAffix affix)
				{
						return Add(storage, range, type, propagation, propagationGroup, false, affix);
				}

				public int AddNavField(MultiDocumentLidFile storage, SourceRange range, LinkType type)
				{
						// The propagation passed is None, and the constructor would force None
						// anyway for a nav field.
						return Add(storage, range, type, Propagation.None, true, null);
				}
				private int Add(MultiDocumentLidFile storage, SourceRange range, LinkType type, Propagation propagation, bool isNavField, LinkedIdentifierAffix affix)
				{
            return Add(storage, range, type, propagation, null, isNavField, affix);
        }

        private int Add(MultiDocumentLidFile storage, SourceRange range, LinkType type, Propagation propagation, String propagationGroup, bool isNavField, LinkedIdentifierAffix affix)
        {
						ClosedFileLid link = new ClosedFileLid(storage, range, type, propagation, propagationGroup, isNavField);
						// The affix is set after construction because the constructor takes no
						// affix; null means no prefix or suffix.
						link.Affix = affix;
						return List.Add(link);
				}


				/// <summary>
				/// The match is by reference, not by range.
				/// </summary>
				public int IndexOf(ClosedFileLid link)
				{
						for (int i = 0; i < List.Count; i++)
						{
								if (this[i] == link)
										return i;
						}
						return -1;
				}
				public void Insert(int index, ClosedFileLid link)
				{
						if (link == null)
								return;

						List.Insert(index, link);
				}
				public void Insert(MultiDocumentLidFile storage, int index, SourceRange range, LinkType type, Propagation propagation)
				{
						// The link is inserted with no group and no affix, and unlike Insert(int,
						// ClosedFileLid) there is no null check, since a new link is always
						// created.
						ClosedFileLid link = new ClosedFileLid(storage, range, type, propagation);
						List.Insert(index, link);
				}
				public void Remove(ClosedFileLid link)
				{
						// CollectionBase routes this through OnRemove, which disposes the link.
						List.Remove(link);
				}
				public ClosedFileLid this[int index]
				{
						get { return (ClosedFileLid)List[index]; }
						set { List[index] = value; }
				}

				public Boolean Contains(SourceRange range)
				{
						return Find(range) != null;
				}
				public ClosedFileLid Find(ClosedFileLid link)
				{
						foreach (ClosedFileLid registeredLink in this)
						{
								if (registeredLink == link)
										return registeredLink;
						}

						return null;
				}

				public ClosedFileLid Find(SourceRange range)
				{
						foreach (ClosedFileLid registeredLink in this)
						{
								// The comparison uses each link's current Range, so a bound link
								// matches its live position.
								if (registeredLink.Range == range)
										return registeredLink;
						}

						return null;
				}
				/// <summary>
				/// Each qualifying link yields one FileChange that replaces its current range in
				/// path. Groups are compared with !=, so a null group matches only null. For
				/// example, with group "a" and excludeDisabledLinks true, both a disabled link in
				/// "a" and an enabled link in "b" are skipped.
				/// </summary>
				public FileChangeCollection GetChanges(String path, String text, String propagationGourp, bool excludeDisabledLinks)
				{
						// Collect link changes
						FileChangeCollection changes = new FileChangeCollection();
            for (int i = 0; i < Count; i++)
						{
								ClosedFileLid link = this[i];
								if (link == null)
										continue;

								if (link.PropagationGroup != propagationGourp)
										continue;

								if (excludeDisabledLinks && !link.IsEnabled)
										continue;

                String linkText = text;
                if (link.Affix != null)
                    linkText = link.Affix.GetInText(text);
								FileChange change = new FileChange(path, link.Range, linkText);
								changes.Add(change);
						}
            
            return changes;
				}
				private SourceRangeCollection GetRanges()
				{
						// Collect link ranges
						SourceRangeCollection ranges = new SourceRangeCollection(null);
						// Unlike the public overload, this includes every link regardless of group
						// or enabled state.
						for (int i = 0, count = Count; i < count; i++)
								ranges.Add(this[i].Range);

						return ranges;
				}
				public SourceRangeCollection GetRanges(string propagationGourp, bool excludeDisabledLinks)
				{
						// Collect link ranges
						SourceRangeCollection ranges = new SourceRangeCollection(null);
						for (int i = 0; i < Count; i++)
						{
								ClosedFileLid link = this[i];
								if (link == null)
										continue;

								if (link.PropagationGroup != propagationGourp)
										continue;

								if (excludeDisabledLinks && !link.IsEnabled)
										continue;

								ranges.Add(link.Range);
						}

						return ranges;
				}

				public ILinkedIdentifierInfo[] GetLinksInGroup(String propagationGourp)
				{
						List<ILinkedIdentifierInfo> links = new List<ILinkedIdentifierInfo>();
						for (int i = 0; i < Count; i++)
						{
								ClosedFileLid link = this[i];
								// Null matches only null. Otherwise String.Compare with ignoreCase
								// false does a case-sensitive match. Disabled links are included.
								if (link.PropagationGroup == null && propagationGourp == null)
										links.Add(link);
								else if (String.Compare(link.PropagationGroup, propagationGourp, false) == 0)
										links.Add(link);
						}
						return links.ToArray();
				}

				public SourceRangeCollection Ranges
				{
						get { return GetRanges(); }
				}

				// CollectionBase overrides
				protected override void OnClear()
				{
						// CollectionBase.Clear does not call OnRemove per item, so links are
						// disposed here, before the list is emptied.
						DisposeItems();
						base.OnClear();
				}
				protected override void OnRemove(int index, Object value)
				{
						ClosedFileLid link = value as ClosedFileLid;
						// Links already disposed or disposing are skipped, so a Remove reached
						// while a link is disposing does not dispose it a second time.
						if (link != null && !link.IsDisposed && !link.IsDisposing)
								link.Dispose();
						base.OnRemove(index, value);
				}

				private void DisposeItems()
				{
						for (int i = 0, count = Count; i < count; i++)
						{
								this[i].Dispose();
						}
				}

    } // class ClosedFileLidCollection
} // namespace ElmeLix
