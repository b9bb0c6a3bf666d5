/*
 * Bookmark is a named marker drawn as a bookmark adornment labelled with its index name, with text
 * colored halfway between the editor's plain-text background and foreground. BookmarkCollection
 * holds the bookmarks of the active solution. When built with loadFromFile, it subscribes to
 * solution and unload events, loads stored bookmarks from a file under the solution's storage
 * path, saves them before the solution closes and clears them afterwards. Add and Remove go
 * through the base collection, so each bookmark's adornment is attached or detached along with it.
 * Previous and Next step through the list by index name and wrap around at either end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.StructuralParser;

namespace DX_MarkerEngine
{
	#region Bookmark_1

	/// <summary>
	/// Lookup and navigation in the collection match bookmarks by IndexName, so when two bookmarks
	/// share a name only the first in list order is found.
	/// </summary>
	internal class Bookmark : Marker
	{
		private string _IndexName;

		/// <summary>
		/// Builds a bookmark from a stored file name and range with no document, so no edit points
		/// exist until TextDocumentOpening binds it to an opened document.
		/// </summary>
		public Bookmark(string indexName, string fileName, SourceRange range, bool hasAnchor)
			: base(fileName, range, hasAnchor)
		{
			_IndexName = indexName;
		}

		/// <summary>
		/// Position and anchor are the same point here, so the base constructor ends with HasAnchor
		/// false and creates no anchor edit point.
		/// </summary>
		public Bookmark(string indexName, TextDocument doc, int line, int column)
			: this(indexName, doc, new SourcePoint(line, column), new SourcePoint(line, column))
		{
		}

		public Bookmark(string indexName, TextDocument doc, SourcePoint position)
			: this(indexName, doc, position, position)
		{
		}

		/// <summary>
		/// Always Sticky, with a lifespan of 0 (not temporal) and not hidden; HasAnchor becomes
		/// true only when position and anchor differ.
		/// </summary>
		public Bookmark(string indexName, TextDocument doc, SourcePoint position, SourcePoint anchor)
			: base(doc, position.Line, position.Offset, anchor.Line, anchor.Offset, MarkerStyle.Sticky, 0, false)
		{
			_IndexName = indexName;
		}

        public override DevExpress.ZenmeRix.Adornments.TextDocumentAdornment GetMarkerDescriptor()
		{
			// Document-style or hidden bookmarks get no adornment, so AddAdornment stores a null
			// MarkerDescriptor and OnSettingsChanged later does nothing for them.
			if (Style == MarkerStyle.Document || Hidden)
				return null;

			return new DocumentBookmark("Bookmarks", StartPoint, EndPoint, GetMarkerColor(), IndexName, GetTextColor());
		}

		/// <summary>
		/// Recolors the existing adornment in place instead of recreating it, and acts only when an
		/// adornment exists and is a DocumentBookmark.
		/// </summary>
		public override void OnSettingsChanged(Settings settings)
		{
			if (settings == null || MarkerDescriptor == null)
				return;

			DocumentBookmark documentBookmark = MarkerDescriptor as DocumentBookmark;
			if (documentBookmark == null)
				return;

			documentBookmark.FillColor = GetMarkerColor();
			documentBookmark.TextColor = GetTextColor();
		}

		public string IndexName
		{
			get { return _IndexName; }
			set { _IndexName = value; }
		}

		public override string ToString()
		{
			return IndexName;
		}

		/// <summary>
		/// The base call rebinds edit points to the reopened document first, because the adornment
		/// is built from the marker's current position; closing had removed the old adornment
		/// through CleanUp.
		/// </summary>
		public override void TextDocumentOpening(TextDocument document)
		{
			base.TextDocumentOpening(document);
			AddAdornment();
		}

		
		/// <summary>
		/// Reads the Visual Studio plain-text colors on every call with no caching, so
		/// OnSettingsChanged picks up their current values.
		/// </summary>
		public static DevExpress.ZenmeRix.Platform.Drawing.Color GetTextColor()
		{
			DevExpress.CodeRush.Core.FontAndColorSetting plainText = CodeRush.VSSettings.PlainText;
			return GetMiddleColor(plainText.BackgroundColor, plainText.ForegroundColor);
		}

		/// <summary>
		/// Averages each ARGB channel on its own; for example, a background of 30,30,30 and a
		/// foreground of 220,220,220 give 30 + 190/2 = 125 per channel.
		/// </summary>
		private static DevExpress.ZenmeRix.Platform.Drawing.Color GetMiddleColor(System.Drawing.Color color1, System.Drawing.Color color2)
		{
			int alpha = GetMiddleInt(color1.A, color2.A);
			int red = GetMiddleInt(color1.R, color2.R);
			int green =  GetMiddleInt(color1.G, color2.G);
			int blue =  GetMiddleInt(color1.B, color2.B);
			return DevExpress.ZenmeRix.Platform.Drawing.Color.FromArgb(Convert.ToByte(alpha), Convert.ToByte(red), Convert.ToByte(green), Convert.ToByte(blue));
		}

		private static int GetMiddleInt(int first, int second) 
		{
			// Integer division rounds toward the smaller value: 10 and 13 give 10 + 3/2 = 11. For
			// byte inputs the result stays within 0..255, so Convert.ToByte in GetMiddleColor
			// receives a value in range.
			return Math.Min(first ,second) + Math.Abs(first - second) / 2;
		}
	}

	#endregion Bookmark_1

	#region BookmarkCollection_1

	internal class BookmarkCollection : MarkerCollectionBase
	{
		/// <summary>
		/// Joined to the active solution's storage base path to form the full path used for both
		/// loading and saving.
		/// </summary>
		private const string STR_StoredBookmarkFileName = "CR_Bookmarks.dat";
		/// <summary>
		/// True only while the handlers attached by HandeEvents are in place; the finalizer and
		/// UnHandleEvents check it so the handlers are detached only once.
		/// </summary>
		private bool _EventsHandled;

		#region Ctors

		/// <summary>
		/// The default constructor creates an empty collection that attaches no handlers and never
		/// reads or writes the bookmark file.
		/// </summary>
		public BookmarkCollection() : this(false) {}

		public BookmarkCollection(bool loadFromFile)
		{
			if (!loadFromFile)
				return;
				
			// Handlers are attached before loading, so the AssemblyResolve handler is already in
			// place while stored bookmarks are read.
			HandeEvents();
			LoadFromFile();
		}

		~BookmarkCollection()
		{
			// Skips detaching when ZenmeRixUnloading has already run UnHandleEvents, or when the
			// collection was built without loadFromFile.
			if (!_EventsHandled)
				return;

			UnHandleEvents();
		}
		#endregion Ctors

		private void UnHandleEvents()
		{
			// We handle this event, because we resolve DX_MarkerEngine namespace here to give them a chance to load dll form assembly folder by path
			// It is a common problem when Bookmark objects can not be loaded correctly from binary file
			AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			EventNexus.BeforeSolutionClosing -= EventNexus_BeforeSolutionClosing;
			EventNexus.AfterSolutionClosing -= EventNexus_AfterSolutionClosing;
			EventNexus.SolutionOpened -= EventNexus_SolutionOpened;
			EventNexus.ZenmeRixUnloading -= this.EventNexus_ZenmeRixUnloading;
			// The flag is cleared so the finalizer does not detach the handlers a second time
			// after ZenmeRix unloads.
			_EventsHandled = false;
		}

		private void HandeEvents()
		{
			EventNexus.ZenmeRixUnloading += this.EventNexus_ZenmeRixUnloading;
			EventNexus.SolutionOpened += EventNexus_SolutionOpened;
			EventNexus.AfterSolutionClosing += EventNexus_AfterSolutionClosing;
			EventNexus.BeforeSolutionClosing += EventNexus_BeforeSolutionClosing;
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			_EventsHandled = true;
		}

		/// <summary>
		/// Returns an empty string when no solution is open or it has no storage path; both
		/// LoadFromFile and SaveToFile treat an empty result as nothing to do.
		/// </summary>
		private string GetStoredBookmarksFile()
		{
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return string.Empty;

			string path = solution.GetStorageBasePath();
			if(String.IsNullOrEmpty(path))
				return string.Empty;

			return Path.Combine(path, STR_StoredBookmarkFileName);
		}

		private void LoadFromFile()
		{
			string storagePath = GetStoredBookmarksFile();
			if (String.IsNullOrEmpty(storagePath))
				return;

			if(!File.Exists(storagePath))
				return;	// Nothing to load

			LoadFromFile(storagePath);
		}		

		private void LoadFromFile(string file)
		{
			if (String.IsNullOrEmpty(file))
				return;

			if(!File.Exists(file))
				return;	// Nothing to load

			// The stored file is read completely before the collection is cleared; each entry is
			// then converted with ToBookMark and added through Add, which attaches its adornment.
			StoredBookmarks markers = new StoredBookmarks();
			markers.LoadFromFile(file);

			// Just to make sure we do not have any bookmarks in the collection which aren't saved into solution
			Clear();

			foreach(StoredBookmark bookmark in markers)
				Add(bookmark.ToBookMark());
		}

		private void SaveToFile()
		{
			string storagePath = GetStoredBookmarksFile();
			if (String.IsNullOrEmpty(storagePath))
				return;

			SaveToFile(storagePath);			
		}

		private void SaveToFile(string file)
		{
			if (String.IsNullOrEmpty(file))
				return;

			// The old file is deleted first, and the new file is written from a StoredBookmarks
			// built from this collection's current contents.
			if( File.Exists(file) )
				File.Delete(file);

			StoredBookmarks markers = new StoredBookmarks(this);
			markers.SaveToFile(file);
		}

		private void EventNexus_SolutionOpened()
		{
			LoadFromFile();
		}

		private void EventNexus_AfterSolutionClosing()
		{
			Clear();
		}

		private void EventNexus_BeforeSolutionClosing()
		{
			// Saving happens before closing because GetStoredBookmarksFile needs the active
			// solution to build the path.
			SaveToFile();
		}

		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// The assembly is not always resolved from its own folder on startup,
			// so hand back the already loaded one if bookmark objects are not deserialized to this moment
			if(args.Name.Contains("DX_MarkerEngine"))
			{
				return Assembly.GetExecutingAssembly();
			}

			return null;
		}

		private void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
			UnHandleEvents();
		}


		/// <summary>
		/// Each item goes through Add, so its adornment is attached; the same Bookmark objects end
		/// up in both collections.
		/// </summary>
		public void AddRange(BookmarkCollection items)
		{
			if (items == null)
				return;

			foreach (Bookmark bkm in items)
				Add(bkm);

		}


		#region IndexOf


		public int IndexOf(Bookmark bookmark)
		{
			for (int i = 0; i < List.Count; i++)
			{
				// Both sides are cast to an interface type, so == compares references; the method
				// returns -1 when the bookmark is absent.
				if ((IMarker)this[i] == (IMarker)bookmark)
					return i;
			}

			return -1;
		}

		#endregion IndexOf


		#region Add/Remove/Find/Indexer


		/// <summary>
		/// Unlike the base version, this detaches the adornment of any Marker passed in without
		/// first checking Contains.
		/// </summary>
		public override void Remove(IMarker value)
		{
			Marker bookmark = value as Marker;
			if (bookmark != null)
				bookmark.RemoveAdornment();

			List.Remove(value);
		}

		/// <summary>
		/// Matches by reference and only among Bookmarks, so any other IMarker yields null, and
		/// Contains returns false for it.
		/// </summary>
		public Bookmark Find(IMarker value)
		{
			Bookmark bookmark = value as Bookmark;
			if (bookmark == null)
				return null;

			foreach (Bookmark item in this)
			{
				if (item == bookmark)
					return item;
			}
			return null;
		}

		public override bool Contains(IMarker value)
		{
			return Find(value) != null;
		}

		#endregion Add/Remove/Find/Indexer


		#region Previous/Next


		/// <summary>
		/// Returns the bookmark before the first one named indexName, and wraps to the end. With
		/// A,B,C in order, "B" gives A, "A" gives C, and an unknown name also gives C, because
		/// index starts at Count - 1.
		/// </summary>
		public Bookmark Previous(string indexName)
		{
			if (Count == 0)
				return null;

			int index = Count - 1;
			for (int i = 0; i < Count; i++)
			{
				Bookmark bookmark = this[i];
				if (bookmark.IndexName == indexName)
				{
					index = i - 1;
					break;
				}
			}

			if (index < 0)
				index = Count - 1;

			return this[index];
		}

		/// <summary>
		/// Returns the bookmark after the first one named indexName, and wraps to the start. With
		/// A,B,C in order, "B" gives C, "C" gives A, and an unknown name gives A, because index
		/// starts at 0.
		/// </summary>
		public Bookmark Next(string indexName)
		{
			if (Count == 0)
				return null;

			int index = 0;
			for (int i = 0; i < Count; i++)
			{
				Bookmark bookmark = this[i];
				if (bookmark.IndexName == indexName)
				{
					index = i + 1;
					break;
				}
			}

			if (index > Count - 1)
				index = 0;

			return this[index];
		}


		#endregion Previous/Next

	
		#region Indexer (Bookmark)

		public Bookmark this[int index]
		{
			get
			{
				// The cast assumes every stored item is a Bookmark.
				return (Bookmark)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public Bookmark this[string indexName]
		{
			get
			{
				// Linear search that returns the first bookmark with this name, or null.
				foreach (Bookmark bookmark in this)
				{
					if (bookmark.IndexName == indexName)
						return bookmark;
				}
				return null;
			}
			set
			{
				// Replacing by name removes the first match, which drops its adornment, then
				// appends value at the end, so the bookmark's place in the Previous/Next order
				// changes; a new name is simply appended.
				Bookmark temp = this[indexName];
				if (temp != null)
				    Remove(temp);
				Add(value);
			}
		}

		#endregion Indexer (Bookmark)

	}

	#endregion BookmarkCollection_1
}
