using System;
using System.Collections;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Collections;
using DevExpress.ZenmeRix.Diagnostics.TextBuffers;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Represents a collection of TextBuffers.
	/// </summary>
	internal class TextBufferCollection : ICollection
	{
		/// <summary>
		/// The three stores always hold the same buffers; each buffer's Index equals its position
		/// in this list. All three are null while the collection is empty.
		/// </summary>
		private ArrayList m_ByIndex;
		private IDictionary m_ByDocCookie;
		private IDictionary m_ByFullName;

		/// <summary>
		/// Adds the specified TextBuffer to the collection.
		/// </summary>
		/// <param name="buffer">The buffer to add.</param>
		/// <returns>The index of the TextBuffer in the collection.</returns>
		public int Add(TextBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			if (this.Contains(buffer)) throw new ArgumentException("TextBuffer already exists in collection", "buffer");
			// The stores are created lazily on the first add and dropped again when the last
			// buffer is removed, so a null list means empty.
			if (m_ByIndex == null)
			{
				m_ByIndex = new ArrayList();
				m_ByDocCookie = DictionaryFactory.CreateAdaptiveHash();
				// File names match regardless of case, so two names differing only in case cannot
				// both be added.
				m_ByFullName = DictionaryFactory.CreateAdaptiveHash(StringComparer.InvariantCultureIgnoreCase);
			}

			// A duplicate full name with a new cookie throws here, before the buffer enters the
			// cookie map or the list, so the stores stay in step.
			m_ByFullName.Add(buffer.FullName, buffer);
			m_ByDocCookie.Add(buffer.DocCookie, buffer);
			// The index comes from the list position, so buffers added in order get 0, 1, 2 and so
			// on.
			buffer.SetIndex(m_ByIndex.Add(buffer));
			return buffer.Index;
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			if (m_ByIndex != null)
			{
				// The collection owns its buffers, so clearing it disposes every buffer it holds.
				foreach (TextBuffer buffer in m_ByIndex)
				{
					buffer.Dispose();
				}
				m_ByIndex.Clear();
				m_ByIndex = null;
			}

			if (m_ByDocCookie != null)
			{
				m_ByDocCookie.Clear();
				m_ByDocCookie = null;
			}

			if (m_ByFullName != null)
			{
				m_ByFullName.Clear();
				m_ByFullName = null;
			}
		}

		/// <summary>
		/// Determines whether the collection contains the specified TextBuffer.
		/// </summary>
		/// <param name="buffer">The buffer to search for.</param>
		/// <returns><see langword="true"/> if the collection contains the buffer; otherwise, <see langword="false"/>.</returns>
		public bool Contains(TextBuffer buffer)
		{
			if (buffer == null) return false;
			// Membership is decided by cookie alone, so a different buffer object with the same
			// cookie counts as contained.
			return this.Contains(buffer.DocCookie);
		}

		/// <summary>
		/// Determines whether the collection contains the specified TextBuffer.
		/// </summary>
		/// <param name="docCookie">docCookie of the TextBuffer to search for.</param>
		/// <returns><see langword="true"/> if the collection contains the buffer; otherwise, <see langword="false"/>.</returns>
		public bool Contains(int docCookie)
		{
			return m_ByDocCookie != null && m_ByDocCookie.Contains(docCookie);
		}

		/// <summary>
		/// Determines whether the collection contains the specified TextBuffer.
		/// </summary>
		/// <param name="fullName">fullName of the TextBuffer to search for.</param>
		/// <returns><see langword="true"/> if the collection contains the buffer; otherwise, <see langword="false"/>.</returns>
		public bool Contains(string fullName)
		{
			if (fullName == null) return false;
			return m_ByFullName != null && m_ByFullName.Contains(fullName);
		}

		/// <summary>
		/// Retrieves the TextBuffer with the specified DocCookie.
		/// </summary>
		/// <param name="docCookie">A value uniquely identifying the RDT entry.</param>
		/// <returns>The specified TextBuffer. If the specified TextBuffer is not found, returns <see langword="null"/>.</returns>
		public TextBuffer FromDocCookie(int docCookie)
		{
			if (!this.Contains(docCookie))
			{
				Log.SendWarningWithStackTrace("Attempted to get TextBuffer with DocCookie, {0:x8}, but it doesn't exist.", docCookie);
				return null;
			}
			return (TextBuffer)m_ByDocCookie[docCookie];
		}

		/// <summary>
		/// Removes the specified TextBuffer from the collection.
		/// </summary>
		/// <param name="buffer">The buffer to remove, if in this collection.</param>
		public void Remove(TextBuffer buffer)
		{
			if (!this.Contains(buffer))
			{
				Log.SendWarningWithStackTrace("Attempted to remove TextBuffer but it doesn't exist.");
				return;
			}

			m_ByDocCookie.Remove(buffer.DocCookie);
			m_ByFullName.Remove(buffer.FullName);
			// The buffer's own Index must still be correct here, because it selects which list
			// slot to remove.
			m_ByIndex.RemoveAt(buffer.Index);

			if (m_ByIndex.Count > 0)
			{
				// Every later buffer shifts down by one. For example, removing index 1 of 4
				// renumbers the old 2 and 3 to 1 and 2.
				for (int i = buffer.Index; i < m_ByIndex.Count; i++)
				{
					((TextBuffer)m_ByIndex[i]).SetIndex(i);
				}
			}
			else
			{
				m_ByDocCookie = null;
				m_ByFullName = null;
				m_ByIndex = null;
			}
			// Removal disposes the buffer, so callers must not use it afterwards.
			buffer.Dispose();
		}

		/// <summary>
		/// Renames the TextBuffer with the specified fullName.
		/// </summary>
		/// <param name="oldFullName">The old fully-qualified name of the TextBuffer.</param>
		/// <param name="newFullName">The new fully-qualified name of the TextBuffer.</param>
		/// <returns>The renamed TextBuffer. If the item was not found, returns <see langword="null"/>.</returns>
		public TextBuffer Rename(string oldFullName, string newFullName)
		{
			if (!this.Contains(oldFullName))
			{
				Log.SendWarningWithStackTrace("Attempted to rename TextBuffer, '{0}', but it doesn't exist.", oldFullName);
				return null;
			}

			TextBuffer buffer = (TextBuffer)m_ByFullName[oldFullName];
			// The cookie map and the list still point to the same buffer, so only the name map is
			// rekeyed. If the new name is already taken by another buffer, nothing is changed.
			if (m_ByFullName.Contains(newFullName) && m_ByFullName[newFullName] != buffer)
				throw new ArgumentException("TextBuffer already exists in collection", "newFullName");
			m_ByFullName.Remove(oldFullName);
			buffer.SetFullName(newFullName);
			m_ByFullName.Add(newFullName, buffer);
			return buffer;
		}

		/// <summary>
		/// Gets a TextBuffer with the specified index.
		/// </summary>
		public TextBuffer this[int index]
		{
			get
			{
				// Count is zero while the list is null, so any index is rejected before the list
				// is dereferenced.
				if (index < 0 || index >= this.Count) throw new ArgumentOutOfRangeException("index", index, "Argument out of range.");
				return (TextBuffer)m_ByIndex[index];
			}
		}

		/// <summary>
		/// Gets a TextBuffer with the specified fully-qualified name.
		/// </summary>
		public TextBuffer this[string fullName]
		{
			get
			{
				if (!this.Contains(fullName)) return null;
				return (TextBuffer)m_ByFullName[fullName];
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			// This guard skips the copy while the list is null.
			if (this.Count == 0) return;
			m_ByIndex.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the number of buffers in the collection.
		/// </summary>
		public int Count
		{
			get	{ return (m_ByIndex == null ? 0 : m_ByIndex.Count); }
		}

		bool ICollection.IsSynchronized
		{
			get	{ return false; }
		}

		object ICollection.SyncRoot
		{
			// No lock object is offered, so callers must synchronise through their own means.
			get	{ return null; }
		}
	
		/// <summary>
		/// Gets the enumerator for this collection.
		/// </summary>
		/// <returns>Returns an IEnumerator.</returns>
		public IEnumerator GetEnumerator()
		{
			if (m_ByIndex == null) return new EmptyEnumerator();
			return m_ByIndex.GetEnumerator();
		}

		private class EmptyEnumerator : IEnumerator
		{
			public bool MoveNext()
			{
				return false;
			}

			public void Reset()
			{
			}

			public object Current
			{
				get { throw new InvalidOperationException("Enumerator contains no items."); }
			}
		}
	}
}
