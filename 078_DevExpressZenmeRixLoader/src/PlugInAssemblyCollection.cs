/*
 * Holds the loader's plug-in assemblies as a typed list and keeps a running count of members that
 * are not loaded, so HasUnloadedPlugIns can answer without scanning. The CollectionBase hooks
 * attach each inserted member to this collection and detach removed ones. PlugInLoaded and
 * PlugInUnloaded adjust the count when a member's state changes. Lookups by file name, name and
 * short file name are case-insensitive linear scans. The list is saved as a plugins element with
 * version and sourcepath attributes, and can be rebuilt or partly refreshed from that same XML
 * shape.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Loader;

namespace DevExpress.ZenmeRix.Loader
{
	public class PlugInAssemblyCollection : CollectionBase, IPlugInAssemblyCollection
	{
		private LoaderEngine _Loader;
		private string _SourcePath = String.Empty;
		private string _Version = "1.82";
		private int _UnloadedPlugInCount;

		public PlugInAssemblyCollection (LoaderEngine loader, string sourcePath)
		{
			if (loader == null) throw new ArgumentNullException("loader");
			if (sourcePath == null) throw new ArgumentNullException("sourcePath");
			_Loader = loader;
			_SourcePath = sourcePath;
		}

		protected override void OnInsertComplete(int index, object value)
		{
			PlugInAssembly plugIn = (PlugInAssembly) value;
			plugIn.SetCollection(this);
			if (!plugIn.Loaded)
				_UnloadedPlugInCount++;
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			PlugInAssembly plugIn = (PlugInAssembly) value;
			plugIn.SetCollection(null);
			if (!plugIn.Loaded)
				_UnloadedPlugInCount--;
		}

		/// <summary>
		/// Clear does not go through OnRemoveComplete, so members are detached here and the count
		/// is reset directly instead of being decremented one by one.
		/// </summary>
		protected override void OnClear()
		{
			foreach (PlugInAssembly plugIn in InnerList)
				plugIn.SetCollection(null);
			_UnloadedPlugInCount = 0;
		}

		/// <summary>
		/// A replacement through the indexer is handled as removing the old member and then
		/// inserting the new one, so both the attachment and the unloaded count stay correct.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			OnRemoveComplete(index, oldValue);
			OnInsertComplete(index, newValue);
		}

		protected override void OnValidate(object value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			if (value.GetType().GetInterface(typeof(IPlugInAssembly).FullName) == null)
				throw new ArgumentException(String.Format("value must implement interface, \"{0}\"", typeof(IPlugInAssembly).FullName), "value");
		}

		internal void PlugInLoaded()
		{
			--_UnloadedPlugInCount;
		}

		internal void PlugInUnloaded()
		{
			++_UnloadedPlugInCount;
		}

		public int Add(IPlugInAssembly value)
		{
			return List.Add(value);
		}

		public void AddRange(PlugInAssembly[] array)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			foreach (PlugInAssembly item in array)
				List.Add(item);
		}

		public bool Contains(IPlugInAssembly value)
		{
			return List.Contains(value);
		}

		public bool Contains(string fileName)
		{
			return IndexOf(fileName) >= 0;
		}

		internal bool ContainsName(string name)
		{
			for (int i = 0; i < this.Count; i++)
				if (String.Compare(this[i].Name, name, true) == 0)
					return true;
			return false;
		}

		/// <summary>
		/// Matches on the file name without directory or extension, so "C:\x\Foo.dll" matches a
		/// member whose ShortFileName is "foo". Any exception during the scan is logged and
		/// reported as not found.
		/// </summary>
		internal bool ContainsFileName(string fileName)
		{
			string shortName;

			shortName = Path.GetFileNameWithoutExtension(fileName);

			try{
				for (int i = 0; i < this.Count; i++)
					if (String.Compare(this[i].ShortFileName, shortName, true) == 0)
						return true;
				return false;
			}catch(Exception ex){
				Log.SendException(ex);
				return false;
			}
		}

		public void CopyTo(IPlugInAssembly[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public int IndexOf(IPlugInAssembly value)
		{
			return List.IndexOf(value);
		}

		public int IndexOf(string fileName)
		{
			for (int i = 0; i < this.Count; i++)
				if (String.Compare(this[i].FileName, fileName, true) == 0)
					return i;
			return -1;
		}

		public void Insert(int index, IPlugInAssembly value)
		{
			List.Insert(index, value);
		}

		public void Remove(IPlugInAssembly value)
		{
			List.Remove(value);
		}

		public bool HasUnloadedPlugIns
		{
			get
			{
				return _UnloadedPlugInCount > 0;
			}
		}

		public string SourcePath
		{
			get{return _SourcePath;}
		}

		IPlugInAssembly IPlugInAssemblyCollection.this[int index]
		{
			get{return this[index];}
		}

		public PlugInAssembly this[int index]
		{
			get{return (PlugInAssembly) List[index];}
			set{List[index] = value;}

		}

		public PlugInAssembly this[string fileName]
		{
			get
			{
				int index;

				index = IndexOf(fileName);
				if (index < 0)
					return null;
				else
					return (PlugInAssembly) List[index];
			}
		}

		/// <summary>
		/// Members whose file no longer exists on disk are left out, so a later load will not bring
		/// them back.
		/// </summary>
		public void StoreToXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			writer.WriteStartElement("plugins");
			writer.WriteAttributeString("version", _Version);
			writer.WriteAttributeString("sourcepath", _SourcePath);

				foreach (PlugInAssembly assembly in this)
					if (File.Exists(assembly.FileName))
						assembly.StoreToXml(writer, _Version);

			writer.WriteEndElement();
		}

		public delegate bool NeedLoad (PlugInAssembly assembly);	

		public void LoadFromXml(XmlReader reader)
		{
			LoadFromXml(reader, null);
		}	

		/// <summary>
		/// An empty plugins element yields nothing. Each plugin child becomes a new member unless a
		/// member with the same name (ignoring case) is already present or the loader reports the
		/// file as disabled. The optional callback can veto the rest. The loop itself never
		/// advances the reader; moving past each plugin element is left to the PlugInAssembly
		/// constructor.
		/// </summary>
		public void LoadFromXml(XmlReader reader, NeedLoad needLoadCallback)
		{
			PlugInAssembly plugIn;

			if (reader == null)
				throw new ArgumentNullException("reader");

			if (reader.IsEmptyElement)
				return;

			reader.ReadStartElement("plugins");
			while (reader.NodeType == XmlNodeType.Element && reader.Name == "plugin")
			{
				plugIn = new PlugInAssembly(_Loader, reader, _Version, this);

				// Find existing plugins
				if (ContainsName(plugIn.Name) || _Loader.IsDisabledAssembly(plugIn.FileName))
					continue;

				if (needLoadCallback == null || needLoadCallback(plugIn))
					Add(plugIn);
			}
			reader.ReadEndElement();
		}

		/// <summary>
		/// Reads the header attributes without consuming the element. Both outputs stay empty
		/// unless the reader is on a plugins element that has a version attribute. The final
		/// MoveToElement returns the reader from the attribute to the element, so the element can
		/// still be read normally.
		/// </summary>
		internal static void ReadVersionAndSourcePath(XmlReader reader, out string version, out string sourcePath)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			version = String.Empty;
			sourcePath = String.Empty;

			if (reader.Name != "plugins")
				return;

			if (!reader.MoveToAttribute("version"))
				return;

			version = reader.Value;

			if (reader.MoveToAttribute("sourcepath"))
				sourcePath = reader.Value;

			reader.MoveToElement();
		}

		private bool _ReloadNeeded;
		
		/// <summary>
		/// Works in two modes over the same XML. When addAssemblyToCollection is false, each plugin
		/// that matches an existing member by file name has some options reapplied; the method
		/// returns true if any member accepted them, and a refusal sets ReloadNeeded. When it is
		/// true, the pass is skipped unless a refusal was recorded, and plugins not yet present are
		/// added and flagged FreshInCollection; the result is then false.
		/// </summary>
		public bool ReLoadSomeOptionsFromXml (XmlReader reader, bool addAssemblyToCollection)
		{
			PlugInAssembly tmpAssembly;
			bool result = false;
						
			if (addAssemblyToCollection && !_ReloadNeeded)
				return result;

			if (reader == null)
				throw new ArgumentNullException("reader");

			if (reader.IsEmptyElement)
				return result;

			reader.ReadStartElement("plugins");
			tmpAssembly = new PlugInAssembly(_Loader);
			while (reader.NodeType == XmlNodeType.Element && reader.Name == "plugin")
			{
				tmpAssembly.DemandableItems.ClearList();
				tmpAssembly.LoadFromXml(reader, _Version, this);
				int index = IndexOf(tmpAssembly.FileName);
				if (!addAssemblyToCollection)
				{
					if (index >= 0) 
					{
						if (this[index].ReLoadSomeOptions(tmpAssembly))
                            result = true;
						else
							_ReloadNeeded = true;
					}
				}
				else
					if (index < 0)
					{
						tmpAssembly.FreshInCollection = true;
						Add(tmpAssembly);
					}
				// A new instance is needed after every element because an added one now belongs to
				// the collection and must not be overwritten by the next read.
				tmpAssembly = new PlugInAssembly(_Loader);
			}
			reader.ReadEndElement();
			return result;
		}

		public bool ReloadNeeded
		{
			get{return _ReloadNeeded;}
		}
	}
}
