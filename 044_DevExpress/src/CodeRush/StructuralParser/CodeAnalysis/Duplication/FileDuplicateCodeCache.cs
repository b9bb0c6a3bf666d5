/*
 * Keeps the duplicate-code data of one source file and persists it through a CacheFileSystem under
 * three entries named from ProjectDuplicateCodeDataCache.GetCacheFileName. The base name holds a
 * file signature, a settings signature and the fingerprint list, while "-Blocks" and
 * "-FingerPrintNodes" hold the normalized blocks and the nodes behind each fingerprint.
 * SetNormalizedBlocks builds fingerprints and their node lists in lockstep from the vectors of
 * each block, and WriteToDisk saves all three entries. ReadFromDisk restores only the
 * fingerprints; blocks and nodes stay released until RequestNormalizedBlocks or
 * LoadFingerPrintNodes reloads them, and ReleaseBlocksAndFingerPrintNodes drops them again while
 * keeping the fingerprints. FileDuplicateCodeSettingsSignature records the settings type ID
 * written beside the fingerprints.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using DevExpress.CodeRush.Common;
	#region FileDuplicateCodeCache
	/// <summary>
	/// Performs caching for a single file. Note: DO NOT CHANGE CACHE FORMAT
	/// </summary>
	public class FileDuplicateCodeCache {
		/// <summary>
		/// Each entry's Index equals its position here, and _FingerPrintNodes holds the matching
		/// node list at the same position.
		/// </summary>
		private List<DuplicateCodeBlockFingerPrint> _FingerPrints;
		/// <summary>
		/// Blocks that fingerprints and node references point into by BlockIndex; empty while
		/// released.
		/// </summary>
		private List<IElement> _NormalizedBlocks;
		private List<DuplicateCodeBlockFingerPrintNodes> _FingerPrintNodes;
		private DateTime _AccessTime;
		/// <summary>
		/// True when blocks and fingerprint nodes are not in memory; starts true so the first
		/// RequestNormalizedBlocks tries to load them from the cache.
		/// </summary>
		private bool _BlocksAreReleased;
		private IDuplicateCodeSettingsProvider _SettingsProvider;
		public SourceFile File;
		public ProjectDuplicateCodeDataCache Parent;
		public string FileName;
		public FileDuplicateCodeCache() : this(new DefaultDuplicateCodeSettingsProvider()) { }
		/// <summary>
		/// A null provider is accepted; GetDuplicateCodeSettings then falls back to the default
		/// provider.
		/// </summary>
		public FileDuplicateCodeCache(IDuplicateCodeSettingsProvider settingsProvider) {
			_SettingsProvider = settingsProvider;
			_NormalizedBlocks = new List<IElement>();
			_FingerPrints = new List<DuplicateCodeBlockFingerPrint>();
			_FingerPrintNodes = new List<DuplicateCodeBlockFingerPrintNodes>();
			_BlocksAreReleased = true;
		}
		/// <summary>
		/// Resolves the settings on each call, using a fresh default provider when none was given.
		/// </summary>
		private IDuplicateCodeSettings GetDuplicateCodeSettings() {
			IDuplicateCodeSettingsProvider settingsProvider = _SettingsProvider;
			if (settingsProvider == null)
				settingsProvider = new DefaultDuplicateCodeSettingsProvider();
			return settingsProvider.GetDuplicateCodeSettings();
		}
		/// <summary>
		/// Rebuilds both lists from scratch, adding one fingerprint and one node list per vector so
		/// the two lists stay index-aligned. For example, blocks with three and one vectors yield
		/// fingerprints 0 to 2 with BlockIndex 0 and fingerprint 3 with BlockIndex 1. A null block
		/// list leaves both lists empty.
		/// </summary>
		private void BuildFingerPrintsAndFingerPrintNodes() {
			_FingerPrints = new List<DuplicateCodeBlockFingerPrint>();
			_FingerPrintNodes = new List<DuplicateCodeBlockFingerPrintNodes>();
			if (_NormalizedBlocks == null)
				return;
			IDuplicateCodeSettings settings = GetDuplicateCodeSettings();
			int count = _NormalizedBlocks.Count;
			for (int i = 0; i < count; i++) {
				IElement element = _NormalizedBlocks[i];
				DuplicateCodeVectorList vectors = DuplicateCodeVector.GenerateVectors(settings, element);
				if (vectors != null) {
					foreach (DuplicateCodeVector vector in vectors.Vectors) {
						DuplicateCodeBlockFingerPrint fingerPrint = new DuplicateCodeBlockFingerPrint();
						fingerPrint.BlockIndex = i;
						string text = vector.ToString();
						// Only the hash of the vector text is kept and persisted; the text itself
						// is not stored.
						fingerPrint.HashCode = text.GetHashCode();
						fingerPrint.Range = vector.Range;
						// AddFingerPrint assigns Index from the current count, which must equal
						// the position at which the node list below is added.
						AddFingerPrint(fingerPrint);
						// cache nodes
						DuplicateCodeBlockFingerPrintNodes fingerPrintNodes = new DuplicateCodeBlockFingerPrintNodes();
						fingerPrintNodes.AddNodes(vector.Nodes);
						_FingerPrintNodes.Add(fingerPrintNodes);
					}
				}
			}
		}
		/// <summary>
		/// A range is stored as four Int32 values: start line, start offset, end line, end offset,
		/// the order WriteTextRange uses.
		/// </summary>
		private static TextRange ReadTextRange(BinaryReader reader) {
			TextPoint start = ReadTextPoint(reader);
			TextPoint end = ReadTextPoint(reader);
			return new TextRange(start, end);
		}
		private static TextPoint ReadTextPoint(BinaryReader reader) {
			int line = reader.ReadInt32();
			int offset = reader.ReadInt32();
			return new TextPoint(line, offset);
		}
		private static void WriteTextRange(BinaryWriter writer, TextRange range) {
			WriteTextPoint(writer, range.Start);
			WriteTextPoint(writer, range.End);
		}
		private static void WriteTextPoint(BinaryWriter writer, TextPoint point) {
			writer.Write(point.Line);
			writer.Write(point.Offset);
		}
		/// <summary>
		/// Resolves every node to a reference first, then writes the count followed by a BlockIndex
		/// and ChildIndex pair per node, the layout ReadNodeRefs expects.
		/// </summary>
		private void WriteNodeRefs(BinaryWriter writer, ElementNodeRefCache nodeRefCache, IEnumerable<IElement> nodes) {
			List<ElementNodeRef> nodeReferences = new List<ElementNodeRef>();
			foreach (IElement node in nodes) {
				ElementNodeRef nodeRef = nodeRefCache.GetNodeRef(node);
				nodeReferences.Add(nodeRef);
			}
			// write count
			writer.Write(nodeReferences.Count);
			foreach (ElementNodeRef nodeRef in nodeReferences) {
				WriteNodeRef(writer, nodeRef);
			}
		}
		private void WriteNodeRef(BinaryWriter writer, ElementNodeRef nodeRef) {
			writer.Write(nodeRef.BlockIndex);
			writer.Write(nodeRef.ChildIndex);
		}
		/// <summary>
		/// Reads the count, then that many reference pairs, turning each back into an element
		/// through the block's reference cache.
		/// </summary>
		private IEnumerable<IElement> ReadNodeRefs(BinaryReader reader, ElementNodeRefCache nodeRefCache) {
			List<IElement> result = new List<IElement>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				ElementNodeRef nodeRef = ReadNodeRef(reader);
				IElement node = nodeRefCache.GetNode(nodeRef);
				result.Add(node);
			}
			return result;
		}
		private ElementNodeRef ReadNodeRef(BinaryReader reader) {
			ElementNodeRef result = new ElementNodeRef();
			result.BlockIndex = reader.ReadInt32();
			result.ChildIndex = reader.ReadInt32();
			return result;
		}
		/// <summary>
		/// Builds one reference cache per block index on first use and reuses it for later
		/// fingerprints of the same block. An index outside _NormalizedBlocks is cached with a null
		/// block, so references resolve only against blocks that are currently loaded.
		/// </summary>
		private ElementNodeRefCache GetNodeRefCache(Dictionary<int, ElementNodeRefCache> blockNodeRefCache, int blockIndex) {
			ElementNodeRefCache cache;
			if (!blockNodeRefCache.TryGetValue(blockIndex, out cache)) {
				IElement block = null;
				if (blockIndex >= 0 && blockIndex < _NormalizedBlocks.Count)
					block = _NormalizedBlocks[blockIndex];
				cache = new ElementNodeRefCache();
				cache.CacheBlock(block, blockIndex);
				blockNodeRefCache.Add(blockIndex, cache);
			}
			return cache;
		}
		/// <summary>
		/// Layout is the count, then per fingerprint BlockIndex, HashCode and the range, six Int32
		/// values each. Index is not written because AddFingerPrint restores it from position on
		/// reading.
		/// </summary>
		private void WriteFingerPrints(BinaryWriter writer) {
			writer.Write(_FingerPrints.Count);
			foreach (DuplicateCodeBlockFingerPrint fingerPrint in _FingerPrints) {
				writer.Write(fingerPrint.BlockIndex);
				writer.Write(fingerPrint.HashCode);
				WriteTextRange(writer, fingerPrint.Range);
			}
		}
		/// <summary>
		/// Sets Index to the fingerprint's position and ties it to this cache; a null fingerprint
		/// is ignored and consumes no index.
		/// </summary>
		private void AddFingerPrint(DuplicateCodeBlockFingerPrint fingerPrint) {
			if (fingerPrint == null)
				return;
			fingerPrint.Index = _FingerPrints.Count;
			fingerPrint.Parent = this;
			_FingerPrints.Add(fingerPrint);
		}
		/// <summary>
		/// Replaces the fingerprint list; a count of 2 means 12 Int32 values follow the count.
		/// </summary>
		private void ReadFingerPrints(BinaryReader reader) {
			_FingerPrints = new List<DuplicateCodeBlockFingerPrint>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				int blockIndex = reader.ReadInt32();
				int hashCode = reader.ReadInt32();
				TextRange range = ReadTextRange(reader);
				DuplicateCodeBlockFingerPrint fingerPrint = new DuplicateCodeBlockFingerPrint();
				fingerPrint.BlockIndex = blockIndex;
				fingerPrint.HashCode = hashCode;
				fingerPrint.Range = range;
				AddFingerPrint(fingerPrint);
			}
		}
		/// <summary>
		/// Pairs the node list at each position with the fingerprint at the same position to get
		/// its block index, so _FingerPrints must have at least as many entries as
		/// _FingerPrintNodes. Each record is the block index followed by the node references.
		/// </summary>
		private void WriteFingerPrintNodes(BinaryWriter writer) {
			Dictionary<int, ElementNodeRefCache> blockNodeRefCache = new Dictionary<int, ElementNodeRefCache>();
			int fingerPrintIndex = 0;
			writer.Write(_FingerPrintNodes.Count);
			foreach (DuplicateCodeBlockFingerPrintNodes fingerPrintNodes in _FingerPrintNodes) {
				DuplicateCodeBlockFingerPrint fingerPrint = _FingerPrints[fingerPrintIndex];
				int blockIndex = fingerPrint.BlockIndex;
				writer.Write(blockIndex);
				ElementNodeRefCache nodeRefCache = GetNodeRefCache(blockNodeRefCache, blockIndex);
				WriteNodeRefs(writer, nodeRefCache, fingerPrintNodes.Nodes);
				fingerPrintIndex++;
			}
		}
		/// <summary>
		/// Reads records in write order; the block index selects a reference cache built from the
		/// currently loaded _NormalizedBlocks, so blocks must be read first.
		/// </summary>
		private void ReadFingerPrintNodes(BinaryReader reader) {
			_FingerPrintNodes = new List<DuplicateCodeBlockFingerPrintNodes>();
			Dictionary<int, ElementNodeRefCache> blockNodeRefCache = new Dictionary<int, ElementNodeRefCache>();
			int count = reader.ReadInt32();
			for (int fingerPrintIndex = 0; fingerPrintIndex < count; fingerPrintIndex++) {
				int blockIndex = reader.ReadInt32();
				ElementNodeRefCache nodeRefCache = GetNodeRefCache(blockNodeRefCache, blockIndex);
				IEnumerable<IElement> nodes = ReadNodeRefs(reader, nodeRefCache);
				DuplicateCodeBlockFingerPrintNodes fingerPrintNodes = new DuplicateCodeBlockFingerPrintNodes();
				fingerPrintNodes.AddNodes(nodes);
				_FingerPrintNodes.Add(fingerPrintNodes);
			}
		}
		/// <summary>
		/// Reads blocks before fingerprint nodes because node references resolve against the loaded
		/// blocks. If the parent, file, project or cache file system is missing, it returns with
		/// the released flag still set, so a later request tries again.
		/// </summary>
		private void LoadBlocksAndFingerPrintNodes() {
			if (Parent == null || File == null)
				return;
			ProjectElement project = File.Project as ProjectElement;
			if (project == null)
				return;
			CacheFileSystem fileSystem = Parent.GetCacheFileSystem();
			if (fileSystem == null)
				return;
			ReadBlocks(fileSystem, project);
			ReadFingerPrintNodes(fileSystem);
			_BlocksAreReleased = false;
		}
		/// <summary>
		/// Reads the parent records first and then the block elements, the order WriteBlocks
		/// produces.
		/// </summary>
		private void ReadBlocks(CacheFileSystem fileSystem, ProjectElement project) {
			_NormalizedBlocks = new List<IElement>();
			string fileName = FileName;
			string name = ProjectDuplicateCodeDataCache.GetCacheFileName(fileName);
			string name2 = name + "-Blocks";
			Stream stream = fileSystem.Read(name2);
			BinaryReader reader2 = new BinaryReader(stream);
			List<IElement> blockParents = ReadBlockParents(reader2, project);
			IElementCollection elements = ProjectSourceModelCache.Read(reader2, project, File, false);
			SetBlockParents(elements, blockParents);
			_NormalizedBlocks.AddRange(elements);
		}
		/// <summary>
		/// Reattaches each block to the parent found for the same position; only positions present
		/// in both lists are used, and null parents or blocks that are not IElementModifier are
		/// left as read.
		/// </summary>
		private void SetBlockParents(IElementCollection elements, List<IElement> blockParents) {
			if (elements == null || blockParents == null)
				return;
			int elementsCount = elements.Count;
			int blockParentsCount = blockParents.Count;
			for (int i = 0; i < blockParentsCount; i++) {
				if (i >= elementsCount)
					break;
				IElement parent = blockParents[i];
				if (parent != null) {
					IElement element = elements[i];
					IElementModifier modifier = element as IElementModifier;
					if (modifier != null) 
						modifier.SetParent(parent);
				}
			}
		}
		private void ReadFingerPrintNodes(CacheFileSystem fileSystem) {
			string File = FileName;
			string name = ProjectDuplicateCodeDataCache.GetCacheFileName(File);
			string name2 = name + "-FingerPrintNodes";
			Stream stream = fileSystem.Read(name2);
			BinaryReader reader2 = new BinaryReader(stream);
			ReadFingerPrintNodes(reader2);
		}
		/// <summary>
		/// Writes the file signature, settings signature and fingerprints into memory, then rewinds
		/// so fileSystem.Write receives the stream from its start. A null signature is replaced by
		/// one created from FileName.
		/// </summary>
		private void WriteSignatureAndFingerPrints(CacheFileSystem fileSystem, FileSignature signature, FileDuplicateCodeSettingsSignature settingsSignature) {
			string File = FileName;
			string name = ProjectDuplicateCodeDataCache.GetCacheFileName(File);
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			if (signature == null)
				signature = new FileSignature(FileName);
			signature.Write(writer);
			settingsSignature.Write(writer);
			WriteFingerPrints(writer);
			writer.Flush();
			stream.Seek(0, SeekOrigin.Begin);
			fileSystem.Write(name, stream);
		}
		/// <summary>
		/// Blocks and nodes are written only when a SourceFile is attached.
		/// </summary>
		private void WriteBlocksAndFingerPrintNodes(CacheFileSystem fileSystem) {
			if (fileSystem == null || File == null)
				return;
			WriteBlocks(fileSystem);
			WriteFingerPrintNodes(fileSystem);
		}
		/// <summary>
		/// Parent records go before the blocks so ReadBlocks can read them first and reattach
		/// parents after the blocks are rebuilt.
		/// </summary>
		private void WriteBlocks(CacheFileSystem fileSystem) {
			string File = FileName;
			string name = ProjectDuplicateCodeDataCache.GetCacheFileName(File);
			string name2 = name + "-Blocks";
			MemoryStream stream2 = new MemoryStream();
			BinaryWriter writer2 = new BinaryWriter(stream2);
			WriteBlockParents(writer2, _NormalizedBlocks);
			IElementCollection blocks = new IElementCollection();
			blocks.AddRange(_NormalizedBlocks);
			ProjectSourceModelCache.Write(writer2, blocks, false);
			writer2.Flush();
			stream2.Seek(0, SeekOrigin.Begin);
			fileSystem.Write(name2, stream2);
		}
		/// <summary>
		/// For each block writes the name of its parent's first file and the start line and offset
		/// of the parent's first name range. A block without a parent, or whose parent has no file,
		/// gets an empty path, which ReadBlockParents turns into a null parent. A null list writes
		/// only a zero count.
		/// </summary>
		private void WriteBlockParents(BinaryWriter writer, List<IElement> blocks) {
			if (blocks == null) {
				writer.Write(0);
				return;
			}
			writer.Write(blocks.Count);
			foreach (IElement block in blocks) {
				IElement parent = block.Parent;
				string FullPath = parent == null || parent.FirstFile == null ? string.Empty : parent.FirstFile.Name;
				if (FullPath == null)
					FullPath = string.Empty;
				SourceRange r = parent == null ? SourceRange.Empty : parent.FirstNameRange.ToSourceRange();
				writer.Write(FullPath);
				writer.Write(r.Start.Line);
				writer.Write(r.Start.Offset);
			}
		}
		/// <summary>
		/// Finds each parent by locating the disk file in the project and taking the element at the
		/// stored line and offset, mapped into the source model's snapshot structure when one
		/// exists. Every record adds exactly one entry, null when the path is empty or nothing is
		/// found, so positions line up with the blocks.
		/// </summary>
		private List<IElement> ReadBlockParents(BinaryReader reader, ProjectElement project) {
			List<IElement> result = new List<IElement>();
			int count = reader.ReadInt32();
			if (count == 0)
				return result;
			for (int i = 0; i < count; i++) {
				string path = reader.ReadString();
				int line = reader.ReadInt32();
				int offset = reader.ReadInt32();
				if (string.IsNullOrEmpty(path)) {
					result.Add(null);
					continue;
				}
				IElement parent = null;
				if (project != null) {
					SourceFile file = project.FindDiskFile(path);
					if (file != null) {
						// The try/finally pairs every StartThreadHandling with EndThreadHandling
						// even if the lookup throws.
						file.StartThreadHandling();
						try {
							parent = file.GetChildAt(line, offset);
							if (parent != null && project.SourceModel != null)
								parent = project.SourceModel.FindElementInSnapshotStructure(parent);
						}
						finally {
							file.EndThreadHandling();
						}
					}
				}
				result.Add(parent);
			}
			return result;
		}
		private void WriteFingerPrintNodes(CacheFileSystem fileSystem) {
			string File = FileName;
			string name = ProjectDuplicateCodeDataCache.GetCacheFileName(File);
			string name2 = name + "-FingerPrintNodes";
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			WriteFingerPrintNodes(writer);
			writer.Flush();
			stream.Seek(0, SeekOrigin.Begin);
			fileSystem.Write(name2, stream);
		}
		/// <summary>
		/// Keeps _FingerPrints so hash matching still works; the next request for blocks or nodes
		/// reloads them from the cache.
		/// </summary>
		internal void ReleaseBlocksAndFingerPrintNodes() {
			_NormalizedBlocks.Clear();
			_FingerPrintNodes.Clear();
			_BlocksAreReleased = true;
		}
		/// <summary>
		/// Ensures blocks and nodes are loaded, then uses the fingerprint's Index as the position
		/// in _FingerPrintNodes, so the fingerprint must come from this cache's current list.
		/// </summary>
		internal IEnumerable<IElement> LoadFingerPrintNodes(DuplicateCodeBlockFingerPrint fingerPrint) {
			if (fingerPrint == null)
				return null;
			RequestNormalizedBlocks();
			int index = fingerPrint.Index;
			DuplicateCodeBlockFingerPrintNodes fingerPrintNodes = _FingerPrintNodes[index];
			return fingerPrintNodes.Nodes;
		}
		/// <summary>
		/// A null collection leaves no blocks and keeps the previous fingerprints, nodes and
		/// released flag; otherwise both lists are rebuilt and marked as loaded.
		/// </summary>
		public void SetNormalizedBlocks(IElementCollection blocks) {
			_NormalizedBlocks = new List<IElement>();
			if (blocks == null)
				return;
			_NormalizedBlocks.AddRange(blocks);
			// generate fingerprints and fingerprint nodes
			BuildFingerPrintsAndFingerPrintNodes();
			_BlocksAreReleased = false;
		}
		/// <summary>
		/// The base entry is written before the block and node entries; nothing is written without
		/// a file system.
		/// </summary>
		public void WriteToDisk(CacheFileSystem fileSystem, FileSignature signature, FileDuplicateCodeSettingsSignature settingsSignature) {
			if (fileSystem == null)
				return;
			WriteSignatureAndFingerPrints(fileSystem, signature, settingsSignature);
			WriteBlocksAndFingerPrintNodes(fileSystem);
		}
		/// <summary>
		/// Reads the two signatures and then the fingerprints from the base entry; the signatures
		/// are not compared here, and if either reads as null the existing fingerprints are kept.
		/// Blocks and nodes are left released.
		/// </summary>
		public void ReadFromDisk(CacheFileSystem fileSystem) {
			if (fileSystem == null)
				return;
			string File = FileName;
			string name = ProjectDuplicateCodeDataCache.GetCacheFileName(File);
			Stream stream = fileSystem.Read(name);
			BinaryReader reader = new BinaryReader(stream);
			FileSignature readSignature = FileSignature.Read(reader);
			if (readSignature == null)
				return;
			FileDuplicateCodeSettingsSignature settingsSignature = FileDuplicateCodeSettingsSignature.Read(reader);
			if (settingsSignature == null)
				return;
			ReadFingerPrints(reader);
		}
		/// <summary>
		/// Returns the in-memory list when loaded; otherwise tries to load it, which leaves the
		/// list empty when loading cannot proceed.
		/// </summary>
		public IEnumerable<IElement> RequestNormalizedBlocks() {
			if (!_BlocksAreReleased)
				return _NormalizedBlocks;
			LoadBlocksAndFingerPrintNodes();
			return _NormalizedBlocks;
		}
		public IEnumerable<DuplicateCodeBlockFingerPrint> GetFingerPrints() {
			return _FingerPrints;
		}
		/// <summary>
		/// Stamps the local time, which AccessTime then reports.
		/// </summary>
		public void UpdateAccessTime() {
			_AccessTime = DateTime.Now;
		}
		public DateTime AccessTime { get { return _AccessTime; } }
	}
	#endregion
	#region FileDuplicateCodeSettingsSignature
	/// <summary>
	/// Holds only the settings type ID, so Match reports equal signatures whenever the IDs are
	/// equal, whatever the other settings values are.
	/// </summary>
	public class FileDuplicateCodeSettingsSignature {
		private int _SettingsTypeID;
		/// <summary>
		/// A null provider falls back to the default provider, as in FileDuplicateCodeCache.
		/// </summary>
		public static FileDuplicateCodeSettingsSignature CreateFrom(IDuplicateCodeSettingsProvider settingsProvider) {
			if (settingsProvider == null)
				settingsProvider = new DefaultDuplicateCodeSettingsProvider();
			IDuplicateCodeSettings settings = settingsProvider.GetDuplicateCodeSettings();
			FileDuplicateCodeSettingsSignature result = new FileDuplicateCodeSettingsSignature();
			result._SettingsTypeID = settings.SettingsTypeID;
			return result;
		}
		/// <summary>
		/// Reads the single Int32 that Write stores.
		/// </summary>
		public static FileDuplicateCodeSettingsSignature Read(BinaryReader reader) {
			FileDuplicateCodeSettingsSignature result = new FileDuplicateCodeSettingsSignature();
			result._SettingsTypeID = reader.ReadInt32();
			return result;
		}
		public void Write(BinaryWriter writer) {
			writer.Write(_SettingsTypeID);
		}
		public bool Match(FileDuplicateCodeSettingsSignature signature) {
			return _SettingsTypeID == signature._SettingsTypeID;
		}
	}
	#endregion
}
